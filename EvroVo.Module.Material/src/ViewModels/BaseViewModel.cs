using EvroVo.Common.Validation;
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.ViewModels
{
    //the base view model must be public, otherwise xaml can not find the model and cause error
    public class BaseViewModel: ValidatableBindableBase
    {
        /// <summary>
        /// Plain auto-property with no change notification; bindings won't see reassignment after
        /// the view reads it.
        /// </summary>
        public AdPlan CurrentAdPlan { get; set; }

        public AdGroup CurrentAdGroup { get; set; }      

        public BaseViewModel()
        {            
        }     
    }
}
