// Stand-in for the ad platform's file host: upload/picture, upload/video and upload/file keep the
// file an API call posts (multipart/form-data) and answer the address it is then served from.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;

namespace EvroVo.StandIn.Server
{
    public partial class AdApiStandIn
    {
        private const int ParamFile = 90002;

        /// <summary>The file parts of a multipart call, kept beside its form.</summary>
        private static readonly ConditionalWeakTable<Dictionary<string, string>, Dictionary<string, byte[]>> FormFiles =
            new ConditionalWeakTable<Dictionary<string, string>, Dictionary<string, byte[]>>();

        private StandInServer _fileHost;

        /// <summary>The hosted files by name, each served at /files/{name}.</summary>
        public Dictionary<string, byte[]> HostedFiles { get; } = new Dictionary<string, byte[]>();

        private void MapUploads(StandInServer server)
        {
            _fileHost = server;
            Map(server, "upload/picture", false, c => new Dictionary<string, string> { { "url", Host(c, ".jpg") } });
            Map(server, "upload/video", false, c => new Dictionary<string, string> { { "video", Host(c, ".mp4") } });
            Map(server, "upload/file", false, c => new Dictionary<string, string> { { "url", Host(c, "") } });
        }

        private string Host(ApiCall call, string extension)
        {
            Dictionary<string, byte[]> files;
            if (!FormFiles.TryGetValue(call.Form, out files) || !files.ContainsKey("file") || files["file"].Length == 0)
            {
                throw new ApiException(ParamFile, "file missing");
            }
            var bytes = files["file"];
            var name = NewSecret() + extension;
            HostedFiles[name] = bytes;
            _fileHost.Map("/files/" + name, context =>
            {
                context.Response.StatusCode = 200;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
            return _fileHost.BaseAddress + "files/" + name;
        }

        /// <summary>
        /// The form of an API call: its url-encoded fields, or the text parts of a multipart body,
        /// whose file parts are kept in FormFiles.
        /// </summary>
        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var contentType = request.ContentType ?? "";
            var at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || at < 0)
            {
                return ParseForm(StandInServer.ReadBody(request));
            }
            var boundary = "--" + contentType.Substring(at + "boundary=".Length).Trim('"');
            byte[] body;
            using (var buffer = new System.IO.MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            // Latin-1 keeps one character per byte, so file bytes come back unchanged.
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var text = latin1.GetString(body);
            var form = new Dictionary<string, string>();
            var files = new Dictionary<string, byte[]>();
            foreach (var part in text.Split(new[] { boundary }, StringSplitOptions.RemoveEmptyEntries))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                {
                    continue;
                }
                var headers = part.Substring(0, headerEnd);
                var content = part.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    content = content.Substring(0, content.Length - 2);
                }
                var name = Attribute(headers, "name");
                if (name == null)
                {
                    continue;
                }
                if (Attribute(headers, "filename") != null)
                {
                    files[name] = latin1.GetBytes(content);
                }
                else
                {
                    form[name] = Encoding.UTF8.GetString(latin1.GetBytes(content));
                }
            }
            FormFiles.Add(form, files);
            return form;
        }

        private static string Attribute(string headers, string attribute)
        {
            var key = " " + attribute + "=\"";
            var start = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                key = ";" + attribute + "=\"";
                start = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            }
            if (start < 0)
            {
                return null;
            }
            start += key.Length;
            var end = headers.IndexOf('"', start);
            return end < 0 ? null : headers.Substring(start, end - start);
        }
    }
}
