/*
 * Removes items from an ObservableCollectionEx by ID, using a recursive binary search that expects
 * the collection to be ordered by descending ID. RemoveAll sorts the requested IDs ascending, so
 * their matches appear at falling indexes. It collects each run of adjacent indexes and deletes
 * each run with one RemoveRange call. IDs with no match are skipped.
 */
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Module.Material.Helpers
{
    /// <summary>
    /// 用于ObservableCollectionEx的扩展方法
    /// </summary>
    public static class CollectionHelperEx
    {
        #region 二分法更快速搜索T
        /// <summary>
        /// 二分法更快速搜索T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arr"></param>
        /// <param name="low"></param>
        /// <param name="high"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int BinarySearch<T>(IEnumerable<T> arr, int low, int high, long key) where T : IMaterialModel
        {
            int mid = (low + high) / 2;
            // On an empty collection high is -1, so this returns -1 before ElementAt is reached.
            if (low > high) return -1;
            if (arr.ElementAt(mid).ID == key)
            {
                return mid;
            }
            else if (arr.ElementAt(mid).ID < key)
            {
                // A smaller middle ID means the key lies toward the front, which fits descending
                // order.
                return BinarySearch(arr, low, mid - 1, key);
            }
            else
            {
                return BinarySearch(arr, mid + 1, high, key);
            }
        }
        #endregion

        /// <summary>
        /// 移除集合指定ID集合对应的项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="ids"></param>
        public static void RemoveAll<T>(this ObservableCollectionEx<T> list, List<long> ids) where T : IMaterialModel
        {
            ids = ids.OrderBy(k => k).ToList();
            List<int> indexes = new List<int>();
            foreach (long id in ids)
            {
                var index = BinarySearch(list, 0, list.Count - 1, id);
                if (index >= 0)
                {
                    // A gap in the run flushes it. For IDs 9,7,5,3,1 and ids 1,3,7, the run 4,3 is
                    // removed first, then index 1.
                    if (indexes.Count > 0 && index != indexes.Last() - 1)
                    {
                        list.RemoveRange(indexes.Last(), indexes.Count);
                        indexes.Clear();
                    }
                    indexes.Add(index);
                }
            }
            if (indexes.Count > 0)
            {
                list.RemoveRange(indexes.Last(), indexes.Count);
                indexes.Clear();
            }
        }
    }
}
