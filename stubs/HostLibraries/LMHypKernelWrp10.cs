// Stands in for the host program's library LMHypKernelWrp10: the kernel and the wrapper of a
// page element, plain, keeping the values that the host and the element give them.
using System;
using System.Collections.Generic;

namespace LMHypKernelWrp10
{
    public class CLMObject
    {
        public string objectname;
        public string dllname;
        public int w, h, floating, IsFullWidth, margin_top, margin_bottom, margin_left, margin_right;
        private CLMKernel m_kernel;

        public CLMObject(CLMKernel kernel)
        {
            m_kernel = kernel;
        }

        public object GetKernel()
        {
            return m_kernel;
        }

        public void GetKernel(out object kernel)
        {
            kernel = m_kernel;
        }
    }

    public class CLMPageObject
    {
        public string WebResLang = "en";
    }

    public class CLMKernel
    {
        public bool jQueryMobileVersion;
        public string ApplicationLanguage = "en-US";
        public CLMPageObject PageObject = new CLMPageObject();
        public List<object> UndoSteps = new List<object>();

        // Raised when an element asks the host to redraw it.
        public event Action<string> PropertyChanged;
        public event Action<string> SizeChanged;

        public bool isjQueryMobileVersion()
        {
            return jQueryMobileVersion;
        }

        public void ReflectPropertyChange(string objectname)
        {
            if (PropertyChanged != null) PropertyChanged(objectname);
        }

        public void ReflectSizeChange(string objectname)
        {
            if (SizeChanged != null) SizeChanged(objectname);
        }

        public string GetPageObjectName()
        {
            return "page";
        }

        public void GetObjectFromName(string name, out object obj)
        {
            obj = name == GetPageObjectName() ? PageObject : null;
        }

        public void GetAppliactionLanguage(out string lang)
        {
            lang = ApplicationLanguage;
        }

        public void PushUndoModifyObject(ref object obj, bool group)
        {
            UndoSteps.Add(obj);
        }
    }
}
