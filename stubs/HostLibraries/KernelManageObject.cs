// Stands in for the host program's library KernelManageObject: the base class of a page element,
// with the members that the host calls on it.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace KernelManageObject
{
    public abstract class CLMManageObject
    {
        // The property tabs, kept by dllname across elements.
        protected static Dictionary<string, object> m_tabelems = new Dictionary<string, object>();
        public object m_privateobjectwrp;
        public bool SupportsApparition;

        public virtual void Destroy()
        {
        }

        public string GetBidonImagePathForHTML()
        {
            return "images/bidon.png";
        }

        // The host's way in: the property bag arrives as JSON text.
        public void ApplyPropertyBag(string json)
        {
            LitJson.JsonData data = LitJson.JsonMapper.ToObject(json);
            ApplyPropertyBagToObject(ref data);
        }

        protected virtual void ApplyPropertyBagToObject(ref LitJson.JsonData jsonDataContent)
        {
        }

        public abstract string ObjectName { get; }
        public abstract void Init(object objet);
        public abstract bool Load(KernFileIO.KernFileIO fio);
        public abstract bool Save(KernFileIO.KernFileIO fio);
        public abstract string SetPageMarkerTag();
        public abstract void Draw(Graphics graf, int xi, int yi, int wi, int hi);
        public abstract void DrawThumbnail(Graphics graf, int wi, int hi);
        public abstract bool ExportCSSObject(KernFileIO.KernFileIO fio, string strCSSObj, string strCSSFrame, string userid, int zindex, bool visible, int x, int y, int w, int h);
        public abstract bool ExportHTMLLayoutObjectPre(KernFileIO.KernFileIO fio, string strFrameStart, string strFrameEnd, string alt, string userid, ref int tab);
        public abstract bool ExportToDHTML(KernFileIO.KernFileIO fio, string userid, string strBaseParam);
        public abstract string GetPresetName();
        public abstract object GetPropertyClass();
        public abstract void ShowTabElement(TabPage tab);
        public abstract void SetTabOptions(object tab);
        public abstract void SetTabActions(object tab);
        public abstract void SetTabPosition(object tab);
        public abstract void CopyFrom(CLMManageObject obj);
        public abstract void GetDefaultWH(ref int w, ref int h);
        public abstract int WantLink();
        public abstract bool WantDefaultMouseEvents();
        public abstract bool WantDefaultVisualActions();
        public abstract bool WantDefaultControlBarActions();
        public abstract bool WantAdvancedVisualActions();
        public abstract void ReGenerate();
        public abstract void GetAnchorFlags(ref bool bMove, ref bool bForceProportional, ref bool bLeft, ref bool bTop, ref bool bRight, ref bool bBottom);
    }
}
