/*
 * Runs the management grid for question creatives. It defines eight columns, two of which show the
 * first item's question and answer, and adds Mobile to the device choices. It reloads rows when
 * the device changes, and it starts the shared batch text edit routine.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using EvroVo.Controls;
using EvroVo.Controls.Presentation;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Common.Interfaces;
using EvroVo.Common;
using System.Windows;
using EvroVo.Module.Material.Views;
using Newtonsoft.Json;



namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaQuestionManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeNiaQuestionItemModel,ZenmeNiaQuestionEditModel>
    {


        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get { return ZenmeNiaType.Question; }
        }

        public ICommand BatchTextEditCmd { get; set; }

        public ZenmeNiaQuestionManageViewModel(IEventAggregator ea)
            : base(ea, 1)
        {
            // The command calls OnBatchTextEdit.
            BatchTextEditCmd = new DelegateCommand(OnBatchTextEdit);
        }



        /// <summary>
        /// Reloads rows for the stored plan and group, then refreshes the edit mode; unlike the
        /// sub-link screen, no column visibility changes here.
        /// </summary>
        protected override void OnDeviceChange()
        {
            UpdateAdZenmeniaSource(_planId, _groupId);
            UpdateEditMode();
        }


        /// <summary>
        /// Passes an empty label, a space, zero and false, where the sub-link screen passes its
        /// label, '1', its slot count and true.
        /// </summary>
        protected override void OnBatchTextEdit()
        {
            DoBatchTextEditCore<ZenmeNiaQuestionBatchEditTargetType>("",
              ' ',
              0,
              false);
        }

        protected override void ConfigColumnDisplayModel()
        {


            // Question and answer read List[0], so only the first item of each row is shown; every
            // column except the modification time starts checked.
            ColumnSelectSource = new List<ColumnSelectModel>
            {
                new ColumnSelectModel
                {
                    IsChecked = true, ColumnDisplayTitle = "推广组", ColumnMemberPath = "AdGroupTitle"
                },
                new ColumnSelectModel
                {
                    IsChecked = true, ColumnDisplayTitle = "推广计划", ColumnMemberPath = "AdPlanTitle"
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
                    IsChecked = true, ColumnDisplayTitle = "问题", ColumnMemberPath = "List[0].Question"
                },
                new ColumnSelectModel
                {
                    IsChecked = true, ColumnDisplayTitle = "答案", ColumnMemberPath = "List[0].Answer"
                },
                new ColumnSelectModel
                {
                    IsChecked = true, ColumnDisplayTitle = "预览", ColumnMemberPath = "Device"
                },

                new ColumnSelectModel
                {
                    IsChecked = false, ColumnDisplayTitle = "修改时间", ColumnMemberPath = "LocalUpdateTime"
                },
            };
            // Adds Mobile to the device choices once the columns are set.
            DeviceItems.Add(ZenmeNiaDeviceType.Mobile);
        }
    }
}
