/*
 * Checks what the element answers the host: its placement defaults and anchor flags, the mobile
 * layout, the text of the three export steps, copying, the property grid, the JSON property bag
 * and the property tabs. Each test places a new element through Host.Place on the one shared
 * kernel, so a flag that a test sets is reset by the next placement. Export runs the three export
 * calls in the host's order into one empty temporary file and returns the whole text, which lets a
 * test compare it exactly.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using LMServicePhotogallery.Model;
using Xunit;

namespace LMServicePhotogallery.Tests
{
    public class ElementTests
    {
        /// <summary>
        /// The gallery's default album is 11 while the selected one is 12, with a different preview
        /// address, so the export shows which route the iframe takes; setting route.preview
        /// directly relies on a new Photogallery already holding a route.
        /// </summary>
        private static Photogallery Gallery()
        {
            Photogallery gallery = new Photogallery { id = 1, name = "Holidays", defaultAlbumId = 11 };
            gallery.route.preview = "http://gallery/preview/1";
            gallery.SelectedAlbum = new Album { id = 12, name = "Mountains", route = new Route { preview = "http://gallery/preview/1/12" } };
            return gallery;
        }

        private static string Export(OBJServicePhotogallery element)
        {
            // GetTempFileName creates an empty file and KernFileIO only appends, so the text read
            // back is exactly what the three calls wrote; the frame 0, 0, 200, 100 matches the
            // wrapper that Host.Place builds.
            string path = Path.GetTempFileName();
            KernFileIO.KernFileIO fio = new KernFileIO.KernFileIO(path);
            int tab = 0;
            element.ExportCSSObject(fio, "", "", "", 0, true, 0, 0, 200, 100);
            element.ExportHTMLLayoutObjectPre(fio, "", "", "", "", ref tab);
            element.ExportToDHTML(fio, "", "params");
            return File.ReadAllText(path);
        }

        [Fact]
        public void PlacingTheElementAnswersTheHost()
        {
            OBJServicePhotogallery element = Host.Place();
            int w = 0, h = 0;
            // Separate variables are passed, so 250 by 250 is the element's own default and not
            // the 200 by 100 wrapper size.
            element.GetDefaultWH(ref w, ref h);
            Assert.Equal(new[] { 250, 250 }, new[] { w, h });
            Assert.Equal("Photo gallery", element.GetPresetName());
            Assert.Equal("ServicePhotogallery {", element.SetPageMarkerTag());
            Assert.Equal(65, element.m_bmpDraw.Width);
            Assert.NotNull(element.m_bmpThumbnail);
            Assert.Equal(0, element.WantLink());
            Assert.False(element.WantDefaultMouseEvents());
            Assert.True(element.WantDefaultVisualActions() && element.WantAdvancedVisualActions());
            // Every flag starts opposite to its expected value (proportional true, the others
            // false), so the assertion passes only if GetAnchorFlags writes all six.
            bool move = false, proportional = true, left = false, top = false, right = false, bottom = false;
            element.GetAnchorFlags(ref move, ref proportional, ref left, ref top, ref right, ref bottom);
            Assert.True(move && !proportional && left && top && right && bottom);
            Assert.Equal(0, element.m_objectwrp.floating);

            element.Destroy();
            // After Destroy the element's name is empty.
            Assert.Equal("", element.ObjectName);
        }

        [Fact]
        public void OnAMobileSiteTheElementFloatsAtFullWidth()
        {
            OBJServicePhotogallery element = Host.Place(mobile: true);
            Assert.Equal(1, element.m_objectwrp.floating);
            Assert.Equal(1, element.m_objectwrp.IsFullWidth);
            // Only the kernel's mobile flag differs from the first test's placement, where
            // floating is 0.
            Assert.Equal(new[] { 3, 3 }, new[] { element.m_objectwrp.margin_top, element.m_objectwrp.margin_bottom });
        }

        [Fact]
        public void ExportWritesTheRuleTheIframeOfTheAlbumAndTheRegistration()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = Gallery();
            // With the albums button hidden the iframe address gets albumsButtonVisible=0, and it
            // is the selected album's preview that is used, not the gallery's.
            element.CurrentPhotogallery.AlbumsButtonVisible = false;
            // The rule and the div both name the wrapper, gallery1, and the last line wraps the
            // base parameter in an LMDiv call.
            Assert.Equal("#gallery1 .photogallery-container{height: 100%; width: 100%; background: transparent;}\n"
                + "<div id='gallery1'><iframe src='http://gallery/preview/1/12?albumsButtonVisible=0' class='photogallery-container' frameborder='0' allowTransparency='true'></iframe></div>\n"
                + "LMObjects[objindex++] = LMDiv(params);\n", Export(element));

            // With no selected album the gallery's own preview is used with no query, and on a
            // mobile site the last line is the base parameter alone instead of an LMDiv call.
            element.CurrentPhotogallery.SelectedAlbum = null;
            element.CurrentPhotogallery.AlbumsButtonVisible = true;
            // The shared kernel's flag is turned on here; the next Host.Place sets it back to
            // false.
            Host.Kernel.jQueryMobileVersion = true;
            string mobile = Export(element);
            Assert.Contains("<iframe src='http://gallery/preview/1' ", mobile);
            Assert.EndsWith("</div>\nparams\n", mobile);
        }

        [Fact]
        public void ExportWithNoGalleryChosenGivesThePlaceholderImage()
        {
            OBJServicePhotogallery element = Host.Place();
            // With no gallery chosen the div holds the image path that GetBidonImagePathForHTML
            // returns.
            Assert.Contains("<div id='gallery1'><img src='images/bidon.png'/></div>", Export(element));
        }

        [Fact]
        public void CopyGivesTheCopyItsOwnGallery()
        {
            OBJServicePhotogallery source = Host.Place();
            source.CurrentPhotogallery = Gallery();
            OBJServicePhotogallery copy = Host.Place();
            copy.CopyFrom(source);
            // Renaming the copy's album and finding the source unchanged shows that CopyFrom gives
            // the copy its own gallery and album instead of sharing them.
            copy.CurrentPhotogallery.SelectedAlbum.name = "Renamed";
            Assert.Equal(1, copy.CurrentPhotogallery.id);
            Assert.Equal("Mountains", source.CurrentPhotogallery.SelectedAlbum.name);
        }

        [Fact]
        public void ThePropertyGridHidesLinkToolTipRollOverAndAction()
        {
            OBJServicePhotogallery element = Host.Place();
            object properties = element.GetPropertyClass();
            Assert.IsType<ServicePhotogalleryPropertyClass>(properties);
            // Only the properties the grid would show (Browsable yes) are listed, and none of the
            // four base-class properties may be among them.
            string[] shown = TypeDescriptor.GetProperties(properties, new[] { BrowsableAttribute.Yes }).Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
            Assert.Empty(shown.Intersect(new[] { "Link", "ToolTip", "RollOver", "Event_Action" }));
        }

        [Fact]
        public void ThePropertyBagSetsTheIdsAndANullAlbumIdClearsTheAlbum()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = Gallery();
            // PhotoGalleryId sets the gallery id and PhotoGalleryAlbumId the selected album's id;
            // a JSON null for the album id removes the selected album.
            element.ApplyPropertyBag("{\"PhotoGalleryId\": 7, \"PhotoGalleryAlbumId\": 15}");
            Assert.Equal(7, element.CurrentPhotogallery.id);
            Assert.Equal(15, element.CurrentPhotogallery.SelectedAlbum.id);

            element.ApplyPropertyBag("{\"PhotoGalleryId\": 8, \"PhotoGalleryAlbumId\": null}");
            Assert.Equal(8, element.CurrentPhotogallery.id);
            Assert.Null(element.CurrentPhotogallery.SelectedAlbum);
        }

        [Fact]
        public void APropertyBagWithoutTheGalleryIdKeepsTheIds()
        {
            OBJServicePhotogallery element = Host.Place();
            element.CurrentPhotogallery = Gallery();
            // Without PhotoGalleryId the album id is ignored as well: 15 is given and 12 is kept.
            element.ApplyPropertyBag("{\"PhotoGalleryAlbumId\": 15}");
            Assert.Equal(1, element.CurrentPhotogallery.id);
            Assert.Equal(12, element.CurrentPhotogallery.SelectedAlbum.id);
        }

        [Fact]
        public void TheTabStripIsTitledAndSetUp()
        {
            OBJServicePhotogallery element = Host.Place();
            // The options tab starts hidden and the actions tab visible, so each check sees a
            // value that the Set call changed.
            HostTab options = new HostTab(), actions = new HostTab { Visible = true }, position = new HostTab();
            element.SetTabOptions(options);
            element.SetTabActions(actions);
            element.SetTabPosition(position);
            Assert.True(options.Visible);
            Assert.Equal("Photo gallery", options.Title);
            Assert.False(actions.Visible);
            Assert.True(position.Visible);
            Assert.Equal(new[] { true, true, true, false, false, true, true, true, true }, position.PositionFlags);
        }
    }
}
