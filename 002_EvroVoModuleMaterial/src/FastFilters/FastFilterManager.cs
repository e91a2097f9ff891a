using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using EvroVo.Controls.Virtualize;
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.FastFilters
{
    /// <summary>
    /// The quick filters of the program, one instance per type, and the lists they apply to: each
    /// material view gives its list (keyed by material type) as it loads.
    /// </summary>
    public static class FastFilterManager
    {
        private static readonly Dictionary<FastFilterType, FastFilter> fastFilters = new Dictionary<FastFilterType, FastFilter>();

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
            foreach (var fastFilter in All())
            {
                fastFilter.OnFilterTargertSourceChanged(materialType, itemsSource, notifyCmd);
            }
        }

        /// <summary>
        /// Points every quick filter's filter of this material type at the data source provider now shown.
        /// </summary>
        public static void Config(int materialType, IDataSourceProvider dataProvider, ICommand notifyCmd)
        {
            foreach (var fastFilter in All())
            {
                fastFilter.OnFilterTargertSourceChanged(materialType, dataProvider, notifyCmd);
            }
        }

        private static List<FastFilter> All()
        {
            lock (fastFilters)
            {
                return new List<FastFilter>(fastFilters.Values);
            }
        }
    }
}
