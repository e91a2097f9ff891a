// Stand-in for the ad platform's servers: an HttpListener on 127.0.0.1 with a route table
// (path -> handler). Each area (statistics collector, API, sign-in, file host)
// keeps its own store and adds its routes from its own file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace EvroVo.StandIn.Server
{
    public class StandInServer
    {
        private readonly Dictionary<string, Action<HttpListenerContext>> _routes =
            new Dictionary<string, Action<HttpListenerContext>>(StringComparer.OrdinalIgnoreCase);

        private HttpListener _listener;
        private Thread _thread;

        public StandInServer()
        {
            Stats = new StatCollector(this);
            Passport = new PassportStandIn(this);
            Api = new AdApiStandIn(this, Passport);
            Creative = new CreativeStandIn(this, Api);
            Material = new MaterialStandIn(this, Api);
        }

        /// <summary>The passport sign-in (request.php) and its sessions.</summary>
        public PassportStandIn Passport { get; }

        /// <summary>The ad platform's API (/eapi/...): accounts, reports, client calls, PVs.</summary>
        public AdApiStandIn Api { get; }

        /// <summary>Creative recommendations, the picture gallery and the picture host.</summary>
        public CreativeStandIn Creative { get; }

        /// <summary>The accounts' material (plans, groups, keywords, creatives, advanced styles) and its download tasks.</summary>
        public MaterialStandIn Material { get; }

        /// <summary>The statistics collector and the packages it received.</summary>
        public StatCollector Stats { get; }

        /// <summary>e.g. "http://127.0.0.1:8080/"; null until started.</summary>
        public string BaseAddress { get; private set; }

        public void Map(string path, Action<HttpListenerContext> handler)
        {
            _routes[path] = handler;
        }

        public void Start(int port)
        {
            BaseAddress = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "stand-in server" };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
            _thread.Join();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                Action<HttpListenerContext> handler;
                if (_routes.TryGetValue(context.Request.Url.AbsolutePath, out handler))
                {
                    handler(context);
                }
                else
                {
                    Reply(context, 404, "not found: " + context.Request.Url.AbsolutePath, "text/plain");
                }
            }
            catch (Exception e)
            {
                // A failing handler may have answered in part already: the connection is dropped.
                Console.Error.WriteLine(e);
                context.Response.Abort();
            }
        }

        public static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static void Reply(HttpListenerContext context, int status, string body, string contentType)
        {
            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
