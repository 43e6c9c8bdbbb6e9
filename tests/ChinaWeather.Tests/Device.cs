using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using WeatherService;
using Xunit;

// The phone, its settings and the dispatcher are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChinaWeather.Tests
{
    /// <summary>Launches the app on the phone stand-in, with its HTTP going to the forecast replacement.</summary>
    static class Device
    {
        public static readonly WeatherServer Server = new WeatherServer(0);

        /// <summary>A launch with the settings left by the last one.</summary>
        public static Phone.Phone Launch(string proxy = null)
        {
            WebRequest.DefaultWebProxy = new WebProxy(proxy ?? "http://127.0.0.1:" + Server.Port);
            return new Phone.Phone();
        }

        /// <summary>A first launch: empty settings and isolated storage.</summary>
        public static Phone.Phone FirstLaunch()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                store.Remove();
            return Launch();
        }

        /// <summary>A first launch that confirms the preselected 北京 and fetches its forecast.</summary>
        public static Phone.Phone Beijing()
        {
            Phone.Phone phone = FirstLaunch();
            phone.Execute("tap 确定");
            return phone;
        }

        /// <summary>Runs a command, answering a message box with the given line; gives what was printed and the screen.</summary>
        public static string Run(this Phone.Phone phone, string command, string answer = "")
        {
            string screen = null;
            return Printed(() => screen = phone.Execute(command), answer) + screen;
        }

        /// <summary>What the phone printed while doing the work.</summary>
        public static string Printed(Action work, string answer = "")
        {
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            Console.SetIn(new StringReader(answer));
            try
            {
                work();
                return printed.ToString();
            }
            finally
            {
                Console.SetOut(output);
            }
        }
    }
}
