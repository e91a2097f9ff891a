/*
 * Holds one plan entry for data binding, where every property except ID raises a change
 * notification when its value changes.
 */
using EvroVo.Domain.Models;
using Prism.Mvvm;

namespace EvroVo.Module.Material.ViewModels
{
    public class PlanNode : BindableBase
    {
        private bool _IsSelected;
        private string _Title;
        private EnableState _Status;
        private bool _IsSync;

        /// <summary>
        /// A plain auto-property, so assigning ID raises no PropertyChanged and bound views keep
        /// showing the old value.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 选中当前节点
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one.
            set { SetProperty(ref _IsSelected, value); }
        }

        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        public EnableState Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }

        public bool IsSync
        {
            get { return _IsSync; }
            set { SetProperty(ref _IsSync, value); }
        }
    }
}
