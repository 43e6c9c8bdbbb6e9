// Stand-in for the outside forecast service (xml.php?password=…&day=N&city=GB2312 text): a small HTTP
// server on 127.0.0.1 that answers from weather.xml, dated today; what it doesn't hold gets <Profiles />.
// Usage: WeatherService [PORT]   (the phone reaches it with http_proxy=http://127.0.0.1:PORT)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace WeatherService
{
    public class WeatherServer
    {
        readonly TcpListener listener;
        readonly XElement data = XElement.Load(Path.Combine(AppContext.BaseDirectory, "weather.xml"));

        public WeatherServer(int port)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Serve);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(client));
            }
        }

        /// <summary>Reads the request line (absolute or path form) and its headers, and answers the forecast.</summary>
        void Answer(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string target = reader.ReadLine().Split(' ')[1];
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                byte[] body = Encoding.UTF8.GetBytes(Forecast(target).ToString());
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: "
                    + body.Length + "\r\nConnection: close\r\n\r\n"));
                stream.Write(body);
            }
        }

        /// <summary>The city (GB2312 text) and day the query asks for, as Profiles/Weather elements.</summary>
        XElement Forecast(string target)
        {
            var query = HttpUtility.ParseQueryString(target.Substring(target.IndexOf('?') + 1), Encoding.GetEncoding("GB2312"));
            XElement day = data.Elements("Weather").FirstOrDefault(w => (string)w.Attribute("city") == query["city"] && (string)w.Attribute("day") == query["day"]);
            XElement profiles = new XElement("Profiles");
            if (day != null)
                profiles.Add(new XElement("Weather", day.Attributes().Where(a => a.Name != "day").Select(a => new XElement(a.Name, a.Value)),
                    new XElement("savedate_weather", DateTime.Now.ToString("yyyy-MM-dd"))));
            return profiles;
        }

        static void Main(string[] args)
        {
            WeatherServer server = new WeatherServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
            Console.WriteLine("forecast service on http://127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
