// Stands in for the host program's library LMWebCreatorKernelRes10: the base of the property
// classes, the name panel, the web services browser window and the helpers that elements call.
using System;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace LMWebCreatorKernelRes10
{
    public class CLink
    {
    }

    public class ClassBasePropertiesObject
    {
        protected object m_objectbase;

        public void SetObjectBase(ref object obj)
        {
            m_objectbase = obj;
        }

        public CLink Link { get; set; }
        public string ToolTip { get; set; }
        public string RollOver { get; set; }
        public string Event_Action { get; set; }
    }

    public class UCManageNameAndAlt : UserControl
    {
    }

    // The host shows the service's pages in a browser; this plain window shows the address.
    public class FormWebServicesBrowser : Form
    {
        public FormWebServicesBrowser(string url)
        {
            Text = url;
            Controls.Add(new Label { Text = url, Dock = DockStyle.Fill });
        }
    }

    public class VBHelpers
    {
        // The largest rectangle with the source's proportions, centred in the target.
        public void GetBestFitRect(int sw, int sh, int tw, int th, out int l, out int t, out int w, out int h)
        {
            double scale = Math.Min((double)tw / sw, (double)th / sh);
            w = (int)(sw * scale);
            h = (int)(sh * scale);
            l = (tw - w) / 2;
            t = (th - h) / 2;
        }
    }

    public static class WebRequestHelper
    {
        // The body of a GET, or an empty string when the request fails.
        public static string GetRequest(string url)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    return wc.DownloadString(url);
                }
            }
            catch (WebException)
            {
                return "";
            }
        }
    }
}
