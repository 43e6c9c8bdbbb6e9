/*
 * Plain holder of one forecast's values as strings, with no logic or validation.
 */
namespace ChinaWeatherAgent
{
    /// <summary>
    /// Weather 的摘要说明
    /// </summary>
    public class Weather
    {

        public string Title { get; set; }
        public string Uri { get; set; }
        public string NetUri { get; set; }
        public string Info { get; set; }
        public string Top { get; set; }
        public string Low { get; set; }
        public string Wind1 { get; set; }
        public string Wind2 { get; set; }
        public string Air { get; set; }
        public string Radio { get; set; }
        /// <summary>
        /// The scheduled agent treats the forecast as stale unless this equals today formatted
        /// "yyyy-MM-dd".
        /// </summary>
        public string Date { get; set; }
        public string Live { get; set; }
    }
}
