// Stand-in of Mono.Android: only the types and members that MainActivity calls. No Android runs
// here; Host (Host.cs) drives the activity and prints what the device does.
using System;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
    }

    public class Activity : Content.Context
    {
        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnResume() { }
        protected virtual void OnDestroy() { }

        internal void Start()
        {
            OnCreate(null);
            OnResume();
        }

        internal void LeaveAndReturn()
        {
            OnPause();
            OnStop();
            // Android calls OnRestart and OnStart between OnStop and OnResume; this stub goes
            // straight to OnResume.
            OnResume();
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string PowerService = "power";

        public object GetSystemService(string name)
        {
            // Any name other than the power service gives null here, whereas Android also returns
            // its other system services.
            return name == PowerService ? new PowerManager() : null;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80 }

    public enum ScreenOrientation { Landscape = 0 }
}

namespace Android.OS
{
    public class Bundle { }

    /// <summary>The stand-in device; tests may set other values.</summary>
    public static class Build
    {
        /// <summary>
        /// These are settable with fixed defaults here; on Android they are read-only and come from
        /// the device.
        /// </summary>
        public static string Manufacturer { get; set; } = "standin";
        public static string Model { get; set; } = "Calibration Screen";
    }

    [Flags]
    public enum WakeLockFlags { ScreenBright = 0xa }

    public class PowerManager
    {
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag)
        {
            return new WakeLock { Flags = flags };
        }

        public class WakeLock
        {
            internal WakeLockFlags Flags;

            public void Acquire()
            {
                Console.WriteLine("wake lock: " + Flags);
            }

            public void Release()
            {
                Console.WriteLine("wake lock: released");
            }
        }
    }
}

namespace Android.Views
{
    public class Window
    {
        public View DecorView { get; } = new View();
    }

    public class View
    {
        private StatusBarVisibility systemUiVisibility;

        public StatusBarVisibility SystemUiVisibility
        {
            get { return systemUiVisibility; }
            set
            {
                systemUiVisibility = value;
                Console.WriteLine("system ui: " + (SystemUiFlags)value);
            }
        }
    }

    [Flags]
    public enum StatusBarVisibility { Visible = 0 }

    [Flags]
    public enum SystemUiFlags { Visible = 0, HideNavigation = 0x2 }
}

// Namespaces that MainActivity names only in its usings.
namespace Java.Lang { internal class Placeholder { } }
namespace Android.Util { internal class Placeholder { } }
namespace Android.Graphics { internal class Placeholder { } }
namespace Android.Runtime { internal class Placeholder { } }
namespace Android.Widget { internal class Placeholder { } }
namespace Android.Provider { internal class Placeholder { } }
