using EvroVo.Controls.Virtualize;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// Applies the active filters to one source, shared by every filter of that source: a
    /// collection is filtered in memory through its default view (each filter's IsMatch), a data
    /// source provider is queried again with the filters' SQL conditions.
    /// A filter is a FilterViewBase or any object with IsActive, IsMatch(FilterPresenter, FilterEventArgs)
    /// and, for providers, ISqlFilter.
    /// </summary>
    public class FilterPresenter
    {
        private static readonly ConditionalWeakTable<object, FilterPresenter> presenters = new ConditionalWeakTable<object, FilterPresenter>();

        private readonly List<object> filters = new List<object>();
        private readonly IEnumerable collection;
        private ICollectionView collectionView;
        private readonly Dictionary<string, FilterPropertyInfo> propertyInfos = new Dictionary<string, FilterPropertyInfo>();

        private FilterPresenter(IEnumerable collection)
        {
            this.collection = collection;
        }

        /// <summary>
        /// The presenter of a collection (made on first use); null for no collection.
        /// </summary>
        public static FilterPresenter TryGet(IEnumerable collection)
        {
            if (collection == null)
            {
                return null;
            }
            var presenter = presenters.GetValue(collection, c => new FilterPresenter((IEnumerable)c));
            if (presenter.collectionView == null)
            {
                presenter.collectionView = CollectionViewSource.GetDefaultView(collection);
            }
            return presenter;
        }

        /// <summary>
        /// The presenter of a data source provider (made on first use); null for no provider.
        /// </summary>
        public static FilterPresenter TryGet(IDataSourceProvider provider)
        {
            if (provider == null)
            {
                return null;
            }
            var presenter = presenters.GetValue(provider, p => new FilterPresenter(null));
            presenter.DataProvider = provider;
            return presenter;
        }

        public IDataSourceProvider DataProvider { get; set; }

        /// <summary>
        /// The active filters.
        /// </summary>
        public IEnumerable<object> Filters => filters;

        /// <summary>
        /// The SQL conditions of the active filters, leaving out filters that hold none.
        /// </summary>
        public IEnumerable<string> SqlFilters => filters
            .OfType<ISqlFilter>()
            .Where(f => IsActiveOf(f))
            .Select(f => f.SqlFilter)
            .Where(s => !string.IsNullOrWhiteSpace(s))
            .ToList();

        /// <summary>
        /// A property of the items by name, from the collection's element type (or its first item).
        /// </summary>
        public FilterPropertyInfo GetItemPropertyInfo(string name)
        {
            FilterPropertyInfo info;
            if (!propertyInfos.TryGetValue(name, out info))
            {
                var itemType = GetItemType();
                var descriptor = itemType == null ? null : TypeDescriptor.GetProperties(itemType)[name];
                if (descriptor == null)
                {
                    throw new ArgumentException($"The filtered items have no property {name}.", nameof(name));
                }
                info = new FilterPropertyInfo(descriptor);
                propertyInfos[name] = info;
            }
            return info;
        }

        /// <summary>
        /// Takes a filter's new state: an active one is applied, an inactive one dropped, and the
        /// source is filtered again.
        /// </summary>
        public void ApplyFilter(object filter)
        {
            if (filter == null)
            {
                return;
            }
            filters.Remove(filter);
            if (IsActiveOf(filter))
            {
                filters.Add(filter);
            }
            Refresh();
        }

        /// <summary>
        /// Applies the active ones of these filters (an indicator's, when the source changes) in
        /// place of the ones applied so far.
        /// </summary>
        public void CopyAndApplyFilter(IEnumerable activeFilters)
        {
            filters.Clear();
            if (activeFilters != null)
            {
                filters.AddRange(activeFilters.Cast<object>().Where(IsActiveOf));
            }
            Refresh();
        }

        private void Refresh()
        {
            if (DataProvider != null)
            {
                DataProvider.Filter(SqlFilters);
            }
            else if (collectionView != null)
            {
                collectionView.Filter = filters.Count == 0 ? (Predicate<object>)null : Accept;
                collectionView.Refresh();
            }
        }

        private bool Accept(object item)
        {
            var e = new FilterEventArgs(item);
            foreach (dynamic filter in filters.ToList())
            {
                filter.IsMatch(this, e);
                if (!e.Accepted)
                {
                    break;
                }
            }
            return e.Accepted;
        }

        private Type GetItemType()
        {
            if (collection == null)
            {
                return null;
            }
            var enumerable = collection.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (enumerable != null && enumerable.GetGenericArguments()[0] != typeof(object))
            {
                return enumerable.GetGenericArguments()[0];
            }
            return collection.Cast<object>().FirstOrDefault(i => i != null)?.GetType();
        }

        private static bool IsActiveOf(object filter)
        {
            return ((dynamic)filter).IsActive;
        }
    }
}
