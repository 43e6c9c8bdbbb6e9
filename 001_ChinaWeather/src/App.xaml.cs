/*
 * Builds the app object: InitializeComponent loads the app's XAML, then a new phone frame becomes
 * the root visual, where pages are navigated.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace ChinaWeather
{
    public partial class App : Application
    {
        /// <summary>
        /// 应用程序的根框架，页面在其中导航
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }
    }

}// end for namespace ChinaWeather//
