// Stand-in for the ad platform's creative and picture calls that EvroVo's DianjingService makes:
// creative/recommend, creative/industry, picture/list, picture/recommend, picture/suggestTags,
// picture/add, picture/updateTags, and its picture host: upload/picture (multipart) stores the
// file and serves it back under /picasso/<md5>. It answers from what it holds: the pictures each
// account uploaded and added to its picture gallery, and a table of creative texts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public class CreativeStandIn
    {
        private const int ParamMissing = 90001, PictureNotExist = 250001;

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>The files of the multipart request being handled on this thread (see ReadForm).</summary>
        [ThreadStatic]
        private static Dictionary<string, byte[]> currentFiles;

        internal static Dictionary<string, byte[]> CurrentFiles => currentFiles;

        private readonly StandInServer _server;
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        // account id -> its picture gallery, oldest first
        private readonly Dictionary<long, List<JObject>> _galleries = new Dictionary<long, List<JObject>>();
        private long _nextPicId = 500001;

        public CreativeStandIn(StandInServer server, AdApiStandIn api)
        {
            _server = server;
            api.Map(server, "creative/recommend", false, Recommend);
            api.Map(server, "creative/industry", false, c => Industries);
            api.Map(server, "picture/list", false, PictureList);
            api.Map(server, "picture/recommend", false, PictureRecommend);
            api.Map(server, "picture/suggestTags", false, SuggestTags);
            api.Map(server, "picture/add", false, AddPictures);
            api.Map(server, "picture/updateTags", false, UpdateTags);
            api.Map(server, "upload/picture", false, UploadPicture);
        }

        /// <summary>Creative texts the recommendations come from: title, desc1, desc2, ctr, pv.</summary>
        public JArray Creatives { get; } = new JArray(new[]
        {
            new object[] { "鲜花速递 同城两小时送达", "精选鲜花礼盒，同城急送，满意再付款", "节日订花享优惠", 0.021m, 5200 },
            new object[] { "生日鲜花 当天送到", "生日蛋糕鲜花组合，下单即送贺卡", "", 0.008m, 1300 },
            new object[] { "企业绿植租摆 一站式服务", "办公室绿植租赁，免费养护更换", "全城上门服务", 0.004m, 800 },
            new object[] { "婚礼花艺设计", "配图", "", 0.012m, 640 },
            new object[] { "开业花篮 预订立减", "开业花篮、庆典花篮，品质保证", "支持发票", 0.003m, 420 }
        }.Select(r => new JObject { { "title", (string)r[0] }, { "desc1", (string)r[1] }, { "desc2", (string)r[2] }, { "ctr", (decimal)r[3] }, { "pv", (int)r[4] } }));

        /// <summary>Creative industries: id, fid, level, name, name_path.</summary>
        public JArray Industries { get; } = new JArray
        {
            new JObject { { "id", 1 }, { "fid", 0 }, { "level", 1 }, { "name", "生活服务" }, { "name_path", new JArray("生活服务") } },
            new JObject { { "id", 101 }, { "fid", 1 }, { "level", 2 }, { "name", "鲜花绿植" }, { "name_path", new JArray("生活服务", "鲜花绿植") } }
        };

        /// <summary>
        /// The form fields of a request: url-encoded, or multipart/form-data (an upload), whose file
        /// parts the handler of the same request then finds in CurrentFiles.
        /// </summary>
        public static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            currentFiles = null;
            var contentType = request.ContentType ?? "";
            if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                return AdApiStandIn.ParseForm(StandInServer.ReadBody(request));
            }

            var boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"');
            string body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = Latin1.GetString(buffer.ToArray());
            }
            var form = new Dictionary<string, string>();
            currentFiles = new Dictionary<string, byte[]>();
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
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
                    currentFiles[name] = Latin1.GetBytes(content);
                }
                else
                {
                    form[name] = Encoding.UTF8.GetString(Latin1.GetBytes(content));
                }
            }
            return form;
        }

        private static string Attribute(string headers, string key)
        {
            var start = headers.IndexOf("; " + key + "=\"", StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                return null;
            }
            start += key.Length + 4;
            return headers.Substring(start, headers.IndexOf('"', start) - start);
        }

        private static long AccountId(ApiCall call)
        {
            if (call.Account == null)
            {
                throw new ApiException(ParamMissing, "user_id missing");
            }
            return call.Account.Id;
        }

        private List<JObject> Pictures(long accountId)
        {
            if (!_galleries.TryGetValue(accountId, out var list))
            {
                _galleries[accountId] = list = new List<JObject>();
            }
            return list;
        }

        private static JArray Json(string text)
        {
            return string.IsNullOrEmpty(text) ? new JArray() : JArray.Parse(text);
        }

        /// <summary>
        /// Recommended texts of the type asked for, those holding the query first, best click rate
        /// first: type 0 titles only, 1 descriptions only, 2 both.
        /// </summary>
        private object Recommend(ApiCall call)
        {
            AccountId(call);
            var type = call["type"] ?? "2";
            var query = call["query"] ?? "";
            return new JArray(Creatives.Cast<JObject>()
                .OrderByDescending(c => query != "" && ((string)c["title"] + c["desc1"] + c["desc2"]).Contains(query))
                .ThenByDescending(c => (decimal)c["ctr"])
                .Select(c => new JObject
                {
                    { "title", type == "1" ? "" : (string)c["title"] },
                    { "desc1", type == "0" ? "" : (string)c["desc1"] },
                    { "desc2", type == "0" ? "" : (string)c["desc2"] },
                    { "ctr", c["ctr"] }, { "pv", c["pv"] }
                }));
        }

        /// <summary>
        /// A page (pn from 1, rn per page) of the gallery, newest first unless order is 1, of one
        /// source (0 all), size and tag: {list, count}.
        /// </summary>
        private object PictureList(ApiCall call)
        {
            IEnumerable<JObject> pictures = Pictures(AccountId(call));
            if (call["source"] != null && call["source"] != "0")
            {
                pictures = pictures.Where(p => (string)p["source"] == call["source"]);
            }
            if (call["width"] != null)
            {
                pictures = pictures.Where(p => (string)p["width"] == call["width"]);
            }
            if (call["height"] != null)
            {
                pictures = pictures.Where(p => (string)p["height"] == call["height"]);
            }
            if (!string.IsNullOrEmpty(call["tag"]))
            {
                pictures = pictures.Where(p => p["tags"].Any(t => (string)t == call["tag"]));
            }
            if (call["order"] != "1")
            {
                pictures = pictures.Reverse();
            }
            int.TryParse(call["pn"], out var pn);
            int.TryParse(call["rn"], out var rn);
            var all = pictures.ToList();
            var page = rn > 0 ? all.Skip(Math.Max(pn - 1, 0) * rn).Take(rn) : all;
            return new JObject { { "list", new JArray(page) }, { "count", all.Count } };
        }

        /// <summary>Gallery pictures tagged with the query (all when none), newest first, at most ten.</summary>
        private object PictureRecommend(ApiCall call)
        {
            var query = call["query"];
            return new JArray(Pictures(AccountId(call)).AsEnumerable().Reverse()
                .Where(p => string.IsNullOrEmpty(query) || p["tags"].Any(t => ((string)t).Contains(query)))
                .Take(10)
                .Select(p => new JObject
                {
                    { "title", string.Join(" ", p["tags"].Select(t => (string)t)) }, { "pic_url", p["pic_url"] },
                    { "thumbnail", p["pic_url"] }, { "md5_key", p["md5_key"] }, { "width", p["width"] }, { "height", p["height"] }
                }));
        }

        /// <summary>The gallery's tags, most used first, paged: {total, word}.</summary>
        private object SuggestTags(ApiCall call)
        {
            var tags = Pictures(AccountId(call)).SelectMany(p => p["tags"].Select(t => (string)t))
                .GroupBy(t => t).OrderByDescending(g => g.Count()).Select(g => g.Key).ToList();
            int.TryParse(call["pn"], out var pn);
            int.TryParse(call["rn"], out var rn);
            var page = rn > 0 ? tags.Skip(Math.Max(pn - 1, 0) * rn).Take(rn) : tags;
            return new JObject { { "total", tags.Count }, { "word", new JArray(page) } };
        }

        /// <summary>
        /// Adds uploaded pictures to the gallery; a picture already there (same md5_key) keeps its
        /// id and takes the new tags. Answers [{picid, md5_key}] in the order sent.
        /// </summary>
        private object AddPictures(ApiCall call)
        {
            var gallery = Pictures(AccountId(call));
            var added = new JArray();
            foreach (JObject item in Json(call["list"]))
            {
                var md5 = (string)item["md5_key"];
                if (string.IsNullOrEmpty(md5) || !_files.ContainsKey(md5))
                {
                    throw new ApiException(PictureNotExist, "picture not uploaded: " + md5);
                }
                var picture = gallery.FirstOrDefault(p => (string)p["md5_key"] == md5);
                if (picture == null)
                {
                    picture = new JObject { { "picid", _nextPicId++ }, { "md5_key", md5 }, { "create_time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") } };
                    gallery.Add(picture);
                }
                picture["pic_url"] = item["pic_url"];
                picture["width"] = item["width"];
                picture["height"] = item["height"];
                picture["original_url"] = item["original_url"];
                picture["original_md5_key"] = item["original_md5_key"];
                picture["inner_source"] = item["inner_source"];
                picture["fid"] = item["fid"];
                picture["tags"] = item["tags"] is JArray tags ? tags : new JArray();
                picture["source"] = call["source"] ?? "0";
                added.Add(new JObject { { "picid", picture["picid"] }, { "md5_key", md5 } });
            }
            return added;
        }

        private object UpdateTags(ApiCall call)
        {
            var picture = Pictures(AccountId(call)).FirstOrDefault(p => (string)p["picid"] == call["picid"]);
            if (picture == null)
            {
                throw new ApiException(PictureNotExist, "no picture " + call["picid"]);
            }
            picture["tags"] = Json(call["tags"]);
            return null;
        }

        /// <summary>
        /// Stores the uploaded file under its md5 and serves it at /picasso/&lt;md5&gt;:
        /// {url, md5_key, width, height, size}.
        /// </summary>
        private object UploadPicture(ApiCall call)
        {
            AccountId(call);
            if (currentFiles == null || !currentFiles.TryGetValue("file", out var bytes) || bytes.Length == 0)
            {
                throw new ApiException(ParamMissing, "file missing");
            }
            string md5;
            using (var hash = MD5.Create())
            {
                md5 = string.Concat(hash.ComputeHash(bytes).Select(b => b.ToString("x2")));
            }
            var path = "/picasso/" + md5;
            if (!_files.ContainsKey(md5))
            {
                _files[md5] = bytes;
                _server.Map(path, context => Serve(context, bytes));
            }
            var size = ImageSize(bytes);
            return new JObject
            {
                { "url", _server.BaseAddress.TrimEnd('/') + path }, { "md5_key", md5 },
                { "width", size.Item1 }, { "height", size.Item2 }, { "size", bytes.Length }
            };
        }

        private static void Serve(HttpListenerContext context, byte[] bytes)
        {
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>Width and height from a PNG, GIF or JPEG header; 0, 0 for anything else.</summary>
        public static Tuple<int, int> ImageSize(byte[] b)
        {
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                return Tuple.Create(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
            }
            if (b.Length > 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            {
                return Tuple.Create(b[6] | b[7] << 8, b[8] | b[9] << 8);
            }
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < b.Length && b[i] == 0xFF)
                {
                    var marker = b[i + 1];
                    var length = b[i + 2] << 8 | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        return Tuple.Create(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                    }
                    i += 2 + length;
                }
            }
            return Tuple.Create(0, 0);
        }
    }
}
