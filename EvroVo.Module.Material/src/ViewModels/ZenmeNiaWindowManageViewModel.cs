/*
 * Manages the grid of window-type ZenmeNia creatives. It defines which columns the list can show,
 * adjusts those columns and the per-creative product count to the chosen device, and runs batch
 * text and picture edits over the selected rows. Device changes go through OnDeviceChange, which
 * resets column visibility by fixed index and then reloads the source for the current plan and
 * group. For a picture batch edit, a modal editor opens first. On confirmation, each selected item
 * gets its pictures rewritten, is revalidated and reserialized, and is queued in one bulk updater
 * that is shared across the callback calls and disposed at the end.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using EvroVo.Common;
using EvroVo.Controls;
using EvroVo.Controls.Presentation;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Domain.Validation;
using EvroVo.Module.Material.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaWindowManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeNiaWindowItemModel, ZenmeNiaWindowEditModel>
    {
        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get
            {
                return ZenmeNiaType.Window;
            }
        }

        public ICommand BatchTextEditCmd { get; set; }

        public ICommand BatchPictureEditCmd { get; set; }

        /// <summary>
        /// 初始化ViewModel的命令
        /// </summary>
        public ZenmeNiaWindowManageViewModel(IEventAggregator ea): base(ea, 4)
        {
            // Both commands are bound at construction; OnBatchTextEdit overrides a base method,
            // while OnBatchPictureEdit belongs to this class alone.
            BatchTextEditCmd = new DelegateCommand(OnBatchTextEdit);
            BatchPictureEditCmd = new DelegateCommand(OnBatchPictureEdit);
        }

        protected override void ConfigColumnDisplayModel()
        {
            // OnDeviceChange relies on this column order by index: 0 to 4 are fixed columns, 5 to
            // 16 hold name, description and URL for products 1 to 4 in groups of three
            // (descriptions at 6, 9, 12, 15), and 17 is the update time.
            ColumnSelectSource = new List<ColumnSelectModel>()
            {
                new ColumnSelectModel(){ IsChecked = true, ColumnDisplayTitle = "推广组", ColumnMemberPath = "AdGroupTitle"},
                new ColumnSelectModel(){ IsChecked = true, ColumnDisplayTitle = "推广计划", ColumnMemberPath = "AdPlanTitle"},
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle = "状态", ColumnMemberPath = "DisplayStatus" },
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle = "启用/暂停", ColumnMemberPath = "Status" },
                new ColumnSelectModel() { IsChecked = true, ColumnDisplayTitle = "预览", ColumnMemberPath = "Device" },

                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "商品名称1", ColumnMemberPath = "List[0].Title" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "商品描述1", ColumnMemberPath = "List[0].ProductDesc" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "链接网址1", ColumnMemberPath = "List[0].Url" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "商品名称2", ColumnMemberPath = "List[1].Title" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "商品描述2", ColumnMemberPath = "List[1].ProductDesc" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "链接网址2", ColumnMemberPath = "List[1].Url" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "商品名称3", ColumnMemberPath = "List[2].Title" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "商品描述3", ColumnMemberPath = "List[2].ProductDesc" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "链接网址3", ColumnMemberPath = "List[2].Url" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "商品名称4", ColumnMemberPath = "List[3].Title" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "商品描述4", ColumnMemberPath = "List[3].ProductDesc" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "链接网址4", ColumnMemberPath = "List[3].Url" },
                new ColumnSelectModel() { IsChecked = false, ColumnDisplayTitle = "修改时间", ColumnMemberPath = "LocalUpdateTime" },
            };

            //设置当前设备选择源
            DeviceItems.Add(ZenmeNiaDeviceType.Mobile);
        }

        protected override void OnDeviceChange()
        {
            // PC allows four products per creative, and every other device allows three.
            if(CurrentDevice == ZenmeNiaDeviceType.PC)
            {
                InitEditItemCount = 4;
            }
            else
            {
                InitEditItemCount = 3;
            }

            //由于设备的切换，会导致部分与创意内容相关的列不显示
            for (int i = 5; i < ColumnSelectSource.Count; i++)
            {
                // Unchecks every column from index 5 on, including the update-time column at 17,
                // so those columns must be picked again after a switch.
                ColumnSelectSource[i].IsChecked = false;
            }

            // Indices 14 to 16 are the fourth product's columns, so they show only on PC, where
            // four products exist.
            for (int i = 14; i <= 16; i++)
            {
                // The Count guard skips indices beyond the list instead of throwing.
                if(ColumnSelectSource.Count > i)
                    ColumnSelectSource[i].IsShow = CurrentDevice == ZenmeNiaDeviceType.PC;
            }

            // Steps through 6, 9, 12 and 15, each product's description column, so descriptions
            // show only on PC; index 15 gets the same value it got above.
            for (int i = 6; i <= 15; i += 3)
            {
                if(ColumnSelectSource.Count > i)
                    ColumnSelectSource[i].IsShow = CurrentDevice == ZenmeNiaDeviceType.PC;
            }

            // Reloads the list for the current plan and group, then refreshes the edit mode, after
            // the columns are set.
            UpdateAdZenmeniaSource(_planId, _groupId);
            UpdateEditMode();
        }

        protected override void OnBatchTextEdit()
        {
            // The numeric argument is 4 on PC and 8 on other devices; the remaining arguments are
            // fixed.
            DoBatchTextEditCore<ZenmeNiaWindowBatchEditTargetType>("商品", '1', CurrentDevice == ZenmeNiaDeviceType.PC ? 4 : 8, false);
        }

        void OnBatchPictureEdit()
        {
            // With nothing selected, the user is warned and no modal opens.
            if (SelectedZenmeniaItems == null || SelectedZenmeniaItems.Count() == 0)
            {
                DialogMessageBox.Show("请勾选需要修改的高级创意", "提示信息");
            }
            else
            {
                //有编辑图片的模态窗口
                var picBatchEditViewModel = new ZenmeNiaWindowPictureBatchEditViewModel(CurrentDevice == ZenmeNiaDeviceType.Mobile ? ClipScaleOptions.Scale_780_540_HalfAndHalf : ClipScaleOptions.Scale_480_320);
                // The clip scale follows the device: Mobile uses 780x540 half-and-half, any other
                // device 480x320. Results are read from the editor's view model after this call
                // returns.
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaWindowPictureBatchEdit, picBatchEditViewModel);

                // An empty picture set ends the edit even on Confirm, so no item is changed
                // without a picture.
                if (picBatchEditViewModel.TargertPictures == null || picBatchEditViewModel.TargertPictures.Count() == 0)
                    return;

                if (picBatchEditViewModel.ExitMode == DialogExitMode.Confirm)    //确定
                {
                    // Created lazily inside the callback because the repository is only handed in
                    // there; one updater serves all selected items, and it stays null if the
                    // callback never ran, hence the null-conditional Dispose.
                    IBulkUpdate<AdZenmeNia> batchUpdater = null;

                    //批量更新
                    BatchOperateOnSelectedItems(null, null, (repository, zenmeniaItem) =>
                    {
                        var winZenmeNia = zenmeniaItem as ZenmeNiaModel<ZenmeNiaWindowItemModel>;

                        // A missing category or ID -1 means apply to all products; any other ID
                        // targets that product index and is skipped when the item is too short,
                        // e.g. ID 3 on a three-product item.
                        if (picBatchEditViewModel.SelectEditCategory != null && picBatchEditViewModel.SelectEditCategory.ID != -1)   //批量修改到单一商品上
                        {
                            // Only the first chosen picture is used; it exists because the empty
                            // case returned earlier.
                            if (winZenmeNia.List != null && picBatchEditViewModel.SelectEditCategory.ID < winZenmeNia.List.Count)
                                winZenmeNia.List[picBatchEditViewModel.SelectEditCategory.ID].Picture = picBatchEditViewModel.TargertPictures.DefaultIfEmpty().First().PicUrl;
                        }
                        else                    //批量修改到所有商品上, 此时AD.Entity中的图片总数应该 <= 模态对话框中PicBatchItem的总数
                        {
                            // Pictures map by position: with 4 pictures and 3 products, pictures 0
                            // to 2 go to products 0 to 2 and the fourth is ignored.
                            for (int i = 0; i < picBatchEditViewModel.TargertPictures.Count(); i++)
                            {
                                if(i < winZenmeNia.List.Count)
                                {
                                    winZenmeNia.List[i].Picture = picBatchEditViewModel.TargertPictures.ElementAt(i).PicUrl;
                                }
                            }
                        }

                        //重新验证
                        if (winZenmeNia.LocalStatus != LocalOperateState.New)
                        {//新建的视为未修改
                            // Items in New state skip revalidation and keep their current error
                            // fields.
                            var valResult = ZenmeNiaValidator.Validate(winZenmeNia, false, true);
                            winZenmeNia.IsError = !valResult.Item1;
                            // Messages are joined with CRLF; a null message list clears Errors.
                            winZenmeNia.Errors = valResult.Item2 != null ? string.Join("\r\n", valResult.Item2) : null;
                        }

                        //序列化
                        winZenmeNia.ToJson();

                        //更新状态
                        winZenmeNia.UpdateLocalStatus();
                        // The JSON data, status, error fields and this timestamp are exactly the
                        // columns the bulk updater writes.
                        winZenmeNia.LocalUpdateTime = DateTime.Now;

                        //构造批量更新器
                        if (batchUpdater == null)
                            batchUpdater = repository.GetBulkUpdate(new string[] { "Data", "LocalStatus", "IsError", "Errors", "LocalUpdateTime" }, null);

                        //加入待更新的批量队列
                        batchUpdater.Update(winZenmeNia.ToEntity());

                        // Each handled item is reported to the batch operation as a modification.
                        return MaterialOperateType.Modify;
                    });

                    //最后执行
                    batchUpdater?.Dispose();
                }
            }
        }

    }
}
