using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Unity;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using EvroVo.Controls;
using EvroVo.Controls.Presentation;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Domain.Models.ReportEnumAndTriliteral;
using EvroVo.Common.Enums;
using EvroVo.Domain.Models.Data.RealTime;
using EvroVo.Domain.Interfaces;
using EvroVo.Common.Interfaces;
using EvroVo.Domain.Controls;
using EvroVo.Common.Logging;
using EvroVo.Domain.Models.Events;
using System.Collections.ObjectModel;
using EvroVo.Domain.Models.Connection;
using EvroVo.Common.Extentions;
using EvroVo.Common;
using System.Windows;
using EvroVo.Controls.Validation;
using EvroVo.Controls.Utils;
using EvroVo.Module.Material.Views;
using EvroVo.Domain.Exceptions;
using EvroVo.Module.Material.Manager;
using Newtonsoft.Json;
using EvroVo.Domain.Constant;
using EvroVo.Domain.Models.Data.Keyword;



namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Manage view for image ads. It has no batch text edit and no device switch beyond mobile.
    /// </summary>
    public class ZenmeNiaLaimgManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeNiaLaimgItemModel,ZenmeNiaLaimgEditModel>
    {


        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get { return ZenmeNiaType.Laimg; }
        }

        public ZenmeNiaLaimgManageViewModel(IEventAggregator ea)
            : base(ea)
        {
            // Mobile is both the starting device and the only item in the device list, so the user
            // has no device choice.
            CurrentDevice = ZenmeNiaDeviceType.Mobile;
            ObservableCollection<ZenmeNiaDeviceType> items = new ObservableCollection<ZenmeNiaDeviceType>();
            items.Add(ZenmeNiaDeviceType.Mobile);
            DeviceItems = items;

        }



        






        /// <summary>
        /// Column order matters to anything that reads columns by index. Here the last column,
        /// modify time, starts hidden and the rest start shown.
        /// </summary>
        protected override void ConfigColumnDisplayModel()
        {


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
                    IsChecked = true, ColumnDisplayTitle = "预览", ColumnMemberPath = "Device"
                },

                new ColumnSelectModel
                {
                    IsChecked = false, ColumnDisplayTitle = "修改时间", ColumnMemberPath = "LocalUpdateTime"
                },
            };

        }
    }
}
