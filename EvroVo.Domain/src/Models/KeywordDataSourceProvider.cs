/*
 * Serves search keyword rows to a virtualized list in windows, keyed by a list of keyword IDs from
 * the repository. When a window loads, each row's comma-separated tag IDs are replaced with tag
 * titles from a map that UpdateTagMap sets. A one-slot semaphore makes map replacement and title
 * lookup wait for each other. Update removes and prepends IDs and then raises a change event on
 * the UI thread, and Copy refreshes an existing row field by field.
 */
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace EvroVo.Domain.Models
{
    public class KeywordDataSourceProvider : DataSourceProviderBase
    {
        /// <summary>
        /// 标签id到标签标题的映射
        /// </summary>
        private Dictionary<string, string> TagMap = null;

        protected override string DefaultSort => "k.ID";

        /// <summary>
        /// Replaces the tag map while holding _mutex, so it cannot swap the map during a window
        /// load. Null tags give an empty map, and duplicate tag IDs make ToDictionary throw.
        /// </summary>
        public void UpdateTagMap(IEnumerable<Tag> tags)
        {
            _mutex.Wait();

            // Keys are the ID's text, because item.Tag stores tag IDs as comma-separated text.
            this.TagMap = tags == null ?
                new Dictionary<string, string>() :
                tags.ToDictionary(b => b.ID.ToString(), v => v.Title);

            _mutex.Release();
        }

        /// <summary>
        /// Returns the repository's ID list as is; this provider keeps no parallel parent lists.
        /// </summary>
        protected override IEnumerable<long> QueryMaterialIdsImp(long? adUserID, long? adPlanId, long? adGroupId, IEnumerable<string> tables, Tuple<string, ListSortDirection> order, IEnumerable<string> filters)
        {
            var repo = DBContext.GetRepository<IAdSearchKeywordsRepository>();
            return repo.FindAllID(adUserID, adPlanId, adGroupId, tables, order, filters);
        }

        protected override IEnumerable LoadDataByPieceImp(int offset, int count)
        {
            // Takes the slice IDs[offset .. offset+count).
            var idToLoad = this.IDs.Skip(offset).Take(count);
            var repo = DBContext.GetRepository<IAdSearchKeywordsRepository>();
            var items = repo.FindItemsByIds(idToLoad, true, true);
            if (items != null)
            {
                // Holds the lock for the whole loop, so every item in a window is translated with
                // the same map.
                _mutex.Wait();
                foreach (var item in items)
                {
                    if (!string.IsNullOrEmpty(item.Tag))
                    {
                        // With Tag "3,7,9" and a map holding only 3 → "A" and 9 → "B", Tag becomes
                        // "A;B". Unknown IDs and empty titles are dropped.
                        var tagIds = item.Tag.Split(',');

                        item.Tag = string.Join(";", tagIds.Select(id =>
                        {
                            if (!this.TagMap.ContainsKey(id))
                            {
                                return null;
                            }
                            return this.TagMap[id];
                        }).Where(b => !string.IsNullOrEmpty(b)));
                    }
                }
                _mutex.Release();
            }
            return items;
        }

        /// <summary>
        /// Removes the rows whose IDs are in removeIDs, puts insertIds at the front, and notifies
        /// listeners with the inserted count and the removed positions.
        /// </summary>
        public override void Update(IEnumerable<MaterialIdModel> insertIds = null, List<long> removeIDs = null)
        {
            List<int> toRemoveIndexs = null;

            // Only a List<long> is edited. Otherwise nothing changes, but the event is still
            // raised, with null InvalidSelections.
            var list = this.IDs as List<long>;
            if (list != null)
            {
                if (removeIDs != null && removeIDs.Count > 0)
                {
                    // Sorts the caller's list in place, which BinarySearch needs.
                    removeIDs.Sort();
                    toRemoveIndexs = new List<int>();
                    for (var i = 0; i < list.Count; i++)
                    {
                        if (removeIDs.BinarySearch(list[i]) >= 0)
                        {
                            toRemoveIndexs.Add(i);
                        }
                    }

                    // Marks the end of the rightmost run; it is 0 when nothing matched, and the
                    // loop then does not run.
                    var lastIndex = toRemoveIndexs.LastOrDefault();

                    // Removes runs of consecutive positions from right to left, so earlier
                    // positions stay valid. For [1,2,5,6,7] it removes 5..7 (count 3), then 1..2
                    // (count 2).
                    for (var i = toRemoveIndexs.Count - 1; i >= 0; i--)
                    {
                        if (i == 0 || toRemoveIndexs[i] != toRemoveIndexs[i - 1] + 1)
                        {
                            var count = lastIndex - toRemoveIndexs[i] + 1;
                            list.RemoveRange(toRemoveIndexs[i], count);

                            if (i != 0)
                            {
                                lastIndex = toRemoveIndexs[i - 1];
                            }
                        }
                    }
                }
                // Only MaterialID is used here; the parent IDs in MaterialIdModel are not kept.
                if (insertIds != null && insertIds.Count() > 0)
                {
                    list.InsertRange(0, insertIds.Select(e => e.MaterialID).ToList());
                }
            }

            // Invoke waits until the UI thread has raised the event. Offset counts the inserted
            // rows, and it is 0 when insertIds is null.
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
        /// Overwrites dest with src's values only when both are AdSearchKeywordsModel, and returns
        /// without change otherwise.
        /// </summary>
        public override void Copy(object src, object dest)
        {            
            var adKeyword = src as AdSearchKeywordsModel;
            if (adKeyword == null)
            {
                return;
            }
            var target = dest as AdSearchKeywordsModel;
            if (target == null)
            {
                return;
            }

            target.ID = adKeyword.ID;
            target.AdPlanLocalID = adKeyword.AdPlanLocalID;
            target.AdGroupLocalID = adKeyword.AdGroupLocalID;
            target.IsError = adKeyword.IsError;
            target.Errors = adKeyword.Errors;
            target.LocalStatus = adKeyword.LocalStatus;
            target.Keyword = adKeyword.Keyword;
            target.AdSearchKeywordsID = adKeyword.AdSearchKeywordsID;
            target.KeywordByteLength = adKeyword.KeywordByteLength;
            target.AdPlanID = adKeyword.AdPlanID;
            target.AdPlanTitle = adKeyword.AdPlanTitle;
            target.AdPlanExpAmt = adKeyword.AdPlanExpAmt;
            target.AdPlanDevice = adKeyword.AdPlanDevice;            
            target.MPercent = adKeyword.MPercent;
            target.AdGroupID = adKeyword.AdGroupID;
            target.AdGroupPrice = adKeyword.AdGroupPrice;
            target.AdGroupTitle = adKeyword.AdGroupTitle;
            target.Price = adKeyword.Price;
            target.MatchType = adKeyword.MatchType;
            target.Url = adKeyword.Url;
            target.MUrl = adKeyword.MUrl;
            target.Status = adKeyword.Status;
            target.DisplayStatus = adKeyword.DisplayStatus;
            target.MDisplayStatus = adKeyword.MDisplayStatus;
            target.Left3Price = adKeyword.Left3Price;
            target.LeftPrice = adKeyword.LeftPrice;
            target.MinPrice = adKeyword.MinPrice;
            target.Score = adKeyword.Score;
            target.MScore = adKeyword.MScore;
            target.LocalUpdateTime = adKeyword.LocalUpdateTime;
            target.Views = adKeyword.Views;
            target.Clicks = adKeyword.Clicks;
            target.TotalCost = adKeyword.TotalCost;
            target.Ctr = adKeyword.Ctr;
            target.CPC = adKeyword.CPC;
            target.RejectCause = adKeyword.RejectCause;
            target.MRejectCause = adKeyword.MRejectCause;
            target.IsWildcard = adKeyword.IsWildcard;
            target.WildcardCause = adKeyword.WildcardCause;
            // When src came from LoadDataByPieceImp, this is the title text already built from the
            // tag IDs.
            target.Tag = adKeyword.Tag;
            target.TagStatus = adKeyword.TagStatus;
            target.UnpopularWordsTag = adKeyword.UnpopularWordsTag;
            target.UnpopularWordsTagBackup = adKeyword.UnpopularWordsTagBackup;
            target.DeepLinkUrl = adKeyword.DeepLinkUrl;
            target.DeepLinkUrlBackup = adKeyword.DeepLinkUrlBackup;
        }

        /// <summary>
        /// Single-slot semaphore used as a lock around TagMap. It is not reentrant, so code that
        /// holds it must not call UpdateTagMap or LoadDataByPieceImp.
        /// </summary>
        private SemaphoreSlim _mutex = new SemaphoreSlim(1);
    }
}
