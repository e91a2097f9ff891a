/*
 * Builds a two-level tree of a user's marketing plans and their ad groups for the given ZenmeNia
 * type and device. A single SQL query joins plans, groups and matching AdZenmeNia rows, then the
 * ordered rows are folded into plan root nodes with group children. Each node keeps its source row
 * in Tag, and every root is initialized before the collection is returned.
 */
using Dapper;
using Dapper.FastCrud;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.Serialization.Json;
using EvroVo.Domain.Models;
using EvroVo.Common.Utils;
using System.Collections.ObjectModel;
using RestSharp;

namespace EvroVo.Domain.Data.Repositories
{
    public partial class AdPlanRepository : RepositoryBase<AdPlan>, IAdPlanRepository
    {
        /// <summary>
        /// 获取指定营销计划及推广组列表数据
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="key"></param>
        /// <param name="zenmeNiaType"></param>
        /// <param name="zenmeniaDevice"></param>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        public ObservableCollection<Node> GetPlanAndGroupsForZenmeNia(long userID, string key, ZenmeNiaType zenmeNiaType, ZenmeNiaDeviceType zenmeniaDevice, ReleaseDeviceType? deviceType = null)
        {
            // The aliases here become the property names read from each dynamic row in the loop
            // below, so renaming one means changing both places.
            var projection = new string[] {
                "p.ID as AdPlanLocalID",
                "p.AdPlanID",
                "p.Title as AdPlanTitle",
                "g.ID as AdGroupLocalID",
                "g.AdGroupID",
                "g.Title as AdGroupTitle",
                "fw.ID as AdZenmeNiaLocalID"
            };

            // Every query is limited to the given user's plans with the fixed type value 2; the
            // key and device filters are added only when supplied.
            List<string> conditions = new List<string>
            {
                $"p.AdUserID={userID}",
                $"p.Type=2"
            };
            if (string.IsNullOrWhiteSpace(key) == false)
            {
                // The key is matched as a substring of either the plan title or the group title,
                // after passing through CommonHelper.SqlEscape.
                conditions.Add($"(p.Title like '%{ CommonHelper.SqlEscape(key)}%' or g.Title like '%{ CommonHelper.SqlEscape(key) }%'  ESCAPE '/')");
            }
            if (deviceType != null)
            {
                conditions.Add($"p.Device={ (int)deviceType.Value }");
            }


            // Grouping by g.ID keeps one row per ad group even when several AdZenmeNia rows match;
            // the left join keeps groups that have no matching placement, leaving AdZenmeNiaLocalID
            // null.
            var sql = $@"Select {string.Join(",",projection)} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Left JOIN AdZenmeNia AS fw ON fw.AdGroupLocalID = g.ID and fw.AdType={(int)zenmeNiaType} and fw.Device={(int)zenmeniaDevice} and fw.LocalStatus!=-1
                                        Where { string.Join(" And ", conditions) }
                                        Group By g.ID
                                        ORDER BY p.ID DESC,g.ID DESC,fw.ID Desc";
            var list = dbConnection.Query(sql);

            // No matching rows yields null rather than an empty collection, so callers must check
            // for null.
            if (list == null || list.Count() == 0)
                return null;

            ObservableCollection<Node> rootNodes = new ObservableCollection<Node>();
            Node tempNode = null;
            foreach (var item in list)
            {
                // Rows arrive sorted by plan ID, so one plan's rows are adjacent and a new root
                // starts only when the plan ID changes. For example, rows (plan 5, group 9), (5,
                // 7), (3, 4) give root 5 with children 9 and 7, then root 3 with child 4.
                if (tempNode == null || tempNode.ID != item.AdPlanLocalID)
                {
                    Node rootNode = new Node()
                    {
                        ID = item.AdPlanLocalID,
                        Name = item.AdPlanTitle,
                        Tag = item,
                        Children = new ObservableCollection<Node>()
                    };
                    rootNodes.Add(rootNode);
                    tempNode = rootNode;
                }

                if (item.AdGroupLocalID != null)
                {
                    tempNode.Children.Add(new Node() { ID = item.AdGroupLocalID, Name = item.AdGroupTitle, Tag=item });
                }
            }

            foreach (var item in rootNodes)
            {
                item.Initialize();
            }

            return rootNodes;
        }

    }
}
