/*
 * Builds the header set attached to logs. Device and environment values gathered at Init are
 * merged with any headers saved in the settings store, and the result is kept as a HashHeaders
 * snapshot whose hash identifies the set. Each Update that changes something replaces the snapshot
 * with a merged copy and saves the dictionary under "headers", so Init must follow construction
 * before Headers holds real data. HashHeaders sorts pairs by key before hashing, so equal sets
 * give equal hashes regardless of insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Crc32C;
using static IGME.Gme_api_help;
using log4net;
using Newtonsoft.Json;

namespace Lannemex.Weldetro
{
    class HeaderManager
    {
        private HashHeaders _hashHeaders;
        private readonly DatabaseStore _databaseStore;

        private static readonly string _m2;

        /// <summary>
        /// Runs once, before the first HeaderManager use. The value read here feeds both "m2" and
        /// "$rm2" in Init.
        /// </summary>
        static HeaderManager()
        {
            LoggerUtils.Log.Info("begin get m2");
            _m2 = m2.Value;
            LoggerUtils.Log.Info("end get m2");
        }


        public HeaderManager(DatabaseStore databaseStore)
        {
            _databaseStore = databaseStore;
            _hashHeaders = new HashHeaders(new Dictionary<string, object>());
        }

        public void Update(IDictionary<string, object> updates)
        {
            // Returns early when there is nothing to clear, or when every update pair already
            // exists with an equal value. Intersect compares whole key/value pairs.
            if ((updates == null && _hashHeaders.Headers.Count == 0) 
                || (updates != null) && _hashHeaders.Headers.Intersect(updates).Count() == updates.Count)
            {
                LoggerUtils.Log.DebugFormat("no need to update headers:{0}", updates.WrapToString());
                return;
            }


            IDictionary<string, object> newHeaders = new Dictionary<string, object>();
            // A null updates argument saves an empty dictionary under "headers" and leaves the
            // in-memory snapshot as it was.
            if (updates != null)
            {
                _hashHeaders = _hashHeaders.Update(updates);
                newHeaders = _hashHeaders.Headers;

            }
            else
            {
                LoggerUtils.Log.InfoFormat("will clear headers:{0}", _hashHeaders.Headers.WrapToString());
            }

            _databaseStore.SetSettingsValue("headers", newHeaders);

            LoggerUtils.Log.InfoFormat("store headers:{0}", _hashHeaders.Headers.WrapToString());
        }

        private static string Md5Func(string source)
        {
            // Produces the 16-byte MD5 digest as 32 lowercase hex characters. PadLeft(2) keeps
            // leading zero nibbles, so byte 0x0A becomes "0a".
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            var inputBytes = System.Text.Encoding.UTF8.GetBytes(source);

            byte[] hash = md5.ComputeHash(inputBytes, 0, inputBytes.Length);
            md5.Clear();

            string str = String.Empty;
            for (int i = 0; i < hash.Length; i++)
            {
                str += Convert.ToString(hash[i], 16).PadLeft(2, '0');
            }

            str = str.PadLeft(32, '0');

            return str.ToLower();
        }

        public HashHeaders Headers => _hashHeaders;

        public void Init(IDictionary<string, object> initPairs)
        {
            // Saved headers are loaded first, so values from the previous run survive and the
            // pairs set below override them.
            var pairs = _databaseStore.GetSettingsValue("headers", new Dictionary<string, object>());
            pairs.CleanNullValues();
            _hashHeaders = _hashHeaders.Update(pairs);

            var hanlderPairs = new Dictionary<string, object>(initPairs)
            {
                ["m2"] = Md5Func(_m2),
                ["$rm2"] = _m2
            };

            hanlderPairs["os"] = "windows";
            var osVersion = Environment.OSVersion.VersionString;

            hanlderPairs["ov"] = osVersion;
            hanlderPairs["sv"] = QHStatAgent.SdkVersion;


            var bounds = Screen.PrimaryScreen.Bounds;
            hanlderPairs["sc"] = $"{bounds.Width}x{bounds.Height}";

            // GetWmiValue returns null when nothing is found, and Merge then drops "cp" instead of
            // storing null.
            var cpu = GetWmiValue("Win32_Processor", "NAME");
            hanlderPairs["cp"] = cpu;

            Update(hanlderPairs);
        }

        private static void OptUpdateDeviceId(string key, Func<string> provider, IDictionary<string, object> source, IDictionary<string, object> updates)
        {
            // Writes only into updates and reads source only to compare. An empty provider value
            // yields "_UNKNOWN_" only for a key never seen, so a known id is never replaced by the
            // placeholder.
            var newValue = provider();
            if (!string.IsNullOrEmpty(newValue))
            {

                if (!source.ContainsKey(key))
                {
                    updates[key] = newValue;

                    LoggerUtils.Log.InfoFormat("genernated {0}:{1}", key, newValue);
                }
                else if (source[key] as string != newValue)
                {
                    var oldValue = source[key] as string;

                    // The previous id is sent as "$old_"+key, which reaches the upload under
                    // "ext".
                    updates["$old_" + key] = oldValue;
                    updates[key] = newValue;

                    LoggerUtils.Log.InfoFormat("replace {0}:{1} to new value: {2}", key, oldValue, newValue);
                }
            }
            else
            {
                LoggerUtils.Log.Warn("provider device id is null");

                if (!source.ContainsKey(key))
                {
                    updates[key] = "_UNKNOWN_";
                }
            }
        }

        private static string GetWmiValue(string wmiObject, string key)
        {
            // Builds a WQL query such as "SELECT NAME FROM Win32_Processor" and reads the named
            // property of the first result as a string. An empty string counts as missing.
            var mySearcher = new ManagementObjectSearcher($"SELECT {key} FROM {wmiObject}");
            var cpu = mySearcher.Get().FirstOrDefault();

            if (cpu != null)
            {
                var str = cpu[key] as string;
                if (!string.IsNullOrEmpty(str))
                {
                    return str;
                }
            }

            return null;
        }

    }

    /// <summary>
    /// Pairs a header dictionary with a hash computed once in the constructor; Update returns a new
    /// instance instead of changing this one.
    /// </summary>
    class HashHeaders
    {
        private readonly IDictionary<string, object> _headers;
        private readonly string _hash;

        public HashHeaders(IDictionary<string, object> headers)
        {
            _headers = headers;
            _hash = ComputeHash(headers);
        }

        public IDictionary<string, object> Headers => _headers;

        public string Hash => _hash;

        public HashHeaders Update(IDictionary<string, object> updates)
        {
            // With no updates, the same instance and hash come back.
            if (updates == null || updates.Count == 0)
            {
                return this;
            }

            var newHeaders = new Dictionary<string, object>(_headers);
            newHeaders.Merge(updates);

            return new HashHeaders(newHeaders);
        }

        private static string ComputeHash(IDictionary<string, object> headers)
        {
            if (headers == null || headers.Count == 0)
            {
                return null;
            }

            //hash order by key. so can merge reduce package data.
            var orderd = new SortedDictionary<string, object>(headers);
            var sb = new StringBuilder();
            foreach (var item in orderd)
            {
                sb.Append(item.Key);
                sb.Append(item.Value);
            }
            // Example: {b:2,a:1} hashes the UTF-8 bytes of "a1b2", and the CRC32C value is
            // returned as a decimal string. An empty set has a null hash.
            return Crc32CAlgorithm.Compute(sb.ToString().Utf8Bytes()).ToString();
        }
    }
}
