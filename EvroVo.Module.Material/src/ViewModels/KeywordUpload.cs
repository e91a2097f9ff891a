/*
 * Uploads the local changes of keywords in the selected plans, groups or keywords through the
 * shared MaterialUpload flow, then sends their changed tags as a separate step. FindUpdateItems
 * picks the rows to upload and also records in TagList the keywords whose tags changed;
 * AfterPublish later reads TagList, so the base flow must call FindUpdateItems before it. Adds,
 * updates and deletes go to the service in batches, and each batch result becomes one message per
 * item, with null meaning success. Status and backup writes use the unit of work the base class
 * supplies.
 */
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Uploads the chosen keywords' changes, then their changed tags (TagStatus 1): keywords
    /// with tags are bound to them, keywords left without any are unbound.
    /// </summary>
    public class KeywordUpload : MaterialUpload<AdSearchKeywords>
    {
        /// <summary>
        /// Scope filters passed unchanged to the repository query in FindUpdateItems.
        /// </summary>
        public IList<long> SelectedPlanIDs { get; set; }
        public IList<long> SelectedGroupIDs { get; set; }
        public IList<long> SelectedIDs { get; set; }
        /// <summary>
        /// Local IDs of keywords with tag changes to send, filled by FindUpdateItems and read by
        /// AfterPublish.
        /// </summary>
        private List<long> TagList = new List<long>();

        public KeywordUpload(UploadViewModel model) : base(model)
        {
        }

        /// <summary>
        /// Values the base upload reads for this layer; LayerName also labels tag errors in
        /// AfterPublish.
        /// </summary>
        protected override string LayerName => "关键词";
        protected override OptLayer Layer => OptLayer.Keywords;
        protected override MaterialNotifyType NotifyType => MaterialNotifyType.Keyword;
        protected override UploadPV.Uploadlayout AddLayout => UploadPV.Uploadlayout.KeywordAdd;
        protected override UploadPV.Uploadlayout UpdateLayout => UploadPV.Uploadlayout.KeywordUpdate;
        protected override UploadPV.Uploadlayout DeleteLayout => UploadPV.Uploadlayout.KeywordDelete;
        protected override PVType AddPV => PVType.KeywordsUploadInsert;
        protected override PVType UpdatePV => PVType.KeywordsUploadUpdate;
        protected override PVType DeletePV => PVType.KeywordsUploadDelete;

        protected override List<AdSearchKeywords> FindUpdateItems()
        {
            using (var repo = DBContext.GetRepository<IAdSearchKeywordsRepository>(UserID))
            {
                var items = repo.FindUpdateItems(UserID, SelectedPlanIDs, SelectedGroupIDs, SelectedIDs);
                // An empty selection yields null, and TagList keeps its previous contents.
                if (items == null || items.Count == 0)
                {
                    return null;
                }
                // Tag changes count only for keywords that are not in error and not marked
                // deleted, so a keyword whose only change is its tag (LocalStatus Normal) enters
                // TagList here but not the upload list below.
                TagList = items.Where(p => p.TagStatus == (int)TagStatus.Modify && p.IsError != true && p.LocalStatus != (int)LocalStatus.Delete).Select(p => p.ID).ToList();
                // Rows are read again by ID, keeping only keywords whose LocalStatus is not Normal
                // for the add, update and delete batches.
                return repo.FindUpdateItems(items.Where(p => p.LocalStatus != (int)LocalStatus.Normal).Select(p => p.ID).ToList());
            }
        }

        /// <summary>
        /// The local ID is the database row key, and the online ID is the service's ID;
        /// AfterPublish treats an online ID above 0 as online.
        /// </summary>
        protected override long LocalID(AdSearchKeywords item) => item.ID;
        protected override long OnlineID(AdSearchKeywords item) => item.AdSearchKeywordsID;
        protected override string Title(AdSearchKeywords item) => item.Keyword;
        protected override int? LocalStatusOf(AdSearchKeywords item) => item.LocalStatus;
        protected override bool? IsErrorOf(AdSearchKeywords item) => item.IsError;
        protected override string ErrorsOf(AdSearchKeywords item) => item.Errors;

        protected override ResultData BatchDelete(List<AdSearchKeywords> items) => Service.BatchDeleteKeywords(items);

        protected override List<string> BatchAdd(List<AdSearchKeywords> items)
        {
            // A group uploaded in this run gave its keywords its online id after they were read.
            using (var repo = DBContext.GetRepository<IAdSearchKeywordsRepository>(UserID))
            {
                // Current stored rows by local ID; their AdGroupID replaces the one read before
                // the groups were uploaded.
                var stored = repo.FindUpdateItems(items.Select(p => p.ID).ToList()).ToDictionary(p => p.ID);
                items.ForEach(p => p.AdGroupID = stored[p.ID].AdGroupID);
            }
            var result = Service.BatchAddKeywords(items);
            if (result.Errno != 0)
            {
                // When the whole request fails, every item gets the same message.
                return items.Select(p => result.GetErrorMsg()).ToList();
            }
            result.Data.ConvertRaw();
            // PairAdded receives the successes, the failure messages, a setter that stores each
            // new online ID on its keyword, and 关键词未创建 as its fallback message.
            return PairAdded(items, result.Data.Success, (result.Data.FailureList ?? new List<Failure>()).Select(p => p.GetErrorMsg()), (p, id) => p.AdSearchKeywordsID = id, "关键词未创建");
        }

        protected override List<string> BatchUpdate(List<AdSearchKeywords> items)
        {
            var result = Service.BatchUpdateKeywords(items);
            if (result.Errno != 0)
            {
                return items.Select(p => result.GetErrorMsg()).ToList();
            }
            result.Data.ConvertRaw();
            // One entry per item, in order: null when the service lists its online ID as updated,
            // otherwise the message for its failure code, or for code 0 when no failure names it.
            // For example, online IDs 5 and 7 with KeywordIds [5] give [null, the message for 7's
            // code].
            return items.Select(p => result.Data.KeywordIds != null && result.Data.KeywordIds.Contains(p.AdSearchKeywordsID) ? null
                : Failure.GetErrorMsg(result.Data.FailureList?.FirstOrDefault(f => f.ID == p.AdSearchKeywordsID)?.Code ?? 0, null)).ToList();
        }

        protected override ResultData<List<AdStatusResultDto>> BatchGetStatus(List<long> ids) => Service.BatchGetKeywordsStatus(ids);

        protected override void SaveBackup(IUnitOfWork uow, AdSearchKeywords item, AdStatusResultDto status)
        {
            // Without a fetched status, the display statuses keep the keyword's own values, while
            // the reject and wildcard fields become null.
            uow.GetRepository<IAdSearchKeywordsRepository>(UserID).UpdateBackup(new SimpleKeywordModel
            {
                ID = item.ID, AdSearchKeywordsID = item.AdSearchKeywordsID, DisplayStatus = status?.Show_Status ?? item.DisplayStatus,
                MDisplayStatus = status?.Show_M_Status ?? item.MDisplayStatus, RejectCause = status?.RejectCause, MRejectCause = status?.MRejectCause,
                IsWildcard = status?.IsWildcard, WildcardCause = status?.WildcardCause
            });
        }

        protected override void DeleteLocal(IUnitOfWork uow, AdSearchKeywords item)
        {
            uow.GetRepository<IAdSearchKeywordsRepository>(UserID).Delete(item.ID);
        }

        /// <summary>
        /// 关键词标签: binds and unbinds the changed tags of keywords that are online.
        /// </summary>
        protected override void AfterPublish(CancellationTokenSource tokenSource, ConcurrentBag<MaterialUpdateModel> updateModels)
        {
            // With no changed tags there is nothing to send, so no progress step is shown.
            if (TagList.Count == 0)
            {
                return;
            }
            // The progress step is sized by TagList.Count, which can exceed the number of keywords
            // actually sent after the filter below.
            Model.UploadPV.Do(UploadPV.Uploadlayout.TagBindUpdate, TagList.Count, () =>
            {
                using (var repo = DBContext.GetRepository<IAdSearchKeywordsRepository>(UserID))
                {
                    // Only keywords with an online ID are sent; the rest keep their tag status and
                    // report no error.
                    var keywords = repo.FindUpdateItems(TagList).Where(p => p.AdSearchKeywordsID > 0).ToList();
                    var input = new TagBindInput(keywords.Cast<object>().ToList());
                    // online keyword id -> why its tags were refused
                    var failed = new Dictionary<long, string>();
                    // Bind runs before unbind, and a side with no IDs makes no request.
                    foreach (var bind in new[] { new { IsUnbind = false, Ids = input.BindKIds, Json = input.BindJson }, new { IsUnbind = true, Ids = input.UnBindKIds, Json = input.UnBindJson } })
                    {
                        if (bind.Ids.Count == 0)
                        {
                            continue;
                        }
                        var result = Service.BatchBindKeywordTag(bind.IsUnbind, bind.Json);
                        if (result.Errno != 0)
                        {
                            // A failed request marks every ID on that side with one message; a
                            // later entry for the same online ID overwrites an earlier one.
                            bind.Ids.ForEach(id => failed[id] = result.GetErrorMsg());
                        }
                        else
                        {
                            result.Data?.Failures?.ForEach(f => failed[f.Id] = f.GetErrorMsg());
                        }
                    }
                    int successCount = 0;
                    foreach (var keyword in keywords)
                    {
                        // Failures are keyed by online ID, and a failed keyword keeps its changed
                        // TagStatus, with no tag backup written.
                        if (failed.ContainsKey(keyword.AdSearchKeywordsID))
                        {
                            Model.AddErrorResult(new UploadErrorModel(LayerName, "关键词标签", $"关键词：“{keyword.Keyword}”标签上传失败，原因：{failed[keyword.AdSearchKeywordsID]}"));
                            continue;
                        }
                        // On success, TagStatus is reset to Default, the sent tag is stored as the
                        // backup, and the keyword is then reported as modified.
                        repo.UpdateTagBackup(new SimpleTagBindModel { ID = keyword.ID, TagStatus = (int)TagStatus.Default, Tag = keyword.Tag, Keyword = keyword.Keyword });
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, keyword.ID, true));
                        successCount++;
                    }
                    if (successCount > 0)
                    {
                        // The page view counts only the keywords whose tags went through.
                        Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordUploadTagUpdate, successCount));
                    }
                }
            });
        }
    }
}
