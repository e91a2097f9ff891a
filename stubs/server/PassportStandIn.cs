// Stand-in for the passport sign-in that EvroVo's UCenterService calls: POST /request.php with
// from, method, parad (DES of the signed query string) and key (RSA of the DES key material).
// UserIntf.login answers {"errno":0,"ret":<DES of {"errno":..,"user":{q,t,..}}>}; after a wrong
// password a captcha is required (5010) until UserIntf.getCaptcha's code (header "sc") is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;

namespace EvroVo.StandIn.Server
{
    public class PassportUser
    {
        public string UserName;
        public string Md5Password;
        public string Qid;
        public List<long> AccountIds = new List<long>();
        public int WrongPasswords;
    }

    public class PassportSession
    {
        public PassportUser User;
        /// <summary>Issued by the API's account/saltCode; null until then.</summary>
        public string Salt;
    }

    public class PassportStandIn
    {
        private readonly AsymmetricKeyParameter _privateKey;
        private readonly Dictionary<string, PassportUser> _users = new Dictionary<string, PassportUser>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, PassportSession> _sessions = new Dictionary<string, PassportSession>();
        private readonly Dictionary<string, string> _captchas = new Dictionary<string, string>();
        private readonly Random _random = new Random();

        public PassportStandIn(StandInServer server)
        {
            using (var stream = typeof(PassportStandIn).Assembly.GetManifestResourceStream("EvroVo.StandIn.Server.Resource.quc_rsa_private_key.pem"))
            using (var reader = new StreamReader(stream))
            {
                _privateKey = ((AsymmetricCipherKeyPair)new PemReader(reader).ReadObject()).Private;
            }
            var demo = new PassportUser { UserName = "dj_demo", Md5Password = Md5("123456"), Qid = "2001" };
            demo.AccountIds.Add(2001);
            _users.Add(demo.UserName, demo);
            server.Map("/request.php", Request);
        }

        /// <summary>The product id ("from") and the signing key of the client's settings.</summary>
        public string From { get; set; } = "evrovo_standin";

        public string SignKey { get; set; } = "standin_sign_key";

        /// <summary>The text of the captcha handed out under the session id sc, or null.</summary>
        public string CaptchaText(string sc)
        {
            lock (_captchas)
            {
                string text;
                return _captchas.TryGetValue(sc, out text) ? text : null;
            }
        }

        /// <summary>The session of the cookies Q and T, or null.</summary>
        public PassportSession Session(string q, string t)
        {
            lock (_sessions)
            {
                PassportSession session;
                return q != null && t != null && _sessions.TryGetValue(q + "\n" + t, out session) ? session : null;
            }
        }

        public PassportUser FindUser(string qid)
        {
            lock (_users)
            {
                return _users.Values.FirstOrDefault(b => b.Qid == qid);
            }
        }

        private void Request(HttpListenerContext context)
        {
            var form = AdApiStandIn.ParseForm(StandInServer.ReadBody(context.Request));
            string sKey;
            Dictionary<string, string> param;
            string error = Open(form, out sKey, out param);
            if (error != null)
            {
                StandInServer.Reply(context, 200, new JObject { { "errno", 1 }, { "errmsg", error } }.ToString(), "application/json");
                return;
            }

            if (param["method"] == "UserIntf.getCaptcha")
            {
                var sc = Guid.NewGuid().ToString("N");
                var text = _random.Next(1000, 10000).ToString();
                lock (_captchas)
                {
                    _captchas[sc] = text;
                }
                context.Response.AddHeader("sc", sc);
                var image = CaptchaImage.Render(text);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "image/bmp";
                context.Response.ContentLength64 = image.Length;
                context.Response.OutputStream.Write(image, 0, image.Length);
                context.Response.Close();
                return;
            }
            if (param["method"] != "UserIntf.login")
            {
                StandInServer.Reply(context, 200, new JObject { { "errno", 1 }, { "errmsg", "unknown method" } }.ToString(), "application/json");
                return;
            }

            var ret = Login(param);
            var body = new JObject { { "errno", 0 }, { "ret", DesEncrypt(ret.ToString(), sKey) } };
            StandInServer.Reply(context, 200, body.ToString(), "application/json");
        }

