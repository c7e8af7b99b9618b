/*
 * Settings tab of a photogallery element, where the user picks a gallery and one of its albums
 * from the web service and sets whether the albums button shows. The gallery list is fetched on a
 * BackgroundWorker, and the completed handler stores it in
 * m_obj.m_photogalleriesItemsFromResponse, so a later Init refills the combos from that cache
 * without a request. Two flags gate the change handlers so that programmatic refills neither push
 * undo steps nor regenerate: m_blnInitDone, set once Init has filled the tab, and
 * m_instancesListIsReady, cleared while a fetch or refill runs. A user change writes its choice to
 * m_obj.CurrentPhotogallery and calls ReGenerate. The gallery and album handlers also push an undo
 * step first. The tab stays empty until Init or Reset is called after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Resources;

using LMWebCreatorKernelRes10;
using LMServicePhotogallery.ViewModel;
using LMHypKernelWrp10;
using LMServicePhotogallery.WebService;
using LMServicePhotogallery.Model;

namespace LMServicePhotogallery
{
    public partial class TabServicePhotogallery : UserControl
    {

		/* ----------------------------
		 *          V A R S
		 * ----------------------------
		 */
        public CLMObject m_objwrp = null;
        public OBJServicePhotogallery m_obj = null;
        public CLMKernel m_kernel = null;

        //Language du produit courant
        public string lang = null;
        public string slang = null;

        /// <summary>
        /// Reset clears this flag before refilling, so the combo events raised by the refill are
        /// ignored.
        /// </summary>
        private bool m_blnInitDone = false;
        /// <summary>
        /// Cleared when a fetch starts. It is set true again only by the completed handler and at
        /// the end of the gallery handler.
        /// </summary>
        private bool m_instancesListIsReady = false;

        internal Panel PanelTop;
        internal Panel PanelName;
        internal UCManageNameAndAlt UcManageNameAndAlt1;
        private ResourceManager ResMan;
        private ComboBox cbxPhotogalleries;
        private Button btnLoadPhotogalleries;
        private Button btnManage;
        private System.ComponentModel.BackgroundWorker bgWorkerGetInstances;
        private Label label1;
        private Label label2;
        private ComboBox cbxAlbums;
        private Label label3;
        private CheckBox AlbumButtonVisibleCheckBox;
        internal LMUtilRes10.LMShadowLine LmShadowLine1;
        private FormWebServicesBrowser _m_formWebServicesBrowser;
        /// <summary>
        /// Moves the FormClosed subscription to the new form and drops it from the old one. Closing
        /// the manage browser therefore always triggers one reload of the gallery list.
        /// </summary>
        private FormWebServicesBrowser m_formWebServicesBrowser
        {
            get
            {
                return _m_formWebServicesBrowser;
            }
            set
            {
                if (_m_formWebServicesBrowser != null)
                {
                    _m_formWebServicesBrowser.FormClosed -= FormWebServicesBrowser_FormClosed;
                }
                _m_formWebServicesBrowser = value;
                if (_m_formWebServicesBrowser != null)
                {
                    _m_formWebServicesBrowser.FormClosed += FormWebServicesBrowser_FormClosed;
                }
            }
        }

        public TabServicePhotogallery(OBJServicePhotogallery objmanage, CLMObject obj)
        {
            m_obj = objmanage;
            m_objwrp = obj;

            //Récupération du kernel
            //--------------------------------
            object refKernelWrp = m_kernel;
            m_objwrp.GetKernel(out refKernelWrp);
            m_kernel = (CLMKernel)refKernelWrp;

            //Récupération de la langue du produit courant
            string langproduct = null;
            // Expects a culture such as "fr-FR", which gives lang "fr" and slang "FR". A value
            // with no hyphen has no index 1, and reading it throws.
            m_kernel.GetAppliactionLanguage(out langproduct);
            string[] vectlang = langproduct.Split('-');
            lang = vectlang[0];
            slang = vectlang[1];

            ResMan = new ResourceManager("LMServicePhotogallery.strings", this.GetType().Assembly);

            // Created before Init can call IsBusy or RunWorkerAsync on it.
            this.bgWorkerGetInstances = new System.ComponentModel.BackgroundWorker();
            this.bgWorkerGetInstances.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorkerGetInstances_DoWork);
            this.bgWorkerGetInstances.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorkerGetInstances_RunWorkerCompleted);
            InitializeComponent();

            // The name and alt editor is shown only for the jQuery Mobile version.
            if (!m_kernel.isjQueryMobileVersion())
            {
                PanelName.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabServicePhotogallery));
            this.PanelTop = new System.Windows.Forms.Panel();
            this.AlbumButtonVisibleCheckBox = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbxAlbums = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnManage = new System.Windows.Forms.Button();
            this.cbxPhotogalleries = new System.Windows.Forms.ComboBox();
            this.btnLoadPhotogalleries = new System.Windows.Forms.Button();
            this.PanelName = new System.Windows.Forms.Panel();
            this.UcManageNameAndAlt1 = new LMWebCreatorKernelRes10.UCManageNameAndAlt();
            this.LmShadowLine1 = new LMUtilRes10.LMShadowLine();
            this.PanelTop.SuspendLayout();
            this.PanelName.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelTop
            // 
            resources.ApplyResources(this.PanelTop, "PanelTop");
            this.PanelTop.Controls.Add(this.LmShadowLine1);
            this.PanelTop.Controls.Add(this.AlbumButtonVisibleCheckBox);
            this.PanelTop.Controls.Add(this.label3);
            this.PanelTop.Controls.Add(this.cbxAlbums);
            this.PanelTop.Controls.Add(this.label2);
            this.PanelTop.Controls.Add(this.label1);
            this.PanelTop.Controls.Add(this.btnManage);
            this.PanelTop.Controls.Add(this.cbxPhotogalleries);
            this.PanelTop.Controls.Add(this.btnLoadPhotogalleries);
            this.PanelTop.Name = "PanelTop";
            // 
            // AlbumButtonVisibleCheckBox
            // 
            resources.ApplyResources(this.AlbumButtonVisibleCheckBox, "AlbumButtonVisibleCheckBox");
            this.AlbumButtonVisibleCheckBox.Name = "AlbumButtonVisibleCheckBox";
            this.AlbumButtonVisibleCheckBox.UseVisualStyleBackColor = true;
            this.AlbumButtonVisibleCheckBox.CheckedChanged += new System.EventHandler(this.AlbumButtonVisibleCheckBox_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cbxAlbums
            // 
            resources.ApplyResources(this.cbxAlbums, "cbxAlbums");
            this.cbxAlbums.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxAlbums.FormattingEnabled = true;
            this.cbxAlbums.Name = "cbxAlbums";
            this.cbxAlbums.SelectedIndexChanged += new System.EventHandler(this.cbxAlbums_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnManage
            // 
            resources.ApplyResources(this.btnManage, "btnManage");
            this.btnManage.Name = "btnManage";
            this.btnManage.UseVisualStyleBackColor = true;
            this.btnManage.Click += new System.EventHandler(this.btnManage_Click);
            // 
            // cbxPhotogalleries
            // 
            resources.ApplyResources(this.cbxPhotogalleries, "cbxPhotogalleries");
            this.cbxPhotogalleries.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPhotogalleries.FormattingEnabled = true;
            this.cbxPhotogalleries.Name = "cbxPhotogalleries";
            this.cbxPhotogalleries.SelectedIndexChanged += new System.EventHandler(this.cbxPhotogalleries_SelectedIndexChanged);
            // 
            // btnLoadPhotogalleries
            // 
            resources.ApplyResources(this.btnLoadPhotogalleries, "btnLoadPhotogalleries");
            this.btnLoadPhotogalleries.Name = "btnLoadPhotogalleries";
            this.btnLoadPhotogalleries.UseVisualStyleBackColor = true;
            this.btnLoadPhotogalleries.Click += new System.EventHandler(this.btnLoadPhotogalleries_Click);
            // 
            // PanelName
            // 
            resources.ApplyResources(this.PanelName, "PanelName");
            this.PanelName.Controls.Add(this.UcManageNameAndAlt1);
            this.PanelName.Name = "PanelName";
            // 
            // ucManageNameAndAlt
            // 
            resources.ApplyResources(this.UcManageNameAndAlt1, "UcManageNameAndAlt1");
            this.UcManageNameAndAlt1.Name = "UcManageNameAndAlt1";
            // 
            // LmShadowLine1
            // 
            resources.ApplyResources(this.LmShadowLine1, "LmShadowLine1");
            this.LmShadowLine1.Name = "LmShadowLine1";
            // 
            // TabServicePhotogallery
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.PanelTop);
            this.Controls.Add(this.PanelName);
            this.Name = "TabServicePhotogallery";
            this.PanelTop.ResumeLayout(false);
            this.PanelTop.PerformLayout();
            this.PanelName.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Points the tab at another element and its wrapper, then refills it as Init does.
        /// </summary>
        public void Reset(OBJServicePhotogallery objmanage, CLMObject obj)
        {
            m_blnInitDone = false;

            m_obj = objmanage;
            m_objwrp = obj;

            Init();
        }

        /// <summary>
        /// The flag is set only after filling, so selection events raised while filling leave the
        /// element untouched.
        /// </summary>
        public void Init()
        {
            FillServicePhotogalleryTab();
            m_blnInitDone = true;
        }

        /// <summary>
        /// A cached list fills the combos at once. Otherwise a fetch starts, unless one is already
        /// running, and the completed handler fills the tab. The access token is checked on the UI
        /// thread before the worker starts.
        /// </summary>
        private void FillServicePhotogalleryTab()
        {
            if (m_obj.m_photogalleriesItemsFromResponse != null)
            {
                fillCbxPhotogalleries(m_obj.m_photogalleriesItemsFromResponse);
                fillCbxAlbums();
                UpdateAlbumsButtonCheckbox();
            }
            else if (!bgWorkerGetInstances.IsBusy)
            {
                m_obj.WebService.CheckAccessToken();
                bgWorkerGetInstances.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Must run after fillCbxPhotogalleries, which puts at least the placeholder into the
        /// gallery combo. The placeholder (ID &lt;= 0) gives an empty album list.
        /// </summary>
        private void fillCbxAlbums()
        {
            var selectedPhotogallery = cbxPhotogalleries.SelectedItem as PhotogalleryViewModel;
            var photogallery = selectedPhotogallery.ID <= 0 ? null : selectedPhotogallery.GetModel();

            var albums = new List<AlbumViewModel>();
            int selectedIndex = 0;

            if (photogallery != null)
            {
                for(int i = 0; i < photogallery.albums.Count; i++)
                {
                    albums.Add(new AlbumViewModel(photogallery.albums[i]));

                    // The album explicitly chosen wins, otherwise the default one. Example: albums
                    // 4, 7 and 9 with no chosen album and default 7 give index 1. If nothing
                    // matches, index 0 is kept.
                    if ((photogallery.SelectedAlbum == null && photogallery.defaultAlbumId == photogallery.albums[i].id) ||
                        (photogallery.SelectedAlbum != null && photogallery.SelectedAlbum.id == photogallery.albums[i].id))
                    {
                        selectedIndex = i;
                    }
                }
            }

            cbxAlbums.DataSource = albums;
            cbxAlbums.DisplayMember = "Name";
            cbxAlbums.ValueMember = "Id";

            // Setting SelectedIndex 0 on an empty list would throw, so it is skipped.
            if (albums.Any())
            {
                cbxAlbums.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Index 0 is a placeholder with id -1 and an empty name that stands for no gallery, so
        /// real galleries shift by one. Example: the current gallery id 12 at photogalleries[2]
        /// gives selectedIndex 3. With no current gallery, the placeholder is selected.
        /// </summary>
        private void fillCbxPhotogalleries(List<Photogallery> photogalleries)
        {
            var photogalleriesVM = new List<PhotogalleryViewModel>();
            int selectedIndex = 0;

            photogalleriesVM.Add(new PhotogalleryViewModel(new Photogallery() { id = -1, name = "" }));
            for (int i = 0; i <= photogalleries.Count - 1; i++)
            {
                var photogallery = photogalleries[i];
                if(m_obj.CurrentPhotogallery != null && photogallery.id == m_obj.CurrentPhotogallery.id)
                {
                    // The fresh list item inherits the album chosen on the current gallery, so the
                    // album preselection survives a reload.
                    photogallery.SelectedAlbum = m_obj.CurrentPhotogallery.SelectedAlbum;
                }

                photogalleriesVM.Add(new PhotogalleryViewModel(photogallery));
                if (m_obj.CurrentPhotogallery != null && m_obj.CurrentPhotogallery.id == photogalleries[i].id)
                {
                    selectedIndex = i + 1;
                }
            }

            cbxPhotogalleries.DataSource = photogalleriesVM;
            cbxPhotogalleries.DisplayMember = "Name";
            cbxPhotogalleries.ValueMember = "Id";
            cbxPhotogalleries.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Reloads the gallery list. Clicks made while a fetch is running are ignored.
        /// </summary>
        private void btnLoadPhotogalleries_Click(object sender, System.EventArgs e)
        {
            if (!bgWorkerGetInstances.IsBusy)
            {
                m_obj.WebService.CheckAccessToken();
                bgWorkerGetInstances.RunWorkerAsync();
            }
        }

        private void cbxPhotogalleries_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_blnInitDone && m_instancesListIsReady)
            {
                // Albums are refilled before the current gallery changes, so their preselection
                // reads the new gallery's model. The events that this handler's own refills raise
                // are ignored: the album list's would push an undo step and give the previous
                // gallery this one's album, and the albums button box's would overwrite this
                // gallery's saved setting.
                m_instancesListIsReady = false;
                fillCbxAlbums();

                object refWrp = m_objwrp;
                m_kernel.PushUndoModifyObject(ref refWrp, false);

                var photogallery = cbxPhotogalleries.SelectedItem as PhotogalleryViewModel;
                // The placeholder clears the current gallery. Otherwise the list item's model
                // itself becomes current.
                m_obj.CurrentPhotogallery = photogallery.ID <= 0 ? null : photogallery.GetModel();
                m_obj.ReGenerate();
                UpdateAlbumsButtonCheckbox();
                m_instancesListIsReady = true;
            }
        }

        /// <summary>
        /// Ignored while no gallery is current, for example with the placeholder selected.
        /// </summary>
        private void cbxAlbums_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_blnInitDone && m_instancesListIsReady && m_obj.CurrentPhotogallery != null)
            {
                object refWrp = m_objwrp;
                m_kernel.PushUndoModifyObject(ref refWrp, false);

                var selectedAlbum = cbxAlbums.SelectedItem as AlbumViewModel;
                var selectedPhotogallery = cbxPhotogalleries.SelectedItem as PhotogalleryViewModel;

                // Choosing the default album stores null, so the selection follows the service's
                // default. Example: default 7; picking 7 stores null, and picking 9 stores album
                // 9.
                m_obj.CurrentPhotogallery.SelectedAlbum = selectedAlbum.ID == m_obj.CurrentPhotogallery.defaultAlbumId ? null : selectedAlbum.GetModel();

                // After a reload, CurrentPhotogallery is the older object updated in place and not
                // the list item. The list item is updated too, so switching away and back restores
                // this album.
                if (selectedPhotogallery != null)
                {
                    selectedPhotogallery.GetModel().SelectedAlbum = m_obj.CurrentPhotogallery.SelectedAlbum;
                }

                m_obj.ReGenerate();
            }
        }

        private void btnManage_Click(object sender, EventArgs e)
        {
            // Opens the service's edit page. Dispose follows ShowDialog because a form shown
            // modally is not disposed when it closes, and its FormClosed handler has already
            // started a reload.
            m_formWebServicesBrowser = new FormWebServicesBrowser(m_obj.getInstancesEditURL());
            m_formWebServicesBrowser.ShowDialog();
            m_formWebServicesBrowser.Dispose();
        }

        private void FormWebServicesBrowser_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!bgWorkerGetInstances.IsBusy)
            {
                m_obj.WebService.CheckAccessToken();
                bgWorkerGetInstances.RunWorkerAsync();
            }
        }

        private void bgWorkerGetInstances_DoWork(System.Object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Runs on the worker thread and blocks user-driven handlers until the completed
                // handler runs.
                m_instancesListIsReady = false;
                // A failure is handed to the completed handler, which shows it and leaves the tab
                // as it was.
                e.Result = m_obj.WebService.GetPhotogalleries();
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }

        private void bgWorkerGetInstances_RunWorkerCompleted(System.Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A null result keeps the current combos, and an exception is shown as a message
                // box.
                if (e.Result == null || e.Result is Exception)
                {
                    // The list already in the combos stays selectable.
                    m_instancesListIsReady = true;
                    if (e.Result != null)
                    {
                        MessageBox.Show(((Exception)e.Result).Message);
                    }
                    return;
                }
                m_obj.m_photogalleriesItemsFromResponse = e.Result as List<Photogallery>;
                foreach (Photogallery photogallery in m_obj.m_photogalleriesItemsFromResponse)
                {
                    // The current gallery is refreshed in place by id, which keeps its
                    // SelectedAlbum and AlbumsButtonVisible.
                    if (m_obj.CurrentPhotogallery != null && photogallery.id == m_obj.CurrentPhotogallery.id)
                    {
                        // Important to update the current photogallery, if the name is changed
                        m_obj.CurrentPhotogallery.name = photogallery.name;
                        m_obj.CurrentPhotogallery.defaultAlbumId = photogallery.defaultAlbumId;
                        m_obj.CurrentPhotogallery.albums = photogallery.albums;
                        m_obj.CurrentPhotogallery.route = photogallery.route;
                    }
                }

                fillCbxPhotogalleries(m_obj.m_photogalleriesItemsFromResponse);
                fillCbxAlbums();
                UpdateAlbumsButtonCheckbox();
                // Set only after the refills, so their events do nothing. ReGenerate then runs
                // once with the refreshed data.
                m_instancesListIsReady = true;
                m_obj.ReGenerate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The box is enabled only when the current gallery has more than one album. Example: with
        /// a single album it is disabled and unchecked, and the saved AlbumsButtonVisible value is
        /// left as it is.
        /// </summary>
        private void UpdateAlbumsButtonCheckbox()
        {
            this.AlbumButtonVisibleCheckBox.Enabled = false;
            this.AlbumButtonVisibleCheckBox.Checked = false;

            if (m_obj.CurrentPhotogallery != null)
            {
                this.AlbumButtonVisibleCheckBox.Enabled = m_obj.CurrentPhotogallery.albums.Count > 1;
                if (this.AlbumButtonVisibleCheckBox.Enabled)
                {
                    this.AlbumButtonVisibleCheckBox.Checked = m_obj.CurrentPhotogallery.AlbumsButtonVisible;                    
                }
            }
        }

        /// <summary>
        /// Writes the box back to the current gallery. Unlike the combo handlers, it pushes no undo
        /// step.
        /// </summary>
        private void AlbumButtonVisibleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_blnInitDone && m_instancesListIsReady)
            {
                if (m_obj.CurrentPhotogallery != null)
                {
                    m_obj.CurrentPhotogallery.AlbumsButtonVisible = this.AlbumButtonVisibleCheckBox.Checked;
                    m_obj.ReGenerate();
                }
            }
        }
    }
}
