/*
 * Checks the static lookup helpers on their own: city name to URL encoding, city to province group
 * and position, and weather status to icon path. The CityOrder test walks every city in all 32
 * groups and requires that GetCityOrder1 and GetCityOrder2 return the indices Getcity2 listed it
 * under. Any edit to the city table must therefore keep each name in one place only.
 */
using System.Linq;
using ChinaWeatherLib;
using Xunit;

namespace ChinaWeather.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void CityToUrlEncodesKnownCitiesOnly()
        {
            Assert.Equal("%b1%b1%be%a9", CityToUrl.GetUrlEncoding("北京"));
            Assert.Equal("%c9%ee%db%da", CityToUrl.GetUrlEncoding("深圳"));
            // A name outside the table, even one that differs only by the suffix 市, gives the
            // string "no" rather than an encoding.
            Assert.Equal("no", CityToUrl.GetUrlEncoding("北京市"));
        }

        [Fact]
        public void CityOrderGroupsCityNameByProvince()
        {
            Assert.Equal(new[] { "北京", "大兴", "昌平", "通州", "怀柔", "顺义", "延庆", "门头沟", "房山", "平谷", "密云" }, CityOrder.Getcity2(0));
            // 重庆 spans two lines of CityName; 港澳台 is last.
            Assert.Equal(("重庆", "江北"), (CityOrder.Getcity2(2).First(), CityOrder.Getcity2(2).Last()));
            Assert.Equal(new[] { "香港", "澳门", "台北", "高雄", "滕州" }, CityOrder.Getcity2(31));
            for (int k = 0; k < 32; k++)
            {
                string[] cities = CityOrder.Getcity2(k);
                for (int j = 0; j < cities.Length; j++)
                    Assert.Equal((k, j), (CityOrder.GetCityOrder1(cities[j]), CityOrder.GetCityOrder2(cities[j])));
            }
            // The placeholder shown before any city is chosen maps to the first slot, which is 北京.
            Assert.Equal((0, 0), (CityOrder.GetCityOrder1("请设置城市"), CityOrder.GetCityOrder2("请设置城市")));
        }

        [Fact]
        public void SelectPicUriMapsStatusToPackagedIcon()
        {
            Assert.Equal("Images/sunny.png", SelectPicUri.GetPicUri("晴"));
            Assert.Equal("Images/rain.png", SelectPicUri.GetPicUri("雷阵雨"));
            Assert.Equal("Images/snow.png", SelectPicUri.GetPicUri("雨夹雪"));
            Assert.Equal("Images/default.png", SelectPicUri.GetPicUri("沙尘暴"));
            Assert.Equal("http://php.weather.sina.com.cn/images/cloudy.png", SelectPicUri.GetNetPic("多云"));
        }
    }
}
