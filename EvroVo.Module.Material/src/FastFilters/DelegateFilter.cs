using System;
using System.Collections;
using System.Windows.Input;
using EvroVo.Controls.Filters;
using EvroVo.Controls.Presentation;
using EvroVo.Controls.Virtualize;

namespace EvroVo.Module.Material.FastFilters
{
    /// <summary>
    /// The filter of one quick filter on one material list: its SQL condition for a data source
    /// provider, its check of an item for an in-memory list. Switching it on runs the
    /// before-action, applies it to its list and reports it to FilterActiveChangedCommand (an
    /// indicator's OnFilterCmd).
    /// </summary>
    public class DelegateFilter : NotifyPropertyChanged, ISqlFilter
    {
        private readonly Func<dynamic, bool> coreFilterLogicFunc;
        private readonly Action beforeAction;
        private bool isActive;

        public DelegateFilter(Func<dynamic, bool> coreFilterLogicFunc, Action beforeAction)
        {
            this.coreFilterLogicFunc = coreFilterLogicFunc;
            this.beforeAction = beforeAction;
        }

        /// <summary>
        /// The quick filter this filter belongs to.
        /// </summary>
        public FastFilter parent { get; set; }

        public string FilterDescription { get; set; }

        public string TargertFiled { get; set; }

        public string SqlFilter { get; set; }

        public IEnumerable ItemsSource { get; set; }

        public IDataSourceProvider DataSourceProvider { get; set; }

        public ICommand FilterActiveChangedCommand { get; set; }

        /// <summary>
        /// Each assignment, even of the state it already has, applies the filter again to its list.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                if (value)
                {
                    beforeAction?.Invoke();
                }
                // A filter whose material list is not shown yet has nothing to apply to.
                if (DataSourceProvider != null)
                {
                    FilterPresenter.TryGet(DataSourceProvider).ApplyFilter(this);
                }
                else if (ItemsSource != null)
                {
                    FilterPresenter.TryGet(ItemsSource).ApplyFilter(this);
                }
                OnPropertyChanged(nameof(IsActive));
                if (FilterActiveChangedCommand != null && FilterActiveChangedCommand.CanExecute(this))
                {
                    FilterActiveChangedCommand.Execute(this);
                }
                // A filter switched off elsewhere (the indicator) switches its quick filter off.
                if (parent != null && parent.IsActive != value)
                {
                    parent.IsActive = value;
                }
            }
        }

        /// <summary>
        /// Keeps an item of an in-memory list when the check holds; without a check every item is kept.
        /// </summary>
        public void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            if (coreFilterLogicFunc != null)
            {
                e.Accepted = coreFilterLogicFunc(e.Item);
            }
        }
    }
}
