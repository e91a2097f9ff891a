/*
 * Reads and writes ad plans in the AdPlan table through Dapper and tracks local edits that have
 * not been uploaded yet. Each row carries a LocalStatus plus Backup copies of its editable
 * columns. InsertAsync and UpdateAsync record local edits, and the FindUpdateItems methods pick up
 * pending rows. UpdateBackup snapshots the current values into the Backup columns, and Restore
 * copies them back to undo edits. FindExists and EntityCondition are shared helpers for
 * duplicate-title checks and entity-based lookups. Delete and the tree and export queries also
 * reach the group, keyword and advert tables through each row's local plan ID.
 */
using Dapper;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using NewLife;

namespace EvroVo.Domain.Data.Repositories
{
    public partial class AdPlanRepository : RepositoryBase<AdPlan>, IAdPlanRepository
    {
        public const string TableName = "AdPlan";

        /// <summary>
        /// 待上传的本地状态：删除、新增、修改、错误
        /// </summary>
        private static readonly string PendingStatus = $"{(int)LocalStatus.Delete},{(int)LocalStatus.Add},{(int)LocalStatus.Update},{(int)LocalStatus.Error}";

        public AdPlanRepository(IDbConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 放弃用户未同步的本地修改：删除和修改的计划从备份列还原，新增的计划删除
        /// </summary>
        public void Restore(long userId)
        {
            // Two statements run in one Execute. Rows marked Delete or Update get every editable
            // column and Status copied back from its Backup column, with the error fields cleared.
            // Rows still marked Add are then removed. Rows marked Error are not touched.
            var sql = $@"update {TableName} set IsError=0,Errors=null,LocalStatus=0,Title=TitleBackup,ExpAmt=ExpAmtBackup,Schedule=ScheduleBackup,StartDate=StartDateBackup,EndDate=EndDateBackup,
                        Region=RegionBackup,AdPlanAreaRatio=AdPlanAreaRatioBackup,PlanServiceRatio=PlanServiceRatioBackup,Device=DeviceBackup,IsSearchLocation=IsSearchLocationBackup,
                        Negativewords=NegativewordsBackup,ExactNegativewords=ExactNegativewordsBackup,MPercent=MPercentBackup,MobileHighQualitySwitch=MobileHighQualitySwitchBackup,
                        MobileHighQualityPremium=MobileHighQualityPremiumBackup,Status=StatusBackup
                        where AdUserID=@AdUserID and LocalStatus in ({(int)LocalStatus.Delete},{(int)LocalStatus.Update});
                        delete from {TableName} where AdUserID=@AdUserID and LocalStatus={(int)LocalStatus.Add}";
            dbConnection.Execute(sql, new { AdUserID = userId });
        }

        /// <summary>
        /// 新增本地计划：未给的状态取启用，本地状态取新增，写回新ID
        /// </summary>
        public Task InsertAsync(AdPlan entity)
        {
            // Only missing values get defaults, so a caller can insert with an explicit Status or
            // LocalStatus. LocalUpdateTime is overwritten every time.
            if (!entity.Status.HasValue) { entity.Status = 1; }
            if (!entity.LocalStatus.HasValue) { entity.LocalStatus = (int)LocalStatus.Add; }
            entity.LocalUpdateTime = DateTime.Now;
            return base.InsertAsync(entity);
        }

        /// <summary>
        /// 按ID写入计划的当前值（不动备份列），返回改动行数
        /// </summary>
        public Task<int> UpdateAsync(AdPlan entity)
        {
            entity.LocalUpdateTime = DateTime.Now;
            // Every listed column is written from the entity, so a null property overwrites the
            // stored value. AdPlanID, AdUserID and the Backup columns stay as they are, and
            // LocalStatus is whatever the caller set.
            var sql = $@"UPDATE {TableName} SET Title=@Title,ExpAmt=@ExpAmt,Schedule=@Schedule,StartDate=@StartDate,EndDate=@EndDate,Region=@Region,AdPlanAreaRatio=@AdPlanAreaRatio,
                        PlanServiceRatio=@PlanServiceRatio,Device=@Device,IsSearchLocation=@IsSearchLocation,Negativewords=@Negativewords,ExactNegativewords=@ExactNegativewords,MPercent=@MPercent,
                        MobileHighQualitySwitch=@MobileHighQualitySwitch,MobileHighQualityPremium=@MobileHighQualityPremium,Status=@Status,DisplayStatus=@DisplayStatus,Type=@Type,
                        LocalStatus=@LocalStatus,IsError=@IsError,Errors=@Errors,LocalUpdateTime=@LocalUpdateTime Where ID=@ID";
            return dbConnection.ExecuteAsync(sql, entity);
        }

        /// <summary>
        /// 给同账户下唯一一个同名计划加上或去掉重名错误，返回改过的计划，没改返回null
        /// </summary>
        public AdPlan UpdateExist(AdPlan entity, bool isAddError = false)
        {
            // FindExists leaves out the entity's own ID and rows marked Delete, so each match here
            // is another plan in the same account with the same title.
            var exists = FindExists(entity);
            if (exists.Count != 1)//只有一个重复计划时才处理，多个重复计划手工处理
            {
                return null;
            }
            var existEntity = exists[0];
            var errorMes = "推广计划名称已存在，不允许重复";
            if (isAddError)
            {
                // When the message is already present, nothing is added, so repeated calls do not
                // stack copies.
                if (existEntity.IsError == true && !string.IsNullOrWhiteSpace(existEntity.Errors) && existEntity.Errors.Contains(errorMes))
                {
                    return null;
                }
                // Messages are joined with CRLF: existing text "X" becomes "X\r\n" followed by the
                // message.
                existEntity.Errors = !string.IsNullOrWhiteSpace(existEntity.Errors) ? existEntity.Errors + "\r\n" + errorMes : errorMes;
            }
            else
            {
                if (existEntity.IsError != true || string.IsNullOrWhiteSpace(existEntity.Errors) || !existEntity.Errors.Contains(errorMes))
                {
                    return null;
                }
                // The CRLF-before and CRLF-after forms are removed first so the neighbours stay on
                // separate lines. For example, "A\r\nM\r\nB" with M as the message becomes
                // "A\r\nB".
                existEntity.Errors = existEntity.Errors.Replace("\r\n" + errorMes, "").Replace(errorMes + "\r\n", "").Replace(errorMes, "");
            }
            // The flag follows whether any text is left, so removing the only message clears
            // IsError.
            existEntity.IsError = !string.IsNullOrWhiteSpace(existEntity.Errors);
            existEntity.LocalUpdateTime = DateTime.Now;
            // Only the error columns and the time are saved; other changes on the loaded entity
            // are not written.
            dbConnection.Execute($"UPDATE {TableName} SET IsError=@IsError,Errors=@Errors,LocalUpdateTime=@LocalUpdateTime Where ID=@ID", existEntity);
            return existEntity;
        }

        /// <summary>
        /// 上传成功后：备份列取当前值，记下线上ID和展示状态，本地状态回到正常
        /// </summary>
        public int UpdateBackup(AdPlan entity)
        {
            // The Backup columns are copied from the stored row inside SQL, not from the entity,
            // so the entity supplies only AdPlanID, DisplayStatus and ID. LocalStatus is set to
            // Normal whatever the entity holds, and IsError and Errors are left unchanged.
            var sql = $@"UPDATE {TableName} SET TitleBackup=Title,ExpAmtBackup=ExpAmt,ScheduleBackup=Schedule,StartDateBackup=StartDate,EndDateBackup=EndDate,RegionBackup=Region,
                        AdPlanAreaRatioBackup=AdPlanAreaRatio,PlanServiceRatioBackup=PlanServiceRatio,DeviceBackup=Device,IsSearchLocationBackup=IsSearchLocation,NegativewordsBackup=Negativewords,
                        ExactNegativewordsBackup=ExactNegativewords,MPercentBackup=MPercent,MobileHighQualitySwitchBackup=MobileHighQualitySwitch,MobileHighQualityPremiumBackup=MobileHighQualityPremium,
                        StatusBackup=Status,AdPlanID=@AdPlanID,LocalStatus=@LocalStatus,LocalUpdateTime=@LocalUpdateTime,DisplayStatus=@DisplayStatus Where ID=@ID";
            return dbConnection.Execute(sql, new { entity.AdPlanID, LocalStatus = (int)LocalStatus.Normal, LocalUpdateTime = DateTime.Now, entity.DisplayStatus, entity.ID });
        }

        /// <summary>
        /// 删除计划及其下的组、关键词、创意和凤舞，返回被删的组ID和关键词ID
        /// </summary>
        public Tuple<List<long>, List<long>> Delete(long id)
        {
            var param = new { ID = id };
            // Child IDs are read before the deletes, because the next statement removes the rows
            // they come from.
            var groupIds = dbConnection.Query<long>($"Select ID From {AdGroupRepository.TableName} Where AdPlanLocalID=@ID", param).ToList();
            var keywordIds = dbConnection.Query<long>($"Select ID From {AdSearchKeywordsRepository.TableName} Where AdPlanLocalID=@ID", param).ToList();
            // All five deletes run as one Execute batch keyed on the plan's local ID. Adverts and
            // AdZenmeNia rows are removed as well, but their IDs are not returned.
            dbConnection.Execute($@"DELETE FROM {TableName} WHERE ID=@ID;
                                    DELETE FROM {AdGroupRepository.TableName} WHERE AdPlanLocalID=@ID;
                                    DELETE FROM {AdSearchKeywordsRepository.TableName} WHERE AdPlanLocalID=@ID;
                                    DELETE FROM {AdAdvertRepository.TableName} WHERE AdPlanLocalID=@ID;
                                    DELETE FROM {AdZenmeNiaRepository.TableName} WHERE AdPlanLocalID=@ID", param);
            return Tuple.Create(groupIds, keywordIds);
        }

        /// <summary>
        /// 按名称取计划的本地ID、线上ID、类型及其组（键为组名），没有返回null
        /// </summary>
        public PlanCacheDto GetPlanCacheInfo(string planTitle)
        {
            // The title is matched across all accounts and local statuses. When several plans
            // share it, Order By ID Desc picks the newest local row.
            var plan = dbConnection.QueryFirstOrDefault<AdPlan>($"Select * From {TableName} Where Title=@Title Order By ID Desc", new { Title = planTitle });
            if (plan == null)
            {
                return null;
            }
            var groups = new Dictionary<string, GroupCacheDto>();
            foreach (var group in dbConnection.Query<AdGroup>($"Select ID,AdGroupID,Title From {AdGroupRepository.TableName} Where AdPlanLocalID=@ID", new { plan.ID }))
            {
                // A null title maps to the empty key, and a later group with the same title
                // replaces an earlier one in the dictionary.
                groups[group.Title ?? string.Empty] = new GroupCacheDto { Id = group.ID, OnlineId = group.AdGroupID };
            }
            return new PlanCacheDto { Id = plan.ID, OnlineId = plan.AdPlanID, Type = (PlanType)plan.Type, Groups = groups };
        }

        /// <summary>
        /// 用户的计划树（计划下挂组）：按名称包含筛选计划或组，可只取已上线的、只取有（或没有）关联创意的组、排除商品计划
        /// </summary>
        public ObservableCollection<TNode> GetPlanAndGroupsByUserId<TNode>(long userId, string containsText, bool isOnline = false, bool? filtContainsBazhun = null,
            PlanTreeOrderType orderType = PlanTreeOrderType.OrderByTime, bool isExceptGoodsPlan = false) where TNode : Node, new()
        {
            var where = new List<string> { "p.AdUserID=@AdUserID" };
            var groupJoin = "g.AdPlanLocalID = p.ID";
            if (isOnline)
            {
                where.Add("p.AdPlanID!=0");
                // The online condition for groups sits in the join, not in WHERE. Offline groups
                // therefore drop out, while their online plan still appears with fewer children.
                groupJoin += " and g.AdGroupID!=0";
            }
            if (isExceptGoodsPlan)
            {
                where.Add($"p.Type={(int)PlanType.NormalPlan}");
            }
            var having = "";
            var join = "";
            if (filtContainsBazhun.HasValue)
            {
                join = " left join AdAdvert as ad on g.ID = ad.AdGroupLocalID";
                // Grouping folds the advert join back into one row per plan and group. A group is
                // kept when its highest Attribute, with null counted as 0, equals 1 for true or 0
                // for false. A plan with no group row passes through "g.ID is null". For example,
                // with false, a group whose adverts have Attribute 0 and 1 has max 1 and is
                // dropped, and a group with no adverts has max 0 and is kept.
                having = $" group by p.ID,g.ID having g.ID is null or max(IFNULL(ad.Attribute,0))={(filtContainsBazhun.Value ? 1 : 0)}";
            }
            // The loop below starts a new plan node whenever the plan ID changes between
            // consecutive rows. Ordering by p.ID first keeps each plan's rows together.
            var order = orderType == PlanTreeOrderType.OrderByTime ? "p.ID DESC,g.ID DESC" : "p.Title DESC,g.Title DESC";
            var sql = $@"Select p.ID as AdPlanLocalID,p.AdPlanID,p.Title as AdPlanTitle,p.Status as AdPlanStatus,g.ID as AdGroupLocalID,g.AdGroupID,g.Title as AdGroupTitle
                        From {TableName} AS p Left Join {AdGroupRepository.TableName} AS g ON {groupJoin}{join}
                        Where {where.Join(" And ")}{having} Order By {order}";
            var nodes = new ObservableCollection<TNode>();
            TNode lastPlan = null;
            foreach (var r in dbConnection.Query(sql, new { AdUserID = userId }))
            {
                // Rows are dynamic, so the plan is detected by comparing against the AdPlanLocalID
                // column. Tag keeps the whole row for later use.
                if (lastPlan == null || lastPlan.ID != r.AdPlanLocalID)
                {
                    lastPlan = new TNode { ID = r.AdPlanLocalID, Name = r.AdPlanTitle, Tag = r, Children = new ObservableCollection<Node>() };
                    nodes.Add(lastPlan);
                }
                // A plan with no matching group still produces one row with null group columns
                // from the left join, which gives a plan node without children.
                if (r.AdGroupLocalID != null)
                {
                    lastPlan.Children.Add(new TNode { ID = r.AdGroupLocalID, Name = r.AdGroupTitle, Tag = r });
                }
            }
            if (!string.IsNullOrEmpty(containsText))
            {
                // A plan whose name matches keeps all its groups; otherwise only the matching groups are kept.
                foreach (var plan in nodes.ToList())
                {
                    // Matching uses case-sensitive String.Contains on the node names.
                    if (plan.Name != null && plan.Name.Contains(containsText)) continue;
                    foreach (var group in plan.Children.Where(g => g.Name == null || !g.Name.Contains(containsText)).ToList())
                    {
                        plan.Children.Remove(group);
                    }
                    // A plan whose name does not match and has no group left is dropped, including
                    // a plan that had no groups to begin with.
                    if (plan.Children.Count == 0) nodes.Remove(plan);
                }
            }
            foreach (var plan in nodes)
            {
                // Initialize runs only after filtering, so it sees each plan's final children.
                plan.Initialize();
            }
            return nodes;
        }

        public ObservableCollection<Node> GetPlanAndGroupsByUserId(long userId, string containsText, bool isOnline = false, bool? filtContainsBazhun = null,
            PlanTreeOrderType orderType = PlanTreeOrderType.OrderByTime, bool isFiltGoodsPlan = false)
        {
            // Builds plain Node trees; isFiltGoodsPlan is passed on as isExceptGoodsPlan.
            return GetPlanAndGroupsByUserId<Node>(userId, containsText, isOnline, filtContainsBazhun, orderType, isFiltGoodsPlan);
        }

        /// <summary>
        /// 用户的计划，可按名称包含和计划类型筛选，新的在前
        /// </summary>
        public Task<IEnumerable<AdPlan>> FindItemsAsync(long adUserID, string title = null, PlanType? planType = null)
        {
            var where = new List<string> { "AdUserID=@AdUserID" };
            if (!string.IsNullOrEmpty(title))
            {
                where.Add("Title like @Title ESCAPE '/'");
            }
            if (planType.HasValue)
            {
                where.Add("Type=@Type");
            }
            var sql = $"Select * From {TableName} Where {where.Join(" And ")} Order By ID Desc";
            // The title is passed through CommonHelper.SqlEscape and wrapped in % for a contains
            // match, with '/' declared as the LIKE escape character. Parameters left out of WHERE
            // are still bound, as null.
            return dbConnection.QueryAsync<AdPlan>(sql, new { AdUserID = adUserID, Title = string.IsNullOrEmpty(title) ? null : $"%{CommonHelper.SqlEscape(title)}%", Type = (int?)planType });
        }

        /// <summary>
        /// 用户的计划，实体中非0、非空的ID、线上ID、名称作为条件，新的在前
        /// </summary>
        public Task<IEnumerable<AdPlan>> FindItemsAsync(AdPlan entity)
        {
            // EntityCondition only names the parameters; Dapper binds them from the entity's
            // properties of the same name.
            return dbConnection.QueryAsync<AdPlan>($"Select * From {TableName} Where {EntityCondition(entity)} Order By ID Desc", entity);
        }

        /// <summary>
        /// 同上条件中待上传（删除、新增、修改、错误）的计划
        /// </summary>
        public async Task<List<AdPlan>> FindUpdateItemsAsync(AdPlan entity)
        {
            // Unlike the other lookups, results here come oldest first (ID Asc).
            var sql = $"Select * From {TableName} Where {EntityCondition(entity)} And LocalStatus in ({PendingStatus}) Order By ID Asc";
            return (await dbConnection.QueryAsync<AdPlan>(sql, entity)).ToList();
        }

        public List<AdPlan> FindUpdateItems(long adUserID, IEnumerable<long> adPlanLocalIDs)
        {
            var result = new List<AdPlan>();
            // A null or empty ID list returns an empty list without touching the database.
            if (adPlanLocalIDs == null || !adPlanLocalIDs.Any())
            {
                return result;
            }
            var sql = $"Select * From {TableName} Where AdUserID=@AdUserID And ID in @IDs And LocalStatus in ({PendingStatus}) Order By ID Asc";
            // The IDs go to CommonHelper.BatchProcess with 500. Dapper expands each list it passes
            // into the IN clause, and the results accumulate in one list.
            CommonHelper.BatchProcess(adPlanLocalIDs, list =>
            {
                result.AddRange(dbConnection.Query<AdPlan>(sql, new { AdUserID = adUserID, IDs = list }));
            }, 500);
            return result;
        }

        public IEnumerable<AdPlan> FindItemsByIds(IEnumerable<long> ids)
        {
            var result = new List<AdPlan>();
            // There is no account or LocalStatus filter here, so any plan with a listed ID is
            // returned.
            CommonHelper.BatchProcess(ids, list =>
            {
                result.AddRange(dbConnection.Query<AdPlan>($"Select * From {TableName} Where ID in @IDs", new { IDs = list }));
            }, 500);
            return result;
        }

        /// <summary>
        /// 同账户下是否有别的（未删除的）同名计划
        /// </summary>
        public bool Exist(AdPlan entity)
        {
            // Any number of duplicates gives true, while UpdateExist acts only when there is
            // exactly one.
            return FindExists(entity).Count > 0;
        }

        /// <summary>
        /// 按实体中给出的条件找一个计划，没有返回null
        /// </summary>
        public AdPlan Find(AdPlan entity)
        {
            // A null LocalStatus counts as 0, so only rows explicitly marked Delete are excluded.
            // If several rows match, the first one returned is taken.
            return dbConnection.QueryFirstOrDefault<AdPlan>($"Select * From {TableName} Where {EntityCondition(entity)} And IFNULL(LocalStatus,0)!={(int)LocalStatus.Delete}", entity);
        }

        /// <summary>
        /// 导出用：计划下全部关键词（带组的本地ID）
        /// </summary>
        public IEnumerable<AdModel> FindWordsForExport(long id)
        {
            // The inner joins drop keywords whose group row or plan row is missing; the advert
            // export below behaves the same way.
            var sql = $@"Select k.AdPlanLocalID,k.AdGroupLocalID,p.AdPlanID,p.Title as AdPlanTitle,g.AdGroupID,g.Title as AdGroupTitle,
                        k.ID as AdSearchKeywordsLocalID,k.AdSearchKeywordsID,k.Keyword,k.MatchType,k.Price as KeywordPrice,k.Url as KeywordUrl,
                        k.MUrl as KeywordMUrl,k.Tag,k.Score,k.MScore,k.Status as KeywordStatus
                        From {AdSearchKeywordsRepository.TableName} AS k
                        Inner Join {AdGroupRepository.TableName} AS g On g.ID=k.AdGroupLocalID
                        Inner Join {TableName} AS p On p.ID=k.AdPlanLocalID
                        Where k.AdPlanLocalID=@ID Order By k.ID Desc";
            return dbConnection.Query<AdModel>(sql, new { ID = id });
        }

        /// <summary>
        /// 导出用：计划下全部创意（带组的本地ID）
        /// </summary>
        public IEnumerable<AdModel> FindAdvertsForExport(long id)
        {
            var sql = $@"Select ad.AdPlanLocalID,ad.AdGroupLocalID,p.AdPlanID,p.Title as AdPlanTitle,g.AdGroupID,g.Title as AdGroupTitle,
                        ad.ID as AdAdvertLocalID,ad.AdAdvertID,ad.Caption,ad.Description1,ad.Description2,ad.DisplayUrl,ad.TargetUrl,
                        ad.MDisplayUrl,ad.MTargetUrl,ad.Status as AdAdvertStatus
                        From {AdAdvertRepository.TableName} AS ad
                        Inner Join {AdGroupRepository.TableName} AS g On g.ID=ad.AdGroupLocalID
                        Inner Join {TableName} AS p On p.ID=ad.AdPlanLocalID
                        Where ad.AdPlanLocalID=@ID Order By ad.ID Desc";
            return dbConnection.Query<AdModel>(sql, new { ID = id });
        }

        public AdPlan FindByAdPlanID(long id)
        {
            // Matches on the online plan ID alone, across all accounts and local statuses, and
            // returns the first row or null.
            return dbConnection.QueryFirstOrDefault<AdPlan>($"Select * From {TableName} Where AdPlanID=@AdPlanID", new { AdPlanID = id });
        }

        /// <summary>
        /// 账户必选，其余非0、非空的字段作为条件
        /// </summary>
        private static string EntityCondition(AdPlan entity)
        {
            // AdUserID is always required. A zero ID, a zero AdPlanID or a null Title counts as
            // unset, but an empty Title still filters on Title=''. For example, AdUserID 5 with
            // AdPlanID 7 gives "AdUserID=@AdUserID And AdPlanID=@AdPlanID".
            var where = new List<string> { "AdUserID=@AdUserID" };
            if (entity.ID != 0) where.Add("ID=@ID");
            if (entity.AdPlanID != 0) where.Add("AdPlanID=@AdPlanID");
            if (entity.Title != null) where.Add("Title=@Title");
            return where.Join(" And ");
        }

        /// <summary>
        /// 同账户下别的未删除的同名计划
        /// </summary>
        private List<AdPlan> FindExists(AdPlan entity)
        {
            // A blank or whitespace title never counts as a duplicate.
            if (string.IsNullOrWhiteSpace(entity.Title))
            {
                return new List<AdPlan>();
            }
            // ID!=@ID leaves out the entity's own row, so checking a saved plan does not find
            // itself.
            var sql = $"Select * From {TableName} Where AdUserID=@AdUserID And Title=@Title And IFNULL(LocalStatus,0)!={(int)LocalStatus.Delete} And ID!=@ID";
            return dbConnection.Query<AdPlan>(sql, entity).ToList();
        }
    }
}
