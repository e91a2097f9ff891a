/*
 * Holds one custom name/value row of the tracking-link dialog. Whenever its name or value actually
 * changes, it asks the owning BatchSetTrackUrlViewModel to rebuild its preview link.
 */
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.ViewModels
{
    public class CustomParam : BaseViewModel
    {
        private string _paramName;
        /// <summary>
        /// 请求参数属性名称
        /// </summary>
        public string ParamName
        {
            get
            {
                return _paramName;
            }
            set
            {
                // SetProperty returns true only on a real change, so assigning the same text again
                // does not trigger a rebuild.
                if (base.SetProperty(ref _paramName, value))
                {
                    _viewModel?.CombineParameters();
                }
            }
        }

        private string _paramValue;

        /// <summary>
        /// 请求参数属性值
        /// </summary>
        public string ParamValue
        {
            get
            {
                return _paramValue;
            }
            set
            {
                if (base.SetProperty(ref _paramValue, value))
                {
                    _viewModel?.CombineParameters();
                }
            }
        }

        private bool _isLastItem;

        public bool IsLastItem
        {
            get
            {
                return _isLastItem;
            }
            set
            {
                base.SetProperty(ref _isLastItem, value);
            }
        }

        /// <summary>
        /// The owner is passed in by the constructor; the null-conditional calls let a row with no
        /// owner still hold values.
        /// </summary>
        private BatchSetTrackUrlViewModel _viewModel;

        public CustomParam(BatchSetTrackUrlViewModel viewModel)
        {
            _viewModel = viewModel;
        }

    }
}
