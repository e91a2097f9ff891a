using EvroVo.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Forms = System.Windows.Forms;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// Helpers shared by every part: logging, text lengths counted in bytes (a character outside
    /// ASCII counts two), URL rules, batch processing, CSV values, files and settings.
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// The application's logger.
        /// </summary>
        public static ILogger Logger { get; set; } = new Log4NetLogger();

        /// <summary>
        /// Logs a message; with arguments the message is a format string.
        /// </summary>
        public static void WriteLog(string message, params object[] args)
        {
            Logger?.Log(args == null || args.Length == 0 ? message : string.Format(message, args));
        }

        #region 文本
        /// <summary>
        /// Length in bytes as the ad platform counts it: an ASCII character counts one, any other
        /// two. Null counts zero.
        /// </summary>
        public static int GetUnicodeLength(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return str.Sum(c => c < 0x80 ? 1 : 2);
        }

        /// <summary>
        /// Byte length of the text without the braces that mark wildcards, e.g. "{鲜花}速递" counts 8.
        /// </summary>
        public static int GetUnicodeLengthWithoutWildcard(string str)
        {
            return GetUnicodeLength(str?.Replace("{", string.Empty).Replace("}", string.Empty));
        }

        /// <summary>
        /// The longest beginning of the text whose byte length is at most maxLength.
        /// </summary>
        public static string CutUnicodeStr(string str, int maxLength)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            var length = 0;
            for (var i = 0; i < str.Length; i++)
            {
                length += str[i] < 0x80 ? 1 : 2;
                if (length > maxLength)
                {
                    return str.Substring(0, i);
                }
            }
            return str;
        }

        /// <summary>
        /// The text without leading and trailing white space (full-width spaces too); null stays null.
        /// </summary>
        public static string TrimSpace(this string str)
        {
            return str?.Trim();
        }

        /// <summary>
        /// The trimmed text, or an empty string for null.
        /// </summary>
        public static string TrimNull(this string str)
        {
            return str == null ? string.Empty : str.Trim();
        }

        /// <summary>
        /// Escapes text to be put inside a LIKE pattern declared with ESCAPE '/': the wildcards % and
        /// _ and the escape character match literally, and a single quote is doubled.
        /// </summary>
        public static string SqlEscape(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            return str.Replace("/", "//").Replace("%", "/%").Replace("_", "/_").Replace("'", "''");
        }

        /// <summary>
        /// Replaces every occurrence of oldValue in source, found with the given comparison, by newValue.
        /// </summary>
        public static string Replace(string source, string oldValue, string newValue, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(oldValue))
            {
                return source;
            }
            var result = new StringBuilder();
            int start = 0, index;
            while ((index = source.IndexOf(oldValue, start, comparison)) >= 0)
            {
                result.Append(source, start, index - start).Append(newValue);
                start = index + oldValue.Length;
            }
            return result.Append(source, start, source.Length - start).ToString();
        }

        /// <summary>
        /// A value for a CSV file: quoted, with quotes doubled, when it holds a comma, a quote or a line break.
        /// </summary>
        public static string FormatCsvValue(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }

        /// <summary>
        /// One CSV line of an import result file: the row's fields under the result file's titles,
        /// with the result message in the "导入结果" column.
        /// </summary>
        public static string FormatResult(List<string> titles, string[] fields, string message)
        {
            var values = new List<string>();
            for (var i = 0; i < titles.Count; i++)
            {
                if (titles[i] == "导入结果")
                {
                    values.Add(FormatCsvValue(message));
                }
                else
                {
                    values.Add(FormatCsvValue(fields != null && i < fields.Length ? fields[i] : string.Empty));
                }
            }
            return string.Join(",", values);
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 bytes of the text.
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            return GetMd5Hash(Encoding.UTF8.GetBytes(input ?? string.Empty));
        }

        /// <summary>
        /// Lower-case hex MD5 of the bytes.
        /// </summary>
        public static string GetMd5Hash(byte[] input)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(input))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// A code for names that must not repeat, e.g. 20260101120000123_4821: the time to the
        /// millisecond and four random digits.
        /// </summary>
        public static string GetRamCode()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + new Random(Guid.NewGuid().GetHashCode()).Next(1000, 10000);
        }
        #endregion

        #region 网址
        /// <summary>
        /// Puts "http://" before an address that has no http:// or https:// in front.
        /// </summary>
        public static string AddHttpPrefix(this string url)
        {
            if (string.IsNullOrWhiteSpace(url)
                || url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            return "http://" + url;
        }

        private static readonly string[] ForbiddenUrlFileTypes = { ".exe", ".msi", ".bat", ".cmd", ".com", ".scr", ".apk", ".ipa", ".dmg", ".zip", ".rar", ".7z", ".cab" };

        /// <summary>
        /// False when the address points at a file of a type a link may not lead to (a program or an archive).
        /// </summary>
        public static bool IsAllowUrlType(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return true;
            }
            var path = AddHttpPrefix(url.Trim());
            Uri uri;
            if (Uri.TryCreate(path, UriKind.Absolute, out uri))
            {
                path = uri.AbsolutePath;
            }
            var extension = Path.GetExtension(path.Split('?', '#')[0]);
            return !ForbiddenUrlFileTypes.Contains(extension, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the address's host is the account's registered site, or one of the allowed
        /// sites (lists split by commas, semicolons, '|' or white space), or a subdomain of one.
        /// </summary>
        public static bool IsAllowDomain(this string url, string website, string allowWebsite, string mobileAllowWebsite = null)
        {
            var host = GetHost(url);
            if (host == null)
            {
                return false;
            }
            var separators = new[] { ',', ';', '|', ' ', '\r', '\n', '\t', '，', '；' };
            var domains = new[] { website, allowWebsite, mobileAllowWebsite }
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .SelectMany(s => s.Split(separators, StringSplitOptions.RemoveEmptyEntries))
                .Select(GetHost)
                .Where(d => d != null)
                .Select(d => d.StartsWith("www.") ? d.Substring(4) : d);
            return domains.Any(d => host == d || host.EndsWith("." + d));
        }

        private static string GetHost(string url)
        {
            Uri uri;
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(AddHttpPrefix(url.Trim()), UriKind.Absolute, out uri))
            {
                return null;
            }
            return uri.Host.ToLowerInvariant();
        }
        #endregion

        #region 数据
        /// <summary>
        /// True when both texts hold JSON arrays with the same elements, in any order; two blank
        /// texts are equal.
        /// </summary>
        public static bool CompareJsonArray(string json1, string json2)
        {
            var blank1 = string.IsNullOrWhiteSpace(json1);
            var blank2 = string.IsNullOrWhiteSpace(json2);
            if (blank1 || blank2)
            {
                return blank1 && blank2;
            }
            var array1 = JArray.Parse(json1);
            var array2 = JArray.Parse(json2).ToList();
            if (array1.Count != array2.Count)
            {
                return false;
            }
            foreach (var item in array1)
            {
                var match = array2.FirstOrDefault(other => JToken.DeepEquals(item, other));
                if (match == null)
                {
                    return false;
                }
                array2.Remove(match);
            }
            return true;
        }

        /// <summary>
        /// The local time of a Unix time stamp in seconds; null when the text is not a number.
        /// </summary>
        public static DateTime? UnixTimeStampToDateTime(string timeStamp)
        {
            long seconds;
            if (!long.TryParse(timeStamp?.Trim(), out seconds))
            {
                return null;
            }
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>
        /// Throws when the account ID is not a valid (positive) one, before a query runs with it.
        /// </summary>
        public static void ValidateAdUserID(long adUserID)
        {
            if (adUserID <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(adUserID), adUserID, "无效的账户ID");
            }
        }

        public static ObservableCollectionEx<T> ToObservableCollectionEx<T>(IEnumerable<T> source)
        {
            return new ObservableCollectionEx<T>(source);
        }
        #endregion

        #region 批处理
        /// <summary>
        /// Runs the action on the items in consecutive slices of batchSize, in order, e.g. 1,234
        /// items with 500 give slices of 500, 500 and 234.
        /// </summary>
        public static void BatchProcess<T>(IEnumerable<T> source, Action<List<T>> action, int batchSize = 500)
        {
            if (source == null)
            {
                return;
            }
            foreach (var slice in Slice(source, batchSize))
            {
                action(slice);
            }
        }

        /// <summary>
        /// Like BatchProcess, but the slices run in parallel, at most maxParallel at a time; returns
        /// when all are done and throws the first error of any.
        /// </summary>
        public static void BatchTaskProcess<T>(List<T> source, int batchSize, Action<List<T>> action, int maxParallel)
        {
            if (source == null || source.Count == 0)
            {
                return;
            }
            try
            {
                Parallel.ForEach(Slice(source, batchSize), new ParallelOptions { MaxDegreeOfParallelism = maxParallel }, action);
            }
            catch (AggregateException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerExceptions[0]).Throw();
            }
        }

        /// <summary>
        /// A producer thread turns the source, slice by slice (batchSize), into items with produce;
        /// the calling thread hands each item to consume as it arrives. At most capacity items wait
        /// between the two. Returns when every item is consumed; an error on either side ends both
        /// and is thrown.
        /// </summary>
        public static void ProducerConsumerProcess<TSource, TItem>(IList<TSource> source, Func<IList<TSource>, IEnumerable<TItem>> produce, Action<TItem> consume, int batchSize, int capacity = int.MaxValue)
        {
            if (source == null || source.Count == 0)
            {
                return;
            }
            using (var cancellation = new CancellationTokenSource())
            using (var queue = new BlockingCollection<TItem>(capacity))
            {
                var producer = Task.Run(() =>
                {
                    try
                    {
                        foreach (var slice in Slice(source, batchSize))
                        {
                            foreach (var item in produce(slice) ?? Enumerable.Empty<TItem>())
                            {
                                queue.Add(item, cancellation.Token);
                            }
                        }
                    }
                    finally
                    {
                        queue.CompleteAdding();
                    }
                });
                try
                {
                    foreach (var item in queue.GetConsumingEnumerable())
                    {
                        consume(item);
                    }
                }
                catch
                {
                    cancellation.Cancel();
                    throw;
                }
                finally
                {
                    try
                    {
                        producer.Wait();
                    }
                    catch (AggregateException ex) when (cancellation.IsCancellationRequested)
                    {
                        ex.Handle(e => e is OperationCanceledException);
                    }
                }
            }
        }

        private static IEnumerable<List<T>> Slice<T>(IEnumerable<T> source, int batchSize)
        {
            if (batchSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(batchSize));
            }
            var slice = new List<T>(Math.Min(batchSize, 1024));
            foreach (var item in source)
            {
                slice.Add(item);
                if (slice.Count == batchSize)
                {
                    yield return slice;
                    slice = new List<T>(Math.Min(batchSize, 1024));
                }
            }
            if (slice.Count > 0)
            {
                yield return slice;
            }
        }
        #endregion

        #region 文件与设置
        /// <summary>
        /// Number of lines in the file, the header and blank lines included.
        /// </summary>
        public static int GetFileRowCount(string filePath)
        {
            return File.ReadLines(filePath).Count();
        }

        /// <summary>
        /// A folder of that name under the system's temporary folder, made if missing, to download into.
        /// </summary>
        public static string GetTempFile(string name)
        {
            var path = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Asks for a file to open; returns its path, or null when the user cancels.
        /// </summary>
        public static string OpenFileDialog(string initialDirectory, string filter)
        {
            using (var dialog = new Forms.OpenFileDialog { Filter = filter, InitialDirectory = initialDirectory, CheckFileExists = true })
            {
                return dialog.ShowDialog() == Forms.DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>
        /// A save-file dialog with the suggested file name, for the caller to show.
        /// </summary>
        public static Forms.SaveFileDialog SaveFileDialog(string fileName, string initialDirectory, string filter)
        {
            return new Forms.SaveFileDialog { FileName = fileName, InitialDirectory = initialDirectory, Filter = filter, OverwritePrompt = true };
        }

        /// <summary>
        /// Writes the values into the configuration's appSettings (adding missing keys), saves it
        /// and reloads the section so ConfigurationManager reads the new values.
        /// </summary>
        public static void SaveAppSettings(Configuration config, Dictionary<string, string> values)
        {
            var settings = config.AppSettings.Settings;
            foreach (var pair in values)
            {
                if (settings[pair.Key] == null)
                {
                    settings.Add(pair.Key, pair.Value);
                }
                else
                {
                    settings[pair.Key].Value = pair.Value;
                }
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
        #endregion

        #region 机器信息
        /// <summary>
        /// MAC address of the first working network adapter that is not the loopback, e.g.
        /// 00-1A-2B-3C-4D-5E; empty when there is none.
        /// </summary>
        public static string Mac
        {
            get
            {
                try
                {
                    var adapter = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up)
                        .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);
                    return adapter == null ? string.Empty : string.Join("-", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                }
                catch (NetworkInformationException)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Name and version of the operating system.
        /// </summary>
        public static string OSName
        {
            get { return Environment.OSVersion.VersionString; }
        }
        #endregion
    }
}
