// Stand-in for the statistics collector that Lannemex's LogUploader posts to: POST /pstat/plog.php
// takes "p=cssdk&content=<base64 of gzipped JSON>", keeps each decoded package, and
// GET /_debug/stat gives them back as a JSON array.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public class StatCollector
    {
        private readonly List<JObject> _packages = new List<JObject>();

        public StatCollector(StandInServer server)
        {
            server.Map("/pstat/plog.php", Collect);
            server.Map("/_debug/stat", ReadBack);
        }

        /// <summary>Every package received, oldest first: {"header":{..},"event":[..],"exception":[..]}.</summary>
        public IList<JObject> Packages
        {
            get
            {
                lock (_packages)
                {
                    return _packages.ToList();
                }
            }
        }

        private void Collect(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST")
            {
                StandInServer.Reply(context, 405, "POST only", "text/plain");
                return;
            }

            var fields = StandInServer.ReadBody(context.Request).Split('&')
                .Select(x => x.Split(new[] { '=' }, 2))
                .ToDictionary(x => x[0], x => x.Length > 1 ? x[1] : "");
            string content;
            if (!fields.TryGetValue("content", out content) || content.Length == 0)
            {
                StandInServer.Reply(context, 400, "no content", "text/plain");
                return;
            }

            JObject package;
            try
            {
                // The agent sends the Base64 text without URL-encoding; a '+' read as ' ' is put back.
                var zipped = Convert.FromBase64String(Uri.UnescapeDataString(content).Replace(' ', '+'));
                using (var gzip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
                using (var reader = new StreamReader(gzip, Encoding.UTF8))
                {
                    package = JObject.Parse(reader.ReadToEnd());
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidDataException || e is JsonException)
            {
                StandInServer.Reply(context, 400, "bad content: " + e.Message, "text/plain");
                return;
            }

            lock (_packages)
            {
                _packages.Add(package);
            }
            StandInServer.Reply(context, 200, "{\"errno\":0}", "application/json");
        }

        private void ReadBack(HttpListenerContext context)
        {
            StandInServer.Reply(context, 200, JsonConvert.SerializeObject(Packages), "application/json");
        }
    }
}
