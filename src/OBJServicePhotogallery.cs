using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using KernelManageObject;
using LMHypKernelWrp10;
using KernFileIO;
using System.Drawing.Imaging;
using System.Resources;
using LMWebCreatorKernelRes10;
using System.Reflection;
using LMServicePhotogallery.Model;
using LMServicePhotogallery.WebService;
using System.Net;
using System.IO;
using System.ComponentModel;

namespace LMServicePhotogallery
{
    /// <summary>
    /// Design-time page object for a hosted photo gallery. The chosen gallery is kept in
    /// CurrentPhotogallery, and a preview snapshot is downloaded in the background into
    /// m_snapshot.
    /// </summary>
    public class OBJServicePhotogallery : CLMManageObject
    {
        //common object data
        private CLMKernel m_kernel;
        public ServicePhotogalleryPropertyClass m_netcomclass;
        public Bitmap m_bmpDraw;                //bitmap in form (draw in client)
        public Bitmap m_bmpThumbnail;           //bitmap in form (thumbnail in toolbox)
        public VBHelpers m_vbh = new VBHelpers(); //object for calling helper (vb library) functions

        //kernel communication
        private ResourceManager m_ResMan;

        //webservice stuff
        public List<Photogallery> m_photogalleriesItemsFromResponse;
        public Photogallery CurrentPhotogallery { get; set; }
        public PhotogalleryWebService WebService { get; private set; }
        public Bitmap m_snapshot = null;
        /// <summary>
        /// Held by Draw and DrawThumbnail while they use m_snapshot, and by the download while it
        /// replaces or disposes of it.
        /// </summary>
        private readonly object m_snapshotLock = new object();

        /// <summary>
        /// Set to true only after a download succeeds. It is cleared when a new download starts, so
        /// Draw pixelates the previous snapshot until the new one arrives.
        /// </summary>
        private bool m_snapshotIsReady = false;
        /// <summary>
        /// Set while a download runs. GetAnchorFlags reads it to hide the anchor hints during
        /// loading.
        /// </summary>
        private bool m_isLoadingSnapshot = false;
        BackgroundWorker bgWorkerGetSnapshot;

        public void InitializeContent()
        {

        }

        public override void Destroy()
        {
            base.Destroy();
            m_kernel = null;

            //inherited
            m_privateobjectwrp = null;
        }

        /// <summary>
        /// Resources, the kernel and the property class are set up first, because the web service
        /// and the images below depend on them.
        /// </summary>
        public override void Init(object objet)
        {
            //inherited
            m_ResMan = new ResourceManager("LMServicePhotogallery.strings", this.GetType().Assembly);
            m_privateobjectwrp = objet;
            m_kernel = (CLMKernel)m_objectwrp.GetKernel();

            //properties
            m_netcomclass = new ServicePhotogalleryPropertyClass(m_objectwrp, this);


            //webservice
            WebService = new PhotogalleryWebService(ref m_kernel);


            // DoWork runs on a worker thread. RunWorkerCompleted is raised after DoWork returns,
            // whatever the download's outcome.
            bgWorkerGetSnapshot = new BackgroundWorker();
            bgWorkerGetSnapshot.DoWork += bgWorkerGetSnapshot_DoWork;
            bgWorkerGetSnapshot.RunWorkerCompleted += bgWorkerGetSnapshot_RunWorkerCompleted;


            //create images
            m_bmpDraw = m_ResMan.GetObject("ImageDraw") as Bitmap;
            m_bmpThumbnail = m_ResMan.GetObject("ImageThumbnail") as Bitmap;
            // Magenta pixels in the toolbox image become transparent.
            m_bmpThumbnail.MakeTransparent(Color.Magenta);

            //actions
            SupportsApparition = true;

            //object locaization
            InitializeContent();

            // Mobile layouts place the object floating at full width, with a 3-pixel vertical
            // margin.
            if (m_kernel.isjQueryMobileVersion() == true)
            {
                m_objectwrp.floating = 1;
                m_objectwrp.IsFullWidth = 1;
                m_objectwrp.margin_top = 3; m_objectwrp.margin_bottom = 3; m_objectwrp.margin_left = 0; m_objectwrp.margin_right = 0;
            }
        }

