/*
 * Property object for a photogallery service element. The constructor hands the kernel object to
 * the base class through SetObjectBase and keeps the manager object as OBJServicePhotogallery; the
 * cast throws InvalidCastException if it is another type. Link, ToolTip, RollOver and Event_Action
 * are re-declared with new, getter only and Browsable(false), so a property grid hides them while
 * code can still read the base values.
 */
using LMHypKernelWrp10;
using KernelManageObject;
using LMWebCreatorKernelRes10;

namespace LMServicePhotogallery
{
    public class ServicePhotogalleryPropertyClass : ClassBasePropertiesObject
    {
        OBJServicePhotogallery m_obj = null;

        public ServicePhotogalleryPropertyClass(CLMObject objet, CLMManageObject manobjet)
        {
            object obj = objet;
            // SetObjectBase takes the object by ref, so the value is passed through a local.
            SetObjectBase(ref obj);
            m_obj = (OBJServicePhotogallery)manobjet;

        }

        [System.ComponentModel.Browsable(false)]
        public new LMWebCreatorKernelRes10.CLink Link
        {
            get
            {
                return base.Link;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public new string ToolTip
        {
            get
            {
                return base.ToolTip;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public new string RollOver
        {
            get
            {
                return base.RollOver;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public new string Event_Action
        {
            get
            {
                return base.Event_Action;
            }
        }
    }
}
