using EvroVo.Domain.Models;
using Prism.Mvvm;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// What the advanced styles tab calls on the page of each style type, whatever its item and
    /// edit model types.
    /// </summary>
    public abstract class TZenmeNiaManageBaseViewModel : BindableBase
    {
        public abstract ZenmeNiaDeviceType? CurrentDevice { get; set; }

        /// <summary>
        /// The next navigation to the page loads its styles again.
        /// </summary>
        public abstract void MarkNeedReloadData();

        /// <summary>
        /// Drops the loaded styles and marks the page for reload.
        /// </summary>
        public abstract void ReleaseZenmeniaData();

        public abstract void ClearAllFilters();
    }
}
