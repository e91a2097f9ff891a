/*
 * Supplies the advanced-style details that the MaterialUpload run needs. These are the local rows
 * to send, how to read each row's local and online id, title, status and errors, and the service
 * calls for delete, add, update and status. Add and update turn each service reply into one
 * message per item sent, in the order sent. A null message means the item succeeded, so the list
 * lines up with the items by index. A successful add writes the returned online id back into its
 * item.
 */
using EvroVo.Domain.Data;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Uploads the chosen advanced styles' (凤舞) changes.
    /// </summary>
    public class ZenmeNiaUpload : MaterialUpload<AdZenmeNia>
    {
        /// <summary>
        /// These plan, group and style filters are passed unchanged to the repository query in
        /// FindUpdateItems.
        /// </summary>
        public IList<long> SelectedPlanIDs { get; set; }
        public IList<long> SelectedGroupIDs { get; set; }
        public IList<long> SelectedIDs { get; set; }

        public ZenmeNiaUpload(UploadViewModel model) : base(model)
        {
        }

        protected override string LayerName => "凤舞";
        protected override OptLayer Layer => OptLayer.ZenmeNia;
        protected override MaterialNotifyType NotifyType => MaterialNotifyType.ZenmeNia;
        protected override UploadPV.Uploadlayout AddLayout => UploadPV.Uploadlayout.ZenmeNiaAdd;
        protected override UploadPV.Uploadlayout UpdateLayout => UploadPV.Uploadlayout.ZenmeNiaUpdate;
        protected override UploadPV.Uploadlayout DeleteLayout => UploadPV.Uploadlayout.ZenmeNiaDelete;
        protected override PVType AddPV => PVType.UploadZenmeNia;
        protected override PVType UpdatePV => PVType.UploadZenmeNia;
        protected override PVType DeletePV => PVType.UploadZenmeNia;

        protected override List<AdZenmeNia> FindUpdateItems()
        {
            using (var repo = DBContext.GetRepository<IAdZenmeNiaRepository>(UserID))
            {
                var items = repo.FindUpdateItems(UserID, SelectedPlanIDs, SelectedGroupIDs, SelectedIDs);
                // Two queries are made: the first finds which items need uploading, and the second
                // loads those items again by their local ids. A null or empty first result gives
                // null rather than an empty list.
                return items == null || items.Count == 0 ? null : repo.FindUpdateItems(items.Select(p => p.ID).ToList());
            }
        }

        protected override long LocalID(AdZenmeNia item) => item.ID;
        protected override long OnlineID(AdZenmeNia item) => item.AdZenmeNiaID;
        protected override string Title(AdZenmeNia item) => item.Title;
        protected override int? LocalStatusOf(AdZenmeNia item) => item.LocalStatus;
        protected override bool? IsErrorOf(AdZenmeNia item) => item.IsError;
        protected override string ErrorsOf(AdZenmeNia item) => item.Errors;

        /// <summary>
        /// Unlike add and update, delete hands the service's result back as it is.
        /// </summary>
        protected override ResultData BatchDelete(List<AdZenmeNia> items) => Service.BatchDeleteZenmeNia(items);

        /// <summary>
        /// The reply lists what was accepted and what was refused, each as the items sent; they
        /// come in the order sent, so each item is the next of one of the two lists.
        /// </summary>
        protected override List<string> BatchAdd(List<AdZenmeNia> items)
        {
            // A group uploaded in this run gave its styles its online id after they were read.
            using (var repo = DBContext.GetRepository<IAdZenmeNiaRepository>(UserID))
            {
                // ToDictionary throws on a repeated local id, and stored[p.ID] throws if a sent
                // item's row is no longer found.
                var stored = repo.FindUpdateItems(items.Select(p => p.ID).ToList()).ToDictionary(p => p.ID);
                items.ForEach(p => p.AdGroupID = stored[p.ID].AdGroupID);
            }
            var result = Service.BatchAddZenmeNia(items);
            // A non-zero Errno fails the whole batch, so every item gets the same message.
            if (result.Errno != 0)
            {
                return items.Select(p => result.GetErrorMsg()).ToList();
            }
            // A missing Success or Failures list becomes an empty queue, so the matching below can
            // treat it as having no entries.
            var success = new Queue<ZenmeNiaAddInput>(result.Data.Success ?? new List<ZenmeNiaAddInput>());
            var failures = new Queue<ZenmeNiaFailure>(result.Data.Failures ?? new List<ZenmeNiaFailure>());
            return items.Select(p =>
            {
                // An item matches the head of the success queue only if group id, title and ad
                // type are all equal. For example, with items A, B, C, successes [A, C] and
                // failures [fB]: A takes its id, B fails against head C and takes fB's message,
                // and C takes its id. When the failures run out, the fixed not-created message is
                // used.
                if (success.Count > 0 && success.Peek().AdGroupID == p.AdGroupID && success.Peek().Title == p.Title && success.Peek().AdType == p.AdType)
                {
                    p.AdZenmeNiaID = success.Dequeue().ID;
                    return null;
                }
                return failures.Count > 0 ? failures.Dequeue().GetErrorMsg() : "凤舞未创建";
            }).ToList();
        }

        protected override List<string> BatchUpdate(List<AdZenmeNia> items)
        {
            var result = Service.BatchUpdateZenmeNia(items);
            if (result.Errno != 0)
            {
                return items.Select(p => result.GetErrorMsg()).ToList();
            }
            // Update matches items by online id anywhere in either list rather than by order. An
            // item found in neither list gets the fixed not-updated message.
            return items.Select(p => result.Data.Success != null && result.Data.Success.Any(s => s.ID == p.AdZenmeNiaID) ? null
                : result.Data.Failures?.FirstOrDefault(f => f.ID == p.AdZenmeNiaID)?.GetErrorMsg() ?? "凤舞未更新").ToList();
        }

        protected override ResultData<List<AdStatusResultDto>> BatchGetStatus(List<long> ids) => Service.BatchGetZenmeNiaStatus(ids);

        protected override void SaveBackup(IUnitOfWork uow, AdZenmeNia item, AdStatusResultDto status)
        {
            // The backup keeps the fetched display status, falling back to the item's own when no
            // status came back; the reject cause is then null.
            uow.GetRepository<IAdZenmeNiaRepository>(UserID).UpdateBackup(new SimpleZenmeNiaModel
            {
                ID = item.ID, AdZenmeNiaID = item.AdZenmeNiaID, DisplayStatus = status?.Show_Status ?? item.DisplayStatus, RejectCause = status?.RejectCause
            });
        }

        protected override void DeleteLocal(IUnitOfWork uow, AdZenmeNia item)
        {
            // The row is deleted by its local id within the caller's unit of work.
            uow.GetRepository<IAdZenmeNiaRepository>(UserID).Delete(item.ID);
        }
    }
}