        //read-only properties
        public override string ObjectName
        {
            get
            {
                return (m_objectwrp == null) ? "" : m_objectwrp.objectname;
            }
        }

        public CLMObject m_objectwrp
        {
            get
            {
                // Yields null when the wrapped object is not a CLMObject. ObjectName and
                // ReGenerate check for that case.
                return (m_privateobjectwrp as CLMObject);
            }
        }

        /// <summary>
        /// The saved form is a single line of JSON. Any read or parse failure reports false to the
        /// caller. On success, ReGenerate starts the preview download for the loaded choice.
        /// </summary>
        public override bool Load(KernFileIO.KernFileIO fio)
        {
            try
            {

                //text data
                string SingleLine = "";
                fio.LoadStringReadLine(ref SingleLine);

                this.CurrentPhotogallery = Newtonsoft.Json.JsonConvert.DeserializeObject<Photogallery>(SingleLine);

                ReGenerate();
            }
            catch
            {
                return false;
            }

            return true;
        }

        public override string SetPageMarkerTag()
        {
            return "ServicePhotogallery {";
        }

        /// <summary>
        /// When the page language differs from the language the stored route was built for, the
        /// route and albums are refreshed from the service's gallery with the same id. Any service
        /// error leaves the stored choice as it was, and saving still goes ahead. A null choice is
        /// written as the JSON literal null.
        /// </summary>
        public override bool Save(KernFileIO.KernFileIO fio)
        {

            try
            {
                // Update object with data from web service
                if (CurrentPhotogallery != null && this.WebService.GetPageLanguage() != CurrentPhotogallery.route.pageLang)
                {
                    foreach (Photogallery p in this.WebService.GetPhotogalleries())
                    {
                        if (p.id == CurrentPhotogallery.id)
                        {
                            CurrentPhotogallery.route = p.route;
                            CurrentPhotogallery.albums = p.albums;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }



            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(CurrentPhotogallery);
            fio.WriteString(jsonString);

            return true;
        }

        //pixelation filter that takes in a bitmap and creates a pixelation version. This is just a cool thing that I used to look at sample code, and thought I would share.
        private Bitmap PixelateImage(ref Bitmap originalBitmap)
        {
            Bitmap b = new Bitmap(originalBitmap);
            Graphics gfxMain = Graphics.FromImage(b);
            //counters
            int i, j;
            for (i = 0; i <= originalBitmap.Width - 1; i += 20)
            {
                for (j = 0; j <= originalBitmap.Height - 1; j += 10)
                {
                    //dimensions for the 'meta-pixel'.
                    int W = 20, H = 10;
                    //values for each part of the 'meta-pixel'.
                    int RValueAverage = 0;
                    int GValueAverage = 0;
                    int BValueAverage = 0;
                    int AValueAverage = 0;
                    Color MainTemp = default(Color);
                    //make sure there are enough pixels to create a 'meta-pixel'.
                    if (i < 0)
                    {
                        i = 0;
                    }
                    // Edge blocks shrink to fit inside the image. For example, with a width of 250
                    // and i = 240, W becomes 250 - 240 = 10.
                    if (i + W > originalBitmap.Width)
                    {
                        W = originalBitmap.Width - i;
                    }
                    // A block with no width or height ends the inner loop for this column.
                    if (W <= 0)
                    {
                        break;
                    }
                    //make sure there are enough pixels to create a 'meta-pixel'.
                    if (j < 0)
                    {
                        j = 0;
                    }
                    if (j + H > originalBitmap.Height)
                    {
                        H = originalBitmap.Height - j;
                    }
                    if (H <= 0)
                    {
                        break;
                    }
                    int k, L;
                    try
                    {
                        for (k = 0; k <= H - 1; k++)
                        {
                            for (L = 0; L <= W - 1; L++)
                            {
                                MainTemp = originalBitmap.GetPixel(i + L, j + k);
                                AValueAverage += MainTemp.A;
                                RValueAverage += MainTemp.R;
                                GValueAverage += MainTemp.G;
                                BValueAverage += MainTemp.B;
                            }
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                    // Each average is a sum of W*H channel values, each at most 255, divided by
                    // W*H. For example, 200 pixels of red 100 sum to 20000, which divides back to
                    // 100.
                    AValueAverage /= W * H;
                    RValueAverage /= W * H;
                    GValueAverage /= W * H;
                    BValueAverage /= W * H;
                    //just make sure that the values arent too saturated (like 255, 255, 298 or something whacked like that). just clipping off values that go out of bounds.
                    if (AValueAverage > 255)
                    {
                        AValueAverage = 255;
                    }
                    if (RValueAverage > 255)
                    {
                        RValueAverage = 255;
                    }
                    if (GValueAverage > 255)
                    {
                        GValueAverage = 255;
                    }
                    if (BValueAverage > 255)
                    {
                        BValueAverage = 255;
                    }
                    SolidBrush brsh = new SolidBrush(Color.FromArgb(AValueAverage, RValueAverage, GValueAverage, BValueAverage));
                    gfxMain.FillRectangle(brsh, i, j, W, H);
                    brsh.Dispose();
                }
            }
            gfxMain.Dispose();
            return b;
        }

        /// <summary>
        /// With no gallery chosen or no snapshot yet, a grey box with the centred placeholder image
        /// is drawn instead.
        /// </summary>
        public override void Draw(Graphics graf, int xi, int yi, int wi, int hi)
        {
            lock (m_snapshotLock)
            {
                if (CurrentPhotogallery != null && m_snapshot != null)
                {
                    if (m_snapshotIsReady == true)
                    {
                        graf.DrawImage(m_snapshot, xi, yi, wi, hi);
                    }
                    else
                    {
                        using (Bitmap pixelated = PixelateImage(ref m_snapshot))
                        {
                            graf.DrawImage(pixelated, xi, yi, wi, hi);
                        }
                    }
                }
                else
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, 200, 200, 200)))
                    {
                        graf.FillRectangle(brush, xi, yi, wi, hi);
                    }
                    graf.DrawRectangle(Pens.Black, xi, yi, wi - 1, hi - 1);
                    // Centring offset, rounded. For example, a width of 250 with a 65-pixel image
                    // gives (185 / 2.0) + 0.5 = 93.
                    int xo = Convert.ToInt32(((m_objectwrp.w - m_bmpDraw.Width) / 2.0) + 0.5);
                    int yo = Convert.ToInt32(((m_objectwrp.h - m_bmpDraw.Height) / 2.0) + 0.5);
                    graf.DrawImage(m_bmpDraw, xi + xo, yi + yo);
                }
            }
        }

        public override void DrawThumbnail(Graphics graf, int wi, int hi)
        {
            lock (m_snapshotLock)
            {
                if (m_snapshot != null)
                {
                    int l = 0, t = 0, w = 0, h = 0;
                    // Fits the snapshot into the thumbnail while keeping the object's proportions.
                    m_vbh.GetBestFitRect(m_objectwrp.w, m_objectwrp.h, wi, hi, out l, out t, out w, out h);
                    graf.DrawImage(m_snapshot, l, t, w, h);
                }
                else if (m_bmpThumbnail != null)
                {
                    graf.DrawImage(m_bmpThumbnail, 0, 0, wi, hi);
                }
            }
        }

        public string BuildCSSString(string strCSSObj)
        {
            //containers
            strCSSObj += "#" + ObjectName + " .photogallery-container{height: 100%; width: 100%; background: transparent;}";

            return strCSSObj;
        }
        public override bool ExportCSSObject(KernFileIO.KernFileIO fio, string strCSSObj, string strCSSFrame, string userid, int zindex, bool visible, int x, int y, int w, int h)
        {
            strCSSObj = BuildCSSString(strCSSObj);
            fio.WriteString(strCSSObj);


            return true;
        }

        /// <summary>
        /// The page object is looked up to read WebResLang. An album's preview route takes
        /// precedence over the gallery's own route.
        /// </summary>
        public string BuildHTMLString()
        {

            dynamic PageObject;
            m_kernel.GetObjectFromName(m_kernel.GetPageObjectName(), out PageObject);
            string webResLang = PageObject.WebResLang;
            string strTag = "<div id='" + ObjectName + "'>";

            if (CurrentPhotogallery != null)
            {
                string strSrc;
                if (CurrentPhotogallery.SelectedAlbum == null)
                {
                    strSrc = CurrentPhotogallery.route.preview;
                }
                else
                {
                    strSrc = CurrentPhotogallery.SelectedAlbum.route.preview;
                }

                if (!CurrentPhotogallery.AlbumsButtonVisible)
                {
                    // Added as the first query parameter of the preview URL. It hides the albums
                    // button in the embedded gallery.
                    strSrc += "?albumsButtonVisible=0";
                }
                strTag += "<iframe src='" + strSrc + "' class='photogallery-container' frameborder='0' allowTransparency='true'></iframe>";

            }
            else
            {
                string strPath = GetBidonImagePathForHTML();
                strTag += "<img src='" + strPath + "'/>";
            }

            strTag += "</div>";
            return strTag;
        }
        public override bool ExportHTMLLayoutObjectPre(KernFileIO.KernFileIO fio, string strFrameStart, string strFrameEnd, string alt, string userid, ref int tab)
        {
            fio.WriteString(BuildHTMLString());
            return true;
        }

        /// <summary>
        /// Mobile export writes the base parameters as they are. Otherwise they are wrapped in an
        /// LMDiv registration.
        /// </summary>
        public override bool ExportToDHTML(KernFileIO.KernFileIO fio, string userid, string strBaseParam)
        {
            if (m_kernel.isjQueryMobileVersion() == true)
            {
                fio.WriteString(strBaseParam);
            }
            else
            {
                fio.WriteString("LMObjects[objindex++] = LMDiv(" + strBaseParam + ");");
            }
            return true;
        }

        //'called by the object bar to get the object name (abriged) to show as default precaption
        public override string GetPresetName()
        {
            return m_ResMan.GetString("RES_ABRVNAME");
        }


        //called to export the property-form object (must inherit from CKIWIAddInServiceProperty)
        public override object GetPropertyClass()
        {
            return m_netcomclass;
        }

        //called to get the tab control to show in the properties form, when the user select the object. All object MUST respond with either windows forms tab element or WPF tab element.
        public override void ShowTabElement(TabPage tab)
        {
            // One tab control is created per dllname and cached. Later selections reuse it through
            // Reset instead of building a new one.
            TabServicePhotogallery tabobjelement = null;
            if (m_tabelems.ContainsKey(m_objectwrp.dllname) == false)
            {
                tabobjelement = new TabServicePhotogallery(this, m_objectwrp);
                tabobjelement.BackColor = Color.FromKnownColor(KnownColor.Control);
                tabobjelement.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
                tabobjelement.Dock = DockStyle.Fill;
                tabobjelement.Init();

                m_tabelems.Add(m_objectwrp.dllname, tabobjelement);
            }
            else
            {
                tabobjelement = (TabServicePhotogallery)m_tabelems[m_objectwrp.dllname];
                tabobjelement.Reset(this, m_objectwrp);
            }

            tab.Controls.Add(tabobjelement);
        }



        //called to set and object tab's title. The framework supports multiple tabs:
        //all tab containers are WFP tabcontrol, but each tab-page could be a windows form or a WPF
        public override void SetTabOptions(object tab)
        {
            ((dynamic)tab).Init(m_objectwrp, m_ResMan.GetString("RES_ABRVNAME"));
            ((dynamic)tab).Visible = true;
        }

        //called by the framework to copy m_objectwrp-specific data between two instances of the same object (used for copy/paste). This is called after the object has been initialized and receive
        //the source object to copy. Thisis object specific, and you may leave this empty if you have no such data. The object does not have to check if CopyFrom is being called "in-place" or
        //on "two separated instances" (f.ex. : Dim b As ObjectName = a) since this is checked by the framework.
        public override void CopyFrom(KernelManageObject.CLMManageObject obj)
        {
            // The JSON round trip gives the copy its own Photogallery graph, so later edits to one
            // instance leave the other unchanged.
            OBJServicePhotogallery casted = obj as OBJServicePhotogallery;
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(casted.CurrentPhotogallery);
            this.CurrentPhotogallery = Newtonsoft.Json.JsonConvert.DeserializeObject<Photogallery>(jsonString);
        }

        //called to get the default size of the object when created on a page.
        public override void GetDefaultWH(ref int w, ref int h)
        {
            if (m_kernel.isjQueryMobileVersion() == false)
            {
                w = 250;
                h = 250;
            }
            else
            {
                w = 250;
                h = 250;
            }
        }

        //called to get the link state of the object. (none, any, inhibit)
        public override int WantLink()
        {
            return 0;
        }

        //called to know if the object support the the default frameWork object events (cutomize state, double-click, shortcut menu)
        public override bool WantDefaultMouseEvents()
        {
            return false;
        }

        //called to know if the object support the default visual actions (select, move, size, cut, copy ...). Those are all disabled when the object is a pagemarker
        public override bool WantDefaultVisualActions()
        {
            return true;
        }

        //called to know if the object support default control bar actions (visible, position)
        public override bool WantDefaultControlBarActions()
        {
            return false;
        }

        //called to prepare the property tab strip according to the object
        public override void SetTabActions(object tab)
        {
            ((dynamic)tab).Visible = false;
        }

        //called to prepare the property tab strip according to the object position
        public override void SetTabPosition(object tab)
        {
            ((dynamic)tab).InitTP(m_objectwrp, true, true, true, false, false, true, true, true, true);
            ((dynamic)tab).Visible = true;
        }


        /// <summary>
        /// Every outcome ends with ReflectPropertyChange, so the editor redraws with either the new
        /// snapshot or the placeholder. A failure disposes of the previous snapshot, so Draw falls
        /// back to the placeholder.
        /// </summary>
        private void bgWorkerGetSnapshot_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                m_isLoadingSnapshot = true;
                m_snapshotIsReady = false;

                string url = getPhotogallerySnapshotUrl();

                using (WebClient wc = new WebClient())
                {
                    // The snapshot is requested at the object's current size.
                    ReplaceSnapshot((Bitmap)Image.FromStream(new MemoryStream(wc.DownloadData(url))));
                }
            }
            catch (Exception)
            {
                m_isLoadingSnapshot = false;
                ReplaceSnapshot(null);
            }

