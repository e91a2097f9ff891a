using EvroVo.Common.Validation;
using EvroVo.Domain.Models;
using EvroVo.Domain.Validation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Base of the advanced style edit panes: the items of the style being edited (List), copied
    /// from the selected rows so the grid changes only on Confirm, its status, and the errors of
    /// the last validation.
    /// </summary>
    public class ZenmeNiaEditModel<T> : ValidatableBindableBase where T : ZenmeNiaItemModel, new()
    {
        /// <summary>
        /// A copy of the style being edited; with no selection or several selected rows, a blank
        /// style of the edit device.
        /// </summary>
        protected ZenmeNiaModel<T> innerZenmeniaModel;
        protected bool isBatch;
        protected CancellationTokenSource caculateCommonTaskToken;
        private IEnumerable<ZenmeNiaModel<T>> batchItems;

        /// <summary>
        /// Raised when the user changes a property written straight to the database (Status).
        /// </summary>
        public event PropertyChangedEventHandler PropertyEditEvent;

        public ZenmeNiaEditModel(IEnumerable<object> batchItems, int initEditItemCount, ZenmeNiaDeviceType deviceType)
        {
            this.batchItems = batchItems?.OfType<ZenmeNiaModel<T>>().ToList();
            var first = this.batchItems?.FirstOrDefault();
            isBatch = this.batchItems != null && this.batchItems.Count() > 1;
            if (first == null)
            {
                innerZenmeniaModel = new ZenmeNiaModel<T> { Device = deviceType };
            }
            else if (isBatch)
            {
                innerZenmeniaModel = new ZenmeNiaModel<T> { Device = first.Device, AdType = first.AdType };
            }
            else
            {
                innerZenmeniaModel = ZenmeNiaModel<T>.CopyFromZenmeNiaMode(first);
            }
            Init(initEditItemCount);
            if (isBatch)
            {
                CaculateCommon();
            }
        }

        private ObservableCollection<T> list;
        public ObservableCollection<T> List
        {
            get => list;
            set => SetProperty(ref list, value);
        }

        public EnableState? Status
        {
            get => innerZenmeniaModel?.Status;
            set
            {
                if (innerZenmeniaModel == null || innerZenmeniaModel.Status == value)
                    return;
                innerZenmeniaModel.Status = value;
                RaisePropertyChanged(nameof(Status));
                PropertyEditEvent?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        private string displayState;
        public string DisplayState
        {
            get => displayState;
            set => SetProperty(ref displayState, value);
        }

        private string statusMask;
        /// <summary>
        /// Shown over the status while the rows' common status is unknown or differs.
        /// </summary>
        public string StatusMask
        {
            get => statusMask;
            set => SetProperty(ref statusMask, value);
        }

        private List<string> errorMessages = new List<string>();
        public List<string> ErrorMessages
        {
            get => errorMessages;
            set => SetProperty(ref errorMessages, value);
        }

        private int errorCount;
        public int ErrorCount
        {
            get => errorCount;
            set
            {
                SetProperty(ref errorCount, value);
                RaisePropertyChanged(nameof(HasError));
            }
        }

        public bool HasError => ErrorCount > 0 || (List != null && List.Any(t => t.HasErrors));

        /// <summary>
        /// Takes the items of the style, or initEditItemCount blank items of its device when it
        /// has none.
        /// </summary>
        protected virtual void Init(int initEditItemCount)
        {
            if (!isBatch && innerZenmeniaModel.List != null && innerZenmeniaModel.List.Count > 0)
            {
                List = innerZenmeniaModel.List;
                return;
            }
            var items = new ObservableCollection<T>();
            for (int i = 0; i < initEditItemCount; i++)
            {
                items.Add(new T { Device = innerZenmeniaModel.Device });
            }
            List = items;
        }

        /// <summary>
        /// Several rows show their items when they all hold the same content, else blank items.
        /// </summary>
        private void CaculateCommon()
        {
            var first = batchItems.First();
            if (!string.IsNullOrWhiteSpace(first.Data) && batchItems.All(b => b.Data == first.Data))
            {
                var common = ZenmeNiaModel<T>.CopyFromZenmeNiaMode(first);
                if (common.List != null && common.List.Count > 0)
                    List = common.List;
            }
            if (batchItems.All(b => b.Status == first.Status))
                innerZenmeniaModel.Status = first.Status;
            OnCaculateCommoned();
        }

        /// <summary>
        /// Runs once the common values of several rows are in List.
        /// </summary>
        protected virtual void OnCaculateCommoned()
        {
            RaisePropertyChanged(nameof(List));
            RaisePropertyChanged(nameof(Status));
        }

        public void CancelCaculateCommonTask()
        {
            caculateCommonTaskToken?.Cancel();
        }

        /// <summary>
        /// Validates the items and the style as a whole (ZenmeNiaValidator, including the check for
        /// another style of the same type and device in the group) and keeps the messages.
        /// </summary>
        public override void ValidateAll()
        {
            base.ValidateAll();
            var model = (ZenmeNiaModel<T>)innerZenmeniaModel.Clone();
            model.List = List ?? new ObservableCollection<T>();
            var result = ZenmeNiaValidator.Validate(model);
            ErrorMessages = result.Item2.ToList();
            ErrorCount = ErrorMessages.Count;
        }
    }
}
