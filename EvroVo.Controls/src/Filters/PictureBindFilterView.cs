/*
 * Provides a filter control with two check boxes, one for a mobile picture count and one for a PC
 * picture count. Each count is compared with a number using equals, greater than or less than. The
 * same settings drive two paths: UpdateSqlFilter builds a SQL condition in SqlFilter, and IsMatch
 * tests in-memory items through a cached property getter. Filter rebuilds the SQL and sets
 * IsActive from whether any box is checked, and FilterDescription turns the checked conditions
 * into text. The check boxes are found in OnApplyTemplate, so the template must be applied before
 * the other members use them.
 */
using EvroVo.Common.Entities.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace EvroVo.Controls.Filters
{    
    /// <summary>
    /// The control template must contain check boxes with these names. OnApplyTemplate finds them
    /// by name, and a part that is missing or is not a CheckBox leaves its field null.
    /// </summary>
    [TemplatePart(Name = "FiltMobileBindingPicture", Type = typeof(CheckBox))]
    [TemplatePart(Name = "FiltPCBindingPicture", Type = typeof(CheckBox))]    
    public class PictureBindFilterView : FilterViewBase, ISqlFilter
    {        
        /// <summary>
        /// Compare type and threshold for the mobile count, both defaulting to 0. The type is
        /// matched against ValueCompareType values cast to int.
        /// </summary>
        public static readonly DependencyProperty MobileCompareTypeProperty = DependencyProperty.Register("MobileCompareType", typeof(int), typeof(PictureBindFilterView), new PropertyMetadata(0));
        public static readonly DependencyProperty MobileCompareValueProperty = DependencyProperty.Register("MobileCompareValue", typeof(int), typeof(PictureBindFilterView), new PropertyMetadata(0));

        /// <summary>
        /// Compare type and threshold for the PC count, with the same defaults and meaning as the
        /// mobile pair.
        /// </summary>
        public static readonly DependencyProperty PCCompareTypeProperty = DependencyProperty.Register("PCCompareType", typeof(int), typeof(PictureBindFilterView), new PropertyMetadata(0));
        public static readonly DependencyProperty PCCompareValueProperty = DependencyProperty.Register("PCCompareValue", typeof(int), typeof(PictureBindFilterView), new PropertyMetadata(0));

        CheckBox filtMobileBindingPictureChb;
        CheckBox filtPCBindingPictureChb;

        /// <summary>
        /// Cached accessor that reads the item property named by Key. It is built the first time
        /// Getter is read.
        /// </summary>
        Func<object, object> getter;
        protected Func<object, object> Getter
        {
            get
            {
                // The property descriptor is resolved only once, and later reads reuse the stored
                // delegate. A change to Key after the first use is therefore not picked up.
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    getter = ((PropertyDescriptor)propertyInfo.Descriptor).GetValue;
                }
                return getter;
            }
        }

        public string TargertFiled
        {
            get;
            set;
        }

        /// <summary>
        /// Condition text written by UpdateSqlFilter. It stays null when neither box is checked, or
        /// when only mobile is checked and its compare type is not recognised.
        /// </summary>
        public string SqlFilter
        {
            get;
            set;
        }

        public override string FilterDescription
        {
            get
            {
                StringBuilder description = new StringBuilder();
                description.Append(Convert.ToString(Header));
                description.Append(" ");

                // Each checked condition is added as a label, an operator symbol and a threshold,
                // followed by a comma. For example, the header, a space, the label, '>', 5 and
                // ','.
                if (filtMobileBindingPictureChb.IsChecked.Value)
                {
                    description.Append("移动配图");
                    description.Append(GetCompareOperatorByIndex(MobileCompareType));
                    description.Append(MobileCompareValue);

                    description.Append(',');
                }

                if (filtPCBindingPictureChb.IsChecked.Value)
                {
                    description.Append("计算机配图");
                    description.Append(GetCompareOperatorByIndex(PCCompareType));
                    description.Append(PCCompareValue);                    
                    
                    description.Append(',');
                }

                // Removes the last character. That is the trailing comma when a condition was
                // added, or the space after the header when none was.
                description.Remove(description.Length - 1, 1);

                return description.ToString();
            }
        }

        public int MobileCompareType
        {
            get
            {
                return (int)GetValue(MobileCompareTypeProperty);
            }
            set
            {
                SetValue(MobileCompareTypeProperty, value);
            }
        }

        public int MobileCompareValue
        {
            get
            {
                return (int)GetValue(MobileCompareValueProperty);
            }
            set
            {
                SetValue(MobileCompareValueProperty, value);
            }
        }

        public int PCCompareType
        {
            get
            {
                return (int)GetValue(PCCompareTypeProperty);
            }
            set
            {
                SetValue(PCCompareTypeProperty, value);
            }
        }

        public int PCCompareValue
        {
            get
            {
                return (int)GetValue(PCCompareValueProperty);
            }
            set
            {
                SetValue(PCCompareValueProperty, value);
            }
        }

        /// <summary>
        /// Maps a compare type to its operator symbol for the description. Any other value throws,
        /// so FilterDescription fails when a checked condition has an unrecognised type.
        /// </summary>
        string GetCompareOperatorByIndex(int compareType)
        {
            switch (compareType)
            {
                case (int)ValueCompareType.Equals:
                    return "=";                    
                case (int)ValueCompareType.GreaterThan:
                    return ">";                    
                case (int)ValueCompareType.LessThan:
                    return "<";
                default:
                    throw new Exception("未知的比较类型");                    
            }
        }

        /// <summary>
        /// Returns a predicate called as (itemValue, threshold). For example, GreaterThan with (7,
        /// 5) gives true. An unknown type throws.
        /// </summary>
        Func<int, int, bool> GetFilterFunc(int compareType)
        {
            switch (compareType)
            {
                case (int)ValueCompareType.Equals:
                    return (item1, item2) => item1 == item2;
                case (int)ValueCompareType.GreaterThan:
                    return (item1, item2) => item1 > item2;
                case (int)ValueCompareType.LessThan:
                    return (item1, item2) => item1 < item2;
                default:
                    throw new Exception("未知的比较类型");
            } 
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();                        

            filtMobileBindingPictureChb = Template.FindName("FiltMobileBindingPicture", this) as CheckBox;            
            filtPCBindingPictureChb = Template.FindName("FiltPCBindingPicture", this) as CheckBox;            
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);
            if (!isActive)
            {
                // Clearing both boxes on deactivation makes the next Filter, IsMatch and
                // FilterDescription call treat both conditions as off.
                filtMobileBindingPictureChb.IsChecked = false;
                filtPCBindingPictureChb.IsChecked = false;               
            }
        }

        protected override void Filter()
        {
            // SqlFilter is rebuilt first, so it matches the current boxes whatever IsActive
            // becomes.
            UpdateSqlFilter();            
            if (!filtMobileBindingPictureChb.IsChecked.Value && !filtPCBindingPictureChb.IsChecked.Value)
            {
                IsActive = false;
            }
            else
            {
                IsActive = true;
            }
        }

        public void UpdateSqlFilter()
        {
            // Starting from null lets the PC branch tell whether a mobile condition is already
            // there and needs the ' and ' joiner.
            SqlFilter = null;
            if (filtMobileBindingPictureChb.IsChecked.Value)
            {
                switch (MobileCompareType)
                {
                    case (int)ValueCompareType.Equals:
                        // The mobile count is PicAmount modulo 100, with NULL treated as 0. For
                        // example, a PicAmount of 1203 gives 3.
                        SqlFilter = string.Format(" IFNULL(AdGroup.PicAmount,0)%100 ={0}", MobileCompareValue);
                        break;
                    case (int)ValueCompareType.GreaterThan:
                        SqlFilter = string.Format(" IFNULL(AdGroup.PicAmount,0)%100>{0}", MobileCompareValue);
                        break;
                    case (int)ValueCompareType.LessThan:
                        SqlFilter = string.Format(" IFNULL(AdGroup.PicAmount,0)%100<{0}", MobileCompareValue);
                        break;                    
                    // An unrecognised mobile type adds no condition.
                    default:
                        break;
                }
            }

            if (filtPCBindingPictureChb.IsChecked.Value)
            {
                if (!string.IsNullOrEmpty(SqlFilter))
                {
                    // Joining with 'and' means a row must meet both conditions, the same AND rule
                    // IsMatch uses.
                    SqlFilter += " and ";
                }                
                switch (PCCompareType)
                {
                    case (int)ValueCompareType.Equals:
                        // The PC count is the next two decimal digits of PicAmount. For example,
                        // 1203 / 100 = 12, and 12 % 100 = 12.
                        SqlFilter += string.Format(" (IFNULL(AdGroup.PicAmount,0)/100)%100={0}", PCCompareValue);
                        break;
                    case (int)ValueCompareType.GreaterThan:
                        SqlFilter += string.Format(" (IFNULL(AdGroup.PicAmount,0)/100)%100>{0}", PCCompareValue);
                        break;
                    case (int)ValueCompareType.LessThan:
                        SqlFilter += string.Format(" (IFNULL(AdGroup.PicAmount,0)/100)%100<{0}", PCCompareValue);
                        break;                    
                    default:
                        break;
                }
            }
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            // Items already rejected by an earlier filter stay rejected and are not evaluated
            // here.
            if (e.Accepted)
            {
                if (!filtMobileBindingPictureChb.IsChecked.Value && !filtPCBindingPictureChb.IsChecked.Value)
                {
                    e.Accepted = true;
                    return;
                }

                // The property value is read as a Tuple<int, int>, with the mobile count in Item1
                // and the PC count in Item2.
                var value = Getter(e.Item) as Tuple<int, int>;
                if (filtMobileBindingPictureChb.IsChecked.Value)
                {
                    e.Accepted = GetFilterFunc(MobileCompareType)(value.Item1, MobileCompareValue);
                }

                // The PC test runs only while the item is still accepted, so the two conditions
                // combine with AND.
                if (e.Accepted && filtPCBindingPictureChb.IsChecked.Value)
                {
                    e.Accepted = GetFilterFunc(PCCompareType)(value.Item2, PCCompareValue);
                }
            }            
        }
    }
}
