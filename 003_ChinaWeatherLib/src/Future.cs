/*
 * Holds one day's forecast as an icon path, a description, and high and low temperatures.
 */
namespace ChinaWeatherLib
{
    /// <summary>
    /// 某一天的天气预报：图标、说明和最高、最低气温
    /// </summary>
    public class Future
    {
        public string Uri { get; set; }
        public string Info { get; set; }
        public int Top { get; set; }
        public int Low { get; set; }
    }
}
