/*
 * Gives the tests one shared kernel and a running service replacement. The static constructor
 * picks a free loopback port, starts the server there and points PHOTOGALLERY_SERVICE_URL at it,
 * so the server is up before any test places an element. Place resets the kernel's mobile flag,
 * page language and undo list, then initialises a new element on a 200 by 100 wrapper named
 * gallery1. WaitFor pumps Windows messages until a condition holds, and parallel tests are turned
 * off because all of them share the kernel.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using LMHypKernelWrp10;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LMServicePhotogallery.Tests
{
    // Plays the host's part for the tests: one kernel, as the host has, and the service
    // replacement started on a free port.
    public static class Host
    {
        public static readonly CLMKernel Kernel = new CLMKernel();

        static Host()
        {
            // Binding port 0 lets the system choose a free port; the probe is stopped at once so
            // that the server can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            PhotogalleryServer.Program.Start(port);
            // ServiceAddress reads this variable on every call, so each element placed after this
            // line talks to the server started here.
            Environment.SetEnvironmentVariable("PHOTOGALLERY_SERVICE_URL", "http://127.0.0.1:" + port + "/");
        }

        public static OBJServicePhotogallery Place(bool mobile = false)
        {
            Kernel.jQueryMobileVersion = mobile;
            Kernel.PageObject.WebResLang = "en";
            Kernel.UndoSteps.Clear();
            CLMObject wrapper = new CLMObject(Kernel) { objectname = "gallery1", dllname = "LMServicePhotogallery", w = 200, h = 100 };
            OBJServicePhotogallery element = new OBJServicePhotogallery();
            element.Init(wrapper);
            return element;
        }

        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.ElapsedMilliseconds < 10000, "timed out");
                // DoEvents lets posted work such as BeginInvoke calls run between checks; after 10
                // seconds the assertion fails the test.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }

    // The host's property tabs, as SetTabOptions, SetTabActions and SetTabPosition call them.
    public class HostTab
    {
        public bool Visible = false;
        public string Title;
        public bool[] PositionFlags;

        public void Init(CLMObject obj, string title)
        {
            Title = title;
        }

        /// <summary>
        /// The nine flags are kept in the order SetTabPosition passes them, which is what the tab
        /// test compares.
        /// </summary>
        public void InitTP(CLMObject obj, params bool[] flags)
        {
            PositionFlags = flags;
        }
    }
}
