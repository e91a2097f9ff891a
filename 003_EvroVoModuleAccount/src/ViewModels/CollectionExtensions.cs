using System.Collections.Generic;

namespace EvroVo.Module.Account.ViewModels
{
    internal static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order (an ObservableCollection raises one change per item).
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
