/*
 * Bindable view model for the idea preview view with no fields, commands or properties, so its
 * constructor does nothing and bindings get no data.
 */
using Prism.Mvvm;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using Prism.Commands;
using Prism.Events;
using EvroVo.Domain.Events;    
using Microsoft.Win32;
using EvroVo.Controls;
using EvroVo.Domain.Models;

namespace  EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 创意预览界面的ViewModel
    /// </summary>
    public class IdeaPreviewViewModel : BindableBase
    {
        public IdeaPreviewViewModel()
        {
         
        }
    }
}
