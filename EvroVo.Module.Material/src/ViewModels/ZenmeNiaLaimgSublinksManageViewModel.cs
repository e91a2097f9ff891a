/*
 * Runs the management grid for Laimg sub-link creatives. The column list has five fixed columns,
 * then twelve sub-link columns (title, URL and description for slots 1 to 4, in that order), then
 * a final modification time column. OnDeviceChange relies on these positions to hide the columns
 * the current device has no slot for. The class also resets, batch-edits and parses sub-links,
 * keeping each LaimgSublinkItem's Device in step with the item that owns it.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using EvroVo.Controls;
using EvroVo.Controls.Presentation;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using System.Collections.ObjectModel;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaLaimgSublinksManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeNiaLaimgSublinksItemModel, ZenmeNiaLaimgSublinksEditModel>
    {
        #region Property
        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get { return ZenmeNiaType.LaimgSublinks; }
        }
        #endregion


        #region Command
        /// <summary>
        /// Bound in the constructor to OnBatchTextEdit.
        /// </summary>
        public ICommand BatchTextEditCmd { get; set; }
        #endregion

        public ZenmeNiaLaimgSublinksManageViewModel(IEventAggregator ea)
            : base(ea, 1)
        {
            BatchTextEditCmd = new DelegateCommand(OnBatchTextEdit);
        }

        protected override void ConfigColumnDisplayModel()
        {


            // Order matters here: OnDeviceChange addresses columns by index. Indices 5 to 16 must
            // stay grouped by slot as title, URL, description, and the modification time must stay
            // at index 17. The sub-link paths read List[0], the first item of each row.
            ColumnSelectSource = new List<ColumnSelectModel>
            {
                new ColumnSelectModel
                {
                    IsChecked = true, 
                    ColumnDisplayTitle = "推广组", 
                    ColumnMemberPath = "AdGroupTitle"
                },
                new ColumnSelectModel
                {
                    IsChecked = true, 
                    ColumnDisplayTitle = "推广计划", 
                    ColumnMemberPath = "AdPlanTitle"
                },
                new ColumnSelectModel
                {
                    IsChecked = true, ColumnDisplayTitle = "状态", ColumnMemberPath = "DisplayStatus"
                },
                new ColumnSelectModel
                {
                   IsChecked = true, ColumnDisplayTitle = "启用/暂停", ColumnMemberPath = "Status"
                },
                new ColumnSelectModel
                {
                    IsChecked = true, ColumnDisplayTitle = "预览", ColumnMemberPath = "Device"
                },
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "子链文字1", ColumnMemberPath = "List[0].SubLinkItems[0].Title"
                },
                new ColumnSelectModel
                {
                    IsChecked = false, ColumnDisplayTitle = "链接网址1", ColumnMemberPath = "List[0].SubLinkItems[0].Url"
                },
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "子链描述1", ColumnMemberPath = "List[0].SubLinkItems[0].Desc"
                },
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "子链文字2", ColumnMemberPath = "List[0].SubLinkItems[1].Title"
                },
                new ColumnSelectModel
                {
                    IsChecked = false, ColumnDisplayTitle = "链接网址2", ColumnMemberPath = "List[0].SubLinkItems[1].Url"
                },
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "子链描述2", ColumnMemberPath = "List[0].SubLinkItems[1].Desc"
                },
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "子链文字3", ColumnMemberPath = "List[0].SubLinkItems[2].Title"
                },
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "链接网址3", ColumnMemberPath = "List[0].SubLinkItems[2].Url"
                },
                new ColumnSelectModel
                {
                    IsChecked = false, ColumnDisplayTitle = "子链描述3", ColumnMemberPath = "List[0].SubLinkItems[2].Desc"
                },
                 new ColumnSelectModel
                {
                  IsChecked = false, ColumnDisplayTitle = "子链文字4", ColumnMemberPath = "List[0].SubLinkItems[3].Title"
                },
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "链接网址4", ColumnMemberPath = "List[0].SubLinkItems[3].Url"
                },
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "子链描述4", ColumnMemberPath = "List[0].SubLinkItems[3].Desc"
                },                
                new ColumnSelectModel
                {
                   IsChecked = false, ColumnDisplayTitle = "修改时间", ColumnMemberPath = "LocalUpdateTime"
                },
            };
            // Adds Mobile to the device choices after the columns are built.
            DeviceItems.Add(ZenmeNiaDeviceType.Mobile);
        }

        /// <summary>
        /// Sets InitEditItemCount back to 1 on every device change, then unchecks every column from
        /// index 5 onward and sets its IsShow. On PC all of these columns are shown. On mobile,
        /// column i is shown only when i ≤ 13 and (i - 4) % 3 ≠ 0. So i = 5 and 6 (title and URL 1)
        /// stay. For i = 7, 3 % 3 = 0, so description 1 hides, and likewise 10 and 13. Columns 14
        /// to 16 (slot 4) exceed 13 and hide. Column 17, the modification time, is always shown.
        /// </summary>
        protected override void OnDeviceChange()
        {
            //改变设备时重新设置可显示初始化子链个数
            InitEditItemCount = 1;
            //重新为数据显示列进行设置
            for (var i = 5; i < ColumnSelectSource.Count; i++)
            {
                //先将所有子链数据显示列设置为不显示
                ColumnSelectSource[i].IsChecked = false;
                //移动设备时不显示子链描述及第4个子链，pc设备显示全部列，修改时间列始终可显示
                ColumnSelectSource[i].IsShow = CurrentDevice == ZenmeNiaDeviceType.PC
                    || (CurrentDevice == ZenmeNiaDeviceType.Mobile && !(i > 13 || (i - 4) % 3 == 0))
                    || i == 17;//17=修改时间列
            }


            // Rows are reloaded for the stored plan and group only after the columns are adjusted,
            // and the edit mode is refreshed afterwards.
            UpdateAdZenmeniaSource(_planId, _groupId);
            UpdateEditMode();
        }


        protected override void OnBatchTextEdit()
        {
            // Sub-links are numbered from '1'. The target count is 4 on PC and 3 on mobile,
            // matching the sub-link slots.
            DoBatchTextEditCore<ZenmeNiaLaimgSublinksBatchEditTargetType>("子链",
                '1',
                CurrentDevice == ZenmeNiaDeviceType.PC ? 4 : 3,
                true);
        }

        /// <summary>
        /// Replaces every item with a new model holding as many blank sub-links as the old one, so
        /// every other field on the item returns to its default. For example, an item with four
        /// sub-links becomes a new item with four empty ones. Each old item must have non-null
        /// SubLinkItems. The new sub-links take CurrentDevice.Value, not the item's previous
        /// device.
        /// </summary>
        protected override void OnReset()
        {
            if (EditModel.List != null && EditModel.List.Count > 0)
            {
                for (int i = 0; i < EditModel.List.Count; i++)
                {
                    var subLinkItems = new ObservableCollection<LaimgSublinkItem>();
                    for (int j = 0; j < EditModel.List[i].SubLinkItems.Count; j++)
                    {
                        subLinkItems.Add(new LaimgSublinkItem(CurrentDevice.Value));
                    }

                    EditModel.List[i] = new ZenmeNiaLaimgSublinksItemModel
                    {
                        SubLinkItems = subLinkItems
                    };
                }
            }
        }



        /// <summary>
        /// After the base parse, copies each item's Device onto every one of its sub-links, because
        /// LaimgSublinkItem carries its own device. Items without sub-links are skipped, and a null
        /// or empty List leaves the model as parsed.
        /// </summary>
        protected override void ParseJson(ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel> model)
        {
            base.ParseJson(model);

            if (model.List != null && model.List.Count > 0)
            {
                for (var i = 0; i < model.List.Count; i++)
                {
                    var laiSubItem = model.List[i];
                    if (laiSubItem.SubLinkItems != null)
                    {
                        foreach (var subLinkItem in laiSubItem.SubLinkItems)
                        {
                            subLinkItem.Device = laiSubItem.Device;
                        }
                    }
                }
            }              
        }
    }
}
