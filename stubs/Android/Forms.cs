// Stand-in of Xamarin.Forms' Android platform: Forms.Init and FormsApplicationActivity, over the
// real Xamarin.Forms package. Pages are not drawn; Host prints what they show.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new ScreenInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class ScreenInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(Host.ScreenWidth, Host.ScreenHeight);
            public override Size ScaledScreenSize => PixelScreenSize;
            public override double ScalingFactor => 1;
        }

        /// <summary>Only the members that the app's run calls answer.</summary>
        private class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != Host.MainThread;
            public void BeginInvokeOnMainThread(Action action) => Host.Post(action);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            /// <summary>
            /// This is always dark here; Xamarin.Forms on Android reports the device's light or
            /// dark setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Dark;
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(widthConstraint, heightConstraint)); // takes all the room given
            /// <summary>
            /// Xamarin.Forms on Android answers "Android" here; this stub throws, as do the members
            /// below it.
            /// </summary>
            public string RuntimePlatform => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        protected void LoadApplication(Application application)
        {
            // Only hands the page to Host for layout; the Android activity builds native renderers
            // and draws them.
            Host.Show(application.MainPage);
        }
    }
}
