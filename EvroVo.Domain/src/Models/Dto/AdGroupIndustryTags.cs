/*
 * Holds one industry tag option for an ad group with change notification, nested through Children
 * into a tree, where an "other" option carries free text typed by the user.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Domain.Models.Dto
{
    public class AdGroupIndustryTags : BindableBase, IDto
    {
        private int _value;
        private string _label;
        private bool _IsOtherOption;
        private string _OtherInput;
        private List<AdGroupIndustryTags> _children;
        private bool _hasChildren;

        public int Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }

        /// <summary>
        /// 是否是其他选项
        /// </summary>
        public bool IsOtherOption
        {
            get { return _IsOtherOption; }
            set { SetProperty(ref _IsOtherOption, value); }
        }

        /// <summary>
        /// 其他选项输入内容
        /// </summary>
        public string OtherInput
        {
            get { return _OtherInput; }
            set { SetProperty(ref _OtherInput, value); }
        }

        public List<AdGroupIndustryTags> Children
        {
            get
            {
                return _children;
            }
            set
            {
                // HasChildren is recomputed only when the list reference actually changes, and is
                // false for a null or empty list.
                if (SetProperty(ref _children, value))
                    HasChildren = _children != null && _children.Any();
            }
        }

        public bool HasChildren
        {
            get { return _hasChildren; }
            set { SetProperty(ref _hasChildren, value); }
        }
    }
}
