/*
 * Shows the app's description text and lets the user turn a periodic background agent on or off
 * with a switch. On load it looks up an existing agent by AgentName; if that agent is scheduled,
 * it sets the switch to checked without re-adding the agent. Checking the switch removes any
 * existing agent and registers a new one. Unchecking it removes the agent. The page also opens a
 * prefilled feedback email and navigates back from the app bar button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Scheduler;

namespace ChinaWeather
{
    public partial class Help : PhoneApplicationPage
    {
        /// <summary>
        /// The one name used to find, add, launch and remove the agent, so every scheduling call on
        /// this page keys on it.
        /// </summary>
        public static string AgentName = "CalmebexRefreshTile";
        /// <summary>
        /// Holds the agent found on load or created in StartPeriodicTask; IsTaskStart and
        /// GetTaskDescription read it.
        /// </summary>
        public PeriodicTask _tskPeriodic;
        public Help()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Help_Loaded);
        }

        void Help_Loaded(object sender, RoutedEventArgs e)
        {
            this.textBlock1.Text = string.Format("天气类软件。"
                + "\n v1.2 更新说明："
                +"\n ①更丰富的tile瓷砖信息"
                +"\n ②信息过期提醒"
                +"\n v1.x 版本特性："
                + "\n ①设置城市显示当日天气信息和穿衣出行建议。"
                + "\n ②提供未来几天的天气变化情况。"
                + "\n ③将城市天气信息钉到主页，Tile信息简单明快。"
                + "\n ④截图分享。");

            ScheduledAction action = ScheduledActionService.Find(AgentName);
            if (action != null)
            {//如果能找到这个代理，就执行下面的代码
                // The "as" cast gives null if the found action is not a PeriodicTask, and then
                // IsTaskStart returns false.
                _tskPeriodic = action as PeriodicTask;

                if (IsTaskStart() == true)
                {
                    // 只显示代理已开启，不重新添加代理
                    this.AgentSwitch.Checked -= AgentSwitch_Checked;
                    // Setting IsChecked raises Checked, so the handler is detached around this
                    // line. Reattaching it afterward lets later user taps still start the agent.
                    this.AgentSwitch.IsChecked = true;//代理是否开启
                    this.AgentSwitch.Checked += AgentSwitch_Checked;
                }
            }
        }

        //跳转到发邮件
        private void EmailButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the system mail composer with subject and recipient prefilled; Show hands
            // control to the system UI.
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            emailComposeTask.Subject = "天气预报应用反馈";
            emailComposeTask.To = "feedback@weather-app.example";

            emailComposeTask.Show();
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // GoBack throws when the back stack is empty, so it is called only when CanGoBack is
            // true.
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void AgentSwitch_Checked(object sender, RoutedEventArgs e)
        {
            StartPeriodicTask();
        }

        private void AgentSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            StopPeriodicTask();
        }


        /// <summary>
        /// 启动周期代理
        /// </summary>
        private void StartPeriodicTask()
        {

            // Any agent with the same name is removed first, because ScheduledActionService.Add
            // throws InvalidOperationException if the name is already registered.
            StopPeriodicTask();

            // A fresh task replaces the field, so later IsTaskStart checks refer to this new
            // instance.
            this._tskPeriodic = new PeriodicTask(AgentName);
            this._tskPeriodic.Description = "后台检查并在瓷砖上提示天气信息是否需要更新，此服务为本地服务不会联网，不会产生任何流量，偶尔占用极少量内存，强烈建议您开启。";
            // Create the task
            if (!this.IsTaskStart())//原始变量没有，还没有启动代理
            {
                try
                {
                    // 添加代理到用户码头
                    ScheduledActionService.Add(this._tskPeriodic);
                    // Asks the system to run the agent after the given delay: 21600 seconds is six
                    // hours.
                    ScheduledActionService.LaunchForTest(AgentName, TimeSpan.FromSeconds(21600));
                }
                catch (InvalidOperationException)
                {
                    // 用户在设置中关闭了本应用的后台任务，或后台代理已达上限
                    MessageBox.Show("无法开启后台更新，请在设置的后台任务中允许本应用。");
                    // Resetting the switch raises Unchecked, which runs StopPeriodicTask; its Find
                    // check means Remove is called only if an agent is registered.
                    this.AgentSwitch.IsChecked = false;
                }

            }
        }

        /// <summary>
        /// 关闭周期代理
        /// </summary>
        private void StopPeriodicTask()
        {
            // Find returns null when no action with that name is registered, so Remove is reached
            // only for an existing agent.
            ScheduledAction action = ScheduledActionService.Find(AgentName);
            if (action != null)
            {
                ScheduledActionService.Remove(AgentName);
            }
        }
        /// <summary>
        /// 是否已开始代理
        /// </summary>
        /// <returns></returns>
        private bool IsTaskStart()
        {
            // True only when a task object is held and the system reports it as scheduled.
            if (this._tskPeriodic != null && this._tskPeriodic.IsScheduled)//如果有代理，且已经激活
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// 取得任务描述
        /// </summary>
        /// <returns></returns>
        private string GetTaskDescription()
        {
            // Returns the description only for a scheduled agent and an empty string otherwise.
            if (this._tskPeriodic != null && this._tskPeriodic.IsScheduled)//如果有代理，且已经激活
            {
                return this._tskPeriodic.Description;
            }

            return string.Empty;
        }
    }

}// end for namespace ChinaWeather//
