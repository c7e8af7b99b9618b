/*
 * Tests the element against the service replacement that Host starts: the gallery list from
 * galleries.json, downloading and drawing the snapshot, the grey placeholder, and saving and
 * loading a page file. ReGenerateAndWait gives the element its own name and waits until a
 * SizeChanged event carries that name, and only then are the snapshot and the drawing checked.
 * DrawnCorner draws the element on a 200 by 100 page and reads the pixel at 5, 5.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace LMServicePhotogallery.Tests
{
    public class ServiceTests
    {
        private static Color DrawnCorner(OBJServicePhotogallery element)
        {
            using (Bitmap page = new Bitmap(200, 100))
            {
                element.Draw(Graphics.FromImage(page), 0, 0, 200, 100);
                return page.GetPixel(5, 5);
            }
        }

        private static void ReGenerateAndWait(OBJServicePhotogallery element)
        {
            // Its own name, so that a redraw asked for by another test's element doesn't count.
            element.m_objectwrp.objectname = "snapshot";
            bool redrawn = false;
            // The |= keeps the flag true once the matching name has come, whatever other events
            // follow.
            System.Action<string> handler = name => redrawn |= name == "snapshot";
            Host.Kernel.SizeChanged += handler;
            element.ReGenerate();
            Host.WaitFor(() => redrawn);
            // The handler is removed so that it stays off the shared kernel for later tests.
            Host.Kernel.SizeChanged -= handler;
        }

        [Fact]
        public void TheServiceListsTheGalleriesOfTheDataFile()
        {
            OBJServicePhotogallery element = Host.Place();
            var galleries = element.WebService.GetPhotogalleries();
            Assert.Equal(new[] { "Holidays", "Family" }, galleries.Select(g => g.name));
            Assert.Equal(new[] { 11, 12 }, galleries[0].albums.Select(a => a.id));
            // The language is en because Host.Place resets the page language.
            Assert.Equal("en", galleries[0].route.pageLang);
        }

        [Fact]
        public void TheSnapshotIsDownloadedAtTheElementsSizeAndDrawn()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = element.WebService.GetPhotogalleries()[0];
            ReGenerateAndWait(element);
            // The snapshot is asked for at the wrapper's 200 by 100, and the server fills it with
            // SteelBlue, so the drawn corner is that colour.
            Assert.Equal(new Size(200, 100), element.m_snapshot.Size);
            Assert.Equal(Color.SteelBlue.ToArgb(), DrawnCorner(element).ToArgb());

            using (Bitmap thumbnail = new Bitmap(50, 50))
            {
                element.DrawThumbnail(Graphics.FromImage(thumbnail), 50, 50);
                // For a 2:1 image fitted into 50 by 50 the picture is 50 by 25, from y 12 to 37,
                // so y 5 stays transparent and y 25 is SteelBlue.
                Assert.Equal(0, thumbnail.GetPixel(25, 5).A);
                Assert.Equal(Color.SteelBlue.ToArgb(), thumbnail.GetPixel(25, 25).ToArgb());
            }
        }

        [Fact]
        public void WithNoGalleryTheGreyPlaceholderIsDrawn()
        {
            OBJServicePhotogallery element = Host.Place();
            ReGenerateAndWait(element);
            // With no gallery no snapshot is fetched and the grey 200, 200, 200 placeholder is
            // drawn.
            Assert.Null(element.m_snapshot);
            Assert.Equal(Color.FromArgb(200, 200, 200).ToArgb(), DrawnCorner(element).ToArgb());
        }

        [Fact]
        public void SaveRefreshesTheRoutesForThePageLanguageAndLoadReadsThemBack()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = element.WebService.GetPhotogalleries()[1];
            // The gallery was fetched with en routes; the loaded copy must carry fr routes, so the
            // page language is taken when Save runs. In the data file gallery 2's first album is
            // 21.
            Host.Kernel.PageObject.WebResLang = "fr";
            string path = Path.GetTempFileName();
            element.Save(new KernFileIO.KernFileIO(path));

            OBJServicePhotogallery loaded = Host.Place();
            Assert.True(loaded.Load(new KernFileIO.KernFileIO(path)));
            Assert.Equal(2, loaded.CurrentPhotogallery.id);
            Assert.Equal("fr", loaded.CurrentPhotogallery.route.pageLang);
            Assert.EndsWith("/preview/fr/2/21", loaded.CurrentPhotogallery.albums[0].route.preview);
        }

        [Fact]
        public void NoGalleryIsSavedAsNullAndAnUnreadableLineGivesFalse()
        {
            OBJServicePhotogallery element = Host.Place();
            string path = Path.GetTempFileName();
            element.Save(new KernFileIO.KernFileIO(path));
            // No gallery is written as the single line null, and loading it gives true with no
            // gallery.
            Assert.Equal("null\n", File.ReadAllText(path));
            Assert.True(element.Load(new KernFileIO.KernFileIO(path)));
            Assert.Null(element.CurrentPhotogallery);

            // A cut-off JSON line makes Load return false, and the assertion also shows that it
            // does not throw.
            File.WriteAllText(path, "{\"id\": \n");
            Assert.False(element.Load(new KernFileIO.KernFileIO(path)));
        }
    }
}
