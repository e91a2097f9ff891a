/*
 * Keeps per-user keyword recommendations for the unfiltered query on disk, valid until the local
 * date changes. GetRecommendKeywords runs its work on a thread-pool task. When there is no query,
 * group, province or city, it tries CheckCache first. On a miss it needs login and Global.Auth,
 * then asks IDianjingService and, on Errno 0, saves the result through Cache. Cache and CheckCache
 * share one file layout: a 100-byte header holding "uid,yyyyMMdd\r\n" padded with zero bytes, then
 * a gzip-compressed CSV body with six fields per keyword.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;

namespace EvroVo.Module.Material.Helpers
{
    public class RecommendKeywordsCache
    {
        private const string CacheFolder = "cache\\";

        private string GetCacheFile(long uid)
        {
            // For example, uid 42 gives "cache\\42rk.data".
            return string.Format("{0}{1}rk.data", CacheFolder, uid);
        }

        private bool CheckCache(long uid, out List<KeywordRecommend> cacheData)
        {
            // Assigned first so the out parameter is set on every return path; a failure partway
            // through parsing can leave earlier rows in it while returning false.
            cacheData = new List<KeywordRecommend>();
            var cacheFile = GetCacheFile(uid);
            if (!File.Exists(cacheFile))
            {
                return false;//没缓存
            }
            try
            {
                using (var fs = new FileStream(cacheFile, FileMode.Open, FileAccess.Read))
                {
                    var b = new byte[100];
                    // Reads the fixed-size header block; a file shorter than 100 bytes leaves the
                    // remaining bytes zero.
                    fs.Read(b, 0, 100);
                    var header = System.Text.Encoding.UTF8.GetString(b);
                    // Cutting at the last CRLF drops the zero padding; if there is no CRLF,
                    // Substring throws and the catch reports a miss.
                    header = header.Substring(0, header.LastIndexOf("\r\n"));
                    var headerArr = header.Split(",");
                    // A file written on an earlier local day fails the date test, so cached data
                    // lasts until midnight and the stale file is deleted.
                    if (headerArr.Length < 2 || headerArr[0] != uid.ToString() || headerArr[1] != DateTime.Now.ToString("yyyyMMdd"))
                    {
                        // The stream is closed before File.Delete so this handle does not hold the
                        // file open.
                        fs.Close();
                        File.Delete(cacheFile);
                        return false;//缓存与当前条件不符
                    }

                    // Decompression starts where the header read stopped, normally offset 100;
                    // leaveOpen keeps fs owned by the outer using.
                    using (var defStream = new GZipStream(fs, CompressionMode.Decompress, true))
                    {
                        using (var sr = new StreamReader(defStream, Encoding.UTF8))
                        {
                            var csv = new CsvReader(sr, ",");
                            while (csv.Read())
                            {
                                // A record without exactly six fields ends parsing; rows already
                                // read are kept and the method still returns true.
                                if (csv.FieldsCount != 6)
                                {
                                    break;
                                }
                                // The tag column is itself comma-joined, e.g. "1,3" becomes types
                                // 1 and 3; an empty column gives an empty cause, and a non-numeric
                                // entry throws into the catch.
                                var tagiList = csv[1].Split(",", StringSplitOptions.RemoveEmptyEntries);
                                var li = new WordRecommandCause();
                                foreach (var t in tagiList)
                                {
                                    li.Add((WordRecommandType)Convert.ToInt32(t));
                                }
                                // Pv and PvMobile come from the columns Cache wrote from PvVal and
                                // PvMobileVal.
                                cacheData.Add(new KeywordRecommend()
                                {
                                    Word = csv[0],
                                    Tags = li,
                                    Price = csv[2],
                                    Pv = csv[3],
                                    PvMobile = csv[4],
                                    KwcLevel = csv[5]
                                });
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                return false;
            }

            return true;
        }

        private void Cache(long uid, List<KeywordRecommend> keywords)
        {
            // Empty results are not stored, so the next unfiltered call goes to the service again.
            if (keywords == null || keywords.Count == 0)
            {
                return;
            }
            try
            {
                var cacheFile = GetCacheFile(uid);
                if (File.Exists(cacheFile))
                {
                    File.Delete(cacheFile);
                }

                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + CacheFolder);


                using (FileStream fs = new FileStream(cacheFile, FileMode.Create, FileAccess.Write))
                {
                    var headerData = Encoding.UTF8.GetBytes(string.Format("{0},{1}\r\n", uid, DateTime.Now.ToString("yyyyMMdd")));
                    var b = new byte[100];
                    // Padding the header to exactly 100 bytes lets CheckCache read it as one fixed
                    // block, with the gzip body at offset 100.
                    Array.Copy(headerData, b, headerData.Length);
                    fs.Write(b);
                    // Without leaveOpen, disposing the gzip stream also closes fs.
                    using (GZipStream gzipStream = new GZipStream(fs, CompressionMode.Compress))
                    {
                        using (var sw = new StreamWriter(gzipStream, Encoding.UTF8))
                        {
                            var csv = new CsvWriter(sw, ",");
                            var tags = new StringBuilder();
                            foreach (var kw in keywords)
                            {
                                tags.Clear();
                                foreach (var tag in kw.Tags)
                                {
                                    tags.Append((int)tag);
                                    tags.Append(",");
                                }
                                if (tags.Length > 0)
                                {
                                    // Drops the trailing comma, e.g. "1,3," becomes "1,3"; with no
                                    // tags the field stays empty.
                                    tags.Remove(tags.Length - 1, 1);
                                }
                                csv.WriteField(kw.Word);
                                csv.WriteField(tags.ToString());
                                csv.WriteField(kw.Price);
                                csv.WriteField(kw.PvVal.ToString());
                                csv.WriteField(kw.PvMobileVal.ToString());
                                csv.WriteField(kw.KwcLevel);
                                csv.NextRecord();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Write errors are only logged; the caller still gets the fetched result.
                CommonHelper.Logger.LogException(ex);
            }
        }

        public async Task<ResultData<KeywordRecommendRes>> GetRecommendKeywords(long uid, long? groupId, string query,
            List<long> provinces, List<long> citys, bool isForceLogin, CancellationToken cancelToken)
        {
            if (query != null)
            {
                // Trimming makes a whitespace-only query count as empty, so that call can still
                // use the cache.
                query = query.Trim();
            }

            return await Task.Run(() =>
            {
                // This default, Errno 0 with a null Result, is returned on cancellation or failed
                // login/auth, so Errno alone does not tell those cases from success.
                var ret = new ResultData<KeywordRecommendRes>()
                {
                    Errno = 0,
                    Data = new KeywordRecommendRes()
                    {
                        Result = null,
                    }
                };

                if (cancelToken.IsCancellationRequested)
                {
                    return ret;
                }

                //只有无条件时查缓存
                var checkCache = string.IsNullOrEmpty(query) && !groupId.HasValue && (provinces == null || provinces.Count == 0) && (citys == null || citys.Count == 0);
                List<KeywordRecommend> cacheData;
                // CheckCache runs only when checkCache is true; on a miss or read failure the flow
                // falls through to the service.
                if (checkCache && CheckCache(uid, out cacheData))
                {
                    return new ResultData<KeywordRecommendRes>()
                    {
                        Errno = 0,
                        Data = new KeywordRecommendRes()
                        {
                            Result = cacheData,
                        }
                    };
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return ret;
                }

                // Stops here unless the user is logged in or login is forced. Global.Auth must
                // then also succeed.
                if (Global.CurrentUser.LoginStatus != LoginState.LoginSuccess && !isForceLogin)
                {
                    return ret;
                }

                if (!Global.Auth())
                {
                    return ret;
                }

                // The service result replaces the default and is returned whatever its Errno.
                ret = ServiceFactory.GetService<IDianjingService>().GetRecommendKeywords(query, groupId, provinces, citys);

                //缓存数据
                if (checkCache && ret.Errno == 0)
                {
                    // Only unfiltered, successful results are cached, matching the condition under
                    // which CheckCache is consulted.
                    Cache(uid, ret.Data.Result);
                }

                return ret;
            });
        }
    }
}
