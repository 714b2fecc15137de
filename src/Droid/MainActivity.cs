/*
 * Hosts the Xamarin.Forms app as the landscape-only launcher activity. OnCreate initializes Forms,
 * publishes a device name through ServerResponder.ResponseName, creates a screen wake lock and
 * keeps the App's main page so later lifecycle callbacks can reach its view model. Resume acquires
 * the lock and calls SetSplash, pause releases the lock, and destroy disposes the view model.
 */
using System;

using Java.Lang;
using Android.Util;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Provider;

namespace TelmeRix.Droid
{
    [Activity(Label = "TelmeRix", 
              MainLauncher = true,
              ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation,
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape,
              Theme = "@style/MyTheme")]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {

        protected PowerManager.WakeLock mWakeLock;
        private MainPageCO appPage;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            ServerResponder.ResponseName = GetDeviceName();
            PowerManager powerManager = (PowerManager)GetSystemService(Context.PowerService);
            // ScreenBright keeps the screen on while the app is in front; it is acquired in OnResume
            // and released in OnPause.
            mWakeLock = powerManager.NewWakeLock(WakeLockFlags.ScreenBright, "My Tag");
            var ap = new App();
            // The cast assumes App.MainPage is a MainPageCO; any other page type throws
            // InvalidCastException here.
            appPage = (MainPageCO)ap.MainPage;
            LoadApplication(ap);
            // Hides the navigation bar for the page's window.
            this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.HideNavigation;
        }
        protected override void OnPause()
        {
            base.OnPause();
            mWakeLock.Release();
        }
        protected override void OnStop()
        {
            base.OnStop();
        }
        protected override void OnResume()
        {
            base.OnResume();
            mWakeLock.Acquire();
            // Runs on every resume, including the first one right after OnCreate.
            appPage.myVM.SetSplash();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            appPage.myVM.Dispose();
        }

        /// <summary>
        /// If the model already starts with the manufacturer, the model alone is used. For example,
        /// manufacturer "acme" with model "X1" gives "Acme X1", and model "acme X1" gives "Acme
        /// X1". The prefix test is case-sensitive.
        /// </summary>
        public string GetDeviceName()
        {
            string manufacturer = Build.Manufacturer;
            string model = Build.Model;
            if (model.StartsWith(manufacturer))
            {
                return capitalize(model);
            }
            return capitalize(manufacturer) + " " + model;
        }

        /// <summary>
        /// Only the first character is uppercased, so "xY" becomes "XY". A one-character string is
        /// fully uppercased, and an empty string comes back empty.
        /// </summary>
        public string capitalize(string str)
        {
            if (str == null)
            {
                return null;
            }

            if (str.Length > 1)
            {
                return char.ToUpper(str[0]) + str.Substring(1);
            }
            return str.ToUpper();
        }
    }
}
