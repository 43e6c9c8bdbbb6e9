// Stand-in for the Windows Phone platform (Microsoft.Phone, its toolkit, XNA media and the isolated
// storage settings): pages, pickers, tiles, scheduled agents, mail and pictures, doing the plain thing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : FrameworkElement
    {
        internal readonly NavigationService Service = new NavigationService();

        public bool Navigate(Uri source) => Service.Navigate(source);
    }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService => ((PhoneApplicationFrame)Application.Current.RootVisual).Service;

        public ApplicationBar ApplicationBar { get; set; }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void BackKeyPress(CancelEventArgs e) => OnBackKeyPress(e);
    }

    public class Panorama : FrameworkElement { }

    public class PanoramaItem : FrameworkElement { }

    /// <summary>Setting ItemsSource selects the first item; a new SelectedIndex raises SelectionChanged.</summary>
    public class ListPicker : FrameworkElement
    {
        IEnumerable items;
        int index = -1;

        public object Header { get; set; }

        public event SelectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => items;
            set
            {
                items = value;
                index = -1;
                SelectedIndex = Items.Count > 0 ? 0 : -1;
            }
        }

        internal List<object> Items => items?.Cast<object>().ToList() ?? new List<object>();

        public int SelectedIndex
        {
            get => index;
            set
            {
                if (index == value) return;
                index = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public object SelectedItem => index < 0 ? null : Items[index];
    }

    /// <summary>A new IsChecked raises Checked or Unchecked.</summary>
    public class ToggleSwitch : FrameworkElement
    {
        bool? isChecked = false;

        public object Header { get; set; }

        public event EventHandler<RoutedEventArgs> Checked;

        public event EventHandler<RoutedEventArgs> Unchecked;

        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs());
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public IList Buttons { get; } = new ArrayList();

        public IList MenuItems { get; } = new ArrayList();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem { }

    public abstract class ShellTileData
    {
        public string Title { get; set; }

        public Uri BackgroundImage { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackBackgroundImage { get; set; }

        public string BackTitle { get; set; }
    }

    /// <summary>The tiles on the start screen: the app's own, then those it pins.</summary>
    public class ShellTile
    {
        static readonly List<ShellTile> Tiles = new List<ShellTile>();

        internal readonly StandardTileData Data = new StandardTileData();

        public static IEnumerable<ShellTile> ActiveTiles => Tiles;

        public Uri NavigationUri { get; private set; }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            ShellTile tile = new ShellTile { NavigationUri = navigationUri };
            tile.Update(initialData);
            Tiles.Add(tile);
        }

        /// <summary>Changes only the fields the new data sets.</summary>
        public void Update(ShellTileData data)
        {
            StandardTileData standard = (StandardTileData)data;
            Data.Title = standard.Title ?? Data.Title;
            Data.BackgroundImage = standard.BackgroundImage ?? Data.BackgroundImage;
            Data.BackBackgroundImage = standard.BackBackgroundImage ?? Data.BackBackgroundImage;
            Data.BackTitle = standard.BackTitle ?? Data.BackTitle;
        }

        internal static void Reset()
        {
            Tiles.Clear();
            Tiles.Add(new ShellTile { NavigationUri = new Uri("/", UriKind.Relative) });
        }
    }
}

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name) { Name = name; }

        public string Name { get; }

        public bool IsScheduled { get; internal set; }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name) { }

        public string Description { get; set; }

        /// <summary>When LaunchForTest asked the agent to run.</summary>
        internal DateTime? LaunchTime { get; set; }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name) { }
    }

    public static class ScheduledActionService
    {
        internal static readonly List<ScheduledAction> Actions = new List<ScheduledAction>();

        /// <summary>The user has turned the app's background tasks off in the phone's settings: Add refuses.</summary>
        public static bool Disabled { get; set; }

        public static void Add(ScheduledAction action)
        {
            if (Disabled) throw new InvalidOperationException("Background tasks are turned off for this app.");
            if (Find(action.Name) != null) throw new InvalidOperationException(action.Name + " is already scheduled.");
            action.IsScheduled = true;
            Actions.Add(action);
        }

        public static ScheduledAction Find(string name) => Actions.FirstOrDefault(a => a.Name == name);

        public static void Remove(string name)
        {
            ScheduledAction action = Find(name);
            action.IsScheduled = false;
            Actions.Remove(action);
        }

        public static void LaunchForTest(string name, TimeSpan delay)
        {
            // Only records the launch time and starts nothing, whereas the platform runs the agent
            // after the delay.
            if (Find(name) is ScheduledTask task) task.LaunchTime = DateTime.Now + delay;
        }
    }

    public abstract class ScheduledTaskAgent
    {
        protected abstract void OnInvoke(ScheduledTask task);

        /// <summary>
        /// Does nothing here, while on the phone it tells the platform the agent has finished.
        /// </summary>
        protected void NotifyComplete() { }

        internal void Invoke(ScheduledTask task) => OnInvoke(task);
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// Prints a line instead of opening the platform's mail compose screen.
        /// </summary>
        public void Show() => Console.WriteLine("[Mail] To: " + To + "  Subject: " + Subject);
    }
}

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>Saves pictures to the folder MediaLibrary under the user's local data.</summary>
    public class MediaLibrary
    {
        internal static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MediaLibrary");

        /// <summary>
        /// Writes a .jpg file under the local data folder and returns nothing, whereas XNA's
        /// SavePicture adds the picture to the phone's media library and returns it as a Picture.
        /// </summary>
        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(Folder);
            using (FileStream file = File.Create(Path.Combine(Folder, name + ".jpg")))
                source.CopyTo(file);
            Console.WriteLine("[MediaLibrary] saved " + name + ".jpg");
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings; Save writes them to isolated storage, where the next launch reads them.</summary>
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static IsolatedStorageSettings settings;

        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings => settings ??= Load();

        public object this[string key]
        {
            get => values[key];
            set => values[key] = value;
        }

        public bool Contains(string key) => values.ContainsKey(key);

        public void Save()
        {
            var saved = values.ToDictionary(v => v.Key, v => v.Value == null ? null
                : new Entry { Type = v.Value.GetType().FullName + ", " + v.Value.GetType().Assembly.GetName().Name, Value = JsonSerializer.SerializeToElement(v.Value, v.Value.GetType()) });
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream file = store.OpenFile(FileName, FileMode.Create))
                JsonSerializer.Serialize(file, saved, Options);
        }

        static IsolatedStorageSettings Load()
        {
            IsolatedStorageSettings loaded = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return loaded;
                using (Stream file = store.OpenFile(FileName, FileMode.Open))
                    foreach (var v in JsonSerializer.Deserialize<Dictionary<string, Entry>>(file))
                        loaded.values[v.Key] = v.Value?.Value.Deserialize(Type.GetType(v.Value.Type));
            }
            return loaded;
        }

        /// <summary>Makes the next use read the settings again from isolated storage.</summary>
        internal static void Reload() => settings = null;

        class Entry
        {
            public string Type { get; set; }

            public JsonElement Value { get; set; }
        }
    }
}
