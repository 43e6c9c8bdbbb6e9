namespace ChinaWeatherAgent
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using Microsoft.Phone.Scheduler;
    using System.IO.IsolatedStorage;
    using Microsoft.Phone.Shell;
    using System.Linq;

    public class ScheduledAgent : ScheduledTaskAgent
    {
        private const string tq = "tq";

        private static volatile bool _classInitialized;

        /// <remarks>
        /// ScheduledAgent constructor, initializes the UnhandledException handler
        /// </remarks>
        public ScheduledAgent()
        {
            // The flag keeps the handler from being attached twice when the agent is constructed
            // again in the same process.
            if (!_classInitialized)
            {
                _classInitialized = true;
                // Subscribe to the managed exception handler
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
                });
            }
        }

        /// Code to execute on Unhandled Exceptions
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// Agent that runs a scheduled task
        /// </summary>
        /// <param name="task">
        /// The invoked task
        /// </param>
        /// <remarks>
        /// This method is called when a periodic or resource intensive task is invoked
        /// </remarks>
        protected override void OnInvoke(ScheduledTask task)
        {
            if (task.Name == AgentName)
            {
                Weather modle = new Weather();
                // With no "tq" saved yet, or no forecast fetched for the chosen city, there is no
                // date, which counts as stale.
                if (IsolatedStorageSettings.ApplicationSettings.Contains(tq))
                {
                    modle = IsolatedStorageSettings.ApplicationSettings[tq] as Weather;
                }

                // The saved date must be in "yyyy-MM-dd" form to match; any other format counts as
                // stale and retitles the tile every run.
                if (modle == null || !(DateTime.Now.ToString("yyyy-MM-dd").Equals(modle.Date)))
                {
                    // Only the tile whose navigation URI carries "DefaultTitle=Tile" is changed;
                    // if none is pinned, nothing happens.
                    ShellTile _ActiveTiles = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("DefaultTitle=Tile"));
                    if (_ActiveTiles != null)
                    {
                        //Update the Application Tile
                        StandardTileData NewTileData = new StandardTileData { Title = "信息过期请更新" };
                        _ActiveTiles.Update(NewTileData);
                    }

                }

            }

            // 21600 seconds is six hours, so the agent asks to run again six hours later, even
            // when the task name did not match.
            ScheduledActionService.LaunchForTest(AgentName, TimeSpan.FromSeconds(21600));
            // Must come after all work; the agent process may be stopped once completion is
            // signalled.
            NotifyComplete();
        }

        public static string AgentName = "CalmebexRefreshTile";
    }
}
