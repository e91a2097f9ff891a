/*
 * Downloads a whole account's material from the platform and rebuilds the user's local material
 * database from it. Run drives a fixed sequence: refresh the account info, create a server
 * download task, poll it until a file address comes back, fetch and unzip that file, move the
 * current database aside, import the first CSV found, then delete the temp folder and the
 * set-aside copy. Each stage is timed into Watcker, and Import fills its DownLoadMaterialAmount
 * counts, which then appear in the completion message and the published usage event. The set-aside
 * database is restored only when a failure or cancellation comes after the backup step, and the
 * temp folder is removed on every exit path.
 */
using CommonServiceLocator;
using EvroVo.Common.Utils;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 下载账户物料: the process DownloadProcessIndicatorViewModel shows, step by step
    /// (MaterialDownloadStep). It asks the platform for a download task, waits for its data file,
    /// downloads and unpacks it (a zip holding a CSV of MaterialCsvDataItem rows), moves the
    /// user's material database aside, imports the rows through the repositories' online
    /// inserters, and on any failure or cancellation puts the previous database back.
    /// </summary>
    public class MaterialDownloader
    {
        /// <summary>
        /// Without planIds, PlanIds is an empty list, which by its own doc means every plan; the
        /// type defaults to ByAdPlans and unpopular words to 0, and all of them go unchanged to
        /// AddDownTask.
        /// </summary>
        public MaterialDownloader(Account account, IEnumerable<long> planIds = null, MaterialDownloadType downloadType = MaterialDownloadType.ByAdPlans, int downUnpopularWords = 0)
        {
            Account = account;
            // ToList copies the caller's sequence once, so a lazy enumerable is not enumerated
            // again later.
            PlanIds = planIds?.ToList() ?? new List<long>();
            DownloadType = downloadType;
            DownUnpopularWords = downUnpopularWords;
        }

        public Account Account { get; }

        /// <summary>
        /// 要下载的计划（空则全部）
        /// </summary>
        public List<long> PlanIds { get; }

        public MaterialDownloadType DownloadType { get; }

        public int DownUnpopularWords { get; }

        /// <summary>
        /// 轮询下载任务的间隔
        /// </summary>
        public TimeSpan PollInterval { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Holds this run's start time, task id, per-step durations and material counts; after a
        /// successful run it is serialized into the PVAddEvent.
        /// </summary>
        public MaterialDownloadWatcker Watcker { get; } = new MaterialDownloadWatcker();

        /// <summary>
        /// Runs every step, reporting each through gotoStep (step, description); true when the
        /// material was replaced, false when it failed or was cancelled and the previous
        /// database is back in place.
        /// </summary>
        public bool Run(Action<MaterialDownloadStep, string> gotoStep, CancellationToken token)
        {
            var userId = Account.UserId;
            // The folder name is the user id plus a fresh Guid in N form (32 hex digits, no
            // dashes), so concurrent runs never share files.
            var tempDir = Path.Combine(Path.GetTempPath(), "EvroVo", $"download_{userId}_{Guid.NewGuid():N}");
            // Set only after the backup call returns, so the catch restores nothing when the
            // failure comes before or during ClearHistoryData and the existing database is left as
            // it was.
            var isBackuped = false;
            var service = ServiceFactory.GetService<IDianjingService>();
            Watcker.BeginTime = DateTime.Now;
            try
            {
                gotoStep(MaterialDownloadStep.UpdateAccountInfo, null);
                // .Result blocks until the online account info arrives, and a failure surfaces as
                // an AggregateException, which the catch unwraps one level.
                Watcker.UpdateAccountInfoElapse = Time(() => AccountInfoUpdater.Create().GetAccountGeneralInfoFromOnline(Account).Result.SaveToDB());
                // The as cast gives null when the service returns anything other than ResultData;
                // null and a nonzero Errno are both treated as failure, and the ?. keeps the
                // message from throwing.
                var addResult = service.AddDownTask(Account, DownloadType, DownUnpopularWords, PlanIds) as ResultData;
                if (addResult == null || addResult.Errno != 0)
                {
                    throw new Exception("创建下载任务失败：" + addResult?.GetErrorMsg());
                }
                Watcker.TaskId = Convert.ToInt64(addResult.Data);

                gotoStep(MaterialDownloadStep.WaitServerCreateDataFile, null);
                string url = null;
                // The lambda sets url as a side effect so that Time can still return the elapsed
                // span; WaitDataFile either returns an address or throws, so url is set whenever
                // control reaches the download.
                Watcker.WaitServerTaskProcessElapse = Time(() => url = WaitDataFile(service, Watcker.TaskId, token));

                gotoStep(MaterialDownloadStep.Download, null);
                Directory.CreateDirectory(tempDir);
                var zipFile = Path.Combine(tempDir, "material.zip");
                Watcker.DownloadElapse = Time(() =>
                {
                    using (var client = new WebClient())
                    {
                        // DownloadFile is synchronous and does not watch the token, so a
                        // cancellation is noticed only after the whole file has arrived.
                        client.DownloadFile(url, zipFile);
                    }
                });
                token.ThrowIfCancellationRequested();

                gotoStep(MaterialDownloadStep.UnZip, null);
                var dataDir = Path.Combine(tempDir, "data");
                Watcker.DecompressElapse = Time(() => ZipFile.ExtractToDirectory(zipFile, dataDir));
                // Only the first CSV that GetFiles returns from anywhere in the extracted tree is
                // imported; any other files are ignored.
                var csvFile = Directory.GetFiles(dataDir, "*.csv", SearchOption.AllDirectories).FirstOrDefault();
                if (csvFile == null)
                {
                    throw new Exception("数据文件中没有物料数据");
                }
                token.ThrowIfCancellationRequested();

                gotoStep(MaterialDownloadStep.ClearHistoryData, null);
                // The backup happens only after the file is downloaded and unpacked, so slow or
                // failing network steps never leave the user without their old database.
                Watcker.ClearOldMaterialElapse = Time(() => DBContext.BackupUserMaterialDb(userId));
                isBackuped = true;

                gotoStep(MaterialDownloadStep.ImportData, null);
                // If Import throws, including on cancellation, the catch puts the backed-up
                // database back.
                Watcker.ImportMaterialElapse = Time(() => Import(csvFile, token));

                gotoStep(MaterialDownloadStep.DeleteTempFile, null);
                Watcker.RemoveDownloadFileAndUpdateUIElapse = Time(() =>
                {
                    // After a successful import the temp files and the backup are discarded; the
                    // finally block then finds the folder already gone.
                    Directory.Delete(tempDir, true);
                    DBContext.DeleteBackupedUserMaterialDb(userId);
                    DBContext.GetRepository<IUserRepository>().UpdateLastMaterialSyncTime(userId);
                });

                var amount = Watcker.DownLoadMaterialAmount;
                gotoStep(MaterialDownloadStep.Complete, $"计划：{amount.PlanAmount}，推广组：{amount.GroupAmount}，关键词：{amount.KeywordAmount}，创意：{amount.IdeaAmount}，高级样式：{amount.ZenmeniaAmount}，配图：{amount.PictureAmount}");
                var eventAggregator = ServiceLocator.Current.GetService(typeof(IEventAggregator)) as IEventAggregator;
                eventAggregator?.GetEvent<UserMaterialUpdateEvent>().Publish(new DownloadChangedParameter());
                // The usage record carries type MaterialDownload, a count of 1 and the whole
                // Watcker as JSON.
                eventAggregator?.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.MaterialDownload, 1, Watcker.ToJson()));
                return true;
            }
            catch (Exception e)
            {
                if (isBackuped)
                {
                    DBContext.RestoreUserMaterialDb(userId);
                }
                // Unwraps one level of AggregateException, such as one raised by .Result above, so
                // that the inner cancellation or message is reported instead of the wrapper's
                // text.
                var error = e is AggregateException ? e.InnerException : e;
                // A cancellation shows a fixed cancelled message, and any other error shows its
                // own Message.
                gotoStep(MaterialDownloadStep.Fail, error is OperationCanceledException ? "下载已取消" : error.Message);
                return false;
            }
            finally
            {
                // Runs on success, failure and cancellation alike; the Exists check covers the
                // success path, where the folder is already deleted, and failures that happen
                // before the folder is created.
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);
                }
            }
        }

        /// <summary>
        /// The action runs synchronously; if it throws, no elapsed time is assigned and the
        /// exception goes to Run's catch, so that Watcker field keeps its previous value.
        /// </summary>
        private static TimeSpan Time(Action action)
        {
            var watch = Stopwatch.StartNew();
            action();
            return watch.Elapsed;
        }

        /// <summary>
        /// Polls the task until its data file is ready (status 2) and gives its address; a failed
        /// or deleted task (3, -1) ends the download.
        /// </summary>
        private string WaitDataFile(IDianjingService service, long taskId, CancellationToken token)
        {
            while (true)
            {
                // Checked on every pass, so a cancellation made during a wait ends the loop at the
                // start of the next iteration.
                token.ThrowIfCancellationRequested();
                var result = service.GetDownTask(Account, taskId) as ResultData;
                if (result == null || result.Errno != 0)
                {
                    throw new Exception("查询下载任务失败：" + result?.GetErrorMsg());
                }
                // The task data is read as a string-keyed dictionary, and only its status and url
                // entries are used.
                var task = result.Data as IDictionary<string, object>;
                // Any status other than 2, 3 or -1 falls through to the wait and is queried again.
                switch (Convert.ToInt32(task["status"]))
                {
                    case 2:
                        return Convert.ToString(task["url"]);
                    case 3:
                    case -1:
                        throw new Exception("服务器生成数据文件失败");
                }
                // WaitOne returns early once the token is cancelled, so a cancel is not held up
                // for the full PollInterval. With the default 2 s, a file ready after 5 s is seen
                // on roughly the fourth query (at about 0, 2, 4 and 6 s).
                token.WaitHandle.WaitOne(PollInterval);
            }
        }

        /// <summary>
        /// Reads the CSV row by row (plans before their groups, groups before what they hold) into
        /// the new database, in one unit of work.
        /// </summary>
        private void Import(string csvFile, CancellationToken token)
        {
            var userId = Account.UserId;
            var amount = Watcker.DownLoadMaterialAmount;
            // Rows find their parents by title, not by id: plans are keyed by title, and groups by
            // plan title plus a newline plus group title, so groups with the same name in
            // different plans do not collide.
            var plans = new Dictionary<string, AdPlan>();
            var groups = new Dictionary<string, AdGroup>();
            // Every repository and bulk inserter is taken from one unit of work; Commit is reached
            // only after every row has been read, and an exception or cancellation leaves these
            // using blocks without calling it.
            using (var uow = DBContext.CreateUnitOfWork(false))
            using (var planRepo = uow.GetRepository<IAdPlanRepository>(userId))
            using (var groupRepo = uow.GetRepository<IAdGroupRepository>(userId))
            using (var keywordRepo = uow.GetRepository<IAdSearchKeywordsRepository>(userId))
            using (var advertRepo = uow.GetRepository<IAdAdvertRepository>(userId))
            using (var zenmeNiaRepo = uow.GetRepository<IAdZenmeNiaRepository>(userId))
            using (var groupInsert = groupRepo.GetBulkInsertByOnline())
            using (var keywordInsert = keywordRepo.GetBulkInsertByOnline())
            using (var advertInsert = advertRepo.GetBulkInsertByOnline())
            using (var zenmeNiaInsert = zenmeNiaRepo.GetBulkInsertByOnline())
            using (var reader = new StreamReader(csvFile, Encoding.UTF8))
            {
                // The first row is the header, and each column title maps to its index, which
                // MaterialCsvDataItem uses to find fields by name. A title that appears twice
                // keeps its last index.
                var csv = new CsvReader(reader, ",");
                var titles = new Dictionary<string, int>();
                if (csv.Read())
                {
                    for (int i = 0; i < csv.FieldsCount; i++)
                    {
                        titles[csv[i]] = i;
                    }
                }
                while (csv.Read())
                {
                    token.ThrowIfCancellationRequested();
                    var row = new MaterialCsvDataItem(titles, csv);
                    // MaterialType must be integer text, because int.Parse throws on anything else
                    // and the whole import fails.
                    var type = (MaterialDownloadDataType)int.Parse(row.MaterialType);
                    if (type == MaterialDownloadDataType.AdPlan)
                    {
                        var plan = ToPlan(row, userId);
                        // Plans are inserted one at a time through the repository, while the child
                        // types use bulk inserters; ToGroup later reads this plan's ID as its
                        // AdPlanLocalID.
                        planRepo.Insert(plan);
                        // A later plan with the same title replaces the earlier one in the map, so
                        // the rows after it attach to the newer plan.
                        plans[plan.Title] = plan;
                        amount.PlanAmount++;
                        continue;
                    }
                    // Throws KeyNotFoundException when a row's plan has not appeared earlier in
                    // the file, which is why plan rows must come first.
                    var owner = plans[row.PlanTitle];
                    if (type == MaterialDownloadDataType.AdGroup)
                    {
                        var group = ToGroup(row, owner);
                        groupInsert.Insert(group);
                        // For example, plan "A" with group "B" gives the key "A\nB", the same key
                        // the lookup below builds from a keyword row.
                        groups[owner.Title + "\n" + group.Title] = group;
                        amount.GroupAmount++;
                        // PicAmount is the length of the group's picture array, so a group with
                        // three images adds 3 to the picture count.
                        amount.PictureAmount += group.PicAmount ?? 0;
                        continue;
                    }
                    var parent = groups[owner.Title + "\n" + row.GroupTitle];
                    // Types other than these three are skipped, but only after their group lookup
                    // has succeeded; a row whose group is missing still throws.
                    switch (type)
                    {
                        case MaterialDownloadDataType.Keyword:
                            keywordInsert.Insert(ToKeyword(row, parent));
                            amount.KeywordAmount++;
                            break;
                        case MaterialDownloadDataType.Creativity:
                            advertInsert.Insert(ToAdvert(row, parent));
                            amount.IdeaAmount++;
                            break;
                        case MaterialDownloadDataType.Zenmenia:
                            zenmeNiaInsert.Insert(ToZenmeNia(row, parent));
                            amount.ZenmeniaAmount++;
                            break;
                    }
                }
                uow.Commit();
            }
        }

        /// <summary>
        /// The parse helpers turn a blank or unparsable field into null instead of throwing, and
        /// they use the current culture's number and date formats.
        /// </summary>
        private static int? ToInt(string value) => int.TryParse(value, out var result) ? result : (int?)null;

        private static decimal? ToDecimal(string value) => decimal.TryParse(value, out var result) ? result : (decimal?)null;

        private static DateTime? ToDate(string value) => DateTime.TryParse(value, out var result) ? result : (DateTime?)null;

        /// <summary>
        /// Maps an empty field to null, so empty text is never stored as an empty string.
        /// </summary>
        private static string ToText(string value) => string.IsNullOrEmpty(value) ? null : value;

        /// <summary>
        /// The ID column is required, because long.Parse throws when it is blank, and Type falls
        /// back to 2 when PlanType is blank or not a number.
        /// </summary>
        private static AdPlan ToPlan(MaterialCsvDataItem row, long userId)
        {
            var plan = new AdPlan
            {
                AdPlanID = long.Parse(row.ID), AdUserID = userId, Title = row.PlanTitle, ExpAmt = ToDecimal(row.PlanExpAmt), Schedule = ToText(row.Schedule),
                StartDate = ToDate(row.StartDate), EndDate = ToDate(row.EndDate), Region = ToText(row.Region), AdPlanAreaRatio = ToText(row.AdPlanAreaRatio),
                PlanServiceRatio = ToText(row.PlanServiceRatio), Device = ToInt(row.Device), IsSearchLocation = ToInt(row.IsSearchLocation),
                Negativewords = ToText(row.PlanNegativewords), ExactNegativewords = ToText(row.PlanAccurateNegativewords), MPercent = ToDecimal(row.MPricePercent),
                MobileHighQualitySwitch = ToInt(row.MobileHighQualitySwitch), MobileHighQualityPremium = ToDecimal(row.MobileHighQualityPremium),
                Status = ToInt(row.PlanStatus), DisplayStatus = ToInt(row.PlanSystemStatus), Type = ToInt(row.PlanType) ?? 2,
                LocalStatus = (int)LocalStatus.Normal, IsError = false, LocalUpdateTime = DateTime.Now
            };
            // Each Backup property gets the same value as its counterpart just read, so both sets
            // are equal right after the import.
            plan.TitleBackup = plan.Title;
            plan.ExpAmtBackup = plan.ExpAmt;
            plan.ScheduleBackup = plan.Schedule;
            plan.StartDateBackup = plan.StartDate;
            plan.EndDateBackup = plan.EndDate;
            plan.RegionBackup = plan.Region;
            plan.AdPlanAreaRatioBackup = plan.AdPlanAreaRatio;
            plan.PlanServiceRatioBackup = plan.PlanServiceRatio;
            plan.DeviceBackup = plan.Device;
            plan.IsSearchLocationBackup = plan.IsSearchLocation;
            plan.NegativewordsBackup = plan.Negativewords;
            plan.ExactNegativewordsBackup = plan.ExactNegativewords;
            plan.MPercentBackup = plan.MPercent;
            plan.MobileHighQualitySwitchBackup = plan.MobileHighQualitySwitch;
            plan.MobileHighQualityPremiumBackup = plan.MobileHighQualityPremium;
            plan.StatusBackup = plan.Status;
            return plan;
        }

        private static AdGroup ToGroup(MaterialCsvDataItem row, AdPlan plan)
        {
            // An empty image field gives a null Picture and a PicAmount of 0. Otherwise the field
            // must be a JSON array, and JArray.Parse throws on anything else, failing the import.
            var picture = ToText(row.GroupImageInfo);
            return new AdGroup
            {
                AdPlanLocalID = plan.ID, AdPlanID = plan.AdPlanID, AdGroupID = long.Parse(row.ID), AdUserID = plan.AdUserID, Title = row.GroupTitle,
                Price = ToDecimal(row.GroupPrice), Negativewords = ToText(row.GroupNegativewords), ExactNegativewords = ToText(row.GroupAccurateNegativewords),
                Picture = picture, PicAmount = picture == null ? 0 : Newtonsoft.Json.Linq.JArray.Parse(picture).Count,
                IndustryTags = ToText(row.GroupIndustryTags), Status = ToInt(row.GroupStatus), DisplayStatus = ToInt(row.GroupSystemStatus)
            };
        }

        /// <summary>
        /// The match type the platform names (KeywordsDto.ConvertToMatchType's words) as the
        /// local MatchType.
        /// </summary>
        private static int? ToMatchType(string name)
        {
            // Compares the CSV word with each MatchType's platform name. When none matches,
            // numeric text is used as the value itself, and anything else becomes null; for
            // example, "3" with no named match gives 3.
            foreach (MatchType matchType in Enum.GetValues(typeof(MatchType)))
            {
                if (KeywordsDto.ConvertToMatchType(matchType) == name)
                {
                    return (int)matchType;
                }
            }
            return ToInt(name);
        }

        private static AdSearchKeywords ToKeyword(MaterialCsvDataItem row, AdGroup group)
        {
            return new AdSearchKeywords
            {
                AdPlanLocalID = group.AdPlanLocalID, AdGroupLocalID = group.ID, AdPlanID = group.AdPlanID, AdGroupID = group.AdGroupID,
                AdSearchKeywordsID = long.Parse(row.ID), AdUserID = group.AdUserID, Keyword = row.KeywordTitle, KeywordByteLength = row.KeywordTitle.GetUnicodeLength(),
                MatchType = ToMatchType(row.MatchType), Price = ToDecimal(row.KeywordPrice), Url = ToText(row.TargetUrl), MUrl = ToText(row.MUrl),
                DeepLinkUrl = ToText(row.DeepLinkUrl), Tag = ToText(row.Tag), Score = ToInt(row.Score), MScore = ToInt(row.MScore),
                Status = ToInt(row.KeywordState), DisplayStatus = ToInt(row.KeywordSystemState), MDisplayStatus = ToInt(row.KeywordMAuditStatus),
                RejectCause = ToText(row.RejectCause), MRejectCause = ToText(row.MRejectCause)
            };
        }

        private static AdAdvert ToAdvert(MaterialCsvDataItem row, AdGroup group)
        {
            return new AdAdvert
            {
                AdPlanLocalID = group.AdPlanLocalID, AdGroupLocalID = group.ID, AdPlanID = group.AdPlanID, AdGroupID = group.AdGroupID,
                AdAdvertID = long.Parse(row.ID), AdUserID = group.AdUserID, Caption = row.CreativityTitle, Description1 = ToText(row.Description1),
                Description2 = ToText(row.Description2), TargetUrl = ToText(row.TargetUrl), DisplayUrl = ToText(row.DisplayUrl), MTargetUrl = ToText(row.MTargetUrl),
                MDisplayUrl = ToText(row.MDisplayUrl), DeepLinkUrl = ToText(row.DeepLinkUrl), Attribute = ToInt(row.IdealPreference),
                Status = ToInt(row.CreativityStatus), DisplayStatus = ToInt(row.CreativitySystemStatus), MDisplayStatus = ToInt(row.CreativityMAuditStatus),
                RejectCause = ToText(row.RejectCause), MRejectCause = ToText(row.MRejectCause)
            };
        }

        private static AdZenmeNia ToZenmeNia(MaterialCsvDataItem row, AdGroup group)
        {
            // ZenmeniaData must hold JSON that fills title, ad type, device and data; its Status
            // and AuditStatus enum values are stored as ints.
            var model = AdZenmeniaDownloadModel.DeserializeFromJson(row.ZenmeniaData);
            return new AdZenmeNia
            {
                AdPlanLocalID = group.AdPlanLocalID, AdGroupLocalID = group.ID, AdPlanID = group.AdPlanID, AdGroupID = group.AdGroupID,
                AdZenmeNiaID = long.Parse(row.ID), AdUserID = group.AdUserID, Title = model.Title, AdType = model.AdType, Device = model.Device,
                Data = model.Data, Status = (int)model.Status, DisplayStatus = (int)model.AuditStatus
            };
        }
    }
}
