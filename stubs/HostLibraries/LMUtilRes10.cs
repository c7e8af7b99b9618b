// Stands in for the host program's library LMUtilRes10: the separator line of the property tabs.
using System.Windows.Forms;

namespace LMUtilRes10
{
    public class LMShadowLine : Control
    {
    }
}
