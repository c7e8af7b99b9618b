/*
 * Empty subclass of Computer, created lazily by MyProject.Computer.
 */
using Microsoft.VisualBasic.Devices;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Windows.Forms;

namespace LMServicePhotogallery.My {
    internal class MyComputer : Computer {
    }
}
