/*
 * Code-behind user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChinaWeather
{
    public partial class BackTileImage : UserControl
    {
        public BackTileImage()
        {
            InitializeComponent();
        }
    }
}
