/*
 * Exercises the live tile, the background agent that retitles it, the help page and the screenshot
 * command. Tile pulls the pinned-tile line out of a screen dump and gives null when nothing is
 * pinned. ScheduledActionService.Disabled simulates the phone refusing background tasks, and Find
 * shows whether the agent CalmebexRefreshTile is registered. The answer passed to Run replies to
 * the 开启天气更新提示? prompt: ok schedules the agent, and cancel leaves it unregistered.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using ChinaWeatherAgent;
using Microsoft.Phone.Scheduler;
using Xunit;

namespace ChinaWeather.Tests
{
    public class TileAndHelpTests
    {
        /// <summary>
        /// Start of the screen line for the tile pinned to the main page; Tile matches lines that
        /// begin with it.
        /// </summary>
        const string Pinned = "[tile] /MainPage.xaml?DefaultTitle=Tile";

        /// <summary>
        /// Splits on '\n' only and takes the first matching line, or null when no tile is pinned.
        /// </summary>
        static string Tile(string screen) => screen.Split('\n').FirstOrDefault(l => l.StartsWith(Pinned));

        [Fact]
        public void PinAsksForTheAgentThenPinsTheTileThatLaterFetchesUpdate()
        {
            Phone.Phone phone = Device.Beijing();
            string screen = phone.Run("tap 固定", "ok");
            Assert.Contains("开启天气更新提示?", screen);
            Assert.StartsWith(Pinned + "  title: 北京 -6~3℃  front: http://php.weather.sina.com.cn/images/sunny.png"
                + "  back: isostore:/Shared/ShellContent/tiles/BackLiveTile.jpg (JPEG, ", Tile(screen));
            // The back image is a JPEG in shared isolated storage, and its details follow "(JPEG,
            // ", so the test checks only the start and end of the line.
            Assert.EndsWith("back title: 白菜天气", Tile(screen));
            Assert.True(ScheduledActionService.Find("CalmebexRefreshTile").IsScheduled);
            // Pinned already: nothing more.
            Assert.DoesNotContain("开启天气更新提示?", phone.Run("tap 固定", "ok"));

            phone.Run("tap 城市");
            phone.Run("pick 省份 广东");
            screen = phone.Run("tap 确定");
            // Confirming a new city while the tile is pinned rewrites its title and icon: 广东
            // preselects 广州, giving 13~21℃ and the cloudy icon.
            Assert.StartsWith(Pinned + "  title: 广州 13~21℃  front: http://php.weather.sina.com.cn/images/cloudy.png", Tile(screen));
        }

        [Fact]
        public void PinWithoutACityDoesNothingAndCancelRemovesTheAgent()
        {
            Phone.Phone phone = Device.FirstLaunch();
            phone.Run("tap 取消");
            Assert.Null(Tile(phone.Run("tap 固定", "ok")));

            // A new city whose fetch failed is not pinned either.
            phone = Device.Beijing();
            phone.Run("tap 城市");
            phone.Run("pick 省份 上海");
            phone.Run("tap 确定");
            Assert.Null(Tile(phone.Run("tap 固定", "ok")));

            // Background tasks turned off in the phone's settings: the tile is pinned without the agent.
            phone.Run("tap 城市");
            phone.Run("pick 省份 北京");
            phone.Run("tap 确定");
            ScheduledActionService.Disabled = true;
            string screen = phone.Run("tap 固定", "ok");
            Assert.Contains("无法开启后台更新", screen);
            Assert.NotNull(Tile(screen));

            // Turning the help switch on schedules the agent, and answering cancel at the pin
            // prompt removes it again while the tile still gets pinned.
            phone = Device.Beijing();
            phone.Run("tap 帮助");
            phone.Run("toggle 后台更新瓷砖");
            phone.Run("tap 返回");
            Assert.NotNull(Tile(phone.Run("tap 固定", "cancel")));
            Assert.Null(ScheduledActionService.Find("CalmebexRefreshTile"));
        }

        [Fact]
        public void AgentRetitlesThePinnedTileOnlyWhenTheForecastIsNotToday()
        {
            Phone.Phone phone = Device.Beijing();
            phone.Run("tap 固定", "ok");
            Assert.Contains("title: 北京 -6~3℃", Tile(phone.Run("agent")));

            Weather weather = IsolatedStorageSettings.ApplicationSettings["tq"] as Weather;
            // Moving the cached forecast date back by one day is enough for the agent to mark the
            // tile as out of date.
            weather.Date = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            IsolatedStorageSettings.ApplicationSettings.Save();
            Assert.Contains("title: 信息过期请更新", Tile(phone.Run("agent")));

            // A new city whose fetch failed has no date yet.
            phone.Run("tap 城市");
            phone.Run("pick 省份 上海");
            phone.Run("tap 确定");
            Assert.Contains("title: 信息过期请更新", Tile(phone.Run("agent")));
        }

        [Fact]
        public void HelpSwitchSchedulesAndRemovesTheAgentAndSendsMail()
        {
            Phone.Phone phone = Device.Beijing();
            string screen = phone.Run("tap 帮助");
            Assert.Contains("==== Help", screen);
            Assert.Contains("[switch 后台更新瓷砖] off", screen);

            // While scheduling is refused, the switch reports the error and stays off.
            ScheduledActionService.Disabled = true;
            screen = phone.Run("toggle 后台更新瓷砖");
            Assert.Contains("无法开启后台更新", screen);
            Assert.Contains("[switch 后台更新瓷砖] off", screen);
            ScheduledActionService.Disabled = false;

            phone.Run("toggle 后台更新瓷砖");
            ScheduledTask task = (ScheduledTask)ScheduledActionService.Find("CalmebexRefreshTile");
            Assert.StartsWith("后台检查并在瓷砖上提示天气信息是否需要更新", task.Description);
            phone.Run("back");
            Assert.Contains("[switch 后台更新瓷砖] on", phone.Run("tap 帮助"));
            phone.Run("toggle 后台更新瓷砖");
            Assert.Null(ScheduledActionService.Find("CalmebexRefreshTile"));

            Assert.Contains("[Mail] To: feedback@weather-app.example  Subject: 天气预报应用反馈", phone.Run("tap 发送反馈邮件"));
            Assert.Contains("==== MainPage", phone.Run("tap 返回"));
        }

        [Fact]
        public void ScreenshotSavesAJpegNamedByTheTime()
        {
            Phone.Phone phone = Device.Beijing();
            string before = DateTime.Now.ToString("yyyyMMddHHmmss");
            string name = phone.Run("tap 截图").Split('\n')[0].Replace("[MediaLibrary] saved ", "");
            Assert.Matches(@"^\d{14}\.jpg$", name);
            // Both bounds are yyyyMMddHHmmss strings of the same length, so comparing them as
            // strings orders them like the times they encode.
            Assert.InRange(name.Substring(0, 14), before, DateTime.Now.ToString("yyyyMMddHHmmss"));
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MediaLibrary", name);
            // A JPEG file begins with the start-of-image marker 0xFF 0xD8, so the first two bytes
            // show that the saved file is a JPEG.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(file).Take(2));
        }
    }
}
