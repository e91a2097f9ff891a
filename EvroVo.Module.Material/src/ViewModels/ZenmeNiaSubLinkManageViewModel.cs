/*
 * Manages sub-link entries in a grid with selectable columns and a choice of PC or Mobile. A
 * device change sets the starting item count (4 on PC, 2 on Mobile), unchecks the detail columns,
 * reloads the entries for the current plan and group, and then refreshes the edit mode. Batch text
 * editing is capped at 10.
 */
using System.Collections.Generic;
using EvroVo.Controls.Presentation;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using Prism.Events;
using Prism.Commands;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaSubLinkManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeNiaSubLinkItemModel, ZenmeNiaSubLinkEditModel>
    {
        public ZenmeNiaSubLinkManageViewModel(IEventAggregator ea)
            : base(ea, 4)
        {
        }


        protected override void ConfigColumnDisplayModel() {
            base.ConfigColumnDisplayModel();
            // Index layout: 0–4 are the fixed columns, checked. 5–12 are Title and Url pairs for
            // items 1–4. 13 is the update time. None of them are hidden by device.
            ColumnSelectSource = new List<ColumnSelectModel>() {
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "推广组", ColumnMemberPath =  "AdGroupTitle" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "推广计划", ColumnMemberPath =  "AdPlanTitle" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "状态", ColumnMemberPath =  "DisplayStatus" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "启用/暂停", ColumnMemberPath =  "Status" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "预览", ColumnMemberPath =  "Data" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接文字1", ColumnMemberPath =  "List[0].Title" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址1", ColumnMemberPath =  "List[0].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接文字2", ColumnMemberPath =  "List[1].Title" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址2", ColumnMemberPath =  "List[1].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接文字3", ColumnMemberPath =  "List[2].Title" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址3", ColumnMemberPath =  "List[2].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接文字4", ColumnMemberPath =  "List[3].Title" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址4", ColumnMemberPath =  "List[3].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "修改时间", ColumnMemberPath =  "LocalUpdateTime" },
            };
            // Adds Mobile to the devices offered, after whatever the base configuration put in
            // DeviceItems.
            DeviceItems.Add(ZenmeNiaDeviceType.Mobile);
        }


        protected override void OnBatchTextEdit() {
            // The 10 passed here equals the item limit in
            // ZenmeNiaSubLinkEditModel.IsCanAddZenmeNiaItem.
            this.DoBatchTextEditCore<ZenmeNiaSubLinkBatchEditTargetType>("短子链", '1', 10, false);
        }

        protected override void OnDeviceChange() {
            if (CurrentDevice == ZenmeNiaDeviceType.PC) {
                // PC starts an edit with 4 sub-link items and Mobile with 2; the column visibility
                // is left unchanged either way.
                InitEditItemCount = 4;
            } else {
                InitEditItemCount = 2;
            }

            // Unchecks every column from index 5 to the end, including the update time column.
            for (int i = 5; i < ColumnSelectSource.Count; i++) {
                ColumnSelectSource[i].IsChecked = false;
            }

            // The source is reloaded before UpdateEditMode, so the edit mode is rebuilt with the
            // new InitEditItemCount and the reloaded entries.
            UpdateAdZenmeniaSource(_planId, _groupId);
            UpdateEditMode();
        }

        public override ZenmeNiaType CurrentZenmeNiaType => ZenmeNiaType.SubLink;
    }
}
