/*
 * Gives the cached current weather and the four daily forecasts from the app's isolated-storage
 * settings. Every getter goes through Get. Get first writes placeholder entries for whichever of
 * tq and day0 to day3 are missing, and saves only when it added one, so a first run returns
 * placeholders instead of failing on a missing key. GetWeather also fills a missing icon path with
 * the default icon.
 */
using System.IO.IsolatedStorage;
using ChinaWeatherLib;

namespace ChinaWeather
{
    /// <summary>
    /// 读取缓存的天气信息，第一次运行时先存入默认值
    /// </summary>
    public class InitWeather
    {
        public static Weather GetWeather()
        {
            // 新选的城市只存了标题，第一次更新失败时还没有图标，先用默认图标
            Weather weather = Get("tq") as Weather;
            // An empty status matches no weather word in SelectPicUri, so the fallback is
            // Images/default.png.
            weather.Uri = weather.Uri ?? SelectPicUri.GetPicUri("");
            return weather;
        }

        public static Future GetFuture0()
        {
            return Get("day0") as Future;
        }

        public static Future GetFuture1()
        {
            return Get("day1") as Future;
        }

        public static Future GetFuture2()
        {
            return Get("day2") as Future;
        }

        public static Future GetFuture3()
        {
            return Get("day3") as Future;
        }

        /// <summary>
        /// 没有缓存的键先存入默认值，因为选择城市、固定和后台代理直接读取这些键
        /// </summary>
        private static object Get(string key)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            string pic = SelectPicUri.GetPicUri("");
            // added starts true when the current weather is missing and becomes true if any day
            // entry is added, so a single Save below covers every new entry.
            bool added = !settings.Contains("tq");
            if (added)
            {
                // 标题“请设置城市”是主页面判断还没有设置城市的提示
                settings["tq"] = new Weather
                {
                    Title = "请设置城市", Uri = pic, NetUri = "", Info = "", Top = "", Low = "",
                    Wind1 = "", Wind2 = "", Air = "", Radio = "", Date = "", Live = ""
                };
            }
            foreach (string day in new string[] { "day0", "day1", "day2", "day3" })
            {
                if (!settings.Contains(day))
                {
                    settings[day] = new Future { Uri = pic, Info = "" };
                    added = true;
                }
            }
            if (added)
            {
                settings.Save();
            }
            return settings[key];
        }
    }

}// end for namespace ChinaWeather//
