/*
 * Drives the photogallery element's property tab through real WinForms controls. Each test places
 * an element with Host, opens its tab with ShowTab, changes the gallery and album combo boxes, the
 * album-button check box or the buttons, and checks what reaches the element, its edit URL and the
 * kernel's undo steps. Controls are found by name, and loads are awaited by polling Host.WaitFor
 * on m_photogalleriesItemsFromResponse. Windows the code opens are closed by a timer that reports
 * their title back.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LMServicePhotogallery.Model;
using LMServicePhotogallery.ViewModel;
using LMWebCreatorKernelRes10;
using Xunit;

namespace LMServicePhotogallery.Tests
{
    public class TabTests
    {
        /// <summary>
        /// Searches the whole control tree, not only direct children; Single throws when the name
        /// matches no control or more than one, and the cast throws when the match is of another
        /// type.
        /// </summary>
        private static T Find<T>(Control tab, string name) where T : Control
        {
            return (T)tab.Controls.Find(name, true).Single();
        }

        // Opens the property tab as the host does and waits for the gallery list.
        private static Control ShowTab(OBJServicePhotogallery element)
        {
            TabPage page = new TabPage();
            element.ShowTabElement(page);
            Control tab = page.Controls[0];
            // Three items are the empty placeholder plus the two galleries, so the wait ends only
            // once the response has also been copied into the list.
            Host.WaitFor(() => element.m_photogalleriesItemsFromResponse != null && Find<ComboBox>(tab, "cbxPhotogalleries").Items.Count == 3);
            return tab;
        }

        [Fact]
        public void TheTabListsTheGalleriesAndAChoiceReachesTheElement()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = new Photogallery { id = 2 };
            Control tab = ShowTab(element);
            ComboBox galleries = Find<ComboBox>(tab, "cbxPhotogalleries");
            ComboBox albums = Find<ComboBox>(tab, "cbxAlbums");
            Assert.Equal(new[] { "", "Holidays", "Family" }, galleries.Items.Cast<PhotogalleryViewModel>().Select(g => g.Name));
            // The preset id 2 is matched to the entry at index 2, Family, which shows that the
            // list selects by id.
            Assert.Equal(2, galleries.SelectedIndex);
            Assert.Equal("Birthdays", ((AlbumViewModel)albums.SelectedItem).Name);

            galleries.SelectedIndex = 1;
            Assert.Equal("Holidays", element.CurrentPhotogallery.name);
            Assert.Null(element.CurrentPhotogallery.SelectedAlbum);
            Assert.Equal("Beach", ((AlbumViewModel)albums.SelectedItem).Name);
            // Changing the gallery is expected to record exactly one undo step.
            Assert.Single(Host.Kernel.UndoSteps);

            // A new load is detected by the list reference changing, so a reload must replace the
            // list rather than refill the old one.
            var before = element.m_photogalleriesItemsFromResponse;
            Find<Button>(tab, "btnLoadPhotogalleries").PerformClick();
            Host.WaitFor(() => element.m_photogalleriesItemsFromResponse != before);
        }

        [Fact]
        public void ChoosingTheEmptyPlaceholderClearsTheGallery()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = new Photogallery { id = 1 };
            Control tab = ShowTab(element);
            Find<ComboBox>(tab, "cbxPhotogalleries").SelectedIndex = 0;
            Assert.Null(element.CurrentPhotogallery);
            Assert.Equal(0, Find<ComboBox>(tab, "cbxAlbums").Items.Count);
            Assert.False(Find<CheckBox>(tab, "AlbumButtonVisibleCheckBox").Enabled);
            // With no gallery chosen, the edit URL carries no "/en/id" path, unlike the one opened
            // by Manage.
            Assert.Matches(@"^http://127\.0\.0\.1:\d+/edit\?access_token=\w+&locale=en-US$", element.getInstancesEditURL());
        }

        [Fact]
        public void TheAlbumListAndTheAlbumsButtonReachTheElement()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = new Photogallery { id = 1 };
            Control tab = ShowTab(element);
            ComboBox albums = Find<ComboBox>(tab, "cbxAlbums");
            CheckBox button = Find<CheckBox>(tab, "AlbumButtonVisibleCheckBox");
            // With gallery 1 set, the check box starts both enabled and checked.
            Assert.True(button.Enabled && button.Checked);

            albums.SelectedIndex = 1;
            Assert.Equal(12, element.CurrentPhotogallery.SelectedAlbum.id);
            albums.SelectedIndex = 0;
            Assert.Null(element.CurrentPhotogallery.SelectedAlbum);
            button.Checked = false;
            Assert.False(element.CurrentPhotogallery.AlbumsButtonVisible);

            // After switching to the gallery at index 2, the album-button check box is expected to
            // be disabled.
            Find<ComboBox>(tab, "cbxPhotogalleries").SelectedIndex = 2;
            Assert.False(button.Enabled);
        }

        // Closes the first window that opens, and gives back its title.
        private static Func<string> CloseWindowWhenShown()
        {
            string shown = null;
            // A Windows Forms timer ticks on the UI thread, so it can close a window only while
            // messages are being pumped.
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += (sender, e) =>
            {
                // Takes whichever form is open first; if no window is open, the timer keeps
                // polling every 100 ms.
                Form window = Application.OpenForms.OfType<Form>().FirstOrDefault();
                if (window != null)
                {
                    closer.Stop();
                    shown = window.Text;
                    window.Close();
                }
            };
            closer.Start();
            // The closure reads the captured variable, so it returns null until a window has been
            // closed.
            return () => shown;
        }

        [Fact]
        public void ManageOpensTheEditPageAndClosingFetchesTheListAgain()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = new Photogallery { id = 1 };
            Control tab = ShowTab(element);
            var before = element.m_photogalleriesItemsFromResponse;
            Func<string> shown = CloseWindowWhenShown();
            Find<Button>(tab, "btnManage").PerformClick();
            // The title is checked right after the click, so this relies on the click returning
            // only once the window has been closed.
            Assert.Matches(@"^http://127\.0\.0\.1:\d+/edit/en/1\?access_token=\w+&locale=en-US$", shown());
            // Closing the edit window is expected to start a fresh load of the gallery list.
            Host.WaitFor(() => element.m_photogalleriesItemsFromResponse != before);
        }

        [Fact]
        public void AFailedLoadIsShownAndTheListAlreadyThereStaysSelectable()
        {
            Control tab = ShowTab(Host.Place());
            string address = Environment.GetEnvironmentVariable("PHOTOGALLERY_SERVICE_URL");
            // An address that answers with a web page instead of the service.
            Environment.SetEnvironmentVariable("PHOTOGALLERY_SERVICE_URL", address + "edit?");
            // Only the element placed after the change reads the altered address.
            OBJServicePhotogallery other = Host.Place();
            try
            {
                Func<string> shown = CloseWindowWhenShown();
                other.ShowTabElement(new TabPage());
                // A failed load is expected to open a window.
                Host.WaitFor(() => shown() != null);
            }
            finally
            {
                // The address is restored even if the wait throws, so later tests reach the
                // service again.
                Environment.SetEnvironmentVariable("PHOTOGALLERY_SERVICE_URL", address);
            }
            // The choice is made in the first tab, and the check reads the element placed second.
            Find<ComboBox>(tab, "cbxPhotogalleries").SelectedIndex = 2;
            Assert.Equal("Family", other.CurrentPhotogallery.name);
        }
    }
}
