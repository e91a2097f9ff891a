/*
 * Manages link entries in a grid with selectable columns and a choice of device. The device
 * decides how many link items a new edit starts with and whether the third item's columns can be
 * shown. A device change unchecks the detail columns, reloads the entries for the current plan and
 * group, and then refreshes the edit mode.
 */
using System.Collections.Generic;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using Prism.Events;
using EvroVo.Controls.Presentation;
using Prism.Commands;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaLinkManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeNiaLinkItemModel, ZenmeNiaLinkEditModel>
    {
        public ZenmeNiaLinkManageViewModel(IEventAggregator ea)
            : base(ea, 2)
        {
        }

        protected override void ConfigColumnDisplayModel() {
            base.ConfigColumnDisplayModel();
            // Index layout that OnDeviceChange relies on: 0–4 are the fixed columns, checked. 5–13
            // are three columns per link item, in the order Desc, Title, Url, for items 1–3. 14 is
            // the update time. The columns for item 3 (11–13) start hidden.
            ColumnSelectSource = new List<ColumnSelectModel>() {
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "推广组", ColumnMemberPath =  "AdGroupTitle" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "推广计划", ColumnMemberPath =  "AdPlanTitle" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "状态", ColumnMemberPath =  "DisplayStatus" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "启用/暂停", ColumnMemberPath =  "Status" }, 
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle =  "预览", ColumnMemberPath =  "Data" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "子链标签1", ColumnMemberPath =  "List[0].Desc" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接文字1", ColumnMemberPath =  "List[0].Title" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址1", ColumnMemberPath =  "List[0].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "子链标签2", ColumnMemberPath =  "List[1].Desc" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接文字2", ColumnMemberPath =  "List[1].Title" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址2", ColumnMemberPath =  "List[1].Url" }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "子链标签3", ColumnMemberPath =  "List[2].Desc" , IsShow = false}, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接文字3", ColumnMemberPath =  "List[2].Title", IsShow = false }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "链接网址3", ColumnMemberPath =  "List[2].Url", IsShow = false }, 
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle =  "修改时间", ColumnMemberPath =  "LocalUpdateTime" },
            };
            // Adds Mobile to the devices offered, after whatever the base configuration put in
            // DeviceItems.
            DeviceItems.Add(ZenmeNiaDeviceType.Mobile);
        }

        protected override void OnDeviceChange() {
            if (CurrentDevice == ZenmeNiaDeviceType.PC) {
                // PC starts an edit with 2 items and Mobile with 3, the same counts that
                // ZenmeNiaLinkBatchEditViewModel gives its two edit models.
                InitEditItemCount = 2;
            } else {
                InitEditItemCount = 3;
            }

            // Unchecks every column from index 5 to the end, including the update time column.
            for(int i = 5; i< ColumnSelectSource.Count;i++) {
                ColumnSelectSource[i].IsChecked = false;
            }

            // Indices 11–13 are the Desc, Title and Url columns of the third item, shown only on
            // Mobile, where edits start with 3 items.
            for(int i = 11; i<= 13; i++) {
                ColumnSelectSource[i].IsShow = CurrentDevice == ZenmeNiaDeviceType.Mobile;
            }

            // The source is reloaded for the new device before UpdateEditMode runs, so the edit
            // mode is rebuilt after InitEditItemCount and the entries are both up to date.
            UpdateAdZenmeniaSource(_planId, _groupId);
            UpdateEditMode();
        }


        protected override void OnBatchTextEdit() {
            // The 10 passed here equals the item limit in
            // ZenmeNiaLinkEditModel.IsCanAddZenmeNiaItem.
            this.DoBatchTextEditCore<ZenmeNiaLinkBatchEditTargetType>("长子链", '1', 10, false);
        }

        public override ZenmeNiaType CurrentZenmeNiaType => ZenmeNiaType.Link;
    }
}
