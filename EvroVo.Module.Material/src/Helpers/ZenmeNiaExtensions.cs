using EvroVo.Common.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace EvroVo.Module.Material.Helpers
{
    /// <summary>
    /// Extensions the advanced styles pages call on framework types.
    /// </summary>
    public static class ZenmeNiaExtensions
    {
        /// <summary>
        /// The attribute of type T on the enum member the value names, or null.
        /// </summary>
        public static T GetCustomAttribute<T>(this Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            return field == null ? null : field.GetCustomAttribute<T>();
        }

        /// <summary>
        /// Collects the items, running the action on each, until the token is cancelled.
        /// </summary>
        public static ObservableCollectionEx<T> ToObservableCollectionEx<T>(this IEnumerable<T> source, CancellationToken cancellationToken, Action<T> action)
        {
            var result = new ObservableCollectionEx<T>();
            foreach (var item in source)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;
                action?.Invoke(item);
                result.Add(item);
            }
            return result;
        }
    }
}
