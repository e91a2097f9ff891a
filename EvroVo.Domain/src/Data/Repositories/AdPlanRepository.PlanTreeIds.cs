/*
 * Builds a two-level tree of one user's ad plans and their ad groups from SQLite through Dapper,
 * optionally narrowed by a search text. Plan rows are read and ordered first, then group rows are
 * read for the plans. When text is given, groups whose own title matches are merged in. Groups are
 * attached under their plan by local plan id, and plans with neither a matching title nor a kept
 * group are dropped. Each plan node is initialized once its children are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;
using EvroVo.Common.Utils;
using System.Data.SQLite;

namespace EvroVo.Domain.Data.Repositories
{
    public partial class AdPlanRepository : RepositoryBase<AdPlan>, IAdPlanRepository
    {
        public List<NodeEx> GetPlanAndGroupIDByUserId(long userId, string containsText,PlanTreeOrderType orderType=PlanTreeOrderType.OrderByTime)
        {
            // The maximum is taken over every plan row, not just this user's, and is null on an
            // empty table.
            var maxPlanOnlineId=dbConnection.QuerySingle<long?>($"select max(AdPlanID)  from AdPlan");
            maxPlanOnlineId = maxPlanOnlineId == null ? 0 : maxPlanOnlineId;
            var strBuilder = new StringBuilder();
            // A plan with AdPlanId 0 is ordered by MaxPlanOnlineId plus its local Id, so it sorts
            // above every nonzero AdPlanId. For example, with a maximum of 500, local plan 7 gets
            // 507.
            strBuilder.Append(@"select adplan.Id as PlanLocalId,adplan.AdPlanId,IFNULL(adplan.Title,'') as AdPlanTitle ,
                            case adplan.AdPlanId when 0 then @MaxPlanOnlineId+adplan.Id else adplan.AdPlanId end as planOrderId
                             ,adplan.ExpAmt as ExpAmt,adplan.Device as Device,adplan.Status as PlanStatus
                            from adplan 
                            where adplan.AdUserId = @AdUserId ");
            if (orderType == PlanTreeOrderType.OrderByTime)
            {
                strBuilder.Append(" order by planOrderId desc");
            }
            else
            {
                strBuilder.Append(" order by AdPlanTitle desc ");
            }
            var userAllPlanIds =
                dbConnection.Query(strBuilder.ToString(), new { AdUserId = userId, MaxPlanOnlineId = maxPlanOnlineId })
                    .ToList();
            strBuilder.Clear();
            strBuilder.Append(
                @"select adGroup.ID as GroupLocalId,adGroup.AdPlanLocalID as PlanLocalId
                                from adGroup 
                                where PlanLocalId in  @PlanLocalIds ");
            // Without search text, groups of all the user's plans are loaded. With text, only
            // groups of plans whose title contains it are loaded, using an ordinal, case-sensitive
            // match.
            var userAllGroupIds = dbConnection.Query(strBuilder.ToString(),
                new { PlanLocalIds = userAllPlanIds.Where(a => !string.IsNullOrEmpty(containsText) ? a.AdPlanTitle.Contains(containsText) : true).Select(a => a.PlanLocalId).ToList() })
                    .ToList();
            IEnumerable<dynamic> groupIds = new List<dynamic>();
            // This adds groups matched by their own title under any of the user's plans, even when
            // the plan title does not match. The text is escaped, with '/' declared as the LIKE
            // escape character.
            if (!string.IsNullOrEmpty(containsText))
            {
                strBuilder = new StringBuilder();
                strBuilder.Append(@"select ID as GroupLocalId,AdPlanLocalID as PlanLocalId
                                     from (select ID,AdPlanLocalID,Title from adgroup where AdPlanLocalID in @UserAllPlanIds) t
                                     where t.Title like @ContainsText ESCAPE '/' ");
                groupIds = dbConnection.Query(strBuilder.ToString(),
                    new { UserAllPlanIds = userAllPlanIds.Select(a => a.PlanLocalId).ToList(), ContainsText = "%" + CommonHelper.SqlEscape(containsText) + "%" });
            }
            if (groupIds.Count()>0)
            {
                // Group ids already loaded are skipped, so a group found by both queries appears
                // once.
                var userAllGroupIdSet = new HashSet<dynamic>(userAllGroupIds.Select(t => t.GroupLocalId));
                foreach (var t in groupIds)
                {
                    if (!userAllGroupIdSet.Contains(t.GroupLocalId))
                    {
                        userAllGroupIds.Add(t);
                    }
                }
            }
            // Groups are ordered by descending local id, so each plan's children list keeps that
            // order.
            userAllGroupIds.Sort((a, b) => (int)(b.GroupLocalId - a.GroupLocalId));
            var nodeList = new List<NodeEx>();
            var planIdGroupNodeDic = new Dictionary<long, List<NodeEx>>();
            foreach (var t in userAllGroupIds)
            {
                if (!planIdGroupNodeDic.ContainsKey(t.PlanLocalId))
                {
                    planIdGroupNodeDic.Add(t.PlanLocalId, new List<NodeEx>());
                }
                var children = planIdGroupNodeDic[t.PlanLocalId];
                var child = new NodeEx()
                {
                    ID = t.GroupLocalId
                };
                children.Add(child);
            }
            if (!string.IsNullOrEmpty(containsText))
            {
                // The loop walks backwards so that RemoveAt does not shift rows not yet visited.
                for (var i = userAllPlanIds.Count - 1; i >=0 ;i--)
                {
                   
                    // A plan is kept if its title contains the text or if at least one group
                    // survived under it.
                    if ((!userAllPlanIds[i].AdPlanTitle.Contains(containsText)) && !planIdGroupNodeDic.ContainsKey(userAllPlanIds[i].PlanLocalId))
                    {
                        userAllPlanIds.RemoveAt(i);
                    }
                }
            }
            foreach (var t in userAllPlanIds)
            {
                // Tag keeps the whole dynamic row, and a PlanStatus of 0 marks the plan as paused.
                var node = new NodeEx()
                {
                    ID = t.PlanLocalId,
                    Name = t.AdPlanTitle,
                    Tag = t,
                    IsPause = t.PlanStatus == 0
                };
                if (planIdGroupNodeDic.ContainsKey(t.PlanLocalId))
                {
                    node.Children = new System.Collections.ObjectModel.ObservableCollection<Node>(planIdGroupNodeDic[t.PlanLocalId]);
                }
                else
                {
                    // A plan without groups still gets an empty collection rather than a null one.
                    node.Children = new System.Collections.ObjectModel.ObservableCollection<Node>();
                }
                
                nodeList.Add(node);
            }
            // Initialize runs only after every plan node has its children assigned.
            foreach (var t in nodeList)
            {
                t.Initialize();
            }
            return nodeList;
        }
    }
}
