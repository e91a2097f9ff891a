/*
 * Configures the management grid for Laimg creatives: it reports its type as Laimg, limits the
 * device choices to Mobile, and defines the columns the grid can show. The generic base class
 * supplies the rest of the behaviour and uses ZenmeNiaLaimgEditModel as the editor.
 */
using System.Collections.Generic;
using System.Windows.Controls;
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
using System.Collections.ObjectModel;
using EvroVo.Common;
using System.Windows;
using EvroVo.Module.Material.Views;
using Newtonsoft.Json;



namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaLaimgManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeNiaLaimgItemModel,ZenmeNiaLaimgEditModel>
    {


        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get { return ZenmeNiaType.Laimg; }
        }

        /// <summary>
        /// CurrentDevice is set, and DeviceItems is replaced by a collection holding only Mobile,
        /// so no other device can be picked on this screen.
        /// </summary>
        public ZenmeNiaLaimgManageViewModel(IEventAggregator ea)
            : base(ea, 1)
        {
            CurrentDevice = ZenmeNiaDeviceType.Mobile;
            ObservableCollection<ZenmeNiaDeviceType> items = new ObservableCollection<ZenmeNiaDeviceType>();
            items.Add(ZenmeNiaDeviceType.Mobile);
            DeviceItems = items;

        }



        






        /// <summary>
        /// Each ColumnMemberPath is a property path on the row model. The first five columns start
        /// checked and the modification time column starts unchecked. Unlike the sub-link and
        /// question screens, this override adds nothing to DeviceItems, because the constructor has
        /// already set the list.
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
