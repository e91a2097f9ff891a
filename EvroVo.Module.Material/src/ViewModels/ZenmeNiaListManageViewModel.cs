/*
 * Manages list entries in a grid with selectable columns. Each of the first four items shows its
 * name, description, click tag and URL. A reset puts the default click label back on the edit
 * model. There is no device switching here, and batch text editing is capped at 6.
 */
using System.Collections.Generic;

using EvroVo.Controls.Presentation;
using EvroVo.Domain;
using EvroVo.Domain.Models;

using Prism.Events;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaListManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeNiaListItemModel, ZenmeNiaListEditModel>
    {
        public ZenmeNiaListManageViewModel(IEventAggregator ea)
            : base(ea, 4)
        {
        }


        protected override void ConfigColumnDisplayModel() {
            base.ConfigColumnDisplayModel();
            // Index layout: 0–4 are the fixed columns, checked. 5–20 are four columns per item, in
            // the order Title, Desc, Tag, Url, for items 1–4, all unchecked. 21 is the update
            // time.
            ColumnSelectSource = new List<ColumnSelectModel>() {
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "推广组", ColumnMemberPath =  "AdGroupTitle" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "推广计划", ColumnMemberPath =  "AdPlanTitle" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "状态", ColumnMemberPath =  "DisplayStatus" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "启用/暂停", ColumnMemberPath =  "Status" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "预览", ColumnMemberPath =  "Data" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "商品名称1", ColumnMemberPath =  "List[0].Title" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "描述1", ColumnMemberPath =  "List[0].Desc" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "点击标签1", ColumnMemberPath =  "List[0].Tag" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址1", ColumnMemberPath =  "List[0].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "商品名称2", ColumnMemberPath =  "List[1].Title" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "描述2", ColumnMemberPath =  "List[1].Desc" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "点击标签2", ColumnMemberPath =  "List[1].Tag" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址2", ColumnMemberPath =  "List[1].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "商品名称3", ColumnMemberPath =  "List[2].Title" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "描述3", ColumnMemberPath =  "List[2].Desc" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "点击标签3", ColumnMemberPath =  "List[2].Tag" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址3", ColumnMemberPath =  "List[2].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "商品名称4", ColumnMemberPath =  "List[3].Title" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "描述4", ColumnMemberPath =  "List[3].Desc" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "点击标签4", ColumnMemberPath =  "List[3].Tag" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址4", ColumnMemberPath =  "List[3].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "修改时间", ColumnMemberPath =  "LocalUpdateTime" },
            };
        }


        protected override void OnBatchTextEdit() {
            // The 6 passed here equals the item limit in
            // ZenmeNiaListEditModel.IsCanAddZenmeNiaItem.
            this.DoBatchTextEditCore<ZenmeNiaListBatchEditTargetType>("商品", '1', 6, false);
        }

        protected override void UpdateEditMode() {
            base.UpdateEditMode();
        }

        /// <summary>
        /// The default tag is set after base.OnReset, on whichever EditModel the reset leaves, and
        /// the Tag setter copies it onto that model's items.
        /// </summary>
        protected override void OnReset() {
            base.OnReset();
            EditModel.Tag = "点击查看";
        }

        public override ZenmeNiaType CurrentZenmeNiaType => ZenmeNiaType.List;
    }
}
