// Stand-in for the phone that runs ChinaWeather: it creates the App, navigates to the manifest's
// start page, runs the queued UI work and prints the screen after each typed command:
// tap TEXT, pick HEADER ITEM, toggle HEADER, back, agent, quit (and ok / cancel when a message box asks).
using System;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;

namespace Phone
{
    public class Phone
    {
        readonly TimeSpan idle;
        readonly XElement manifest;

        /// <summary>True once the app has been closed.</summary>
        public bool Closed { get; private set; }

        /// <summary>Launches the app; settings already saved in isolated storage are read again.</summary>
        public Phone(int idleMilliseconds = 1000)
        {
            idle = TimeSpan.FromMilliseconds(idleMilliseconds);
            Dispatcher.Clear();
            ShellTile.Reset();
            ScheduledActionService.Actions.Clear();
            ScheduledActionService.Disabled = false;
            IsolatedStorageSettings.Reload();
            manifest = XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml")).Root;
            new ChinaWeather.App();
            string start = Manifest("DefaultTask").Attribute("NavigationPage").Value;
            Navigation.Navigate(new Uri("/" + start, UriKind.Relative));
            Dispatcher.Run(idle);
        }

        static NavigationService Navigation => ((PhoneApplicationFrame)Application.Current.RootVisual).Service;

        XElement Manifest(string name) => manifest.Descendants().First(e => e.Name.LocalName == name);

        /// <summary>Carries out one command, runs the work it queued and gives the screen.</summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string text = words.ElementAtOrDefault(1);
            PhoneApplicationPage page = Navigation.Page;
            switch (words.FirstOrDefault())
            {
                case "tap":
                    var item = page.ApplicationBar?.Buttons.Cast<ApplicationBarMenuItem>().Concat(page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>())
                        .FirstOrDefault(b => b.Text == text);
                    Button button = Find<Button>(page, b => (b.Content as string) == text);
                    if (item == null && button == null) return "nothing to tap: " + text;
                    if (item != null) item.RaiseClick();
                    else button.RaiseClick();
                    break;
                case "pick":
                    ListPicker picker = Find<ListPicker>(page, p => (p.Header as string) == text);
                    if (picker == null || !picker.Items.Contains(words.ElementAtOrDefault(2))) return "nothing to pick: " + line;
                    picker.SelectedIndex = picker.Items.IndexOf(words[2]);
                    break;
                case "toggle":
                    ToggleSwitch toggle = Find<ToggleSwitch>(page, s => (s.Header as string) == text);
                    if (toggle == null) return "nothing to toggle: " + text;
                    toggle.IsChecked = toggle.IsChecked != true;
                    break;
                case "back":
                    CancelEventArgs e = new CancelEventArgs();
                    page.BackKeyPress(e);
                    if (e.Cancel) break;
                    if (Navigation.CanGoBack) Navigation.GoBack();
                    else Closed = true;
                    break;
                case "agent":
                    XElement agent = Manifest("BackgroundServiceAgent");
                    // Unlike the phone, which runs a periodic agent on its own schedule, agents
                    // here run only on the agent command.
                    foreach (ScheduledTask task in ScheduledActionService.Actions.OfType<ScheduledTask>().ToList())
                    {
                        Type type = Type.GetType(agent.Attribute("Type").Value + ", " + agent.Attribute("Source").Value);
                        ((ScheduledTaskAgent)Activator.CreateInstance(type)).Invoke(task);
                    }
                    break;
                case "quit":
                    Closed = true;
                    break;
                default:
                    return "commands: tap TEXT | pick HEADER ITEM | toggle HEADER | back | agent | quit";
            }
            Dispatcher.Run(idle);
            return Closed ? "(the app is closed)" : Screen();
        }

        static T Find<T>(UIElement element, Func<T, bool> match) where T : UIElement
        {
            if (element is T found && match(found)) return found;
            return element.Kids.Select(k => Find(k, match)).FirstOrDefault(k => k != null);
        }

        /// <summary>The page's texts, images, chart lines, pickers, switches and buttons, then the tiles and scheduled tasks.</summary>
        public string Screen()
        {
            PhoneApplicationPage page = Navigation.Page;
            StringBuilder screen = new StringBuilder("==== " + page.GetType().Name + " ====\n");
            Print(page, screen, "");
            if (page.ApplicationBar != null)
                screen.Append("[app bar] " + string.Join(" | ", page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Select(b => b.Text))
                    + "  [menu] " + string.Join(" | ", page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Select(b => b.Text)) + "\n");
            foreach (ShellTile tile in ShellTile.ActiveTiles)
                screen.Append("[tile] " + tile.NavigationUri + "  title: " + tile.Data.Title + "  front: " + tile.Data.BackgroundImage
                    + "  back: " + tile.Data.BackBackgroundImage + Jpeg(tile.Data.BackBackgroundImage) + "  back title: " + tile.Data.BackTitle + "\n");
            foreach (ScheduledTask task in ScheduledActionService.Actions.OfType<ScheduledTask>())
                screen.Append("[task] " + task.Name + " scheduled: " + task.IsScheduled + "  runs at: " + task.LaunchTime + "\n");
            return screen.ToString();
        }

        static void Print(UIElement element, StringBuilder screen, string prefix)
        {
            string name = prefix + (element as FrameworkElement)?.Name;
            switch (element)
            {
                case TextBlock text when text.Text != "":
                    screen.Append(name + ": " + text.Text.Replace("\n", " / ") + "\n");
                    break;
                case Image image when image.Source is BitmapImage bitmap:
                    screen.Append(name + ": [image " + bitmap.File + "]\n");
                    break;
                case Line chart:
                    screen.Append(name + ": " + chart.Y1 + "→" + chart.Y2 + "\n");
                    break;
                case ListPicker picker:
                    screen.Append("[picker " + picker.Header + "] " + picker.SelectedItem + "  of: " + string.Join(" ", picker.Items) + "\n");
                    break;
                case ToggleSwitch toggle:
                    screen.Append("[switch " + toggle.Header + "] " + (toggle.IsChecked == true ? "on" : "off") + "\n");
                    break;
                case Button button:
                    screen.Append("[button " + button.Content + "]\n");
                    break;
            }
            // Names inside a user control are shown behind the control's name.
            if (element is UserControl && !(element is PhoneApplicationPage)) prefix = name + ".";
            foreach (UIElement kid in element.Kids) Print(kid, screen, prefix);
        }

        /// <summary>Tells whether an isostore: image is there and is a JPEG.</summary>
        static string Jpeg(Uri image)
        {
            if (image == null || !image.OriginalString.StartsWith("isostore:/")) return "";
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string path = image.OriginalString.Substring(10);
                if (!store.FileExists(path)) return " (missing)";
                using (Stream file = store.OpenFile(path, FileMode.Open))
                    return file.ReadByte() == 0xFF && file.ReadByte() == 0xD8 ? " (JPEG, " + file.Length + " bytes)" : " (not a JPEG)";
            }
        }

        static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            Phone phone = new Phone();
            Console.WriteLine(phone.Screen());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null)
                Console.WriteLine(phone.Execute(line));
        }
    }
}
