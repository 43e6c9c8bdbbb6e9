/*
 * Code-behind for a chart user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ChinaWeatherLib;

namespace ChinaWeather
{
    public partial class TendencyChart : UserControl
    {
        public TendencyChart()
        {
            InitializeComponent();
        }
    }

}// end for namespace ChinaWeather//
