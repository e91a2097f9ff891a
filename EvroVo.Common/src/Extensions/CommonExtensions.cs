using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace EvroVo.Common.Extensions
{
    public static class CommonExtensions
    {
        /// <summary>
        /// The member of enum T whose [Description] is this text; default(T) when none has it.
        /// </summary>
        public static T GetValueFromDescription<T>(this string description) where T : struct
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetCustomAttribute<DescriptionAttribute>()?.Description == description)
                {
                    return (T)field.GetValue(null);
                }
            }
            return default(T);
        }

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

        /// <summary>
        /// Index of item in a list sorted by comparer, or -1 when it is not there.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, T item, IComparer<T> comparer)
        {
            int low = 0, high = list.Count - 1;
            while (low <= high)
            {
                int middle = low + (high - low) / 2;
                int order = comparer.Compare(list[middle], item);
                if (order == 0)
                {
                    return middle;
                }
                if (order < 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            }
            return -1;
        }
    }
}
