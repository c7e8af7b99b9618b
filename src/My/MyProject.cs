/*
 * Holds MyApplication, MyComputer and User instances, each created on first access through its
 * static property. The backing fields are thread-static, so each thread gets its own instances,
 * and the null checks need no locking.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;

namespace LMServicePhotogallery.My {
    internal sealed class MyProject {
        /// <summary>
        /// A ThreadStatic field with no initializer starts null on every thread, and each getter's
        /// null check relies on that.
        /// </summary>
        [System.ThreadStatic()]
        private static MyApplication app;

        [System.ThreadStatic()]
        private static MyComputer comp;

        [System.ThreadStatic()]
        private static User usr;
        
        public static MyApplication Application {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                if ((app == null)) {
                    app = new MyApplication();
                }
                return app;
            }
        }
        
        public static MyComputer Computer {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                if ((comp == null)) {
                    comp = new MyComputer();
                }
                return comp;
            }
        }
        
        public static User User {
            [System.Diagnostics.DebuggerStepThrough()]
            get {
                if ((usr == null)) {
                    usr = new User();
                }
                return usr;
            }
        }
    }
}
