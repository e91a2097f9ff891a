using Prism.Mvvm;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// A checkable cell or column header of the schedule grid; Index is its hour.
    /// </summary>
    public class CheckItem : BindableBase
    {
        private bool isChecked;

        public int Index { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value); }
        }
    }
}
