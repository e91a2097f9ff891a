/*
 * Filters rows by selected tags, where itemSelectedMap (from EnumFilterView) tracks each tag
 * object's checked state by the check box Tag. Selections produce an OR of LIKE clauses against a
 * delimited ID column. Filtering is SQL-only, so IsMatch always throws. Template buttons select or
 * clear every visible tag at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvroVo.Controls.Filters
{
    [TemplatePart(Name = "SelectAllBtn", Type = typeof(Button))]
    [TemplatePart(Name = "UnSelectAllBtn", Type = typeof(Button))]
    public class TagFilterView : EnumFilterView, ISqlFilter
    {
        private Button _SelectAllBtn;
        private Button _UnSelectAllBtn;

        public override string FilterDescription
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(Convert.ToString(Header));
                sb.Append(" 包含：");
                foreach (var item in itemSelectedMap)
                {
                    if (item.Value)
                    {
                        // Tag objects are read dynamically, so each key must expose Title here and
                        // ID for the SQL clause.
                        dynamic t = item.Key;
                        if (t != null)
                        {
                            sb.Append(t.Title);
                            sb.Append(',');
                        }
                    }
                }
                sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }
        }

        /// <summary>
        /// 选中的CheckBox
        /// </summary>
        /// <param name="ckb"></param>
        protected override void OnItemChecked(object ckb)
        {
            var checkBox = ckb as CheckBox;
            if (checkBox != null)
            {
                // An indeterminate (null) check state is stored as unselected.
                itemSelectedMap[checkBox.Tag] = checkBox.IsChecked.HasValue ? checkBox.IsChecked.Value : false;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _SelectAllBtn = Template.FindName("SelectAllBtn", this) as Button;
            _UnSelectAllBtn = Template.FindName("UnSelectAllBtn", this) as Button;

            // Handlers are attached each time the template is applied, and the button lookups must
            // succeed for this to work.
            _SelectAllBtn.Click += SelectAllBtnClick;
            _UnSelectAllBtn.Click += UnSelectAllBtnClick;
        }

        /// <summary>
        /// 根据输入的条件过滤集合
        /// </summary>
        public override void UpdateSqlFilter(bool isActive)
        {
            if (isActive)
            {
                // E.g. selected IDs 3 and 7 give "( g.Tags like '%,3,%'  or  g.Tags like '%,7,%'
                // )". The surrounding commas make the pattern match only a whole ID in a
                // comma-delimited list, so 3 does not match 13.
                var sb = new StringBuilder("(");
                //调用or子句查询
                sb.Append(string.Join(" or ", itemSelectedMap.Where(b => b.Value).Select(b => string.Format(" {0} like '%,{1},%' ", TargertFiled, ((dynamic)b.Key).ID))));
                sb.Append(")");
                SqlFilter = sb.ToString();
            }
            else
                SqlFilter = null;
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            // Callers must rely on SqlFilter; in-memory matching is unsupported.
            throw new Exception("该过滤器仅支持sql过滤筛选!");
        }

        void SelectAllBtnClick(object sender, RoutedEventArgs e)
        {
            // Expects each generated container's first visual child to be the CheckBox. The map
            // and the box are updated together so the SQL and the UI agree.
            for (int i = 0; i < innerItemsControl.Items.Count; i++)
            {
                var item = innerItemsControl.ItemContainerGenerator.ContainerFromIndex(i);
                var ckb = VisualTreeHelper.GetChild(item, 0) as CheckBox;
                itemSelectedMap[ckb.Tag] = true;
                ckb.IsChecked = true;
            }
        }

        void UnSelectAllBtnClick(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < innerItemsControl.Items.Count; i++)
            {
                // Mirror of select-all, setting every map entry and check box to false.
                var item = innerItemsControl.ItemContainerGenerator.ContainerFromIndex(i);
                var ckb = VisualTreeHelper.GetChild(item, 0) as CheckBox;
                itemSelectedMap[ckb.Tag] = false;
                ckb.IsChecked = false;
            }
        }
    }
}
