/*
 * Counts how the material grids are used by publishing PVModel(type, 1) on PVAddEvent. A count is
 * sent when a column is shown or hidden, or when a column filter or fast filter becomes active.
 * Callers register their column-select models and filter indicators on the single shared instance.
 * The handlers then map the grid's material type, the filter header text or the filter description
 * to a PVType. Beyond the instance itself, the helper keeps no state and resolves
 * Global.EventAggregator each time it publishes.
 */
using Prism.Events;
using EvroVo.Controls.Filters;
using EvroVo.Controls.Presentation;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.FastFilters;
using NewLife;
using System.Collections.Generic;
using System.Windows.Controls;

namespace EvroVo.Module.Material.Helpers
{
    public class MaterialDataGridPVHelper
    {
        private static MaterialDataGridPVHelper _Instance;
        private MaterialDataGridPVHelper()
        {
        }

        /// <summary>
        /// The instance is created on first access.
        /// </summary>
        public static MaterialDataGridPVHelper Instance
        {
            get
            {
                if(_Instance == null)
                {
                    _Instance = new MaterialDataGridPVHelper();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 注册表头列显示隐藏事件
        /// </summary>
        /// <param name="materialType"></param>
        public void RegistColumnVisibilityChangedPVCount(
            MaterialType materialType,
            List<ColumnSelectModel> columnSelectSource)
        {
            // Each model gets a new lambda that is never stored, so it cannot be unsubscribed.
            // Registering the same list again adds another handler, and each toggle is then
            // counted once per registration.
            columnSelectSource?.ForEach(b =>
            {
                b.PropertyChanged += (s, e) =>
                {
                    OnColumnVisibilityChanged(materialType, s, e);
                };
            });
        }

        /// <summary>
        /// 注册列过滤关联程序统计
        /// </summary>
        /// <param name="filterIndicator"></param>
        public void RegistColumnFilterPVCount(FilterIndicator filterIndicator)
        {
            if (filterIndicator != null)
            {
                // Removing the handler before adding it leaves at most one subscription per
                // indicator, however often this is called. This works because the handler is an
                // instance method of the single shared helper.
                filterIndicator.FilterStateChangedHandler -= OnFilterStateChanged;
                filterIndicator.FilterStateChangedHandler += OnFilterStateChanged;
            }
        }

        private void OnFilterStateChanged(object sender, FilterChangedEventArgs e)
        {
            // Column filter views are counted by their header when active. A sender that does not
            // take that branch is tried as a DelegateFilter and counted by its description when
            // that filter is active. Deactivation leads to no count in either branch.
            FilterViewBase filter = sender as FilterViewBase;
            if (filter != null && filter.IsActive)
            {
                // An event with the KeywordRecommand tag uses its own counters. The same header
                // literal appearing in both switches therefore maps to a different PVType
                // depending on the tag.
                if (e.Tag != null && e.Tag.ToString() == "KeywordRecommand")
                {
                    // The header is compared by its string form. A header not listed publishes
                    // nothing.
                    switch (filter.Header.ToString())
                    {
                        case "关键词":
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordRecommandToolWordFilter, 1));
                            break;
                        case "推荐理由":
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordRecommandToolCauseFilter, 1));
                            break;
                    }
                }
                else
                {
                    switch (filter.Header.ToString())
                    {
                        case "推广计划":
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.FilterPlan, 1));
                            break;
                        case "推广组":
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.FilterGroup, 1));
                            break;
                        case "关键词":
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.FilterKeywords, 1));
                            break;
                        case "修改时间":
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.FilterUpdateTime, 1));
                            break;
                    }
                }
            }
            else
            {
                DelegateFilter f = sender as DelegateFilter;
                if (f != null)
                {
                    if (f.IsActive)
                    {
                        // Each description is compared with GetDescription of a FastFilterType.
                        // The first match wins, so one activation publishes at most one count, and
                        // an unlisted description publishes none.
                        if (f.FilterDescription == FastFilterType.DingchengTool.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.DingchengToolFilter, 1));
                        }
                        else if (f.FilterDescription == FastFilterType.WirelessQuickMatch.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.WirelessQuickMatchFilter, 1));
                        }
                        else if (f.FilterDescription == FastFilterType.MaterialLocalAdd.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.InsertFilter, 1));
                        }
                        else if (f.FilterDescription == FastFilterType.MaterialLocalAdd.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.InsertFilter, 1));
                        }
                        else if (f.FilterDescription == FastFilterType.MaterialLocalModify.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.UpdateFilter, 1));
                        }
                        else if (f.FilterDescription == FastFilterType.MaterialLocalModify.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.UpdateFilter, 1));
                        }
                        else if (f.FilterDescription == FastFilterType.MediaAuditStatusFilter.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.AuditRejectFilter, 1));
                        }
                        else if (f.FilterDescription == FastFilterType.MaterialHasError.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.HasErrorsFilter, 1));
                        }
                        else if (f.FilterDescription == FastFilterType.MaterialLocalAdd.GetDescription())
                        {
                            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.InsertFilter, 1));
                        }
                    }
                }
            }
        }

        private void OnColumnVisibilityChanged(MaterialType materialType, object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsChecked changes are counted, and checking and unchecking both count. Other
            // property changes on the column model are ignored.
            if (e.PropertyName == "IsChecked")
            {
                // A material type not listed here publishes nothing.
                switch (materialType)
                {
                    case MaterialType.AdPlan:
                        Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.DefinePlan, 1));
                        return;
                    case MaterialType.AdGroup:
                        Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.DefineGroup, 1));
                        return;
                    // In the keyword grid, every toggle counts DefineKeywords. Toggling the column
                    // whose display title equals the literal below also counts DefineIsWildcard,
                    // so one click can publish two counts.
                    case MaterialType.Keyword:
                        Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.DefineKeywords, 1));

                        ColumnSelectModel c = sender as ColumnSelectModel;
                        if (c != null)
                        {
                            if (c.ColumnDisplayTitle == "是否可通配创意")
                                Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.DefineIsWildcard, 1));
                        }
                        return;
                    case MaterialType.Creativity:
                        Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.DefineAdvert, 1));
                        return;
                    case MaterialType.Zenmenia:
                        Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.DefineZenmeNia, 1));
                        return;
                }
            }
        }
    }
}
