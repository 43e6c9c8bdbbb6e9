/*
 * Drives the app end to end: each test launches a Phone, sends text commands such as tap, pick and
 * back, and checks the screen text, the console output and the values left in application
 * settings. FirstLaunch and Beijing clear isolated storage first, so those tests start from empty
 * settings. Launch keeps what the previous launch saved, which lets a test check that cached data
 * survives a relaunch. Passing an unreachable proxy to Launch cuts off the forecast service, which
 * separates work that needs the network from work served from the cache.
 */
using System;
using System.IO.IsolatedStorage;
using ChinaWeatherAgent;
using ChinaWeatherLib;
using Xunit;

namespace ChinaWeather.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Evaluated on every use, so the test sees the settings as the app last wrote them,
        /// including after the test's own Save.
        /// </summary>
        static IsolatedStorageSettings Settings => IsolatedStorageSettings.ApplicationSettings;

        [Fact]
        public void FirstLaunchOpensSelectCityOnceAndConfirmStoresTheCity()
        {
            Phone.Phone phone = Device.FirstLaunch();
            string screen = phone.Screen();
            Assert.Contains("==== SelectCity", screen);
            Assert.Contains("[picker 省份] 北京 ", screen);
            Assert.Contains("[picker 城市] 北京 ", screen);

            screen = phone.Run("tap 取消");
            Assert.Contains("==== MainPage", screen);
            Assert.Contains("mainInfo1.textBlock1: 请设置城市", screen);
            // A later launch stays on MainPage.
            phone = Device.Launch();
            Assert.Contains("==== MainPage", phone.Screen());

            Assert.Contains("==== SelectCity", phone.Run("tap 城市"));
            // Picking a province refills the city picker with that province's cities and selects
            // the first of them, 广州.
            Assert.Contains("[picker 城市] 广州  of: 广州 汕头 深圳", phone.Run("pick 省份 广东"));
            phone.Run("pick 城市 深圳");
            screen = phone.Run("tap 确定");
            Assert.Contains("==== MainPage", screen);
            Assert.Contains("mainInfo1.textBlock1: 深圳", screen);
            Assert.Equal("0", Settings["set"]);

            Assert.Contains("closed", phone.Run("back"));
        }

        [Fact]
        public void ForecastFillsTodayTheChartAndTheCacheAndIsNotFetchedAgainToday()
        {
            string screen = Device.Beijing().Screen();
            Assert.Contains("mainInfo1.textBlock2: 晴", screen);
            Assert.Contains("mainInfo1.textBlock3: 最高:3℃", screen);
            Assert.Contains("mainInfo1.textBlock6: 风速:3-4级", screen);
            Assert.Contains("mainInfo1.textBlock7: " + DateTime.Now.ToString("yyyy-MM-dd"), screen);
            Assert.Contains("mainInfo1.image1: [image Images/sunny.png]", screen);
            // Y = 230 - 3 × temperature: days 0 to 3 reach 3, 2, 1, -1 and -6, -7, -5, -8.
            Assert.Contains("TopLine01: 221→224", screen);
            Assert.Contains("TopLine23: 227→233", screen);
            // The low line uses the same formula: day 1's -7 gives 230 + 21 = 251, and day 2's -5
            // gives 230 + 15 = 245.
            Assert.Contains("LowLine12: 251→245", screen);
            Assert.Contains("tendencyChart1.TextBlock3: 小雪 / -8~-1℃", screen);
            Assert.Contains("tendencyChart1.image3: [image Images/snow.png]", screen);
            Assert.Contains("backTileImage1.top1: -7~2℃", screen);
            Assert.Equal((-1, -8), ((Settings["day3"] as Future).Top, (Settings["day3"] as Future).Low));

            // No service now: a fetch would say so.
            Phone.Phone phone = null;
            // Printed captures console output during the launch, and a failed fetch prints a
            // network error, so empty output shows that the relaunch used the forecast cached
            // earlier the same day.
            Assert.Equal("", Device.Printed(() => phone = Device.Launch("http://127.0.0.1:9")));
            Assert.Contains("mainInfo1.textBlock1: 北京", phone.Screen());
            Assert.Contains("TextBlock2: 阴 / -5~1℃", phone.Screen());
        }

        [Fact]
        public void RefreshWithNoConnectionSaysSo()
        {
            Device.Beijing();
            string screen = Device.Launch("http://127.0.0.1:9").Run("tap 刷新");
            Assert.Contains("网络连接故障。", screen);
            Assert.Contains("today: 今日天气  天气变化", screen);
        }

        [Fact]
        public void NonNumericTemperatureIsAParseError()
        {
            Phone.Phone phone = Device.FirstLaunch();
            phone.Run("pick 省份 上海");
            // The fetch for 上海 fails to parse, yet the relaunch below still shows 上海, so the
            // chosen city is kept.
            Assert.Contains("数据解析错误。", phone.Run("tap 确定"));
            phone = Device.Launch();
            Assert.Contains("allinone.mainInfo1.textBlock1: 上海", phone.Screen());

            // The service holds no forecast for 天津: an answer with no Weather element.
            phone.Run("tap 城市");
            phone.Run("pick 省份 天津");
            Assert.Contains("数据解析错误。", phone.Run("tap 确定"));
        }

        [Fact]
        public void CityWithNoEncodingHasNoWeather()
        {
            Device.Beijing();
            Weather weather = Settings["tq"] as Weather;
            // Renaming the cached title to a name that CityToUrl cannot encode makes the next
            // refresh report that there is no weather for it.
            weather.Title = "北京市";
            Settings.Save();
            Assert.Contains("对不起，暂时没有\"北京市\"的天气信息。", Device.Launch().Run("tap 刷新"));
        }
    }
}
