/*
 * Builds a tree of ad plans and their ad groups for one user. It assembles a single SQL query from
 * optional filters, runs it through Dapper on dbConnection, and folds the flat result rows into
 * Node objects. A non-null filter also left-joins AdZenmeNia and keeps only groups that do, or do
 * not, have a matching record. Without a plan ID the result is plan nodes holding group children;
 * with one it is a flat list of group nodes.
 */
using Dapper;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;

namespace EvroVo.Domain.Data.Repositories
{
    public partial class AdPlanRepository : RepositoryBase<AdPlan>, IAdPlanRepository
    {

        /// <summary>
        /// 查询账户下的推广计划和推广组[百度样式]
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="key"></param>
        /// <param name="planID"></param>
        /// <param name="deviceType"></param>
        /// <param name="filter">是否匹配凤巢账户</param>
        /// <param name="zenmeNiaType"></param>
        /// <param name="zenmeniaDevice"></param>
        /// <returns></returns>
        public ObservableCollection<Node> GetPlanAndGroupsForZenmeNia(long userID, string key, long? planID = null, ReleaseDeviceType? deviceType = null, bool? filter = null,
            ZenmeNiaTypeWithoutAll? zenmeNiaType = null, ZenmeNiaDeviceType? zenmeniaDevice = null)
        {
            //查询
            var selectList = "p.ID as AdPlanLocalID,p.AdPlanID,p.Title as AdPlanTitle,p.ExpAmt as ExpAmt,p.Device,g.ID as AdGroupLocalID,g.AdGroupID,g.Title as AdGroupTitle,g.Price";
            //查询条件
            var whereList = new List<string>()
            {
                string.Format("p.AdUserID={0}",userID),
                "p.Type=2"//百度推广计划
            };
            var expandSql = "";//匹配条件
            var groupSql = "";//分组条件
            // Sorting by p.ID keeps all rows of one plan next to each other, which the grouping
            // loop below relies on.
            var orderSql = " ORDER BY p.ID DESC,g.ID DESC";//排序
            var parameters = new DynamicParameters();
            if (planID != null)
            {
                whereList.Add(string.Format("p.ID={0}", planID.Value));
            }
            if (!string.IsNullOrWhiteSpace(key))
            {
                whereList.Add("(p.Title like @key ESCAPE '/' or g.Title like @key ESCAPE '/')");
                // The escaped key is wrapped in % for substring matching and bound as a parameter,
                // so the user text is not written into the SQL.
                parameters.Add("key", "%" + EscapeLikeWithSlash(key) + "%");
            }
            if (deviceType != null)
            {
                whereList.Add(string.Format("p.Device={0}", (int)deviceType));
            }
            if (filter != null)
            {
                // zenmeNiaType and zenmeniaDevice are cast without a null check, so a non-null filter
                // needs both of them set.
                selectList += ",fw.ID as AdZenmeNiaLocalID";
                // The type, device and status tests sit in the ON clause, so groups with no
                // matching record still come back, with a null fw.ID.
                expandSql += string.Format(" Left JOIN AdZenmeNia AS fw ON fw.AdGroupLocalID = g.ID and fw.AdType={0} and fw.Device={1} and fw.LocalStatus!=-1",
                    (int)zenmeNiaType,
                    (int)zenmeniaDevice
                    );
                // count(fw.ID) counts only non-null joined rows, so ">0" keeps groups with at
                // least one matching AdZenmeNia record and "=0" keeps groups with none.
                groupSql = " group by g.ID having count(fw.ID)" + (((bool)filter) ? ">0" : "=0");
            }
            var sql = string.Format(@"Select {0} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        {1}
                                        Where {2}
                                        {3}
                                        {4}",
                                    selectList,
                                    expandSql,
                                    string.Join(" And ", whereList),
                                    groupSql,
                                    orderSql
                );
            //执行
            var masters = dbConnection.Query(sql, parameters);
            if (masters == null || masters.Count() == 0)
            {
                // No rows gives null, not an empty collection, so callers must check for null.
                return null;
            }

            var root = new ObservableCollection<Node>();

            // With no plan ID the rows are nested under plan nodes; with a plan ID every row
            // becomes one group node at the root.
            if (planID == null)
            {
                //按推广计划和推广组分组
                Node plan = null;
                foreach (var item in masters)
                {
                    // A new plan node starts whenever the plan ID changes between consecutive
                    // rows. For example, rows (plan 5, group 9), (plan 5, group 7) and (plan 3,
                    // group 4) give plan 5 with children 9 and 7, then plan 3 with child 4.
                    if (plan == null || item.AdPlanLocalID != plan.ID)
                    {
                        plan = new Node()
                        {
                            ID = item.AdPlanLocalID,
                            Name = item.AdPlanTitle,
                            Tag = item,
                            Children = new ObservableCollection<Node>()
                        };
                        root.Add(plan);
                    }
                    if (item.AdGroupLocalID != null)
                    {
                        plan.Children.Add(new Node()
                        {
                            ID = item.AdGroupLocalID,
                            Name = item.AdGroupTitle,
                            Tag = item
                        });
                    }
                }
                //初始化数据
                foreach (var item in root)
                {
                    // Initialize runs only after all of a plan's children have been added.
                    item.Initialize();
                }
            }
            else
            {
                //按推广组分类
                foreach (var item in masters)
                {
                    root.Add(new Node()
                    {
                        ID = item.AdGroupLocalID,
                        Name = item.AdGroupTitle,
                        Tag = item,
                    });
                }
            }
            return root;
        }

        private static string EscapeLikeWithSlash(string value)
        {
            // Slashes are doubled first, so the slashes added for % and _ are not doubled again.
            // For example, "50%_a/b" becomes "50/%/_a//b".
            return value.Replace("/", "//").Replace("%", "/%").Replace("_", "/_");
        }



    }
}
