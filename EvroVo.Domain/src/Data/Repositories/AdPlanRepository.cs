/*
 * Reads one user's plans of type 2 through Dapper, using a SQL string built from optional parts,
 * and turns the rows into Node objects for a tree. Without groups, each row becomes a plan node.
 * With groups and no plan Id, consecutive rows of the same plan collapse into one parent whose
 * children are group nodes. With a plan Id, the group rows come back as a flat list. An empty
 * result yields null rather than an empty collection.
 */
using Dapper;
using NewLife;
using Dapper.FastCrud;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvroVo.Domain.Data.Repositories
{
    public partial class AdPlanRepository : RepositoryBase<AdPlan>, IAdPlanRepository
    {
        /// <summary>
        /// 查询计划或组节点
        /// </summary>
        /// <param name="key">筛选关键词</param>
        /// <param name="planID">限定的计划Id</param>
        /// <param name="isNeedGroup">是否查出当前计划下的组</param>
        /// <param name="filter">计划下的组有关联创意的标识，true为有创意的组，false为没有创意的组，空为所有组</param>
        /// <returns></returns>
        public ObservableCollection<Node> GetPlanAndGroups(long userID, string key, long? planID = null
            ,bool isNeedGroup = false, bool? filter = null)
        {
            var select = "p.ID as AdPlanLocalID,p.AdPlanID,p.Title as AdPlanTitle,p.ExpAmt as ExpAmt,p.Device";
            var where = new List<string> { $"p.AdUserID={userID}", "p.Type=2" };
            var join = "";
            var having = "";
            // Sorting by p.ID first keeps all rows of one plan next to each other, which the
            // parent-building loop below depends on.
            var order = " ORDER BY p.ID DESC";
            if (isNeedGroup)
            {
                @select += ",g.ID as AdGroupLocalID,g.AdGroupID,g.Title as AdGroupTitle,g.Price";
                join += " Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID";
                order += ",g.ID DESC";
                // When filter is null the advert join and grouping are skipped, so every group of
                // a matching plan is returned.
                if (filter!=null)
                {
                    join += " left join AdAdvert as ad on g.ID = ad.AdGroupLocalID ";
                    // IFNULL makes groups without adverts count as 0. A group whose adverts have
                    // Attribute 0 and 1 has max 1 and passes only when filter is true, while a
                    // group with no adverts passes only when filter is false.
                    having = $" group by g.ID having max(IFNULL(ad.Attribute,0))={((bool)filter ? 1 : 0)}";
                }
            }

            // With groups joined, the keyword may match either the plan title or the group title,
            // and the LIKE pattern uses '/' as its escape character.
            if (!string.IsNullOrWhiteSpace(key))
            {
                if (isNeedGroup)
                {
                    where.Add($"(p.Title like '%{CommonHelper.SqlEscape(key)}%'  ESCAPE '/' or g.Title like '%{CommonHelper.SqlEscape(key)}%'  ESCAPE '/')");
                }
                else
                {
                    where.Add($"p.Title like '%{CommonHelper.SqlEscape(key)}%'  ESCAPE '/'");
                }
            }
            if (planID != null)
            {
                where.Add($"p.ID={planID.Value}");
            }
            // The where parts are joined with And, and the group by/having clause must come before
            // ORDER BY for the statement to be valid.
            var sql = $@"Select {select} From AdPlan AS p 
                                        {join}
                                        Where {where.Join(" And ")}
                                        {having}
                                        {order}";
            var result = dbConnection.Query(sql);
            // Callers must handle a null return here, not an empty collection.
            if (result == null || result.Count() == 0)
                return null;
            var nodes = new ObservableCollection<Node>();

            if (isNeedGroup)
            {
                if (planID == null)
                {
                    Node lastPlan = null;
                    foreach (var r in result)
                    {
                        // A new parent starts only when the plan Id differs from the previous
                        // row's. For rows with plan Ids 5, 5, 3, this yields two parents, with two
                        // children under plan 5 and one under plan 3.
                        if (lastPlan == null || lastPlan.ID != r.AdPlanLocalID)
                        {
                            var p = new Node
                            {
                                ID = r.AdPlanLocalID,
                                Name = r.AdPlanTitle
                                ,
                                Tag = r,
                                Children = new ObservableCollection<Node>()
                            };
                            nodes.Add(p);
                            lastPlan = p;
                        }
                        if (r.AdGroupLocalID != null)
                        {
                            var children = lastPlan.Children;
                            var g = new Node
                            {
                                ID = r.AdGroupLocalID,
                                Name = r.AdGroupTitle,
                                Tag = r
                            };
                            children.Add(g);
                        }

                    }

                    foreach (var p in nodes)
                    {
                        // Initialize runs only after every child has been attached to its parent.
                        p.Initialize();
                    }
                }
                else
                {
                    // Every row here belongs to the one requested plan, so each becomes a
                    // top-level group node and the plan data is reachable only through Tag.
                    foreach (var r in result)
                    {
                        var g = new Node
                        {
                            ID = r.AdGroupLocalID,
                            Name = r.AdGroupTitle,
                            Tag = r
                        };
                        nodes.Add(g);
                    }
                }
                
            }
            else
            {
                foreach (var r in result)
                {
                    var g = new Node
                    {
                        ID = r.AdPlanLocalID,
                        Name = r.AdPlanTitle,
                        Tag = r
                    };
                    nodes.Add(g);
                }
            }
            return nodes;
        }
    }
}
