/*
 * Sends queued log records from DatabaseStore to the collector as gzip-compressed JSON packages.
 * Both the periodic task and explicit callers go through UploadNow. There, a reset-event gate
 * stops overlapping runs, and a stored "lastUploadTime" limits non-forced runs to one per
 * UploadTimerPeriod. Each UploadData pass takes up to 50 of the oldest records and packs those
 * that share the first record's header hash into one body. It then posts the body, deletes the
 * sent records and raises the "tt" counter. UploadNow repeats passes until the store reports no
 * records left.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;

namespace Lannemex.Weldetro
{
    class LogUploader
    {
        private object _uploadTimer;

        /// <summary>
        /// Starts set and is reset while an upload runs; UploadNow returns at once when it finds
        /// the gate unset.
        /// </summary>
        private readonly ManualResetEventSlim _uploadingSlim = new ManualResetEventSlim(true);

        private readonly DatabaseStore _databaseStore;

        private readonly Config _config;

        public LogUploader(Config config,DatabaseStore databaseStore)
        {
            _config = config;

            _databaseStore = databaseStore;
        }

        public void OnInit()
        {
            // The callback catches its own exceptions, so a failed upload is only logged. The
            // period is passed in milliseconds, 10000 with the default config.
            _uploadTimer =
                PeriodicTaskFactory.Start(async () =>
                {
                    try
                    {
                        await this.UploadNow(false);
                    }
                    catch (Exception e)
                    {
                        LoggerUtils.Log.Error("upload error.",e);
                    }

                }, (int)_config.UploadTimerPeriod.TotalMilliseconds).LogExeception();
        }

        public async Task UploadNow(bool force)
        {
            // If an upload is already running or cancellation was requested, this call returns
            // without uploading.
            if (_uploadingSlim.IsSet == false || PeriodicTaskFactory.CurrentCancalToken.IsCancellationRequested)
            {
                LoggerUtils.Log.Info("upload schedule is activing.cancel upload request.");
                return;
            }

            try
            {
                _uploadingSlim.Wait(PeriodicTaskFactory.CurrentCancalToken);

                _uploadingSlim.Reset();

                if (force == false)
                {
                    var lastUploadTime = _databaseStore.GetSettingsValue<DateTime>("lastUploadTime", DateTime.MinValue);
                    // Example: with a 10-second period and the last upload 4 seconds ago, the call
                    // returns. On the first run, DateTime.MinValue always lets the upload proceed.
                    if (DateTime.Now - lastUploadTime < _config.UploadTimerPeriod)
                    {
                        LoggerUtils.Log.InfoFormat("no need to upload.last upload time:{0}", lastUploadTime);
                        return;
                    }
                }

                LoggerUtils.Log.Info("begin upload schedule.");

                // The time is saved before sending, so a failed upload still delays the next
                // non-forced run by a full period.
                _databaseStore.SetSettingsValue("lastUploadTime", (DateTime.Now));

                int logsUploaded;
                // UploadData returns the remaining count, so this loop keeps sending until the
                // logs collection is empty. An exception from UploadData leaves the loop, and the
                // finally block still reopens the gate.
                do
                {
                    logsUploaded = await UploadData();

                    if (logsUploaded > 0)
                    {
                        LoggerUtils.Log.DebugFormat("still {0} records need to upload.continue uploading.",
                            logsUploaded);
                    }

                } while (logsUploaded > 0);

                LoggerUtils.Log.Info("upload schedule completed.");

            }
            finally
            {
                _uploadingSlim.Set();
            }

        }

        private static IList<object> EnsureArray(IDictionary<string, object> model, string key)
        {
            IList<object> arr;
            if (!model.ContainsKey(key))
            {
                arr = new List<object>();
                model[key] = arr;
            }
            else
            {
                // A value under the key that is not an IList<object> yields null here.
                arr = model[key] as IList<object>;
            }
            return arr;
        }

        /// <returns>left count</returns>
        private async Task<int> UploadData()
        {
            var records = _databaseStore.QueryRecordsForUpload();

            // Materializes the query once, so the count and the loop below do not run it twice.
            var enumerable = records as IList<LogRecord> ?? records.ToList();
            if (enumerable.Count() == 0)
            {
                LoggerUtils.Log.Debug("no logs to upload.");
                return 0;
            }

            var aggregatedCount = 0;
            string lastHash = null;

            var model = new Dictionary<string, object>();

            // tt starts at 1, is sent in every package header, and rises by one after each package
            // that is sent.
            var tt = _databaseStore.GetSettingsValue("tt", 1);

            var packageLogIds = new List<int>();

            foreach (var record in enumerable)
            {
                // The first record decides the header for the whole package; BuildHeader expands
                // its Headers and stamps them.
                if (aggregatedCount == 0)
                {
                    lastHash = record.HeaderHash;

                    var headerModel = BuildHeader(record);

                    headerModel["tt"] = tt;

                    model["header"] = headerModel;
                }


                // A record with another header hash ends the package. It and every record after it
                // stay in the store for the next pass.
                if (record.HeaderHash != lastHash)
                {
                    LoggerUtils.Log.DebugFormat("finish package pharse due to header different.now hash:{0},last hash:{1}", record.HeaderHash.WrapToString(), lastHash);
                    break;
                }

                if (aggregatedCount > 50)
                {
                    LoggerUtils.Log.DebugFormat("finish package pharse due to reach package item size limit:{0}", aggregatedCount);
                }

                aggregatedCount++;


                // Among "$"-prefixed events, only "$class_error" becomes an exception entry. Other
                // "$" records add nothing to the body, but their ids are still collected below, so
                // they are deleted with the package.
                if (record.EventName.StartsWith("$"))
                {
                    if (record.EventName == "$class_error")
                    {
                        var arr = EnsureArray(model, "exception");
                        var exceptionModel = BuildExceptionObject(record);

                        arr.Add(exceptionModel);
                    }
                }
                else
                {
                    var arr = EnsureArray(model, "event");
                    var eventModel = BuildEventObject(record);

                    arr.Add(eventModel);
                }


                packageLogIds.Add(record.Id);
            }

            if (packageLogIds.Count > 0)
            {
                // Records are deleted and tt raised only after UploadJson returns. If it throws,
                // the same records are sent again on the next run.
                await UploadJson(model);
                _databaseStore.DeleteUploadedRecords(packageLogIds.ToArray());
                tt = tt + 1;
                _databaseStore.SetSettingsValue("tt", tt);

                LoggerUtils.Log.InfoFormat("{0} records uploaded completed.current tt={1}", packageLogIds.Count, tt);
            }

            // Counts everything still in the logs collection, including records held back because
            // of a different header hash.
            return _databaseStore.GetRecordsForUploadCount();
        }

        private async Task UploadJson(object jsonObject)
        {
            var logServerAddress = _config.LogServerAddress;

            // The body is the form string "p=cssdk&content=" followed by the Base64 of the gzipped
            // UTF-8 JSON.
            var jsonString = JsonConvert.SerializeObject(jsonObject);

            string postData = null;
            using (var output = new MemoryStream())
            {
                // The GZipStream is disposed before ToArray so its final block is written.
                // MemoryStream.ToArray still works after the stream is closed.
                using (var gzlpStream = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = jsonString.Utf8Bytes();
                    gzlpStream.Write(bytes, 0, bytes.Length);
                    gzlpStream.Flush();
                }

                output.Flush();

                var sb = new StringBuilder();
                sb.Append("p=cssdk&content=");
                sb.Append(Convert.ToBase64String(output.ToArray()));

                LoggerUtils.Log.DebugFormat("genernated post data:{0}", sb);

                postData = sb.ToString();
            }

            LoggerUtils.Log.DebugFormat("sending data to:{0} ,byte length:{1}", logServerAddress, postData.Length);

            try
            {
                using (var wc = new TimeoutWebClient(TimeSpan.FromSeconds(10)))
                {
                    // new Uri throws when LogServerAddress is null, as it is when the appSettings
                    // key is missing. The exception leaves UploadData before any records are
                    // deleted.
                    await wc.UploadStringTaskAsync(new Uri(logServerAddress), postData);

                    LoggerUtils.Log.DebugFormat("sending data to:{0} completed.", logServerAddress);
                }
            }
            catch (System.Net.WebException e)
            {
                LoggerUtils.Log.Error("sending data to:" + logServerAddress + " error.", e);

                // The WebException is rethrown after logging, so UploadData does not delete the
                // records.
                throw e;
            }
        }

        private IDictionary<string, object> BuildHeader(LogRecord log)
        {
            // Header keys with a "$" prefix go into a nested "ext" object with the prefix removed,
            // so "$rm2" becomes ext["rm2"]. Other keys stay at the top level.
            var headers = new Dictionary<string, object>();
            var ext = new Dictionary<string, object>();

            foreach (var pair in log.Headers)
            {
                if (pair.Key.StartsWith("$"))
                {
                    ext[pair.Key.TrimStart('$')] = pair.Value;
                }
                else
                {
                    headers[pair.Key] = pair.Value;
                }

            }

            if (ext.Any())
            {
                headers["ext"] = ext;
            }

            // A new GUID and the current UTC time in milliseconds are added for each package;
            // neither is stored with the record.
            headers["ti"] = Guid.NewGuid().ToString();
            headers["ct"] = DateTime.UtcNow.JavaTimeStamp();

            return headers;
        }

        private IDictionary<string, object> BuildExceptionObject(LogRecord log)
        {
            var exe = new Dictionary<string, object>
            {
                ["time"] = log.RecordTime.JavaTimeStamp()
            };

            // stacktrace is added only when the record has one.
            exe.TrySetValue("stacktrace", log.Properties.TryGetValue<string, object>("stacktrace", null));


            var level = "error";
            // The as cast gives null unless the value is a boxed bool, so only a true "crash"
            // property raises the level to "fatal".
            var crash = log.Properties.TryGetValue<string, object>("crash", false) as bool?;
            if (crash.GetValueOrDefault() == true)
            {
                level = "fatal";
            }


            exe["level"] = level;

            return exe;
        }


        private IDictionary<string, object> BuildEventObject(LogRecord log)
        {
            var evt = new Dictionary<string, object>
            {
                ["time"] = log.RecordTime.JavaTimeStamp(),
                ["key"] = log.EventName
            };


            // "$label" and "$acc" become label and acc, with acc defaulting to 1. Example:
            // {"$label":"x","n":5} gives label "x", acc 1 and seg {"n":5}.
            var label = log.Properties.TryGetValue<string, object>("$label", null);
            var accumulate = log.Properties.TryGetValue<string, object>("$acc", 1);

            evt.TrySetValue("label", label);
            evt.TrySetValue("acc", accumulate);

            var seg = new Dictionary<string, object>();
            // Every property without a "$" prefix goes into seg. Of the "$" properties, only the
            // two read above reach the event.
            foreach (var pair in log.Properties)
            {
                if (!pair.Key.StartsWith("$"))
                {
                    seg[pair.Key] = pair.Value;
                }

            }

            if (seg.Count > 0)
            {
                evt["seg"] = seg;
            }

            return evt;
        }

    }
}
