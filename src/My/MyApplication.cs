/*
 * Empty subclass of ApplicationBase, created lazily by MyProject.Application.
 */
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;

namespace LMServicePhotogallery.My {
    internal class MyApplication : ApplicationBase {
    }
}
