/*
 * Turns a double-click on a material grid into a navigation request. The selected row becomes a
 * list of Node entries, either the plan alone or the plan followed by the group, and that list is
 * published on the shared MaterialNavigationEvent. OnAttached subscribes to the grid's
 * PreviewMouseDoubleClick and OnDetaching removes the same handler, so navigation works only while
 * the behavior is attached to its DataGrid.
 */
using Prism.Events;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EvroVo.Module.Material.Helpers
{
    /// <summary>
    /// 素材表格双击自动跳转行为
    /// </summary>
    public class DataGridDoubleClickNavigateBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // The preview (tunneling) event is used, so the handler runs before the grid's own
            // controls handle the double-click.
            this.AssociatedObject.PreviewMouseDoubleClick += OnDataGridMouseDoubleClick;
        }

        /// <summary>
        /// Reads SelectedItem rather than the clicked element, so a double-click anywhere inside
        /// the grid navigates to the currently selected row. Nodes run from outermost to innermost:
        /// the plan first, then the group. The type checks are independent, and a row matching none
        /// of them still leads to a publish.
        /// </summary>
        private void OnDataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject.SelectedItem != null)
            {
                //PromotionPlan
                List<Node> nodes = new List<Node>();
                // A plan row gives one node built from its own ID and Title.
                if (AssociatedObject.SelectedItem is PromotionPlan)
                {
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as PromotionPlan).ID,
                        Name = (AssociatedObject.SelectedItem as PromotionPlan).Title
                    });
                }

                // A group row gives two nodes: its parent plan, found through AdPlanLocalID, and
                // then itself. For example, group 42 inside plan 7 gives IDs [7, 42].
                if (AssociatedObject.SelectedItem is AdGroupModel)
                {
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as AdGroupModel).AdPlanLocalID,
                        Name = (AssociatedObject.SelectedItem as AdGroupModel).AdPlanTitle
                    });
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as AdGroupModel).ID,
                        Name = (AssociatedObject.SelectedItem as AdGroupModel).Title
                    });
                }

                // Keyword, idea and ZenmeNia rows stop at their parent plan and group, so
                // double-clicking them opens the containing group, not the row.
                if (AssociatedObject.SelectedItem is AdSearchKeywordsModel)
                {
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as AdSearchKeywordsModel).AdPlanLocalID,
                        Name = (AssociatedObject.SelectedItem as AdSearchKeywordsModel).AdPlanTitle
                    });
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as AdSearchKeywordsModel).AdGroupLocalID,
                        Name = (AssociatedObject.SelectedItem as AdSearchKeywordsModel).AdGroupTitle
                    });
                }

                if (AssociatedObject.SelectedItem is AdIdeaModel)
                {
                    // Idea rows take their names from PlanTitle and GroupTitle, not from the
                    // AdPlanTitle and AdGroupTitle properties the other models use.
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as AdIdeaModel).AdPlanLocalID,
                        Name = (AssociatedObject.SelectedItem as AdIdeaModel).PlanTitle
                    });
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as AdIdeaModel).AdGroupLocalID,
                        Name = (AssociatedObject.SelectedItem as AdIdeaModel).GroupTitle
                    });
                }

                if (AssociatedObject.SelectedItem is ZenmeNiaModel)
                {
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as ZenmeNiaModel).AdPlanLocalID,
                        Name = (AssociatedObject.SelectedItem as ZenmeNiaModel).AdPlanTitle
                    });
                    nodes.Add(new Node()
                    {
                        ID = (AssociatedObject.SelectedItem as ZenmeNiaModel).AdGroupLocalID,
                        Name = (AssociatedObject.SelectedItem as ZenmeNiaModel).AdGroupTitle
                    });
                }

                // This runs for any non-null selection, so a row of an unhandled type publishes an
                // empty list.
                Global.EventAggregator.GetEvent<MaterialNavigationEvent>().Publish(nodes);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removing the handler releases the grid's reference to this behavior.
            this.AssociatedObject.PreviewMouseDoubleClick -= OnDataGridMouseDoubleClick;
        }
    }
}
