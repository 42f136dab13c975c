// Stand-in for the game's servers (not rebuilt): one program bound to 127.0.0.1 only, keeping its
// state in memory. It serves the web API the game posts its forms to (cloud save: Cloud.cs; the
// multiplayer web calls and services: their own files of the partial class Api).
//
//   dotnet run --project stubs/GameServer [http=7780] [name=value ...]
//
// Every "name=value" argument lands in Api.Options (http is the HTTP port; other parts read
// theirs with Api.Option). In-process (tests): Api.Start(port) (0 = a free port, then read
// Api.HttpPort) and Api.Stop(); each Start begins with empty state.
//
// How the parts join in (all found by reflection on the partial class Api, any visibility):
//   static string Action_<Name>(Dictionary<string,string> form)  answers the POST whose form
//                                                                field Action is <Name>
//   static void Start_<Name>()  /  static void Stop_<Name>()     run by Api.Start / Api.Stop
// Requests are answered under lock (Api.Sync); other threads that touch shared state lock it too.
// An unknown Action is answered "<ERROR=tCloudErrorUnknownAction>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            foreach (string arg in args)
            {
                int eq = arg.IndexOf('=');
                if (eq > 0)
                {
                    Api.Options[arg.Substring(0, eq)] = arg.Substring(eq + 1);
                }
            }

            Api.Start(Api.Option("http", Api.DefaultHttpPort));
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + Api.HttpPort + "/ (Ctrl+C stops it)");

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.Wait();

            Api.Stop();
        }
    }

    public static partial class Api
    {
        public const int DefaultHttpPort = 7780;

        public static readonly Dictionary<string, string> Options = new Dictionary<string, string>();
        public static readonly object Sync = new object();

        public static int HttpPort { get; private set; }

        static HttpListener listener;
        static Thread serveThread;

        /// <summary>
        /// An integer option given to Main ("name=value"), or the default.
        /// </summary>
        public static int Option(string name, int defaultValue)
        {
            string text;
            int value;
            if (Options.TryGetValue(name, out text) && int.TryParse(text, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void Start(int httpPort)
        {
            Stop();

            lock (Sync)
            {
                ResetCloud();
            }

            if (httpPort == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                httpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            listener.Start();
            HttpPort = httpPort;

            HttpListener serving = listener;
            serveThread = new Thread(() => Serve(serving)) { IsBackground = true, Name = "GameServer HTTP" };
            serveThread.Start();

            foreach (MethodInfo hook in Hooks("Start_"))
            {
                hook.Invoke(null, null);
            }
        }

        public static void Stop()
        {
            if (listener == null)
            {
                return;
            }

            foreach (MethodInfo hook in Hooks("Stop_"))
            {
                hook.Invoke(null, null);
            }

            listener.Close();
            serveThread.Join();
            listener = null;
            serveThread = null;
        }

        static IEnumerable<MethodInfo> Hooks(string prefix)
        {
            foreach (MethodInfo m in typeof(Api).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name.StartsWith(prefix, StringComparison.Ordinal) && m.GetParameters().Length == 0)
                {
                    yield return m;
                }
            }
        }

        static void Serve(HttpListener serving)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = serving.GetContext();
                }
                catch (Exception)
                {
                    // the listener was closed
                    return;
                }
                Answer(context);
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            string text;
            int status = 200;
            try
            {
                text = Dispatch(ParseForm(body));
            }
            catch (Exception e)
            {
                // a fault of the stand-in itself: the game sees a failed request
                Console.WriteLine("GameServer: " + e);
                text = e.GetBaseException().Message;
                status = 500;
            }

            byte[] reply = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            try
            {
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        /// <summary>
        /// application/x-www-form-urlencoded: "name=value&amp;..." with '+' for spaces.
        /// </summary>
        public static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
            }
            return form;
        }

        /// <summary>
        /// The reply to one request: the Action_ method named by its Action field.
        /// </summary>
        public static string Dispatch(Dictionary<string, string> form)
        {
            string action;
            MethodInfo handler = null;
            if (form.TryGetValue("Action", out action) && action.Length > 0)
            {
                handler = typeof(Api).GetMethod("Action_" + action, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new Type[] { typeof(Dictionary<string, string>) }, null);
            }
            if (handler == null || handler.ReturnType != typeof(string))
            {
                return "<ERROR=tCloudErrorUnknownAction>";
            }

            lock (Sync)
            {
                return (string)handler.Invoke(null, new object[] { form });
            }
        }
    }
}
