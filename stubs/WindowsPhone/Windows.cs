// Stand-in for the Windows Phone platform (Silverlight's System.Windows): the application, the
// element base classes, one UI-thread dispatcher, navigation, message boxes and the XAML loader.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        /// <summary>
        /// Never raised here, since no code in this class invokes it, while Silverlight raises it
        /// for exceptions the app does not handle.
        /// </summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>A file packaged beside the app, or null when there is none.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = Path.Combine(AppContext.BaseDirectory, uriResource.OriginalString.TrimStart('/'));
            // Reads a loose file under the app's directory, whereas the phone reads the resource
            // from the installed app package.
            return File.Exists(path) ? new StreamResourceInfo(File.OpenRead(path), null) : null;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.Load(component, resourceLocator);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs { }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher => Deployment.Current.Dispatcher;
    }

    public class UIElement : DependencyObject
    {
        /// <summary>The children the XAML gave this element.</summary>
        internal readonly List<UIElement> Kids = new List<UIElement>();
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }

        public event RoutedEventHandler Loaded;

        public object FindName(string name) => Names.TryGetValue(name, out object element) ? element : null;

        internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());
    }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    /// <summary>Prints the text; with OKCancel the user answers on the next input line, ok or cancel.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[MessageBox] " + caption + " " + messageBoxText);
            if (button == MessageBoxButton.OK) return MessageBoxResult.OK;
            Console.WriteLine("[MessageBox] ok / cancel?");
            return Console.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    /// <summary>Builds the element tree of a .xaml embedded in the app.</summary>
    static class Xaml
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        static XElement Read(Uri uri)
        {
            string path = uri.OriginalString.TrimStart('/').Split('?')[0];
            Assembly assembly = Application.Current?.GetType().Assembly;
            int at = path.IndexOf(";component/");
            if (at >= 0)
            {
                assembly = Assembly.Load(path.Substring(0, at));
                path = path.Substring(at + 11);
            }
            using (Stream stream = assembly.GetManifestResourceStream(path))
                return XDocument.Load(stream).Root;
        }

        internal static void Load(object component, Uri uri) => Apply(component, Read(uri), component);

        /// <summary>Creates the page whose x:Class the .xaml names.</summary>
        internal static PhoneApplicationPage CreatePage(Uri uri)
        {
            string type = (string)Read(uri).Attribute(X + "Class");
            return (PhoneApplicationPage)Activator.CreateInstance(Application.Current.GetType().Assembly.GetType(type));
        }

        /// <summary>Sets the attributes whose property exists, hooks events to the page's methods and adds the children.</summary>
        static void Apply(object target, XElement element, object page)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)page).Names[attribute.Value] = target;
                    ((FrameworkElement)target).Name = attribute.Value;
                }
                // Namespaced attributes (x:Name is handled above) and markup extensions such as
                // bindings or resources are skipped here, where the real XAML parser would resolve
                // them. Attributes naming no property or event are also skipped silently, where
                // the real parser raises a parse error.
                if (attribute.Name.Namespace != XNamespace.None || attribute.Value.StartsWith("{")) continue;
                PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
                EventInfo handler = target.GetType().GetEvent(attribute.Name.LocalName);
                if (property != null && property.CanWrite)
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                else if (handler != null)
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, page,
                        page.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
            }
            foreach (XElement child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    object item = Create(child, page);
                    if (target is UIElement parent) parent.Kids.Add((UIElement)item);
                    else ((ApplicationBar)target).Buttons.Add(item);
                    continue;
                }
                // A property element: only properties that exist here are set.
                PropertyInfo property = target.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property == null) continue;
                foreach (XElement value in child.Elements())
                {
                    if (property.GetValue(target) is IList list) list.Add(Create(value, page));
                    else property.SetValue(target, Create(value, page));
                }
            }
        }

        static object Create(XElement element, object page)
        {
            string space = element.Name.NamespaceName, name = element.Name.LocalName;
            Assembly platform = typeof(Xaml).Assembly;
            Type type;
            if (space.StartsWith("clr-namespace:"))
            {
                string full = space.Substring(14).Split(';')[0] + "." + name;
                type = platform.GetType(full) ?? page.GetType().Assembly.GetType(full);
            }
            else
            {
                type = platform.GetType("System.Windows.Controls." + name) ?? platform.GetType("System.Windows.Shapes." + name);
            }
            object created = Activator.CreateInstance(type);
            Apply(created, element, page);
            return created;
        }

        static object Convert(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(Uri)) return new Uri(value, UriKind.RelativeOrAbsolute);
            return type == typeof(object) ? value : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>One UI thread: BeginInvoke queues work that the phone runs.</summary>
    public class Dispatcher : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();

        // Web requests sent and not yet answered, whose callbacks may still queue work.
        static int requests;

        static Dispatcher() => DiagnosticListener.AllListeners.Subscribe(new Dispatcher());

        /// <summary>
        /// Queued work only runs inside Run, while the platform's dispatcher runs it on the UI
        /// thread by itself and returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a) => Queue.Enqueue(a);

        /// <summary>Runs the queued work until none has come, and no web request was out, for the given time.</summary>
        internal static void Run(TimeSpan idle)
        {
            Stopwatch quiet = Stopwatch.StartNew();
            while (quiet.Elapsed < idle)
            {
                if (Queue.TryDequeue(out Action work))
                {
                    work();
                    quiet.Restart();
                }
                else
                {
                    if (Volatile.Read(ref requests) > 0) quiet.Restart();
                    Thread.Sleep(10);
                }
            }
        }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref requests);
            if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref requests);
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }

        internal static void Clear() => Queue.Clear();
    }
}

namespace System.Windows.Navigation
{
    /// <summary>Queued navigation with a back stack of page instances.</summary>
    public sealed class NavigationService
    {
        internal readonly Stack<PhoneApplicationPage> BackStack = new Stack<PhoneApplicationPage>();

        internal PhoneApplicationPage Page { get; private set; }

        public bool CanGoBack => BackStack.Count > 0;

        public bool Navigate(Uri source)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                PhoneApplicationPage page = Xaml.CreatePage(source);
                if (Page != null) BackStack.Push(Page);
                Show(page);
            });
            return true;
        }

        public void GoBack() => Deployment.Current.Dispatcher.BeginInvoke(() => Show(BackStack.Pop()));

        void Show(PhoneApplicationPage page)
        {
            Page = page;
            // Only Loaded is raised, while the platform also calls the pages' OnNavigatedFrom and
            // OnNavigatedTo, which never happens here.
            page.RaiseLoaded();
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; }

        public Stream Stream { get; }
    }
}

namespace System.Windows.Media.Animation
{
    // Only named by the app's using directives.
    class Storyboard { }
}

namespace System.Windows.Documents
{
    // Only named by the app's using directives.
    class Run { }
}
