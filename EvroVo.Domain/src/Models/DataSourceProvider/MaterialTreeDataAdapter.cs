/*
 * Presents advertising plans and their groups as a lazily loaded tree for a virtualized tree view.
 * Init loads the plan and group node list for one user, and LoadDataByPiece returns one slice of
 * it at a time, filling each group node's title, pause flag and empty state from per-group
 * statistics. Those statistics are held in cacheMap, keyed by group ID, and fetched only for
 * groups not already cached. Update applies insert, modify and delete notifications for plans,
 * groups, ideas and keywords to the node list and cache, then raises a data-source change. Init
 * must run before the other calls, since it creates the repositories they use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Common.Extensions;
using EvroVo.Controls.Virtualize;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models.Dto;

namespace EvroVo.Domain.Models.DataSourceProvider
{
    public class MaterialTreeDataAdapter : VirtualTreeViewDataSourceAdapter<NodeEx>
    {
        /// <summary>
        /// Passes no initial source, and an equality rule that treats two items as the same when
        /// their Node IDs match, so a rebuilt node with the same ID counts as the existing one.
        /// </summary>
        public MaterialTreeDataAdapter()
            : base(null, (a, b) => (a as Node)?.ID == (b as Node)?.ID)
        { }

        /// <summary>
        /// Orders materials by descending ID; the BinarySearch calls in Update rely on this order.
        /// </summary>
        private MaterialComparer materialComparer = new MaterialComparer();
        /// <summary>
        /// Replaced on each Init that has a user ID, with the previous instance disposed first.
        /// </summary>
        private IAdPlanRepository planRepository;
        private IAdGroupRepository groupRepository;

        /// <summary>
        /// Returns null when no source has been set or the source is empty.
        /// </summary>
        public NodeEx GetFirst()
        {
            return this.OrignSource?.FirstOrDefault();
        }

        /// <summary>
        /// Cached group statistics keyed by group ID; also the lock object that keeps loading and
        /// updating from running at the same time.
        /// </summary>
        private Dictionary<long, GroupStatistics> cacheMap = new Dictionary<long, GroupStatistics>();
        /// <summary>
        /// Loads the tree for one user, dropping all cached statistics first so counts from an
        /// earlier load are not reused.
        /// </summary>
        public void Init(long? userID, string searchText, PlanTreeOrderType orderType, CancellationToken cToken)
        {
            cacheMap.Clear();
            if (cToken.IsCancellationRequested) return;
            // Sets an empty source up front, so the view shows nothing while the query runs, and
            // stays empty if the load is cancelled or there is no user.
            this.SetOrignSource(new List<NodeEx>());
            if (userID.HasValue)
            {
                // The repositories are bound to one user, so the previous pair is disposed before
                // a new pair is created for the new user.
                this.planRepository?.Dispose();
                this.groupRepository?.Dispose();
                this.planRepository = DBContext.GetRepository<IAdPlanRepository>(userID);
                this.groupRepository = DBContext.GetRepository<IAdGroupRepository>(userID);
                List<NodeEx> orign = planRepository.GetPlanAndGroupIDByUserId(userID.Value, searchText, orderType);
                // A cancellation that arrives during the query discards its result and keeps the
                // empty source.
                if (!cToken.IsCancellationRequested)
                {
                    this.SetOrignSource(orign);
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread and returns null if cancellation was requested before the lock
        /// was taken.
        /// </summary>
        public override Task<IEnumerable> LoadDataByPiece(int offset, int count, System.Threading.CancellationToken cancelToken)
        {
            return Task.Run<IEnumerable>(() =>
            {
                lock (cacheMap)
                {
                    if (cancelToken.IsCancellationRequested) return null;

                    var rs = new List<ITreeViewItemModel>(count);
                    var n = 0;
                    // The base GetData walks OrignSource with the running counter n and fills rs
                    // with the requested window of offset and count.
                    this.GetData(this.OrignSource, ref n, offset, count, rs);
                    var reqIds = new List<long>();
                    foreach (Node item in rs)
                    {
                        // Only nodes with a parent, which are group nodes, carry statistics;
                        // groups already in the cache are not requested again.
                        if (item.HasParent && !cacheMap.ContainsKey(item.ID))
                            reqIds.Add(item.ID);
                    }
                   

                    if (reqIds.Count > 0)
                    {
                        // All missing groups in the slice are fetched in one repository call.
                        var groupStatistics = groupRepository.GetGroupMaterilCount(reqIds);
                        foreach (var statistics in groupStatistics)
                        {
                            // Adds new entries and overwrites existing ones, so a repeated ID in
                            // the result keeps its last value.
                            if (!cacheMap.ContainsKey(statistics.ID))
                            {
                                cacheMap.Add(statistics.ID, statistics);
                            }
                            else
                            {
                                cacheMap[statistics.ID] = statistics;
                            }
                            
                        }                        
                    }

                    foreach (NodeEx item in rs)
                    {
                        // Applies cached values to each group node in the slice; a group with no
                        // statistics keeps its current name and state.
                        if (item.HasParent && cacheMap.ContainsKey(item.ID))
                        {
                            var rtt = cacheMap[item.ID];
                            item.Name = rtt.Title;
                            item.IsPause = rtt.Status == EnableState.Pause;
                            // The first flag marks a group with no valid ideas, the second a group
                            // with no valid keywords.
                            item.UpdateEmptyState(rtt.ValidIdeaAmount == 0, rtt.ValidKeywordAmount == 0);

                        }
                    }
                  

                    return rs;
                }
            });
        }

      
        /// <summary>
        /// Each list is optional, and a null or empty list skips its section; the tree is edited in
        /// place under the cache lock, and a change is raised once at the end.
        /// </summary>
        public void Update(IEnumerable<MaterialUpdateModel> updatePlans = null,
                IEnumerable<MaterialUpdateModel> updateGroups = null,
                IEnumerable<MaterialUpdateModel> updateIdeas = null,
                IEnumerable<MaterialUpdateModel> updateKeywords = null)
        {
            var updateTarget = this.OrignSource;
            lock (cacheMap)
            {
            

            if (updatePlans != null && updatePlans.Count() > 0)
            {
                // Loads all plans named in the notifications at once; the Insert and Modify
                // branches find entries in this list by binary search with materialComparer.
                var plans = planRepository.FindItemsByIds(updatePlans.Select(b => b.MaterialID)) as List<AdPlan>;
            
                foreach (var item in updatePlans)
                {
                    switch (item.MaterialOperate)
                    {
                        case MaterialOperateType.Insert:
                            var index = plans.BinarySearch(new AdPlan() { ID = item.MaterialID }, materialComparer);
                            // A new plan goes to the top of the tree with its title and a pause
                            // flag set when its status is 0.
                            updateTarget.Insert(0, new NodeEx() { ID = plans[index].ID, Name = plans[index].Title,IsPause=plans[index].Status==0 });
                            break;
                        case MaterialOperateType.Modify:
                            var plan = updateTarget.SingleOrDefault(b => b.ID == item.MaterialID);
                            var mp = plans.BinarySearch(new AdPlan() { ID = item.MaterialID }, materialComparer);                          
                            if (plan != null && mp != -1)
                            {
                                plan.Name = plans.ElementAt(mp).Title; plan.IsPause = plans.ElementAt(mp).Status == 0;
                            }
                            break;
                        case MaterialOperateType.Delete:
                            var indexD = updateTarget.FindIndex(b => b.ID == item.MaterialID);
                            if (indexD != -1)
                            {
                                // Drops cached statistics for every group under the deleted plan
                                // before the plan node is removed.
                                foreach(var pauseG in updateTarget[indexD].Children)
                                {
                                    cacheMap.Remove(pauseG.ID);
                                }
                                updateTarget.RemoveAt(indexD);
                            }
                            break;
                    }

                }
            }

            if (updateGroups != null && updateGroups.Count() > 0)
            {
                // Only modified groups are loaded, from DBContext.GroupRepository, and sorted by
                // descending ID to match materialComparer for the binary search below.
                var gps = DBContext.GroupRepository.FindItemsByIds(updateGroups.Where(b => b.MaterialOperate == MaterialOperateType.Modify).Select(b => b.MaterialID), false, false).OrderByDescending(b => b.ID).ToList();
                foreach (var item in updateGroups)
                {
                    // Finds the parent plan node in the tree; -1 when the parent is not present.
                    var indexG = updateTarget.FindIndex(b => b.ID == item.DirectParentID);
                    switch (item.MaterialOperate)
                    {
                        // A new group node gets only an ID and parent; LoadDataByPiece then finds
                        // it missing from the cache and fills its title and state.
                        case MaterialOperateType.Insert:
                            if (indexG != -1)
                            {
                                if (updateTarget[indexG].Children == null)
                                {
                                    updateTarget[indexG].Children = new ObservableCollection<Node>();
                                }
                                updateTarget[indexG].Children.Insert(0, new NodeEx() { ID = item.MaterialID, Parent = updateTarget[indexG] });
                                // Tells the parent that its children changed, after the first
                                // child is added or the last one removed.
                                updateTarget[indexG].UpdateHasChidrenChanged();
                            }
                            break;
                        // Only cached statistics are changed; a group not in the cache gets fresh
                        // values the next time it is loaded.
                        case MaterialOperateType.Modify:
                            if (cacheMap.ContainsKey(item.MaterialID))
                            {
                                var ag = gps.BinarySearch(new AdGroupModel() { ID = item.MaterialID }, materialComparer);
                                if (ag != -1)
                                {
                                    cacheMap[item.MaterialID].Title = gps.ElementAt(ag).Title;
                                    cacheMap[item.MaterialID].Status = gps.ElementAt(ag).Status.Value;
                                }

                            }
                            break;
                        // Removes the group from its parent's children and drops its statistics,
                        // so a later group with the same ID is fetched again.
                        case MaterialOperateType.Delete:
                            if (indexG != -1)
                            {
                                var gIndexD = updateTarget[indexG].Children.BinarySearch(new Node() { ID = item.MaterialID }, materialComparer);
                                if (gIndexD != -1)
                                {
                                    updateTarget[indexG].Children.RemoveAt(gIndexD);
                                    updateTarget[indexG].UpdateHasChidrenChanged();
                                }
                            }
                            if (cacheMap.ContainsKey(item.MaterialID))
                            {
                                cacheMap.Remove(item.MaterialID);
                            }                            
                            break;
                        default:
                            break;

                    }
                }
            }

            // Idea notifications adjust the valid idea count of the parent group, and only when
            // that group is cached.
            if (updateIdeas != null && updateIdeas.Count() > 0)
            {
                lock (cacheMap)
                {
                    foreach (var item in updateIdeas)
                    {
                        if (cacheMap.ContainsKey(item.DirectParentID))
                        {
                            if (item.MaterialOperate == MaterialOperateType.Insert)
                            {
                                cacheMap[item.DirectParentID].ValidIdeaAmount++;
                            }
                            if (item.MaterialOperate == MaterialOperateType.Delete)
                            {
                                cacheMap[item.DirectParentID].ValidIdeaAmount--;
                            }
                            // For a modify, a local status of null or 0 counts the idea as valid
                            // again and -1 counts it as no longer valid; other values change
                            // nothing.
                            if (item.MaterialOperate == MaterialOperateType.Modify && item.ModifiedFileds != null && item.ModifiedFileds.ContainsKey(AdModelField.LocalStatus))
                            {
                                if (item.ModifiedFileds[AdModelField.LocalStatus] == null || (int)item.ModifiedFileds[AdModelField.LocalStatus] == 0)
                                {
                                    cacheMap[item.DirectParentID].ValidIdeaAmount++;
                                }
                                else if ((int)item.ModifiedFileds[AdModelField.LocalStatus] == -1)
                                {
                                    cacheMap[item.DirectParentID].ValidIdeaAmount--;
                                }
                            }
                        }
                    }
                }
            }

            // Keyword notifications adjust the parent group's valid keyword count by the same
            // rules as ideas.
            if (updateKeywords != null && updateKeywords.Count() > 0)
            {
                lock (cacheMap)
                {
                    foreach (var item in updateKeywords)
                    {
                        if (cacheMap.ContainsKey(item.DirectParentID))
                        {
                            if (item.MaterialOperate == MaterialOperateType.Insert)
                            {
                                cacheMap[item.DirectParentID].ValidKeywordAmount++;
                            }
                            if (item.MaterialOperate == MaterialOperateType.Delete)
                            {
                                cacheMap[item.DirectParentID].ValidKeywordAmount--;
                            }
                            if (item.MaterialOperate == MaterialOperateType.Modify && item.ModifiedFileds != null && item.ModifiedFileds.ContainsKey(AdModelField.LocalStatus))
                            {
                                if (item.ModifiedFileds[AdModelField.LocalStatus] == null || (int)item.ModifiedFileds[AdModelField.LocalStatus] == 0)
                                {
                                    cacheMap[item.DirectParentID].ValidKeywordAmount++;
                                }
                                else if ((int)item.ModifiedFileds[AdModelField.LocalStatus] == -1)
                                {
                                    cacheMap[item.DirectParentID].ValidKeywordAmount--;
                                }
                            }
                        }
                    }
                }
            }

            }

            // Raised after the lock is released, so a reload started by the change can take the
            // lock.
            this.RaiseDataSourceChanged(true);
        }

        /// <summary>
        /// Descending order by ID: for x.ID 5 and y.ID 9 it returns 4, so 9 sorts before 5; two
        /// nulls compare equal.
        /// </summary>
        public class MaterialComparer : IComparer<IMaterialModel>
        {
            public int Compare(IMaterialModel x, IMaterialModel y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                return (int)(y.ID - x.ID);
            }
        }
    }
}