            try
            {
                m_kernel.ReflectPropertyChange(m_objectwrp.objectname);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disposes of the previous snapshot and puts the given one, or none, in its place, while
        /// Draw is not using it.
        /// </summary>
        private void ReplaceSnapshot(Bitmap snapshot)
        {
            lock (m_snapshotLock)
            {
                if (m_snapshot != null)
                {
                    m_snapshot.Dispose();
                }
                m_snapshot = snapshot;
                m_snapshotIsReady = snapshot != null;
            }
        }

        private void bgWorkerGetSnapshot_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                m_isLoadingSnapshot = false;
                m_kernel.ReflectSizeChange(m_objectwrp.objectname);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Throws when no gallery is chosen. DoWork catches this and clears the snapshot. An
        /// album's image route takes precedence over the gallery's.
        /// </summary>
        private string getPhotogallerySnapshotUrl()
        {

            string imagepath;

            if (CurrentPhotogallery == null)
            {
                throw new System.Exception("CurrentPhotogallery is null");
            }

            if (CurrentPhotogallery.SelectedAlbum == null)
            {
                imagepath = CurrentPhotogallery.route.image;
            }
            else
            {
                imagepath = CurrentPhotogallery.SelectedAlbum.route.image;
            }

            // For example, a 250x250 object with the albums button visible gives
            // "<image>?width=250px&height=250px&quality=0&albumsButtonVisible=1".
            string snapshotRoute = "{0}?width={1}px&height={2}px&quality=0&albumsButtonVisible={3}";
            return string.Format(snapshotRoute, imagepath, m_objectwrp.w, m_objectwrp.h, Convert.ToInt32(CurrentPhotogallery.AlbumsButtonVisible));
        }




        /// <summary>
        /// Without a chosen gallery, the service's default edit route is returned. Otherwise the
        /// edit route of the album or gallery gets the access token and then the locale.
        /// </summary>
        public string getInstancesEditURL()
        {
            if (CurrentPhotogallery == null)
            {
                return this.WebService.GetDefaultEditRoute();
            }
            Route route;

            if (CurrentPhotogallery.SelectedAlbum == null)
            {
                route = CurrentPhotogallery.route;
            }
            else
            {
                route = CurrentPhotogallery.SelectedAlbum.route;
            }
            return this.WebService.InjectLocale(this.WebService.InjectAccessToken(route.edit));

        }
        /// <summary>
        /// Does nothing before Init has set up the kernel and wrapper. A request made while a
        /// download is still running is dropped rather than queued.
        /// </summary>
        public override void ReGenerate()
        {

            if (m_kernel == null || m_objectwrp == null)
            {
                return;
            }

            if (!bgWorkerGetSnapshot.IsBusy)
            {
                bgWorkerGetSnapshot.RunWorkerAsync();
            }

            return;
        }

        //called to get an anchor flags state. Specify for each anchor if you want to receive a little hint alerting the user
        //to use an reformating snap point overlay hooking this anchors to the side of the frame they are closed to.
        public override void GetAnchorFlags(ref bool bMove, ref bool bForceProportional, ref bool bLeft, ref bool bTop, ref bool bRight, ref bool bBottom)
        {
            bMove = true;
            bForceProportional = false;
            // Anchor hints are hidden while a snapshot is loading.
            bLeft = m_isLoadingSnapshot == false;
            bTop = m_isLoadingSnapshot == false;
            bRight = m_isLoadingSnapshot == false;
            bBottom = m_isLoadingSnapshot == false;
        }

        public override bool WantAdvancedVisualActions()
        {
            return true;
        }

        /// <summary>
        /// Copies the gallery and album ids from the property bag. A missing album id clears the
        /// selected album. Any exception, including one from a missing gallery or album, keeps the
        /// values assigned before it.
        /// </summary>
        protected override void ApplyPropertyBagToObject(ref LitJson.JsonData jsonDataContent)
        {
            base.ApplyPropertyBagToObject(ref jsonDataContent);


            try
            {
                if (jsonDataContent["PhotoGalleryId"] != null)
                {
                    CurrentPhotogallery.id = Convert.ToInt32(jsonDataContent["PhotoGalleryId"].ToString());
                }

                if (jsonDataContent["PhotoGalleryAlbumId"] != null)
                {
                    CurrentPhotogallery.SelectedAlbum.id = Convert.ToInt32(jsonDataContent["PhotoGalleryAlbumId"].ToString());
                }
                else
                {
                    CurrentPhotogallery.SelectedAlbum = null;
                }

            }
            catch (Exception)
            {

            }
        }

    }
}
