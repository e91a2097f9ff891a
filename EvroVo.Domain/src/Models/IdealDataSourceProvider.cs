/*
 * Serves advert ("idea") rows to a virtualized list in windows, keyed by a list of advert IDs that
 * it keeps index-aligned with per-row group and plan local IDs. QueryMaterialIdsImp fills all
 * three lists, plus a plan-to-device map, from one repository query. LoadDataByPieceImp then reads
 * a slice of those IDs and attaches picture-group bindings from PicBindingMap. Update edits the
 * three lists at the same positions and raises a change event on the UI thread. Copy refreshes an
 * existing row object field by field.
 */
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace EvroVo.Domain.Models
{
    public class IdealDataSourceProvider : DataSourceProviderBase
    {
        /// <summary>
        /// Maps each of the current user's plan IDs to true when that plan's Device is 0;
        /// QueryMaterialIdsImp replaces it on each query.
        /// </summary>
        public Dictionary<long, bool> PlanDeviceLst { get; private set; } = new Dictionary<long, bool>();

        /// <summary>
        /// Group local ID for each row; position i matches position i of IDs, because Update
        /// removes and inserts the same positions in IDs, GroupLocalIds and PlanLocalIds.
        /// </summary>
        public List<long> GroupLocalIds { get; private set; } = new List<long>();

        /// <summary>
        /// Plan local ID for each row, aligned with IDs in the same way as GroupLocalIds.
        /// </summary>
        public List<long> PlanLocalIds { get; private set; } = new List<long>();

        /// <summary>
        /// Picture-group binding keyed by group local ID, read by Copy and LoadDataByPieceImp; it
        /// may be null.
        /// </summary>
        public Dictionary<long, AdPictureGroupBindDataSourceModel> PicBindingMap { get; set; }

        protected override string DefaultSort => " AdAdvert.ID";

        /// <summary>
        /// Removes the rows whose IDs are in removeIDs, then puts insertIds at the front, and
        /// finally notifies listeners with the number of inserted rows and the removed positions.
        /// </summary>
        public override void Update(IEnumerable<MaterialIdModel> insertIds = null, List<long> removeIDs = null)
        {
            List<int> toRemoveIndexs = null;
            if (removeIDs != null)
            {
                // Sorts the caller's list in place, because BinarySearch below only works on a
                // sorted list.
                removeIDs.Sort();
                toRemoveIndexs = new List<int>();

                if (this.IDs != null)
                {
                    var idsCount = (this.IDs as List<long>).Count;
                    for (var i = 0; i < idsCount; i++)
                    {
                        // Collects every position, in ascending order, whose ID is listed for
                        // removal.
                        if (removeIDs.BinarySearch(this.IDs.ElementAt(i)) >= 0)
                        {
                            toRemoveIndexs.Add(i);
                        }
                    }
                } 
                
                // Marks the end of the rightmost run; with no matches it is 0, but the loop below
                // then does not run.
                var lastIndex = toRemoveIndexs.LastOrDefault();

                // Walks the matches from the right and removes each run of consecutive positions
                // in one call, so positions still to be handled further left keep their meaning.
                // For [1,2,5,6,7] it removes 5..7, then 1..2.
                for (var i = toRemoveIndexs.Count - 1; i >= 0; i--)
                {
                    if (i == 0 || toRemoveIndexs[i] != toRemoveIndexs[i - 1] + 1)
                    {
                        // For the run 5..7 with lastIndex 7, count is 7 - 5 + 1 = 3.
                        var count = lastIndex - toRemoveIndexs[i] + 1;
                        (this.IDs as List<long>).RemoveRange(toRemoveIndexs[i], count);
                        this.GroupLocalIds.RemoveRange(toRemoveIndexs[i], count);
                        this.PlanLocalIds.RemoveRange(toRemoveIndexs[i], count);

                        if (i != 0)
                        {
                            // The match just left of this run is the end of the next run.
                            lastIndex = toRemoveIndexs[i - 1];
                        }
                    }
                }
            } 

            // New rows go in front in the given order, each with its parent IDs, so the three
            // lists stay aligned.
            if (insertIds != null)
            {
                (this.IDs as List<long>).InsertRange(0, insertIds.Select(b => b.MaterialID).ToList());
                this.GroupLocalIds.InsertRange(0, insertIds.Select(b => b.DirectParentID).ToList());
                this.PlanLocalIds.InsertRange(0, insertIds.Select(b => b.UpperParentID).ToList());
            }

            // Invoke runs the notification on the UI thread and waits for it to finish. Offset is
            // the number of inserted rows, and InvalidSelections is null when removeIDs was null.
            Application.Current.Dispatcher.Invoke(() =>
            {
                RaiseDataSourceChanged(new Controls.Virtualize.DataSourceChangedEventArgs()
                {
                    IsKeepScrollPosition = true,
                    IsKeepSelections = true,
                    Offset = insertIds == null ? 0 : insertIds.Count(),
                    InvalidSelections = toRemoveIndexs
                });
            });
        }

        /// <summary>
        /// Overwrites dest with src's values when both are AdIdeaModel and otherwise does nothing.
        /// The picture binding is looked up again from PicBindingMap, not copied from src.
        /// </summary>
        public override void Copy(object src, object dest)
        {
            var adIdea = src as AdIdeaModel;
            if (adIdea != null)
            {
                var target = dest as AdIdeaModel;
                if (target != null)
                {
                    target.ID = adIdea.ID;
                    target.AdUserID = adIdea.AdUserID;
                    target.AdAdvertID = adIdea.AdAdvertID;
                    target.AdGroupID = adIdea.AdGroupID;
                    target.AdGroupLocalID = adIdea.AdGroupLocalID;
                    target.AdPlanID = adIdea.AdPlanID;
                    target.AdPlanLocalID = adIdea.AdPlanLocalID;
                    target.Attribute = adIdea.Attribute;
                    target.LocalUpdateTime = adIdea.LocalUpdateTime;
                    target.Device = adIdea.Device;
                    target.IsError = adIdea.IsError;
                    target.Errors = adIdea.Errors;
                    target.Caption = adIdea.Caption;
                    target.Description1 = adIdea.Description1;
                    target.Description2 = adIdea.Description2;
                    target.DisplayUrl = adIdea.DisplayUrl;
                    target.TargetUrl = adIdea.TargetUrl;
                    target.MDisplayUrl = adIdea.MDisplayUrl;
                    target.MTargetUrl = adIdea.MTargetUrl;
                    target.DisplayStatus = adIdea.DisplayStatus;
                    target.MDisplayStatus = adIdea.MDisplayStatus;
                    target.Status = adIdea.Status;
                    target.LocalStatus = adIdea.LocalStatus;
                    target.PlanTitle = adIdea.PlanTitle;
                    target.GroupTitle = adIdea.GroupTitle;
                    target.Views = adIdea.Views;
                    target.Clicks = adIdea.Clicks;
                    target.TotalCost = adIdea.TotalCost;
                    target.Ctr = adIdea.Ctr;
                    target.CPC = adIdea.CPC;
                    target.RejectCause = adIdea.RejectCause;
                    target.MRejectCause = adIdea.MRejectCause;
                    target.DeepLinkUrl = adIdea.DeepLinkUrl;

                    // A null PicBindingMap or a missing group sets the
                    // binding to null, clearing any earlier value on the row.
                    AdPictureGroupBindDataSourceModel picBind = null;
                    if (this.PicBindingMap != null)
                    {
                        this.PicBindingMap.TryGetValue(adIdea.AdGroupLocalID, out picBind);
                    }
                    target.AdPictureGroupBindModel = picBind;
                }
            }
        }

        /// <summary>
        /// Loads the rows for IDs[offset .. offset+count) and disposes the repository when it is
        /// done.
        /// </summary>
        protected override IEnumerable LoadDataByPieceImp(int offset, int count)
        {
            using (var repo = DBContext.GetRepository<IAdAdvertRepository>())
            {
                var items = repo.FindItemsByIds(this.IDs.Skip(offset).Take(count), true, true);
                // Bindings are set only when the map has entries. With a null or empty map, items
                // keep whatever binding the repository returned, which differs from Copy.
                if (this.PicBindingMap != null && this.PicBindingMap.Count > 0 && items != null && items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        AdPictureGroupBindDataSourceModel picBind = null;
                        this.PicBindingMap.TryGetValue(item.AdGroupLocalID, out picBind);
                        item.AdPictureGroupBindModel = picBind;
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Runs the filtered, sorted ID query for adverts and fills the parallel group and plan
        /// lists from the same result.
        /// </summary>
        protected override IEnumerable<long> QueryMaterialIdsImp(long? adUserID, long? adPlanId, long? adGroupId, IEnumerable<string> tables, Tuple<string, ListSortDirection> order, IEnumerable<string> filters)
        {
            using (var advertRepo = DBContext.GetRepository<IAdAdvertRepository>())
            using (var planRepo = DBContext.GetRepository<IAdPlanRepository>())
            {
                // The result is dynamic: its IdLst, GroupLocalIDLst and PlanLocalIDLst members are
                // read as List<long>, where position i of each describes the same advert.
                dynamic query = advertRepo.GetItemsID(adUserID, adPlanId, adGroupId, tables, order, filters);
                this.GroupLocalIds = query.GroupLocalIDLst as List<long>;
                // Releases spare capacity, since these lists are kept in fields after the query.
                this.GroupLocalIds.TrimExcess();

                // Covers all plans of the signed-in user, whatever adPlanId or the filters are.
                this.PlanDeviceLst = planRepo.FindItems(i => i.Where($"AdUserID=@AdUserID").WithParameters(new
                {
                    AdUserID = Global.CurrentUser.UserId
                })).ToDictionary(b => b.ID, b => b.Device == 0);

                var res = query.IdLst as List<long>;
                res.TrimExcess();

                this.PlanLocalIds = query.PlanLocalIDLst as List<long>;
                this.PlanLocalIds.TrimExcess();

                // Forces a collection after the large query result has been copied into lists.
                GC.Collect();
                return res;
            }
        }
    }
}
