/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout; it adds no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ChinaWeatherLib;
using System.Net.NetworkInformation;

namespace ChinaWeather
{
    public partial class All : UserControl
    {
        public All()
        {
            InitializeComponent();
        }

        
        
    }

}// end for namespace ChinaWeather//
