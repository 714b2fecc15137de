/*
 * Sets a new MainPageCO as the application's main page when the application is built.
 */
using Xamarin.Forms;

namespace TelmeRix
{
    public class App : Application
    {
        public App()
        {
            MainPage = new MainPageCO();
        }
    }
}
