/*
 * Launches the app once through Host and checks it end to end. Each test connects a TCP pattern
 * server over loopback, writes pattern lines, and polls the page's AbsoluteLayout until the
 * expected state appears. Forms elements are read only through OnMain, so the reads run on the
 * main thread. Each test ends with the server gone and the splash back, because the next
 * ConnectPatternServer first waits for the splash. Parallel runs are off because all tests share
 * one app, one port and Console.Out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using TelmeRix.Droid;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelmeRix.Tests
{
    /// <summary>The app as the start command starts it, once for all tests, driven over loopback.</summary>
    public class AppTests
    {
        private static readonly MainActivity activity;
        /// <summary>
        /// This is the expected background for bgBlue 128 at 8 bits, which is 128/255 of full blue.
        /// </summary>
        private static readonly Color Navy = new Color(0, 0, 128 / 255.0);

        static AppTests()
        {
            // Launch returns only after OnCreate and OnResume have run on the main thread.
            activity = (MainActivity)Host.Launch();
        }

        /// <summary>
        /// Blocks the test thread until read has run on Host's main thread, then returns its value.
        /// </summary>
        private static T OnMain<T>(Func<T> read) => Device.InvokeOnMainThreadAsync(read).Result;

        /// <summary>
        /// The tests read child 0 of this layout as the splash and child 2 as the pattern patch.
        /// </summary>
        private static AbsoluteLayout Screen => (AbsoluteLayout)((MainPageCO)Application.Current.MainPage).Content;

        private static void WaitFor(Func<AbsoluteLayout, bool> shown)
        {
            // Polls up to 100 times, 50 ms apart, which is about 5 seconds. The final assert makes
            // a timeout fail.
            for (int i = 0; i < 100 && !OnMain(() => shown(Screen)); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(OnMain(() => shown(Screen)));
        }

        private static bool SplashShown(AbsoluteLayout screen) => screen.Children[0].IsVisible && !screen.Children[2].IsVisible;

        private static bool PatternShown(AbsoluteLayout screen) => !screen.Children[0].IsVisible && screen.Children[2].IsVisible;

        /// <summary>
        /// Waiting for the splash first makes sure an earlier test's connection is gone. AutoFlush
        /// sends each WriteLine at once to the app's line reader.
        /// </summary>
        private static StreamWriter ConnectPatternServer()
        {
            WaitFor(SplashShown);
            var server = new TcpClient("127.0.0.1", PatternIO.Port);
            WaitFor(PatternShown);
            return new StreamWriter(server.GetStream()) { AutoFlush = true };
        }

        [Fact]
        public void StartShowsSplashWithAddresses()
        {
            WaitFor(SplashShown);
            var addresses = OnMain(() => ((Label)((AbsoluteLayout)Screen.Children[0]).Children[1]).Text);
            Assert.All(addresses.Split('\n', StringSplitOptions.RemoveEmptyEntries), address =>
            {
                Assert.Equal(AddressFamily.InterNetwork, IPAddress.Parse(address).AddressFamily);
                Assert.False(IPAddress.IsLoopback(IPAddress.Parse(address)));
            });
            Assert.Equal(SystemUiFlags.HideNavigation, (SystemUiFlags)activity.Window.DecorView.SystemUiVisibility);
        }

        [Fact]
        public void PatternServerConnectsDrawsAndDisconnects()
        {
            using (var server = ConnectPatternServer())
            {
                // Sets red at 8 bits on a background blue of 128, at size 25. The patch covers 25%
                // of 1920x1080, which is half of each side: 960x540, centred at 480,270.
                server.WriteLine("RGB 8 255 0 0 0 0 128 25");
                WaitFor(screen => screen.Children[2].BackgroundColor == Color.Red);
                var (bounds, background) = OnMain(() => (Screen.Children[2].Bounds, Screen.BackgroundColor));
                Assert.Equal(new Rectangle(480, 270, 960, 540), bounds);
                Assert.Equal(Navy, background);

                // At 10 bits, the full scale of 1023 gives white. Size 100 fills the screen.
                server.WriteLine("RGB 10 1023 1023 1023 0 0 0 100");
                WaitFor(screen => screen.Children[2].BackgroundColor == Color.White);
                Assert.Equal(new Rectangle(0, 0, Host.ScreenWidth, Host.ScreenHeight), OnMain(() => Screen.Children[2].Bounds));
                Assert.True(OnMain(() => PatternShown(Screen)));
            }
            // Leaving the using block closes the server's end, so ReadLineAsync returns null and
            // the app drops back to the splash.
            WaitFor(SplashShown);
        }

        [Fact]
        public void BadLinesAreSkippedOtherDepthsScaleAndDisposedModelsStopFollowing()
        {
            var follower = OnMain(() => new PatternsViewModel());
            var disposed = OnMain(() => new PatternsViewModel());
            disposed.Dispose();
            var colours = new List<Color>();
            follower.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(PatternsViewModel.PatternColor))
                {
                    colours.Add(follower.PatternColor);
                }
            };
            using (var server = ConnectPatternServer())
            {
                server.WriteLine("RGB 10 1023 0 0 0 0 0 25");
                // Parse rejects the next five lines: one is not RGB, one has eight words, one has
                // ten, one holds a non-integer, and one starts with HSV.
                server.WriteLine("hello");
                server.WriteLine("RGB 8 0 255 0 0 0 0");
                server.WriteLine("RGB 8 0 255 0 0 0 0 25 9");
                server.WriteLine("RGB 8 0 x 0 0 0 0 25");
                server.WriteLine("HSV 8 0 255 0 0 0 0 25");
                // At 4 bits, full scale is 15, so blue 5 becomes 5/15.
                server.WriteLine("RGB 4 0 0 5 0 0 0 25");
                WaitFor(screen => screen.Children[2].BackgroundColor == new Color(0, 0, 5 / 15.0));
            }
            // Only the two valid lines changed the colour, and in order.
            Assert.Equal(new[] { Color.Red, new Color(0, 0, 5 / 15.0) }, OnMain(() => colours.ToArray()));
            Assert.Equal(new Color(0, 0, 0), disposed.PatternColor);
            OnMain(() => { follower.Dispose(); return 0; });
            WaitFor(SplashShown);
        }

        [Fact]
        public void ReturnToAppShowsSplashUntilNextPattern()
        {
            var device = new StringWriter();
            var console = Console.Out;
            using (var server = ConnectPatternServer())
            {
                Console.SetOut(device);
                Host.ReturnToApp();
                WaitFor(SplashShown);
                Console.SetOut(console);
                // Output is captured only around ReturnToApp. It shows the wake lock released on
                // leaving and taken again on return.
                Assert.Contains("wake lock: released" + Environment.NewLine + "wake lock: ScreenBright", device.ToString());
                server.WriteLine("RGB 8 0 255 0 0 0 0 25");
                WaitFor(PatternShown);
            }
            WaitFor(SplashShown);
        }

        [Fact]
        public void RestartDropsTheServerAndListensAgain()
        {
            using (var server = ConnectPatternServer())
            {
                PatternsViewModel.RestartPatternIO();
                WaitFor(SplashShown);
                // A read of 0 bytes means the app closed its end of the connection.
                Assert.Equal(0, server.BaseStream.Read(new byte[1], 0, 1));
            }
            using (var server = ConnectPatternServer())
            {
                server.WriteLine("RGB 8 0 0 255 0 0 0 25");
                WaitFor(screen => screen.Children[2].BackgroundColor == Color.Blue);
            }
            WaitFor(SplashShown);
        }

        [Fact]
        public void DiscoveryAnswersTheDeviceName()
        {
            using (var udp = new UdpClient())
            {
                udp.Client.ReceiveTimeout = 5000;
                // The 5-second receive timeout keeps a missing answer from hanging the test.
                udp.Send(new byte[] { 1 }, 1, "127.0.0.1", PatternIO.Port);
                IPEndPoint from = null;
                Assert.Equal("Standin Calibration Screen", Encoding.UTF8.GetString(udp.Receive(ref from)));
            }

            // Build's values are restored afterwards, so later tests see the defaults again.
            var (manufacturer, model) = (Build.Manufacturer, Build.Model);
            Build.Manufacturer = "acme";
            Build.Model = "acme TV 55";
            Assert.Equal("Acme TV 55", activity.GetDeviceName());
            (Build.Manufacturer, Build.Model) = (manufacturer, model);
            Assert.Equal("X", activity.capitalize("x"));
            Assert.Null(activity.capitalize(null));
        }
    }
}
