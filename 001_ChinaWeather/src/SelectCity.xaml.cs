/*
 * Lets the user pick a province and then a city from two list pickers and stores the chosen city
 * name in application settings under "set". On the first Loaded event the pickers are preselected
 * from the Title of the Weather saved under "tq". The field i stops that preselection from running
 * again, so a later Loaded does not overwrite the user's picks. Changing the province refills the
 * city list from CityOrder.Getcity2.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using ChinaWeatherLib;
using System.Windows.Resources;

namespace ChinaWeather
{
    public partial class SelectCity : PhoneApplicationPage
    {
        /// <summary>
        /// Settings keys: "tq" must already hold a Weather, "set" receives the picked city, and
        /// "init" is set to "1" on every load.
        /// </summary>
        const String tq = "tq";
        const String set = "set";
        const String init = "init";
        /// <summary>
        /// Starts at 0 and becomes 1 after the first preselection, so the load logic runs only once
        /// per page instance.
        /// </summary>
        private int i;
        public SelectCity()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SelectCity_Loaded);
            
        }

        void SelectCity_Loaded(object sender, RoutedEventArgs e)
        {  
            IsolatedStorageSettings.ApplicationSettings[init] = "1";
            IsolatedStorageSettings.ApplicationSettings.Save();
            
            if (i == 0)
            {
                Weather w = new Weather();
                // Needs a Weather stored under "tq"; the indexer throws if the key is missing, and
                // w.Title is read without a null check.
                w = IsolatedStorageSettings.ApplicationSettings[tq] as Weather;
                String s = w.Title;
                // k is used as the index into the province list below and j as the index into
                // Getcity2(k), so both must match the list orders.
                int k = CityOrder.GetCityOrder1(s);
                int j = CityOrder.GetCityOrder2(s);
                
                // The order of this list matters, because SelectedIndex and Getcity2 take
                // positions in it.
                ListPicker1.ItemsSource = new List<String>() { "北京", "安徽", "重庆", "福建", "甘肃", "广东", "广西", "贵州", "海南", "河北", "河南", "湖北", "湖南", "黑龙江", "吉林", "江苏", "江西", "辽宁", "内蒙古", "宁夏", "青海", "山东", "陕西", "山西", "上海", "四川", "天津", "西藏", "新疆", "云南", "浙江", "港澳台" };
                ListPicker1.SelectedIndex = k;
                String[] m = CityOrder.Getcity2(k);
                ListPicker2.ItemsSource = m;
                ListPicker2.SelectedIndex = j;
                i = 1;
            }
        }

        private void ListPicker1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each province change replaces the city list, so the city is picked again from the
            // new list.
            String[] m = CityOrder.Getcity2(ListPicker1.SelectedIndex);
            ListPicker2.ItemsSource = m;
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {

            // Stores the selected city's display string; if nothing is selected, SelectedItem is
            // null and null is saved.
            String s = (String)ListPicker2.SelectedItem;
            IsolatedStorageSettings.ApplicationSettings[set] = s;
            IsolatedStorageSettings.ApplicationSettings.Save();
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Cancel button: goes back without writing any setting.
        /// </summary>
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

    }

}// end for namespace ChinaWeather//
