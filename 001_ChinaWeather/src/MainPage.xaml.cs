/*
 * Shows a city's current weather and a four-day temperature trend, keeps them in application
 * settings, and mirrors them on a pinned live tile. On load it either redraws the stored data or,
 * when the settings hold a newly chosen city, stores that city and refetches. Refresh sends four
 * asynchronous requests for days 0 to 3. Each callback parses the XML off the UI thread, then
 * moves to the UI thread to save its result under that day's key and redraw its part of the card
 * and chart. Once days 1 to 3 have all arrived, the tile's back image is rebuilt from an
 * off-screen control. Pinning a tile can also register or remove a periodic background agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ChinaWeatherLib;
using System.Net;
using System.Xml.Linq;
using System.ComponentModel;
using Microsoft.Phone.Scheduler;

namespace ChinaWeather
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Settings key for the current Weather object. Refresh and the pin button read it; a
        /// successful day-0 fetch or a newly applied city writes it.
        /// </summary>
        const string tq = "tq";
        /// <summary>
        /// Settings key that holds "0" when no city change is pending. Any other value is read in
        /// MainPage_Loaded as the name of a city to switch to, and is then reset to "0".
        /// </summary>
        const string set = "set";
        /// <summary>
        /// Settings key that gates the automatic jump to the city picker: loading opens SelectCity
        /// only when this holds "0" and the card shows the no-city title.
        /// </summary>
        const string init = "init";
        /// <summary>
        /// Keys day0 to day3 each hold one Future, matching the day value 0 to 3 sent with the
        /// request whose reply fills it.
        /// </summary>
        const string day0 = "day0";
        const string day1 = "day1";
        const string day2 = "day2";
        const string day3 = "day3";

        /// <summary>
        /// Number of forecast replies (days 1 to 3) that must arrive after a refresh before the
        /// tile's back image is rebuilt.
        /// </summary>
        const int parameter = 3;

        /// <summary>
        /// Counts forecast replies handled since the last Refresh: reset there, incremented by
        /// InitFuture1, InitFuture2 and InitFuture3. Example: if replies arrive in the order 3, 1,
        /// 2, the count goes 1, 2, 3, and the back tile is redrawn after day 2's reply. If one of
        /// those requests fails, the count stays below 3 and the back image is not rebuilt in that
        /// round.
        /// </summary>
        int tileflag = 0;

        /// <summary>
        /// Name under which the periodic background agent is found, removed, added and
        /// test-launched; every ScheduledActionService call in this page uses it.
        /// </summary>
        public static string AgentName = "CalmebexRefreshTile";

        /// <summary>
        /// Taken from an already registered action on load, or replaced by StartPeriodicTask.
        /// IsTaskStart and GetTaskDescription read it; it stays null while no agent has been found
        /// or started.
        /// </summary>
        public PeriodicTask _tskPeriodic = null;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            // All startup work runs in MainPage_Loaded, once the page's controls are part of the
            // loaded tree.
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        /// <summary>
        /// Walks back through the app's own page stack when it can. When there is no earlier page,
        /// the event is left uncancelled and the system's default back handling applies.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
                // 已经返回，取消系统默认的返回
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Chooses between drawing the stored data and applying a pending city change, using the
        /// set and init settings. Missing keys are first created as "0", so the indexer reads
        /// further down always find their key.
        /// </summary>
        private void MainPage_Loaded(object sender,RoutedEventArgs e)
        {
            
            if (!IsolatedStorageSettings.ApplicationSettings.Contains(set))
            {
                IsolatedStorageSettings.ApplicationSettings[set] = "0";
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            if (!IsolatedStorageSettings.ApplicationSettings.Contains(init))
            {
                IsolatedStorageSettings.ApplicationSettings[init] = "0";
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            // "0" means no new city is waiting. Draw the stored data, then either send the user to
            // pick a city or refetch when the stored data are not from today.
            if ("0".Equals(IsolatedStorageSettings.ApplicationSettings[set] as string))
            {
                InitApp();
                // InitApp has just copied the stored title into textBlock1, so this fixed title is
                // taken to mean no city has been chosen yet; Refresh checks the same text.
                if (allinone.mainInfo1.textBlock1.Text.Equals("请设置城市"))
                {
                    if ("0".Equals(IsolatedStorageSettings.ApplicationSettings[init] as string))
                    {
                        NavigationService.Navigate(new Uri("/SelectCity.xaml", UriKind.Relative));
                    }
                }
                else
                {
  
                    // Picks up an agent registered in an earlier session, so IsTaskStart sees it
                    // as scheduled.
                    ScheduledAction action = ScheduledActionService.Find(AgentName);

                    if (action != null)
                    {
                        _tskPeriodic = action as PeriodicTask;
                    }
                    InitFuture();
                    // textBlock7 holds the stored weather date. It is compared as text with today
                    // in yyyy-MM-dd form, so data from any other day, or a date written in another
                    // format, triggers a refetch.
                    if (!allinone.mainInfo1.textBlock7.Text.Equals(DateTime.Now.ToString("yyyy-MM-dd")))
                    {
                        Refresh();
                    }
                }
            }
            else
            {
                // A pending city: store a Weather that carries only its title, so Refresh fetches
                // for it. Refresh runs while the flag is still non-"0", so its guard passes even
                // though the card may show the no-city title. The flag is cleared afterwards so
                // the next load does not repeat the switch.
                string city = IsolatedStorageSettings.ApplicationSettings[set] as string;
                Weather weather = new Weather();
                weather.Title = city;
                IsolatedStorageSettings.ApplicationSettings[tq] = weather;
                IsolatedStorageSettings.ApplicationSettings.Save();
                Refresh();
                IsolatedStorageSettings.ApplicationSettings[set] = "0";
                IsolatedStorageSettings.ApplicationSettings.Save();
            }

        }

        /// <summary>
        /// Fills the main card from InitWeather.GetWeather and loads the condition icon from the
        /// app package through the relative resource URI in weather.Uri. Runs at startup and after
        /// each successful day-0 fetch, once the new Weather has been saved.
        /// </summary>
        private void InitApp()
        {
            Weather weather = new Weather();
            weather = InitWeather.GetWeather();

            allinone.mainInfo1.textBlock1.Text = weather.Title;
            string uri = weather.Uri;
            allinone.mainInfo1.textBlock2.Text = weather.Info;
            allinone.mainInfo1.textBlock3.Text = weather.Top;
            allinone.mainInfo1.textBlock4.Text = weather.Low;
            allinone.mainInfo1.textBlock5.Text = weather.Wind1;
            allinone.mainInfo1.textBlock6.Text = weather.Wind2;
            allinone.mainInfo1.textBlock7.Text = weather.Date;
            allinone.mainInfo1.LiveTextBlock.Text = weather.Live;

            // Restores the heading that Refresh replaces with its updating text, so a finished
            // day-0 fetch clears the progress message.
            today.Text = "今日天气  天气变化";
            

            Uri pic = new Uri(uri, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(pic);
            System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
            img.SetSource(streamInfo.Stream);
            allinone.mainInfo1.image1.Source = img;
        }

        /// <summary>
        /// Starts a full update for the stored city: one request for today and one for each of days
        /// 1 to 3. The requests run in parallel and can finish in any order; each callback saves
        /// and draws only its own day.
        /// </summary>
        private void Refresh()
        {
            // Proceeds when a city is shown, or when a city change is pending even though the card
            // still shows the no-city title.
            if (!allinone.mainInfo1.textBlock1.Text.Equals("请设置城市") || !"0".Equals(IsolatedStorageSettings.ApplicationSettings[set] as string))
            {
                // Restarts the count of arrived forecast days, so the back tile is rebuilt after
                // the third reply of this round.
                tileflag = 0;
                today.Text = "更新中...";
                Weather weather = new Weather();
                weather = IsolatedStorageSettings.ApplicationSettings[tq] as Weather;
                // A stored title of "_" sends no requests.
                if (!weather.Title.Equals("_"))
                {
                    SetStorage(weather.Title, 0);
                    SetFutureStorage1(weather.Title, 1);
                    SetFutureStorage2(weather.Title, 2);
                    SetFutureStorage3(weather.Title, 3);
                }
            }

        }

        /// <summary>
        /// Redraws the whole trend chart and the off-screen back-tile control from the four stored
        /// Future values, with no network access. Each chart line is split into segments 01, 12 and
        /// 23, so a day's value sets the end of one segment and the start of the next. Example: Top
        /// 20 gives Y = 230 - 3 * 20 = 170, while Top -5 gives 245; since Y grows downward, warmer
        /// days sit higher.
        /// </summary>
        private void InitFuture()
        {
            Future future = new Future();
            future = InitWeather.GetFuture0();
            allinone.tendencyChart1.TopLine01.Y1 = 230 - 3 * future.Top;
            allinone.tendencyChart1.LowLine01.Y1 = 230 - 3 * future.Low;

            Future future1 = new Future();
            future1 = InitWeather.GetFuture1();
            allinone.tendencyChart1.TextBlock1.Text = future1.Info;
            string pic = future1.Uri;
            Uri pic1 = new Uri(pic, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(pic1);
            System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
            img.SetSource(streamInfo.Stream);
            allinone.tendencyChart1.image1.Source = img;
            allinone.tendencyChart1.TopLine01.Y2 = 230 - 3 * future1.Top;
            allinone.tendencyChart1.TopLine12.Y1 = 230 - 3 * future1.Top;
            allinone.tendencyChart1.LowLine01.Y2 = 230 - 3 * future1.Low;
            allinone.tendencyChart1.LowLine12.Y1 = 230 - 3 * future1.Low;

            Future future2 = new Future();
            future2 = InitWeather.GetFuture2();
            allinone.tendencyChart1.TextBlock2.Text = future2.Info;
            string pic2 = future2.Uri;
            Uri pic3 = new Uri(pic2, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo streamInfo1 = Application.GetResourceStream(pic3);
            System.Windows.Media.Imaging.BitmapImage img1 = new System.Windows.Media.Imaging.BitmapImage();
            img1.SetSource(streamInfo1.Stream);
            allinone.tendencyChart1.image2.Source = img1;
            allinone.tendencyChart1.TopLine12.Y2 = 230 - 3 * future2.Top;
            allinone.tendencyChart1.TopLine23.Y1 = 230 - 3 * future2.Top;
            allinone.tendencyChart1.LowLine12.Y2 = 230 - 3 * future2.Low;
            allinone.tendencyChart1.LowLine23.Y1 = 230 - 3 * future2.Low;

            Future future3 = new Future();
            future3 = InitWeather.GetFuture3();
            allinone.tendencyChart1.TextBlock3.Text = future3.Info;
            string pic4 = future3.Uri;
            Uri pic5 = new Uri(pic4, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo streamInfo2 = Application.GetResourceStream(pic5);
            System.Windows.Media.Imaging.BitmapImage img2 = new System.Windows.Media.Imaging.BitmapImage();
            img2.SetSource(streamInfo2.Stream);
            allinone.tendencyChart1.image3.Source = img2;
            allinone.tendencyChart1.TopLine23.Y2 = 230 - 3 * future3.Top;
            allinone.tendencyChart1.LowLine23.Y2 = 230 - 3 * future3.Low;

            // The back-tile control gets the same three bitmaps and a Low~Top range for each day;
            // for example, Low 5 and Top 12 give "5~12℃". Unlike InitFuture1 to InitFuture3, this
            // does not re-render the tile image.
            backTileImage1.image1.Source = img;
            backTileImage1.image2.Source = img1;
            backTileImage1.image3.Source = img2;
            backTileImage1.top1.Text = future1.Low.ToString() + "~" + future1.Top.ToString() + "℃";
            backTileImage1.top2.Text = future2.Low.ToString() + "~" + future2.Top.ToString() + "℃";
            backTileImage1.top3.Text = future3.Low.ToString() + "~" + future3.Top.ToString() + "℃";

        }

        /// <summary>
        /// Sets only the left ends of both lines from the saved day-0 value; it runs after a day-0
        /// fetch. It does not add to tileflag, and today is not drawn on the back tile.
        /// </summary>
        private void InitFuture0()
        {
            Future future = new Future();
            future = InitWeather.GetFuture0();
            allinone.tendencyChart1.TopLine01.Y1 = 230 - 3 * future.Top;
            allinone.tendencyChart1.LowLine01.Y1 = 230 - 3 * future.Low;

        }

        /// <summary>
        /// Redraws day 1 from the value saved under day1: its text and icon, the end of segment 01
        /// and start of segment 12 on both lines, and the first slot of the back-tile control.
        /// </summary>
        private void InitFuture1()
        {
            Future future1 = new Future();
            future1 = InitWeather.GetFuture1();
            allinone.tendencyChart1.TextBlock1.Text = future1.Info;
            string pic = future1.Uri;
            Uri pic1 = new Uri(pic, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(pic1);
            System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
            img.SetSource(streamInfo.Stream);
            allinone.tendencyChart1.image1.Source = img;
            allinone.tendencyChart1.TopLine01.Y2 = 230 - 3 * future1.Top;
            allinone.tendencyChart1.TopLine12.Y1 = 230 - 3 * future1.Top;
            allinone.tendencyChart1.LowLine01.Y2 = 230 - 3 * future1.Low;
            allinone.tendencyChart1.LowLine12.Y1 = 230 - 3 * future1.Low;

            backTileImage1.image1.Source = img;
            backTileImage1.top1.Text = future1.Low.ToString() + "~" + future1.Top.ToString() + "℃";
            // Counts this reply. Only the reply that brings the count to parameter re-renders the
            // back image and pushes it to the tile.
            tileflag++;
            if (tileflag == parameter)
            {
                SetBackTileImage();
            }
        }

        /// <summary>
        /// Day-2 counterpart: sets the end of segment 12, the start of segment 23, and the second
        /// back-tile slot.
        /// </summary>
        private void InitFuture2()
        {
            Future future2 = new Future();
            future2 = InitWeather.GetFuture2();
            allinone.tendencyChart1.TextBlock2.Text = future2.Info;
            string pic2 = future2.Uri;
            Uri pic3 = new Uri(pic2, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo streamInfo1 = Application.GetResourceStream(pic3);
            System.Windows.Media.Imaging.BitmapImage img1 = new System.Windows.Media.Imaging.BitmapImage();
            img1.SetSource(streamInfo1.Stream);
            allinone.tendencyChart1.image2.Source = img1;
            allinone.tendencyChart1.TopLine12.Y2 = 230 - 3 * future2.Top;
            allinone.tendencyChart1.TopLine23.Y1 = 230 - 3 * future2.Top;
            allinone.tendencyChart1.LowLine12.Y2 = 230 - 3 * future2.Low;
            allinone.tendencyChart1.LowLine23.Y1 = 230 - 3 * future2.Low;

            backTileImage1.image2.Source = img1;
            backTileImage1.top2.Text = future2.Low.ToString() + "~" + future2.Top.ToString() + "℃";
            tileflag++;
            if (tileflag == parameter)
            {
                SetBackTileImage();
            }
        }

        /// <summary>
        /// Day-3 counterpart: ends segment 23, the last point on the chart, and fills the third
        /// back-tile slot.
        /// </summary>
        private void InitFuture3()
        {
            Future future3 = new Future();
            future3 = InitWeather.GetFuture3();
            allinone.tendencyChart1.TextBlock3.Text = future3.Info;
            string pic4 = future3.Uri;
            Uri pic5 = new Uri(pic4, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo streamInfo2 = Application.GetResourceStream(pic5);
            System.Windows.Media.Imaging.BitmapImage img2 = new System.Windows.Media.Imaging.BitmapImage();
            img2.SetSource(streamInfo2.Stream);
            allinone.tendencyChart1.image3.Source = img2;
            allinone.tendencyChart1.TopLine23.Y2 = 230 - 3 * future3.Top;
            allinone.tendencyChart1.LowLine23.Y2 = 230 - 3 * future3.Low;

            backTileImage1.image3.Source = img2;
            backTileImage1.top3.Text = future3.Low.ToString() + "~" + future3.Top.ToString() + "℃";
            tileflag++;
            if (tileflag == parameter)
            {
                SetBackTileImage();
            }
        }

        /// <summary>
        /// Requests one day's weather for a city; HandleForecastResponse handles the reply. When
        /// CityToUrl returns "no", nothing is sent; the user is told the city has no data and the
        /// heading is restored.
        /// </summary>
        public void SetStorage(string city, int day)
        {
            string pageName = CityToUrl.GetUrlEncoding(city);
            if (pageName.Equals("no"))
            {
                // Queued through the dispatcher, so the message and heading change run on the UI
                // thread after the current handler returns.
                Dispatcher.BeginInvoke(delegate()
                {
                    MessageBox.Show("对不起，暂时没有\"" + city + "\"的天气信息。");
                    today.Text = "今日天气  天气变化";
                });

            }
            else
            {
                // The query carries the service password, the day number and the encoded city
                // name; UriBuilder joins it to the fixed endpoint.
                UriBuilder rquest = new UriBuilder("http://php.weather.sina.com.cn/xml.php");
                rquest.Query = "password=YOUR_SERVICE_PASSWORD" +
                    "&day=" + day +
                    "&city=" + pageName;
                var forecastRequest = (HttpWebRequest)WebRequest.Create(rquest.Uri);
                // The state object carries the request into the callback, which needs it to call
                // EndGetResponse.
                var asyncState = new ForecastUpdateState() { AsyncRequest = forecastRequest };

                forecastRequest.BeginGetResponse(HandleForecastResponse, asyncState);
            }
        }

        /// <summary>
        /// Runs as the BeginGetResponse callback, off the UI thread. A network failure comes out of
        /// EndGetResponse as WebException and is caught by the outer handler; any failure while
        /// reading or parsing the XML is caught by the inner one. Both failure paths report on the
        /// UI thread and restore the heading.
        /// </summary>
        private void HandleForecastResponse(IAsyncResult asyncResult)
        {
            try
            {

                var state = (ForecastUpdateState)asyncResult.AsyncState;
                var forecastRequest = state.AsyncRequest;

                state.AsyncResponse = (HttpWebResponse)forecastRequest.EndGetResponse(asyncResult);

                // Builds today's Weather for the main card and a Future for the chart's first
                // point, both from the same Weather element.
                Weather weather = new Weather();
                Future future0 = new Future();
                try
                {
                    XElement weatherData;
                    using (System.IO.Stream stream = state.AsyncResponse.GetResponseStream())
                    {
                        weatherData = XElement.Load(stream);
                    }
                    // Only the first Weather element is read. If there is none, First throws
                    // InvalidOperationException, which is reported as a parse error.
                    var now = weatherData.Descendants("Weather").First();
                    weather.Title = (string)now.Element("city");
                    weather.Date = (string)now.Element("savedate_weather");
                    // The same status text picks a packaged icon for the card and a network image
                    // address for the tile's front.
                    weather.Uri = SelectPicUri.GetPicUri((string)now.Element("status1"));
                    weather.NetUri = SelectPicUri.GetNetPic((string)now.Element("status1"));
                    weather.Info = (string)now.Element("status1");
                    weather.Air = "空气质量" + (string)now.Element("pollution_l");
                    weather.Wind1 = (string)now.Element("direction1");
                    weather.Wind2 = "风速:" + (string)now.Element("power1") + "级";
                    weather.Radio = "紫外线" + (string)now.Element("zwx_s"); ;
                    weather.Top = "最高:" + (string)now.Element("temperature1") + "℃";
                    weather.Low = "最低:" + (string)now.Element("temperature2") + "℃";
                    weather.Live = String.Format("生活建议：" + "\n    " + (string)now.Element("gm_s") + (string)now.Element("ssd_s"));
                    // The Future text is the status, a newline, then a Low~High range such as
                    // "5~12℃".
                    future0.Info = String.Format(weather.Info + "\n" + (string)now.Element("temperature2") + "~" + (string)now.Element("temperature1") + "℃");
                    future0.Uri = weather.Uri;
                    // The explicit int conversions throw on a missing or non-numeric
                    // temperature, which is reported as a parse error.
                    future0.Top = (int)now.Element("temperature1");
                    future0.Low = (int)now.Element("temperature2");

                    // Settings, controls and the tile are touched only inside this delegate, which
                    // runs on the UI thread. The new values are saved before InitApp and
                    // InitFuture0 redraw; those methods take their data from InitWeather, not from
                    // these locals.
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        IsolatedStorageSettings.ApplicationSettings[day0] = future0;
                        IsolatedStorageSettings.ApplicationSettings[tq] = weather;
                        IsolatedStorageSettings.ApplicationSettings.Save();

                        InitApp();
                        InitFuture0();

                        // The pinned tile is found by the query text the pin button gives to
                        // ShellTile.Create. When nothing is pinned, only the page is updated.
                        ShellTile TileToFind = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("DefaultTitle=Tile"));
                        if (TileToFind != null)
                        {
                            // Front title example: city X with Low 5 and Top 12 gives "X 5~12℃".
                            // The front image comes from the network address chosen from the
                            // status.
                            StandardTileData TileData = new StandardTileData
                            {
                                Title = String.Format(weather.Title + " " + future0.Low +"~" + future0.Top +"℃"),
                                BackgroundImage = new Uri(weather.NetUri),
                                BackTitle = "白菜天气"
                            };
                            TileToFind.Update(TileData);
                        }

                    });
                }
                catch (Exception)
                {
                    // This handler posts through the page's Dispatcher, while the success path
                    // uses Deployment.Current.Dispatcher; both deliver to the UI thread.
                    Dispatcher.BeginInvoke(delegate()
                    {
                        MessageBox.Show("数据解析错误。");
                        today.Text = "今日天气  天气变化";
                    });
                }
            }
            catch (WebException)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    MessageBox.Show("网络连接故障。");
                    today.Text = "今日天气  天气变化";
                });
            }
        }

        /// <summary>
        /// Opens the city picker on demand, whatever the init flag holds.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/SelectCity.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Manual refresh, under the same guard as the automatic one in MainPage_Loaded.
        /// </summary>
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            Refresh();
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Help.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Pins a tile for the stored city when none is pinned yet. Its front shows the stored
        /// title and today's range; its back shows the image rendered from the off-screen control.
        /// The user is first asked about the periodic agent: OK registers it, Cancel removes any
        /// existing one.
        /// </summary>
        private void ApplicationBarIconButton_Click_2(object sender, EventArgs e)
        {
            
            ShellTile TileToFind = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("DefaultTitle=Tile"));
            if (TileToFind == null)
            {
                Weather weather = new Weather();
                weather = IsolatedStorageSettings.ApplicationSettings[tq] as Weather;
                Future future = new Future();
                future = IsolatedStorageSettings.ApplicationSettings[day0] as Future;
            
                // Nothing is pinned while no city has been fetched; a newly chosen city whose
                // fetch failed has no icon address yet.
                if (!weather.Title.Equals("请设置城市") && weather.NetUri != null)
                {
                    StandardTileData data = new StandardTileData
                    {
                        Title = String.Format(weather.Title + " " + future.Low + "~" + future.Top + "℃"),
                        BackgroundImage = new Uri(weather.NetUri),
                        BackBackgroundImage = new Uri(CreateBackground()),
                        BackTitle = "白菜天气"
                    };

                    MessageBoxResult result = MessageBox.Show("强烈建议开启,以便瓷砖及时显示信息是否过期。随后您也可以在帮助中自行开启。", "开启天气更新提示?", MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        StartPeriodicTask();
                    }
                    else
                    {
                        StopPeriodicTask();
                    }
                    // Every tile lookup in this page searches for the DefaultTitle=Tile query
                    // given here.
                    ShellTile.Create(new Uri("/MainPage.xaml?DefaultTitle=Tile", UriKind.Relative), data);
                }
            }

        }

        /// <summary>
        /// Saves an image of the card and chart through ScreenShot, named from the local time to
        /// the second. Names therefore differ only between saves made at least a second apart.
        /// </summary>
        private void ApplicationBarMenuItem_Click_1(object sender, EventArgs e)
        {
            ScreenShot.SaveToMediaLibrary(allinone, DateTime.Now.ToString("yyyyMMddHHmmss"));


        }

        /// <summary>
        /// Requests one forecast day and passes the reply to HandleFutureResponse1. An unmapped
        /// city returns silently; the message for it comes from SetStorage, which Refresh calls
        /// first with the same city.
        /// </summary>
        public void SetFutureStorage1(string city, int day)
        {
            string pageName = CityToUrl.GetUrlEncoding(city);
            if (pageName.Equals("no"))
            {
                return;
            }
            UriBuilder rquest = new UriBuilder("http://php.weather.sina.com.cn/xml.php");
            rquest.Query = "password=YOUR_SERVICE_PASSWORD" +
                "&day=" + day +
                "&city=" + pageName;
            var forecastRequest = (HttpWebRequest)WebRequest.Create(rquest.Uri);
            var asyncState = new ForecastUpdateState() { AsyncRequest = forecastRequest };

            forecastRequest.BeginGetResponse(HandleFutureResponse1, asyncState);
        }

        /// <summary>
        /// Same flow as HandleForecastResponse, but it fills only a Future and saves it under day1.
        /// Both failure paths post an empty delegate, so a failed day keeps its old chart values
        /// and the back-tile count falls short for this round.
        /// </summary>
        private void HandleFutureResponse1(IAsyncResult asyncResult)
        {
            try
            {

                var state = (ForecastUpdateState)asyncResult.AsyncState;
                var forecastRequest = state.AsyncRequest;

                state.AsyncResponse = (HttpWebResponse)forecastRequest.EndGetResponse(asyncResult);


                Future future = new Future();
                try
                {
                    XElement weatherData;
                    using (System.IO.Stream stream = state.AsyncResponse.GetResponseStream())
                    {
                        weatherData = XElement.Load(stream);
                    }
                    var now = weatherData.Descendants("Weather").First();
                    future.Uri = SelectPicUri.GetPicUri((string)now.Element("status1"));
                    future.Info = String.Format((string)now.Element("status1") + "\n" + (string)now.Element("temperature2") + "~" + (string)now.Element("temperature1") + "℃");
                    future.Top = (int)now.Element("temperature1");
                    future.Low = (int)now.Element("temperature2");

                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        // Saved before InitFuture1 runs; InitFuture1 takes the day's data from
                        // InitWeather.GetFuture1, not from this local.
                        IsolatedStorageSettings.ApplicationSettings[day1] = future;
                        IsolatedStorageSettings.ApplicationSettings.Save();

                        InitFuture1();
                    });
                }
                catch (Exception)
                {
                    Dispatcher.BeginInvoke(delegate()
                    {
                    });
                }
            }
            catch (WebException)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                });
            }
        }

        /// <summary>
        /// Day-2 variant of SetFutureStorage1; its reply goes to HandleFutureResponse2.
        /// </summary>
        public void SetFutureStorage2(string city, int day)
        {
            string pageName = CityToUrl.GetUrlEncoding(city);
            if (pageName.Equals("no"))
            {
                return;
            }
            UriBuilder rquest = new UriBuilder("http://php.weather.sina.com.cn/xml.php");
            rquest.Query = "password=YOUR_SERVICE_PASSWORD" +
                "&day=" + day +
                "&city=" + pageName;
            var forecastRequest = (HttpWebRequest)WebRequest.Create(rquest.Uri);
            var asyncState = new ForecastUpdateState() { AsyncRequest = forecastRequest };

            forecastRequest.BeginGetResponse(HandleFutureResponse2, asyncState);
        }

        /// <summary>
        /// Parses day 2 into a Future, saves it under day2 and calls InitFuture2 on the UI thread.
        /// Failures are dropped without any message.
        /// </summary>
        private void HandleFutureResponse2(IAsyncResult asyncResult)
        {
            try
            {

                var state = (ForecastUpdateState)asyncResult.AsyncState;
                var forecastRequest = state.AsyncRequest;


                state.AsyncResponse = (HttpWebResponse)forecastRequest.EndGetResponse(asyncResult);


                Future future = new Future();
                try
                {
                    XElement weatherData;
                    using (System.IO.Stream stream = state.AsyncResponse.GetResponseStream())
                    {
                        weatherData = XElement.Load(stream);
                    }
                    var now = weatherData.Descendants("Weather").First();
                    future.Uri = SelectPicUri.GetPicUri((string)now.Element("status1"));
                    future.Info = String.Format((string)now.Element("status1") + "\n" + (string)now.Element("temperature2") + "~" + (string)now.Element("temperature1") + "℃");
                    future.Top = (int)now.Element("temperature1");
                    future.Low = (int)now.Element("temperature2");

                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        IsolatedStorageSettings.ApplicationSettings[day2] = future;
                        IsolatedStorageSettings.ApplicationSettings.Save();

                        InitFuture2();
                    });
                }
                catch (Exception)
                {
                    Dispatcher.BeginInvoke(delegate()
                    {
                    });
                }
            }
            catch (WebException)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                });
            }
        }

        /// <summary>
        /// Day-3 variant of SetFutureStorage1; its reply goes to HandleFutureResponse3.
        /// </summary>
        public void SetFutureStorage3(string city, int day)
        {
            string pageName = CityToUrl.GetUrlEncoding(city);
            if (pageName.Equals("no"))
            {
                return;
            }
            UriBuilder rquest = new UriBuilder("http://php.weather.sina.com.cn/xml.php");
            rquest.Query = "password=YOUR_SERVICE_PASSWORD" +
                "&day=" + day +
                "&city=" + pageName;
            var forecastRequest = (HttpWebRequest)WebRequest.Create(rquest.Uri);
            var asyncState = new ForecastUpdateState() { AsyncRequest = forecastRequest };

            forecastRequest.BeginGetResponse(HandleFutureResponse3, asyncState);
        }

        /// <summary>
        /// Parses day 3 into a Future, saves it under day3 and calls InitFuture3 on the UI thread.
        /// Failures are dropped without any message.
        /// </summary>
        private void HandleFutureResponse3(IAsyncResult asyncResult)
        {
            try
            {

                var state = (ForecastUpdateState)asyncResult.AsyncState;
                var forecastRequest = state.AsyncRequest;


                state.AsyncResponse = (HttpWebResponse)forecastRequest.EndGetResponse(asyncResult);


                Future future = new Future();
                try
                {
                    XElement weatherData;
                    using (System.IO.Stream stream = state.AsyncResponse.GetResponseStream())
                    {
                        weatherData = XElement.Load(stream);
                    }
                    var now = weatherData.Descendants("Weather").First();
                    future.Uri = SelectPicUri.GetPicUri((string)now.Element("status1"));
                    future.Info = String.Format((string)now.Element("status1") + "\n" + (string)now.Element("temperature2") + "~" + (string)now.Element("temperature1") + "℃");
                    future.Top = (int)now.Element("temperature1");
                    future.Low = (int)now.Element("temperature2");

                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        IsolatedStorageSettings.ApplicationSettings[day3] = future;
                        IsolatedStorageSettings.ApplicationSettings.Save();

                        InitFuture3();
                    });
                }
                catch (Exception)
                {
                    Dispatcher.BeginInvoke(delegate()
                    {
                    });
                }
            }
            catch (WebException)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                });
            }
        }




        /// <summary>
        /// Registers the background agent afresh. Any existing action with this name is removed
        /// first, so Add never meets a duplicate name. The agent is then queued for a test launch
        /// 21600 seconds, that is 6 hours, later.
        /// </summary>
        private void StartPeriodicTask()
        {
            StopPeriodicTask();
            _tskPeriodic =
                new PeriodicTask(AgentName);

            // The description is required for periodic agents. This is the string that the user
            // will see in the background services Settings page on the device.
            _tskPeriodic.Description =
                "后台检查并在瓷砖上提示天气信息是否需要更新，此服务为本地服务不会联网，不会产生任何流量，偶尔占用极少量内存，强烈建议您开启。";

                // IsTaskStart checks the instance created just above, not the one StopPeriodicTask
                // removed.
                if (!IsTaskStart())
                {
                    try
                    {
                        ScheduledActionService.Add(_tskPeriodic);
                        ScheduledActionService.LaunchForTest(AgentName, TimeSpan.FromSeconds(21600));
                    }
                    catch (InvalidOperationException)
                    {
                        // 用户在设置中关闭了本应用的后台任务，或后台代理已达上限
                        MessageBox.Show("无法开启后台更新，请在设置的后台任务中允许本应用。");
                    }
                }
        }

        /// <summary>
        /// Find guards the removal, so this does nothing when no agent is registered under
        /// AgentName.
        /// </summary>
        private void StopPeriodicTask()
        {
            ScheduledAction action = ScheduledActionService.Find(AgentName);
            if (action != null)
            {
                ScheduledActionService.Remove(AgentName);
            }

        }

        /// <summary>
        /// True only when the cached task object exists and reports itself scheduled; it does not
        /// ask ScheduledActionService.
        /// </summary>
        private bool IsTaskStart()
        {
            if (_tskPeriodic != null && _tskPeriodic.IsScheduled)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the cached agent's description while it is scheduled, otherwise an empty string.
        /// </summary>
        string GetTaskDescription()
        {
            if (_tskPeriodic != null && _tskPeriodic.IsScheduled)
            {
                return _tskPeriodic.Description;
            }
            return String.Empty;
        }

        /// <summary>
        /// Re-renders the back image from backTileImage1 and pushes only that field, leaving the
        /// pinned tile's front title and image unchanged. Does nothing when no tile is pinned.
        /// </summary>
        private void SetBackTileImage()
        {
            ShellTile TileToFind = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("DefaultTitle=Tile"));
            if (TileToFind != null)
            {
                StandardTileData TileData = new StandardTileData
                {
                    BackBackgroundImage = new Uri(CreateBackground())
                };
                TileToFind.Update(TileData);
            }
        }

        // Creates the background bitmap for the tile
        private string CreateBackground()
        {
            // Get a WriteableBitmap 
            WriteableBitmap bitmap = new WriteableBitmap(backTileImage1, null);

            // The bitmap is captured from backTileImage1 as currently drawn, so its slots must be
            // filled first. Shared/ShellContent is the isolated-storage folder from which tiles
            // can load isostore images.
            string bgDirPath = "Shared/ShellContent/tiles";
            string bgRelativePath = bgDirPath + "/BackLiveTile.jpg";

            // Create a directory (if it doesn't exist)
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.DirectoryExists(bgDirPath))
                {
                    store.CreateDirectory(bgDirPath);
                }

                // FileMode.Create overwrites the one file each time, written as a 173 by 173 JPEG
                // at quality 100, so the tile always uses the same image path.
                using (IsolatedStorageFileStream stream = store.OpenFile(bgRelativePath, FileMode.Create))
                {
                    // Save the jpeg
                    bitmap.SaveJpeg(stream, 173, 173, 0, 100);
                }
            }

            // Return the file path for the background image
            return "isostore:/" + bgRelativePath;

        }

        /// <summary>
        /// Carries the request into the callback and holds the response it returns. Each request
        /// gets its own instance, so the parallel day requests share no state.
        /// </summary>
        public class ForecastUpdateState
        {
            public HttpWebRequest AsyncRequest { get; set; }

            public HttpWebResponse AsyncResponse { get; set; }
        }

    }
}
