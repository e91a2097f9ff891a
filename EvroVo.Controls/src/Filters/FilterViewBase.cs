using EvroVo.Controls.Presentation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// A column filter. Its template edits the filter's values; FilterCmd (the template's confirm
    /// button) runs Filter, which switches the filter on or off. Each switch, even to the state it
    /// already has, re-applies it: OnIsActiveChaned, then the presenter of the filtered source, then
    /// FilterActiveChangedCommand with the filter.
    /// </summary>
    public class FilterViewBase : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(FilterViewBase), new PropertyMetadata(false, (d, e) => ((FilterViewBase)d).ApplyActiveState((bool)e.NewValue)));

        public static readonly DependencyProperty FilterActiveChangedCommandProperty = DependencyProperty.Register(
            "FilterActiveChangedCommand", typeof(ICommand), typeof(FilterViewBase), new PropertyMetadata(null));

        private ICommand filterCmd;
        private ICommand clearCmd;

        /// <summary>
        /// The presenter of the source this filter applies to.
        /// </summary>
        protected internal FilterPresenter innerFilterPresenter;

        /// <summary>
        /// The item property named by Key, once a subclass has looked it up.
        /// </summary>
        protected FilterPropertyInfo propertyInfo;

        /// <summary>
        /// Name of the item property the filter tests in memory.
        /// </summary>
        public string Key { get; set; }

        public object Header { get; set; }

        /// <summary>
        /// The popup showing this filter, closed once the filter is confirmed or cleared.
        /// </summary>
        public Popup ParentPopup { get; set; }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set
            {
                if (IsActive == value)
                {
                    ApplyActiveState(value);
                }
                else
                {
                    SetValue(IsActiveProperty, value);
                }
            }
        }

        public ICommand FilterActiveChangedCommand
        {
            get { return (ICommand)GetValue(FilterActiveChangedCommandProperty); }
            set { SetValue(FilterActiveChangedCommandProperty, value); }
        }

        /// <summary>
        /// What the filter keeps, as the indicator shows it.
        /// </summary>
        public virtual string FilterDescription => Convert.ToString(Header);

        /// <summary>
        /// Confirms the values edited in the template.
        /// </summary>
        public ICommand FilterCmd => filterCmd ?? (filterCmd = new RelayCommand(o =>
        {
            Filter();
            ClosePopup();
        }));

        /// <summary>
        /// Switches the filter off.
        /// </summary>
        public ICommand ClearCmd => clearCmd ?? (clearCmd = new RelayCommand(o =>
        {
            IsActive = false;
            ClosePopup();
        }));

        /// <summary>
        /// Keeps or rejects one item in memory; the base keeps everything.
        /// </summary>
        public virtual void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
        }

        /// <summary>
        /// Switches the filter on from the values edited; subclasses switch it off when none is set.
        /// </summary>
        protected virtual void Filter()
        {
            IsActive = true;
        }

        protected virtual void OnIsActiveChaned(bool isActive)
        {
        }

        private void ApplyActiveState(bool isActive)
        {
            OnIsActiveChaned(isActive);
            innerFilterPresenter?.ApplyFilter(this);
            var command = FilterActiveChangedCommand;
            if (command != null && command.CanExecute(this))
            {
                command.Execute(this);
            }
        }

        private void ClosePopup()
        {
            if (ParentPopup != null)
            {
                ParentPopup.IsOpen = false;
            }
        }
    }
}
