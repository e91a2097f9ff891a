using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using EvroVo.Controls.Virtualize;
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.FastFilters
{
    /// <summary>
    /// The quick filters of the program, one instance per type, and the lists they apply to: each
    /// material view gives its list (keyed by material type) as it loads, before or after the
    /// quick filters are first asked for.
    /// </summary>
    public static class FastFilterManager
    {
        private static readonly Dictionary<FastFilterType, FastFilter> fastFilters = new Dictionary<FastFilterType, FastFilter>();

        /// <summary>
        /// The list last given for each material type, applied to quick filters built later.
        /// </summary>
        private static readonly Dictionary<int, Action<FastFilter>> targets = new Dictionary<int, Action<FastFilter>>();

        /// <summary>
        /// The quick filter of this type, built on first use; null for a type no builder makes.
        /// </summary>
        public static FastFilter GetFastFilter(FastFilterType fastFilterType)
        {
            lock (fastFilters)
            {
                FastFilter fastFilter;
                if (!fastFilters.TryGetValue(fastFilterType, out fastFilter))
                {
                    fastFilter = FastFilterBuilder.CreateFastFilter(fastFilterType);
                    if (fastFilter != null)
                    {
                        fastFilter.Init();
                        foreach (var target in targets.Values)
                        {
                            target(fastFilter);
                        }
                        fastFilters.Add(fastFilterType, fastFilter);
                    }
                }
                return fastFilter;
            }
        }

        /// <summary>
        /// Points every quick filter's filter of this material type at the list now shown.
        /// </summary>
        public static void Config(int materialType, IEnumerable itemsSource, ICommand notifyCmd)
        {
            Config(materialType, fastFilter => fastFilter.OnFilterTargertSourceChanged(materialType, itemsSource, notifyCmd));
        }

        /// <summary>
        /// Points every quick filter's filter of this material type at the data source provider now shown.
        /// </summary>
        public static void Config(int materialType, IDataSourceProvider dataProvider, ICommand notifyCmd)
        {
            Config(materialType, fastFilter => fastFilter.OnFilterTargertSourceChanged(materialType, dataProvider, notifyCmd));
        }

        private static void Config(int materialType, Action<FastFilter> target)
        {
            List<FastFilter> all;
            lock (fastFilters)
            {
                targets[materialType] = target;
                all = new List<FastFilter>(fastFilters.Values);
            }
            foreach (var fastFilter in all)
            {
                target(fastFilter);
            }
        }
    }
}
