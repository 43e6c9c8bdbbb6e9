/*
 * Code-behind for a user control whose constructor only loads its XAML layout and adds no
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ChinaWeatherLib;
using System.IO.IsolatedStorage;
using System.Windows.Resources;

namespace ChinaWeather
{
    public partial class MainInfo : UserControl
    {
        public MainInfo()
        {
            InitializeComponent();
        }
    }

}// end for namespace ChinaWeather//
