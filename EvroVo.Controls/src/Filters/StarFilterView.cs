/*
 * A score filter that offers the values 0 to 10 as checkboxes, used both to filter rows in memory
 * and to build an SQL "in" condition. The template's InnerItemsControl lists the values, and each
 * checkbox runs CheckItemCmd, which records its state in itemSelectedMap under the score of its
 * star content. Filter builds SqlFilter from the checked scores and sets IsActive, and IsMatch
 * accepts items whose score is checked. Deactivation rebuilds the checkbox list and empties the
 * map.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using EvroVo.Common;
using System.Text;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// 机器，星级过滤
    /// </summary>
    [TemplatePart(Name = "InnerItemsControl", Type = typeof(ItemsControl))]
    public class StarFilterView : FilterViewBase, ISqlFilter
    {
        private ICommand _CheckItemCmd;
        /// <summary>
        /// Maps each score to its checked state. It is filled with 0 through 10, all false, when
        /// the template is applied, and emptied on deactivation; after that it holds only the
        /// scores that are checked again.
        /// </summary>
        private Dictionary<int, bool> itemSelectedMap = new Dictionary<int, bool>();
        private ItemsControl innerItemsControl;

        private Func<object, object> getter;

        #region Prop

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(List<int>), typeof(StarFilterView), new PropertyMetadata(null, null));

        /// <summary>
        /// 目标Filed
        /// </summary>
        public string TargertFiled { get; set; }

        /// <summary>
        /// SqlFilter 【size>500】
        /// </summary>
        public string SqlFilter { get; set; }

        public override string FilterDescription
        {
            get
            {
                StringBuilder filterDesc = new System.Text.StringBuilder();
                filterDesc.Append(Convert.ToString(this.Header));
                filterDesc.Append(" 包含：");
                foreach (var item in itemSelectedMap)
                {
                    if (item.Value)
                    {
                        filterDesc.AppendFormat("{0}分,", item.Key);
                    }
                }

                // Drops the comma after the last checked score, so with 3 and 5 checked the text
                // ends in "3分,5分".
                filterDesc.Remove(filterDesc.Length - 1, 1);

                return filterDesc.ToString();
            }
        }

        protected Func<object, object> Getter
        {
            get
            {
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    Func<object, object> getterItem = propertyInfo.Descriptor.GetValue;
                    getter = t => getterItem(t);
                }
                return getter;
            }
        }

        /// <summary>
        /// CheckBox点击选择时触发命令
        /// </summary>
        public ICommand CheckItemCmd
        {
            get
            {
                // Created on first access; the checkbox passes itself as the command parameter.
                return _CheckItemCmd ?? (_CheckItemCmd = new Presentation.RelayCommand(OnItemChecked));
            }
            set
            {
                _CheckItemCmd = value;
            }
        }
        /// <summary>
        /// check集合
        /// </summary>
        public List<int> ItemsSource
        {
            get { return (List<int>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        #endregion

        static StarFilterView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StarFilterView),
                    new FrameworkPropertyMetadata(typeof(StarFilterView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain an ItemsControl named InnerItemsControl. OnIsActiveChaned
            // also uses it, so it needs the template to be applied first.
            this.innerItemsControl = this.Template.FindName("InnerItemsControl", this) as ItemsControl;

            // Each time the template is applied, the list is replaced and every score from 0
            // through 10 is reset to unchecked.
            ItemsSource = new List<int>();
            for (int i = 0; i <= 10; i++)
            {
                ItemsSource.Add(i);
                itemSelectedMap[i] = false;
            }
            this.innerItemsControl.ItemsSource = ItemsSource;
        }

        private void OnItemChecked(object ckb)
        {
            var ui = ckb as CheckBox;
            if (ui != null)
            {
                // The checkbox content must be a FivePointStarGroup, and its SelectCount is used
                // as the score key.
                FivePointStarGroup star = ui.Content as FivePointStarGroup;
                // An indeterminate checkbox counts as unchecked.
                itemSelectedMap[star.SelectCount] = ui.IsChecked.HasValue ? ui.IsChecked.Value : false;
            }
        }

        protected override void Filter()
        {
            // The filter is active only when at least one score is checked; with 3 and 5 checked,
            // SqlFilter becomes " <TargertFiled> in (3,5) ". Otherwise SqlFilter is cleared and
            // the filter turns off.
            if (itemSelectedMap.Count > 0)
            {
                if (itemSelectedMap.Values.Count(b => b) > 0)
                {
                    SqlFilter = $" {this.TargertFiled} in ({string.Join(",",itemSelectedMap.Where(b=>b.Value).Select(b=>Convert.ToInt32(b.Key)))}) ";
                    IsActive = true;
                    return;
                }
            }

            SqlFilter = null;
            IsActive = false;
        }

        /// <summary>
        /// viewsource的compare事件
        /// </summary>
        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            if (e.Accepted)
            {
                // Items with a null score never pass.
                object valueObj = Getter(e.Item);
                if (valueObj == null)
                {
                    e.Accepted = false;
                    return;
                }

                int itemValue = (int)valueObj;
                // A score missing from the map, such as one above 10 or any score after the map
                // was cleared and not checked again, is rejected.
                e.Accepted = itemSelectedMap.ContainsKey(itemValue) ? itemSelectedMap[itemValue] : false;
            }
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);
            if (!isActive)
            {
                // Setting ItemsSource to null and back makes the control regenerate its
                // checkboxes, so none stay checked once the map is cleared.
                this.innerItemsControl.ItemsSource = null;
                this.innerItemsControl.ItemsSource = ItemsSource;
                this.itemSelectedMap.Clear();
            }
        }
    }
}
