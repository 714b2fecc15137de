// Stand-in of the Android host: starts the main launcher activity, runs the main thread, takes the
// activity out of the app and back for each line typed on the console, and prints a line
// "screen: ..." with the visible elements each time the page changes.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;

namespace Android.App
{
    public static class Host
    {
        public const int ScreenWidth = 1920, ScreenHeight = 1080;

        private static readonly BlockingCollection<Action> mainQueue = new BlockingCollection<Action>();
        private static Activity activity;
        private static Page page;
        private static string shown;

        internal static Thread MainThread { get; private set; }

        public static void Main()
        {
            Launch();
            while (Console.ReadLine() != null)
            {
                ReturnToApp();
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Creates the main launcher activity and starts it on a new main thread; returns once it has started.</summary>
        public static Activity Launch()
        {
            var type = typeof(Host).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            activity = (Activity)Activator.CreateInstance(type);
            MainThread = new Thread(RunMainThread) { IsBackground = true };
            MainThread.Start();
            var started = new ManualResetEventSlim();
            Post(() => { activity.Start(); started.Set(); });
            started.Wait();
            return activity;
        }

        /// <summary>The user leaves the app and comes back to it.</summary>
        public static void ReturnToApp()
        {
            Post(activity.LeaveAndReturn);
        }

        internal static void Post(Action action)
        {
            mainQueue.Add(action);
        }

        internal static void Show(Page mainPage)
        {
            page = mainPage;
            // A renderer for each element: Xamarin.Forms lays out only platform-enabled elements.
            foreach (var element in ((IElementController)page).Descendants().OfType<VisualElement>().Append(page))
            {
                element.IsPlatformEnabled = true;
            }
            page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
        }

        private static void RunMainThread()
        {
            foreach (var action in mainQueue.GetConsumingEnumerable())
            {
                action();
                var screen = page == null ? null : Describe(page);
                if (screen != shown)
                {
                    shown = screen;
                    Console.WriteLine("screen:" + screen);
                }
            }
        }

        private static string Describe(VisualElement element)
        {
            if (!element.IsVisible)
            {
                return "";
            }
            var b = element.Bounds;
            var text = new StringBuilder($" {element.GetType().Name}({b.X:0},{b.Y:0} {b.Width:0}x{b.Height:0}");
            text.Append(element.BackgroundColor.IsDefault ? "" : " " + element.BackgroundColor.ToHex());
            if (element is Label label)
            {
                text.Append(" \"" + label.Text?.Replace("\n", "\\n") + "\"");
            }
            if (element is Image image)
            {
                text.Append(" " + ((FileImageSource)image.Source).File);
            }
            text.Append(")");
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>())
            {
                text.Append(Describe(child));
            }
            return text.ToString();
        }
    }
}
