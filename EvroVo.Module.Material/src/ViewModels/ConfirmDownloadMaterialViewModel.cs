/*
 * Backs a download confirmation dialog whose two commands close the window passed as the command
 * parameter and record the choice in ExitMode, readable after the window has closed.
 */
namespace EvroVo.Module.Material.ViewModels
{
    using Prism.Commands;
    using Prism.Mvvm;
    using System.Windows;
    using EvroVo.Domain.Models;

    public class ConfirmDownloadMaterialViewModel : BindableBase
    {
        private bool isClearOthers;

        public bool IsClearOthers
        {
            get => isClearOthers;
            set => SetProperty(ref isClearOthers, value);
        }

        private int planCount;

        public int PlanCount
        {
            get => planCount;
            set => SetProperty(ref planCount, value);
        }

        public DelegateCommand<object> ConfirmCmd { get; set; }
        public DelegateCommand<object> CancelCmd { get; set; }


        /// <summary>
        /// Starts as Cancel, so on a fresh instance it only becomes Confirm if ConfirmCmd runs.
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        public ConfirmDownloadMaterialViewModel()
        {
            // Passes false as isCancle, so confirming sets ExitMode to Confirm.
            ConfirmCmd = new DelegateCommand<object>(o => Close(o, false));
            CancelCmd = new DelegateCommand<object>(o => Close(o, true));
        }

        /// <summary>
        /// If the parameter is not a Window, nothing is closed, but ExitMode is still set.
        /// </summary>
        void Close(object wnd, bool isCancle = true)
        {
            if (wnd is Window w)
            {
                w.Close();
            }

            if (isCancle)
            {
                ExitMode = DialogExitMode.Cancel;
            }
            else
            {
                ExitMode = DialogExitMode.Confirm;
            }
        }
    }
}