        private JObject Login(Dictionary<string, string> param)
        {
            string userName, password, sc, uc;
            param.TryGetValue("username", out userName);
            param.TryGetValue("password", out password);
            param.TryGetValue("sc", out sc);
            param.TryGetValue("uc", out uc);
            PassportUser user;
            lock (_users)
            {
                if (string.IsNullOrEmpty(userName) || !_users.TryGetValue(userName, out user))
                {
                    return new JObject { { "errno", 5007 }, { "errmsg", "帐号不存在" } };
                }
                if (user.WrongPasswords > 0)
                {
                    if (string.IsNullOrEmpty(sc) || string.IsNullOrEmpty(uc))
                    {
                        return new JObject { { "errno", 5010 }, { "errmsg", "需要显示验证码" } };
                    }
                    var text = CaptchaText(sc);
                    lock (_captchas)
                    {
                        _captchas.Remove(sc);
                    }
                    if (text == null || !string.Equals(text, uc, StringComparison.OrdinalIgnoreCase))
                    {
                        return new JObject { { "errno", 5011 }, { "errmsg", "验证码错误" } };
                    }
                }
                if (!string.Equals(user.Md5Password, password, StringComparison.OrdinalIgnoreCase))
                {
                    user.WrongPasswords++;
                    return new JObject { { "errno", 5009 }, { "errmsg", "密码错误" } };
                }
                user.WrongPasswords = 0;
            }

            var q = Guid.NewGuid().ToString("N");
            var t = Guid.NewGuid().ToString("N");
            lock (_sessions)
            {
                _sessions[q + "\n" + t] = new PassportSession { User = user };
            }
            return new JObject
            {
                { "errno", 0 },
                { "user", new JObject { { "q", q }, { "t", t }, { "qid", user.Qid }, { "username", user.UserName } } }
            };
        }

        /// <summary>
        /// Decrypts key and parad and checks from and sig; gives an error text, or null and the
        /// DES key and the parameters.
        /// </summary>
        private string Open(Dictionary<string, string> form, out string sKey, out Dictionary<string, string> param)
        {
            sKey = null;
            param = null;
            string key, parad, from;
            if (!form.TryGetValue("key", out key) || !form.TryGetValue("parad", out parad) || !form.TryGetValue("from", out from))
            {
                return "missing parameters";
            }
            if (from != From)
            {
                return "unknown from";
            }
            try
            {
                var engine = new Pkcs1Encoding(new RsaEngine());
                engine.Init(false, _privateKey);
                var encrypted = Convert.FromBase64String(key);
                var sCn = Encoding.UTF8.GetString(engine.ProcessBlock(encrypted, 0, encrypted.Length));
                sKey = sCn.Substring(sCn.Length - 8);
                param = new Dictionary<string, string>();
                foreach (var pair in DesDecrypt(parad, sKey).Split('&'))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    param[kv[0]] = WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : "");
                }
            }
            catch (Exception e)
            {
                return "bad key or parad: " + e.Message;
            }

            string sig;
            if (!param.TryGetValue("sig", out sig))
            {
                return "missing sig";
            }
            var signed = new StringBuilder();
            foreach (var k in param.Keys.Where(k => k != "sig").OrderBy(k => k, StringComparer.Ordinal))
            {
                signed.Append(k).Append('=').Append(param[k]);
            }
            signed.Append(SignKey);
            if (!string.Equals(Md5(signed.ToString()), sig, StringComparison.OrdinalIgnoreCase))
            {
                return "bad sig";
            }
            return param.ContainsKey("method") ? null : "missing method";
        }

        public static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private static string DesEncrypt(string text, string key)
        {
            using (var des = new DESCryptoServiceProvider { Key = Encoding.ASCII.GetBytes(key), IV = Encoding.ASCII.GetBytes(key) })
            using (var encryptor = des.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static string DesDecrypt(string text, string key)
        {
            using (var des = new DESCryptoServiceProvider { Key = Encoding.ASCII.GetBytes(key), IV = Encoding.ASCII.GetBytes(key) })
            using (var decryptor = des.CreateDecryptor())
            {
                var bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
