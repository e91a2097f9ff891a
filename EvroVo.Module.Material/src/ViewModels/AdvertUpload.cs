/*
 * Fills in the creative-specific members of MaterialUpload<AdAdvert>. These are the layer name and
 * its PV and layout types, and how changed creatives are found within the selected plans, groups
 * and creatives. They also cover how local and online ids map, the batch add, update, delete and
 * status calls, and the local backup and delete. Update turns the service result into one entry
 * per creative, null for success and a message otherwise; on a failed call, both add and update
 * give every creative the service's message.
 */
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Uploads the chosen creatives' changes.
    /// </summary>
    public class AdvertUpload : MaterialUpload<AdAdvert>
    {
        public IList<long> SelectedPlanIDs { get; set; }
        public IList<long> SelectedGroupIDs { get; set; }
        public IList<long> SelectedIDs { get; set; }

        public AdvertUpload(UploadViewModel model) : base(model)
        {
        }

        protected override string LayerName => "创意";
        protected override OptLayer Layer => OptLayer.Advert;
        protected override MaterialNotifyType NotifyType => MaterialNotifyType.Idea;
        protected override UploadPV.Uploadlayout AddLayout => UploadPV.Uploadlayout.AdvertAdd;
        protected override UploadPV.Uploadlayout UpdateLayout => UploadPV.Uploadlayout.AdvertUpdate;
        protected override UploadPV.Uploadlayout DeleteLayout => UploadPV.Uploadlayout.AdvertDelete;
        protected override PVType AddPV => PVType.AdvertUploadInsert;
        protected override PVType UpdatePV => PVType.AdvertUploadUpdate;
        protected override PVType DeletePV => PVType.AdvertUploadDelete;

        protected override List<AdAdvert> FindUpdateItems()
        {
            using (var repo = DBContext.GetRepository<IAdAdvertRepository>(UserID))
            {
                var items = repo.FindUpdateItems(UserID, SelectedPlanIDs, SelectedGroupIDs, SelectedIDs);
                // A first query finds the creatives matching the selection and a second reloads
                // those rows by id; no match gives null rather than an empty list.
                return items == null || items.Count == 0 ? null : repo.FindUpdateItems(items.Select(p => p.ID).ToList());
            }
        }

        protected override long LocalID(AdAdvert item) => item.ID;
        /// <summary>
        /// The online id, which BatchAdd sets on each creative it creates.
        /// </summary>
        protected override long OnlineID(AdAdvert item) => item.AdAdvertID;
        protected override string Title(AdAdvert item) => item.Caption;
        protected override int? LocalStatusOf(AdAdvert item) => item.LocalStatus;
        protected override bool? IsErrorOf(AdAdvert item) => item.IsError;
        protected override string ErrorsOf(AdAdvert item) => item.Errors;

        protected override ResultData BatchDelete(List<AdAdvert> items) => Service.BatchDeleteAdvert(items);

        protected override List<string> BatchAdd(List<AdAdvert> items)
        {
            // A group uploaded in this run gave its creatives its online id after they were read.
            using (var repo = DBContext.GetRepository<IAdAdvertRepository>(UserID))
            {
                // Every item must still have its row under its ID here, or the dictionary lookup
                // throws.
                var stored = repo.FindUpdateItems(items.Select(p => p.ID).ToList()).ToDictionary(p => p.ID);
                items.ForEach(p => p.AdGroupID = stored[p.ID].AdGroupID);
            }
            var result = Service.BatchAddAdvert(items);
            if (result.Errno != 0)
            {
                // A failed call gives every item the same service message.
                return items.Select(p => result.GetErrorMsg()).ToList();
            }
            result.Data.ConvertRaw();
            // A null failure list is passed on as empty; the lambda is how PairAdded stores a new
            // online id in AdAdvertID.
            return PairAdded(items, result.Data.Success, (result.Data.FailureList ?? new List<AdvertFailure>()).Select(p => p.GetErrorMsg()), (p, id) => p.AdAdvertID = id, "创意未创建");
        }

        protected override List<string> BatchUpdate(List<AdAdvert> items)
        {
            var result = Service.BatchUpdateAdvert(items);
            if (result.Errno != 0)
            {
                return items.Select(p => result.GetErrorMsg()).ToList();
            }
            var failIds = result.Data.FailAdvertIds ?? new List<long>();
            return items.Select(p =>
            {
                var index = failIds.IndexOf(p.AdAdvertID);
                // Null marks success. With failIds [7, 9] and one failure entry, creative 7 gets
                // that entry's message; creative 9 gets the fixed text, since there is no entry at
                // index 1; creative 5 gets null.
                return index < 0 ? null : result.Data.Failures != null && result.Data.Failures.Count > index ? result.Data.Failures[index].GetErrorMsg() : "创意未更新";
            }).ToList();
        }

        protected override ResultData<List<AdStatusResultDto>> BatchGetStatus(List<long> ids) => Service.BatchGetAdvertStatus(ids);

        protected override void SaveBackup(IUnitOfWork uow, AdAdvert item, AdStatusResultDto status)
        {
            // Without a status from the service, the creative's own display states are kept and
            // the reject causes are written as null.
            uow.GetRepository<IAdAdvertRepository>(UserID).UpdateBackup(new SimpleAdvertModel
            {
                ID = item.ID, AdAdvertID = item.AdAdvertID, DisplayStatus = status?.Show_Status ?? item.DisplayStatus,
                MDisplayStatus = status?.Show_M_Status ?? item.MDisplayStatus, RejectCause = status?.RejectCause, MRejectCause = status?.MRejectCause
            });
        }

        protected override void DeleteLocal(IUnitOfWork uow, AdAdvert item)
        {
            // Removes the local row by its local ID within the caller's unit of work.
            uow.GetRepository<IAdAdvertRepository>(UserID).Delete(item.ID);
        }
    }
}
