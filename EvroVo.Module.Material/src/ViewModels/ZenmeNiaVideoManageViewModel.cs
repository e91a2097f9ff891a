/*
 * Backs the video management screen. It fixes the material type to Video and passes 1 to the base
 * constructor along with the event aggregator. It also wires BatchTextEditCmd to a batch text edit
 * keyed by ZenmeNiaVideoBatchEditTargetType and defines which grid columns can be chosen.
 */
using NewLife.Log;
using EvroVo.Controls.Presentation;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using Prism.Commands;
using Prism.Events;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaVideoManageViewModel : ZenmeNiaManageBaseViewModel<ZenmeniaVideoItemModel, ZenmeNiaVideoEditModel>
    {
        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get { return ZenmeNiaType.Video; }
        }

        public ICommand BatchTextEditCmd { get; set; }

        public ZenmeNiaVideoManageViewModel(IEventAggregator ea) : base(ea, 1) {
            BatchTextEditCmd = new DelegateCommand(OnBatchTextEdit);
        }

        protected override void OnBatchTextEdit()
        {
            this.DoBatchTextEditCore<ZenmeNiaVideoBatchEditTargetType>("", '1', 1);
        }

        /// <summary>
        /// Offers seven columns, five visible by default, with the link URL and the update time
        /// hidden. ColumnMemberPath values are binding paths, so "List[0].Url" reads the Url of
        /// each row's first item.
        /// </summary>
        protected override void ConfigColumnDisplayModel()
        {
            ColumnSelectSource = new List<ColumnSelectModel>()
            {
                new ColumnSelectModel(){IsChecked=true,ColumnDisplayTitle="推广组",ColumnMemberPath="AdGroupTitle"},
                new ColumnSelectModel(){IsChecked=true,ColumnDisplayTitle="推广计划",ColumnMemberPath="AdPlanTitle"},
                new ColumnSelectModel(){IsChecked=true,ColumnDisplayTitle="状态",ColumnMemberPath="DisplayStatus"},
                new ColumnSelectModel(){IsChecked=true,ColumnDisplayTitle="启用/暂停",ColumnMemberPath="Status"},
                new ColumnSelectModel(){IsChecked=false,ColumnDisplayTitle="链接网址",ColumnMemberPath="List[0].Url"},
                new ColumnSelectModel(){IsChecked=true,ColumnDisplayTitle="预览",ColumnMemberPath="Device"},
                new ColumnSelectModel(){IsChecked=false,ColumnDisplayTitle="修改时间",ColumnMemberPath="LocalUpdateTime"},
            };
        }
    }
}
