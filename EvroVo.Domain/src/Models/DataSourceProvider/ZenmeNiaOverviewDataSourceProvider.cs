/*
 * Serves the ZenmeNia overview list as a paged data source. QueryMaterialIdsImp fetches the
 * ordered IDs for the given user, plan, group, tables, order and filters, and fills GroupLocalIds
 * and PlanLocalIds alongside them. LoadDataByPieceImp turns a window of those IDs into rows, and
 * Update patches all three lists in place after local inserts or deletes, then notifies the view
 * through DataSourceChanged. Copy overwrites an existing row with fresh values. The three lists
 * are shared state that must line up index by index, so a query has to run before Update edits
 * them.
 */
using EvroVo.Controls.Virtualize;
using EvroVo.Domain.Data;
using EvroVo.Domain.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace EvroVo.Domain.Models.DataSourceProvider
{
    /// <summary>
    /// Feeds the ZenmeNia overview list in pages from the local database. IDs, GroupLocalIds and
    /// PlanLocalIds are parallel lists that must keep the same order and length.
    /// </summary>
    public class ZenmeNiaOverviewDataSourceProvider : DataSourceProviderBase
    {
        /// <summary>
        /// 控制排序规则
        /// </summary>
        protected override string DefaultSort
        {
            get { return " AdZenmeNia.ID"; }
        }

        /// <summary>
        /// Each list is read from the dynamic result with as, so a member that is not a
        /// List&lt;long&gt; becomes null here. The two parent lists are replaced on every query,
        /// not merged.
        /// </summary>
        protected override IEnumerable<long> QueryMaterialIdsImp(long? adUserID, long? adPlanId, long? adGroupId, IEnumerable<string> tables, Tuple<string, ListSortDirection> order, IEnumerable<string> filters)
        {
            using (IAdZenmeNiaRepository repository = DBContext.GetRepository<IAdZenmeNiaRepository>())
            {
                dynamic result = repository.FindAllID(adUserID, adPlanId, adGroupId, tables, order, filters);
                GroupLocalIds = result.GroupLocalIDLst as List<long>;
                PlanLocalIds = result.PlanLocalIDLst as List<long>;
                return result.IdLst as List<long>;
            }
        }

        public override void Update(IEnumerable<MaterialIdModel> insertIds = null, List<long> removeIDs = null)
        {
            List<int> toRemoveIndexs = null;
            // The lists are only edited when IDs is a List<long>; otherwise Update goes straight
            // to raising the change event.
            var idList = this.IDs as List<long>;
            if (idList != null)
            {
                if (removeIDs != null && removeIDs.Count > 0)
                {
                    // Sorts the caller's list in place so BinarySearch can test membership. Each
                    // entry of idList is then checked once, which collects the matching indexes in
                    // ascending order.
                    removeIDs.Sort();
                    toRemoveIndexs = new List<int>();

                    int tmpInvalidSelection;

                    for (int i = 0; i < idList.Count; i++)
                    {
                        if (removeIDs.BinarySearch(idList[i]) >= 0)
                        {
                            toRemoveIndexs.Add(i);
                        }
                    }

                    // tmpInvalidSelection holds the end of the run being collected while the loop
                    // walks backwards. LastOrDefault gives 0 on an empty list, but then the loop
                    // below does not run.
                    tmpInvalidSelection = toRemoveIndexs.LastOrDefault();
                    for (int i = toRemoveIndexs.Count - 1; i >= 0; i--)
                    {
                        // A run of consecutive indexes starts where the previous index is not one
                        // less. Whole runs are removed from the back so earlier indexes stay
                        // valid. Example: indexes 1,2,5,6,7 remove 5..7 (count 3), then 1..2
                        // (count 2).
                        if (i == 0 || toRemoveIndexs[i] != toRemoveIndexs[i - 1] + 1)
                        {
                            var removeCount = tmpInvalidSelection - toRemoveIndexs[i] + 1;
                            idList.RemoveRange(toRemoveIndexs[i], removeCount);
                            // The same ranges are cut from the parent lists so they stay aligned
                            // with IDs.
                            GroupLocalIds.RemoveRange(toRemoveIndexs[i], removeCount);
                            PlanLocalIds.RemoveRange(toRemoveIndexs[i], removeCount);
                            if (i != 0)
                            {
                                tmpInvalidSelection = toRemoveIndexs[i - 1];
                            }
                        }
                    }
                }
                if (insertIds != null && insertIds.Count() > 0)
                {
                    // New items are prepended in the order given. The same count is reported as
                    // Offset below, so the view can shift its scroll position and selections.
                    idList.InsertRange(0, insertIds.Select(e => e.MaterialID).ToList());
                    GroupLocalIds.InsertRange(0, insertIds.Select(b => b.DirectParentID).ToList());
                    PlanLocalIds.InsertRange(0, insertIds.Select(b => b.UpperParentID).ToList());
                }
            }
            // Runs the notification synchronously on the UI thread. InvalidSelections is null when
            // nothing was removed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.RaiseDataSourceChanged(new DataSourceChangedEventArgs
                {
                    IsKeepScrollPosition = true,
                    IsKeepSelections = true,
                    Offset = insertIds == null ? 0 : insertIds.Count(),
                    InvalidSelections = toRemoveIndexs,
                });
            });
        }

        protected override IEnumerable LoadDataByPieceImp(int offset, int count)
        {
            // Only the requested window of IDs is loaded, so the order of rows follows the order
            // of IDs.
            var targetIds = this.IDs.Skip(offset).Take(count);
            using (var repository = DBContext.GetRepository<IAdZenmeNiaRepository>())
            {
                return repository.FindItemsByIds(targetIds, true);
            }
        }

        /// <summary>
        /// 组ID
        /// </summary>
        public List<long> GroupLocalIds { get; private set; } = new List<long>();
        /// <summary>
        /// 计划ID
        /// </summary>
        public List<long> PlanLocalIds { get; private set; } = new List<long>();

        /// <summary>
        /// Field-by-field copy onto an existing row, so bound UI objects stay the same instances.
        /// If either argument is not a ZenmeNiaModel, nothing is copied.
        /// </summary>
        public override void Copy(object src, object dest)
        {
            ZenmeNiaModel srcModel = src as ZenmeNiaModel;
            if (srcModel == null)
            {
                return;
            }

            ZenmeNiaModel destModel = dest as ZenmeNiaModel;
            if (destModel == null)
            {
                return;
            }

            // Any ZenmeNiaModel property not assigned here keeps its old value on dest.
            destModel.AdZenmeNiaID = srcModel.AdZenmeNiaID;
            destModel.AdGroupID = srcModel.AdGroupID;
            destModel.AdGroupLocalID = srcModel.AdGroupLocalID;
            destModel.AdGroupTitle = srcModel.AdGroupTitle;
            destModel.AdPlanID = srcModel.AdPlanID;
            destModel.AdPlanLocalID = srcModel.AdPlanLocalID;
            destModel.AdPlanTitle = srcModel.AdPlanTitle;
            destModel.AdType = srcModel.AdType;
            destModel.AdUserID = srcModel.AdUserID;
            destModel.Data = srcModel.Data;
            destModel.DataBackup = srcModel.DataBackup;
            destModel.Device = srcModel.Device;
            destModel.DisplayStatus = srcModel.DisplayStatus;
            destModel.Errors = srcModel.Errors;
            destModel.ID = srcModel.ID;
            destModel.IsError = srcModel.IsError;
            destModel.LocalStatus = srcModel.LocalStatus;
            destModel.LocalUpdateTime = srcModel.LocalUpdateTime;
            destModel.Status = srcModel.Status;
            destModel.StatusBackup = srcModel.StatusBackup;
            destModel.Title = srcModel.Title;
            destModel.TitleBackup = srcModel.TitleBackup;
            destModel.RejectCause = srcModel.RejectCause;

        }
    }
}
