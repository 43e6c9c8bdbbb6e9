/*
 * Turns a weather description into an icon name by finding the first listed weather word it
 * contains, then builds a packaged path or a web address from that name.
 */
namespace ChinaWeatherLib
{
    /// <summary>
    /// 根据天气状况选择图标
    /// </summary>
    public class SelectPicUri
    {
        // 天气状况中的字和对应的图标，按顺序查找，例如“雨夹雪”用雪的图标
        private static string[] Status = { "雪", "雨", "雾", "阴", "多云", "晴" };
        private static string[] Pic = { "snow", "rain", "fog", "overcast", "cloudy", "sunny" };

        /// <summary>
        /// 程序包里的图标的相对路径，不认识的天气用默认图标
        /// </summary>
        public static string GetPicUri(string status)
        {
            return "Images/" + GetPicName(status) + ".png";
        }

        /// <summary>
        /// 同一个图标的网址，用作瓷砖的正面图片
        /// </summary>
        public static string GetNetPic(string status)
        {
            return "http://php.weather.sina.com.cn/images/" + GetPicName(status) + ".png";
        }

        private static string GetPicName(string status)
        {
            // A null status skips the loop and, like an unmatched one, gives default. For example,
            // 多云转晴 contains none of 雪, 雨, 雾 or 阴 but does contain 多云, so it gets cloudy.
            for (int i = 0; status != null && i < Status.Length; i++)
            {
                if (status.Contains(Status[i]))
                {
                    return Pic[i];
                }
            }
            return "default";
        }
    }
}
