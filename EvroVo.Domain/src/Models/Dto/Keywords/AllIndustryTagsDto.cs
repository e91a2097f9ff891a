/*
 * Bindable tree node for an industry category with a value, a label and child nodes. Each change
 * raises a notification through BindableBase.SetProperty, and setting Children also recomputes
 * HasChildren.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Domain.Models.Dto.Keywords
{
    public class AllIndustryTagsDto : BindableBase, IDto
    {
        private int _value;
        /// <summary> 类目id </summary> 
        public int Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        private string _label;
        /// <summary> 类目名称 </summary> 
        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }

        private List<AllIndustryTagsDto> _children;
        /// <summary> 子级类目 </summary> 
        public List<AllIndustryTagsDto> Children
        {
            get { return _children; }
            set
            {
                // HasChildren is recomputed only when a different list reference is assigned, so
                // adding items to the current list leaves it unchanged. A null or empty list gives
                // false.
                if (SetProperty(ref _children, value))
                {
                    HasChildren = _children != null && _children.Any();
                }
            }
        }

        private bool _hasChildren;
        /// <summary>是否有子级</summary>
        public bool HasChildren
        {
            get { return _hasChildren; }
            set { SetProperty(ref _hasChildren, value); }
        }

    }
}
