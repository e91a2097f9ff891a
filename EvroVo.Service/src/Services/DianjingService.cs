/*
 * Sends requests to the ad platform's API. Each method names an endpoint path, picks the account
 * to send as, and fills the request parameters in a lambda before handing all three to Call from
 * DianjingServiceBase. The account comes from one of three routes: the Account property, AccountOf
 * for methods that take a user id, or null for client-wide endpoints. Task-returning methods wrap
 * the call in Task.Run, some boxed to Task<object> through Untyped, while the batch and lookup
 * methods run synchronously on the caller's thread. Id lists and entity lists are serialized with
 * ToJson into a single string parameter.
 */
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Models.Dto.Advert;
using EvroVo.Domain.Models.Dto.Keywords;
using EvroVo.Domain.Services;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EvroVo.Service.Services
{
    /// <summary>
    /// 点金服务: the client of the ad platform's API. The Task methods run on the thread pool, so
    /// callers that block on Result do not deadlock the UI thread.
    /// </summary>
    public class DianjingService : DianjingServiceBase, IDianjingService
    {
        /// <summary>
        /// While this stays null, every call reads Global.CurrentUser at that moment, so a change
        /// of signed-in user is followed without touching this service; once set, the value is
        /// shared by all later calls on this instance.
        /// </summary>
        private Account _account;

        /// <summary>
        /// The account set by the caller, else the signed-in one.
        /// </summary>
        public Account Account
        {
            get => _account ?? Global.CurrentUser;
            set => _account = value;
        }

        /// <summary>
        /// The session of the given user: the current account when it is that user, else the
        /// active session kept for it.
        /// </summary>
        private Account AccountOf(long userId)
        {
            // Example: with Account for user 100 and a call for user 200 whose session is in
            // Global.ActiveUsers, the request goes as 200's session. If 200 has no kept session,
            // it still goes as user 100's account, and a null Account with no kept session stays
            // null.
            var account = Account;
            if ((account == null || account.UserId != userId) && Global.ActiveUsers.ContainsKey(userId))
            {
                account = Global.ActiveUsers[userId];
            }
            return account;
        }

        /// <summary>
        /// Boxes a ResultData-returning call into Task&lt;object&gt; to match the untyped interface
        /// members; at runtime the task's value is still the ResultData from Call.
        /// </summary>
        private static Task<object> Untyped(Func<ResultData> call)
        {
            return Task.Run<object>(call);
        }

        #region 账户

        /// <summary>
        /// These account calls take the account as a parameter and never read the Account property.
        /// </summary>
        public Task<ResultData> GetRegionList(Account account)
        {
            return Task.Run(() => Call("account/regionList", account));
        }

        public Task<object> GetSaltCode(Account account)
        {
            return Untyped(() => Call("account/saltCode", account));
        }

        public Task<object> GetAccountDetail(Account account)
        {
            return Untyped(() => Call("account/info", account));
        }

        [Obsolete]
        public Task<object> GetAccountGeneralInfo(Account account, bool materiel = true)
        {
            return Untyped(() => Call("account/generalInfo", account, p => p["materiel"] = materiel ? "1" : "0"));
        }

        public Task<CustomerLoginResultData> LoginCustomer(string username, string md5Password)
        {
            // Sent with a null account. The password goes as passwd exactly as given, and this
            // method does no hashing of its own.
            return Task.Run(() => Call<CustomerLoginResultData, object>("crm/login", null, p =>
            {
                p["username"] = username;
                p["passwd"] = md5Password;
            }));
        }

        public Task<object> getEinfo(string accessUid, string crmRoleId = null)
        {
            return Untyped(() => Call("account/einfo", Account, p =>
            {
                p["access_uid"] = accessUid;
                // crm_role_id is left out of the request when null or empty rather than sent
                // blank.
                if (!string.IsNullOrEmpty(crmRoleId))
                {
                    p["crm_role_id"] = crmRoleId;
                }
            }));
        }

        public Task<object> GetPlanList(long userId)
        {
            // AccountOf lets the plan list be fetched for a user other than the current Account,
            // as long as that user has a kept session.
            return Untyped(() => Call("campaign/list", AccountOf(userId)));
        }

        public Task<ResultData> UpdateExludeIP(string exlucdeIps)
        {
            // The ips string is sent unchanged, so its format is up to the caller.
            return Task.Run(() => Call("account/updateExcludeIp", Account, p => p["ips"] = exlucdeIps));
        }

        public Task<ResultData> UpdateBudget(decimal budget)
        {
            return Task.Run(() => Call("account/updateBudget", Account, p => p["budget"] = budget.ToString()));
        }

        #endregion

        #region 账户物料

        public object AddDownTask(Account authUser, MaterialDownloadType downloadType, int downUnpopuloarWords, IEnumerable<long> planList)
        {
            // Runs synchronously with an explicit account, unlike the Task methods, and returns
            // Call's ResultData typed as object.
            return Call("download/addTask", authUser, p =>
            {
                // The download type goes as its integer enum value.
                p["type"] = ((int)downloadType).ToString();
                p["unpopular_words"] = downUnpopuloarWords.ToString();
                // A null planList is sent as an empty JSON array, so plan_ids is always present.
                p["plan_ids"] = ToJson(planList ?? Enumerable.Empty<long>());
            });
        }

        public object GetDownTask(Account authUser, long taskId)
        {
            return Call("download/getTask", authUser, p => p["task_id"] = taskId.ToString());
        }

        #endregion

        #region 消费报告

        public Task<object> GetAccountConsum(Account account, DateTime startDate, DateTime endDate, bool isGroupByDay = true, int deviceType = 0)
        {
            // Passes null ids, so FillReport writes no ids key. deviceType goes as the raw
            // integer, 0 by default.
            return Untyped(() => Call("report/account", account, p => FillReport(p, startDate, endDate, null, deviceType, isGroupByDay)));
        }

        public Task<object> GetPlanConsumeReport(long userId, DateTime startDate, DateTime endDate, IEnumerable<long> planIds, ReportDeviceType source, bool isGroupByDay = false)
        {
            // The ReportDeviceType is sent as its integer value. group_by_day defaults to off for
            // plan, group, idea and keyword reports but on for GetAccountConsum.
            return Untyped(() => Call("report/campaign", AccountOf(userId), p => FillReport(p, startDate, endDate, planIds, (int)source, isGroupByDay)));
        }

        public Task<object> GetGroupConsumeReport(long userId, DateTime startDate, DateTime endDate, IEnumerable<long> groupIds, ReportDeviceType source, bool isGroupByDay = false)
        {
            return Untyped(() => Call("report/group", AccountOf(userId), p => FillReport(p, startDate, endDate, groupIds, (int)source, isGroupByDay)));
        }

        public Task<object> GetIdeaConsumeReport(long userId, DateTime startDate, DateTime endDate, IEnumerable<long> ideaIds, ReportDeviceType source, bool isGroupByDay = false)
        {
            return Untyped(() => Call("report/creative", AccountOf(userId), p => FillReport(p, startDate, endDate, ideaIds, (int)source, isGroupByDay)));
        }

        public Task<object> GetKeyWordsConsumeReport(long userId, DateTime startDate, DateTime endDate, IEnumerable<long> keywordsIds, ReportDeviceType source, bool isGroupByDay = false)
        {
            return Untyped(() => Call("report/keyword", AccountOf(userId), p => FillReport(p, startDate, endDate, keywordsIds, (int)source, isGroupByDay)));
        }

        /// <summary>
        /// Fills the parameters shared by every report endpoint. Example: ids [3, 5], deviceType 2
        /// and isGroupByDay true give start_date and end_date from ToDate, ids as ToJson of the two
        /// ids, device "2" and group_by_day "1". With ids null, the ids key is not written at all.
        /// </summary>
        private static void FillReport(IDictionary<string, string> p, DateTime startDate, DateTime endDate, IEnumerable<long> ids, int deviceType, bool isGroupByDay)
        {
            p["start_date"] = ToDate(startDate);
            p["end_date"] = ToDate(endDate);
            if (ids != null)
            {
                p["ids"] = ToJson(ids);
            }
            p["device"] = deviceType.ToString();
            p["group_by_day"] = isGroupByDay ? "1" : "0";
        }

        #endregion

        #region 客户端

        /// <summary>
        /// Client-level endpoints go with a null account, so they do not depend on anyone being
        /// signed in to this service.
        /// </summary>
        public Task<object> CheckClientVersion()
        {
            return Untyped(() => Call("client/checkVersion", null));
        }

        public Task<object> GetNoticeList()
        {
            return Untyped(() => Call("client/noticeList", null));
        }

        public ResultData<GetErrorCodeDto> GetErrorCodeList()
        {
            // Synchronous, unlike the other client calls in this region.
            return Call<GetErrorCodeDto>("client/errorCodeList", null);
        }

        public ResultData BatchSavePV(IEnumerable<PVModel> list, int? timeout = null)
        {
            // The optional timeout is forwarded to Call; null leaves the choice to Call.
            return Call("client/savePv", null, p => p["list"] = ToJson(list), timeout);
        }

        #endregion

        #region 创意、图片管理

        public Task<AdvertRecommandResultData> GetRecommendCreative(CreativeRecommendType recType, string query, int? industry, IEnumerable<long> groupIds)
        {
            return Task.Run(() =>
            {
                var result = Call<AdvertRecommandResultData, object>("creative/recommend", Account, p =>
                {
                    p["type"] = ((int)recType).ToString();
                    p["query"] = query;
                    // industry is sent only when it has a value, and a null groupIds becomes an
                    // empty JSON array.
                    if (industry.HasValue)
                    {
                        p["industry"] = industry.Value.ToString();
                    }
                    p["group_ids"] = ToJson(groupIds ?? Enumerable.Empty<long>());
                });
                // Parse runs only when Errno is 0, so a failed result reaches the caller unparsed.
                if (result.Errno == 0)
                {
                    result.Parse();
                }
                return result;
            });
        }

        public Task<ResultData<List<Industry>>> GetCreativeIndustry()
        {
            return Task.Run(() => Call<List<Industry>>("creative/industry", Account));
        }

        public ResultData<AdvertAddResultDto> BatchAddAdvert(List<AdAdvert> list)
        {
            // AdvertDto.FromEntitys converts the whole list in one step, while update maps each
            // entity through FromEntityForUpdate.
            return Call<AdvertAddResultDto>("creative/add", Account, p => p["list"] = ToJson(AdvertDto.FromEntitys(list)));
        }

        public ResultData<AdvertUpdateResultDto> BatchUpdateAdvert(List<AdAdvert> list)
        {
            return Call<AdvertUpdateResultDto>("creative/update", Account, p => p["list"] = ToJson(list.Select(AdvertDto.FromEntityForUpdate)));
        }

        public ResultData BatchDeleteAdvert(List<AdAdvert> list)
        {
            // Only the AdAdvertID of each advert is sent.
            return Call("creative/delete", Account, p => p["ids"] = ToJson(list.Select(b => b.AdAdvertID)));
        }

        public ResultData<List<AdStatusResultDto>> BatchGetAdvertStatus(List<long> list)
        {
            return Call<List<AdStatusResultDto>>("creative/status", Account, p => p["ids"] = ToJson(list));
        }

        #endregion

        #region 排名查询

        public ResultData<List<RankingDto>> GetRanking(long areaID, long areaFID)
        {
            return Call<List<RankingDto>>("ranking/list", Account, p =>
            {
                p["area_id"] = areaID.ToString();
                p["area_fid"] = areaFID.ToString();
            });
        }

        public ResultData BatchAddRanking(List<RankingModel> list)
        {
            // Ranking entries are identified by their keyword id under kids; BatchDeleteRanking
            // sends the same shape to ranking/delete.
            return Call("ranking/add", Account, p => p["kids"] = ToJson(list.Select(b => b.AdSearchKeywordsID)));
        }

        public ResultData BatchDeleteRanking(List<RankingModel> list)
        {
            return Call("ranking/delete", Account, p => p["kids"] = ToJson(list.Select(b => b.AdSearchKeywordsID)));
        }

        public List<RecommendDto> GetRecommend()
        {
            // The caller gets an empty list both when the server returns none and when Data is
            // missing.
            return Call<List<RecommendDto>>("ranking/recommend", Account).Data ?? new List<RecommendDto>();
        }

        public ResultData<BatchDownloadOutput> BatchDownload(List<long> planIDs, List<long> groupIDs, List<long> wordIDs)
        {
            return Call<BatchDownloadOutput>("ranking/batchDownload", Account, p =>
            {
                // Each missing id list goes as an empty JSON array, so all three keys are always
                // present.
                p["plan_ids"] = ToJson(planIDs ?? new List<long>());
                p["group_ids"] = ToJson(groupIDs ?? new List<long>());
                p["keyword_ids"] = ToJson(wordIDs ?? new List<long>());
            });
        }

        #endregion

        #region 推广计划

        public ResultData AddPlan(AdPlan entity)
        {
            return Call("campaign/add", Account, p =>
            {
                var ext = new JObject();
                // The mobile entry is added to ext only for device 0 with MPercent set; otherwise
                // ext stays an empty object and is still sent.
                if (entity.Device == 0 && entity.MPercent.HasValue)
                {
                    ext.Add("mobile", new JObject { { "percent", entity.MPercent }, { "type", 3 } });
                }
                // The whole plan goes as one JSON object in data. A null start or end date stays
                // null, others are formatted yyyy-MM-dd, and ext is serialized first, so
                // ad_ext_type holds a JSON string inside that object.
                p["data"] = ToJson(new AdPlanDto
                {
                    userId = entity.AdUserID,
                    title = entity.Title,
                    exp_amt = entity.ExpAmt,
                    region = entity.Region,
                    AdPlanAreaRatio = entity.AdPlanAreaRatio,
                    PlanServiceRatio = entity.PlanServiceRatio,
                    schedule = entity.Schedule,
                    start_date = entity.StartDate?.ToString("yyyy-MM-dd"),
                    end_date = entity.EndDate?.ToString("yyyy-MM-dd"),
                    type = entity.Type,
                    ad_ext_type = ToJson(ext),
                    device = entity.Device,
                    is_search_location = entity.IsSearchLocation,
                    negativewords = AdModel.ConvertToNegativewords(entity.Negativewords, entity.ExactNegativewords),
                    status = entity.Status,
                    mobileHighQualitySwitch = entity.MobileHighQualitySwitch,
                    mobileHighQualityPremium = entity.MobileHighQualityPremium
                });
            });
        }

        public ResultData<BatchUpdateResultDto> BatchUpdatePlan(List<AdPlan> list)
        {
            // Each plan is mapped through AdPlanDto.FromEntityForUpdate; deletion below sends only
            // the AdPlanID values.
            return Call<BatchUpdateResultDto>("campaign/update", Account, p => p["list"] = ToJson(list.Select(AdPlanDto.FromEntityForUpdate)));
        }

        public ResultData BatchDeletePlan(List<AdPlan> list)
        {
            return Call("campaign/delete", Account, p => p["ids"] = ToJson(list.Select(b => b.AdPlanID)));
        }

        public ResultData<List<AdStatusResultDto>> BatchGetPlanStatus(List<long> list)
        {
            return Call<List<AdStatusResultDto>>("campaign/status", Account, p => p["ids"] = ToJson(list));
        }

        #endregion

        #region 推广组

        public ResultData<AdGroupAddResultDto> BatchAddGroup(List<AdGroup> list)
        {
            // Groups are converted one by one with AdGroupDto.FromEntity, while update uses
            // FromEntityForUpdate.
            return Call<AdGroupAddResultDto>("group/add", Account, p => p["list"] = ToJson(list.Select(AdGroupDto.FromEntity)));
        }

        public ResultData<BatchUpdateResultDto> BatchUpdateGroup(List<AdGroup> list)
        {
            return Call<BatchUpdateResultDto>("group/update", Account, p => p["list"] = ToJson(list.Select(AdGroupDto.FromEntityForUpdate)));
        }

        public ResultData BatchDeleteGroup(List<AdGroup> list)
        {
            return Call("group/delete", Account, p => p["ids"] = ToJson(list.Select(b => b.AdGroupID)));
        }

        public ResultData<List<AdStatusResultDto>> BatchGetGroupStatus(IList<long> list)
        {
            // Takes an IList, unlike the other status calls, but sends it the same way under ids.
            return Call<List<AdStatusResultDto>>("group/status", Account, p => p["ids"] = ToJson(list));
        }

        public ResultData<PicGroupOutput> BatchBindPicGroup(IEnumerable<PicGroupInput> list)
        {
            // The bind and unbind inputs are serialized as given, with no DTO conversion.
            return Call<PicGroupOutput>("group/bindPicture", Account, p => p["list"] = ToJson(list));
        }

        public ResultData BatchUnbindPicGroup(IEnumerable<UnbindPicGroupInput> list)
        {
            return Call("group/unbindPicture", Account, p => p["list"] = ToJson(list));
        }

        public ResultData<List<GetGroupPicOutput>> BatchGetGroupPic(List<long> list)
        {
            return Call<List<GetGroupPicOutput>>("group/pictures", Account, p => p["ids"] = ToJson(list));
        }

        #endregion

        #region 关键词

        public ResultData<KeyWordByOneKeyRes> GetKeywordsByOneKey()
        {
            return Call<KeyWordByOneKeyRes>("keyword/oneKey", Account);
        }

        public ResultData<KeywordRecommendRes> GetRecommendKeywords(string query, long? groupId, List<long> province, List<long> city, int style, string industryTags)
        {
            // query, province, city and style always go, with a null province or city sent as an
            // empty array; group_id and industry_tags are added only when given.
            return Call<KeywordRecommendRes>("keyword/recommend", Account, p =>
            {
                p["query"] = query;
                if (groupId.HasValue)
                {
                    p["group_id"] = groupId.Value.ToString();
                }
                p["province"] = ToJson(province ?? new List<long>());
                p["city"] = ToJson(city ?? new List<long>());
                p["style"] = style.ToString();
                if (!string.IsNullOrEmpty(industryTags))
                {
                    p["industry_tags"] = industryTags;
                }
            });
        }

        public ResultData<KeywordsAddResultDto> BatchAddKeywords(List<AdSearchKeywords> list)
        {
            // KeywordsDto.FromEntitys converts the whole list for add, while update maps each
            // keyword through FromEntityForUpdate.
            return Call<KeywordsAddResultDto>("keyword/add", Account, p => p["list"] = ToJson(KeywordsDto.FromEntitys(list)));
        }

        public ResultData<KeywordsUpdateResultDto> BatchUpdateKeywords(List<AdSearchKeywords> list)
        {
            return Call<KeywordsUpdateResultDto>("keyword/update", Account, p => p["list"] = ToJson(list.Select(KeywordsDto.FromEntityForUpdate)));
        }

        public ResultData BatchDeleteKeywords(List<AdSearchKeywords> list)
        {
            return Call("keyword/delete", Account, p => p["ids"] = ToJson(list.Select(b => b.AdSearchKeywordsID)));
        }

        public ResultData<List<AdStatusResultDto>> BatchGetKeywordsStatus(List<long> list)
        {
            return Call<List<AdStatusResultDto>>("keyword/status", Account, p => p["ids"] = ToJson(list));
        }

        public List<KeywordsDto> GetKeywordsPrice(IEnumerable<string> keywords, int insid)
        {
            // Returns the price list itself rather than a ResultData, empty when Data is null; the
            // words go as one JSON array.
            return Call<List<KeywordsDto>>("keyword/price", Account, p =>
            {
                p["words"] = ToJson(keywords);
                p["insid"] = insid.ToString();
            }).Data ?? new List<KeywordsDto>();
        }

        public ResultData<List<object>> BatchGetKeywords(List<long> list)
        {
            return Call<List<object>>("keyword/get", Account, p => p["ids"] = ToJson(list));
        }

        public ResultData<KeywordsPkgDto> GetKeywordsPkg(long userId, int pn, int rn)
        {
            // pn and rn are sent as given; this method sets no paging defaults.
            return Call<KeywordsPkgDto>("keyword/packages", AccountOf(userId), p =>
            {
                p["pn"] = pn.ToString();
                p["rn"] = rn.ToString();
            });
        }

        public ResultData<KeywordsByPidRes> GetKeywordsByPid(long userId, long pid, int needTotal, long searchAfter, int rn, int order)
        {
            // All five values go as their integer text, as given.
            return Call<KeywordsByPidRes>("keyword/packageWords", AccountOf(userId), p =>
            {
                p["pid"] = pid.ToString();
                p["need_total"] = needTotal.ToString();
                p["search_after"] = searchAfter.ToString();
                p["rn"] = rn.ToString();
                p["order"] = order.ToString();
            });
        }

        #endregion

        #region 凤舞设计

        public ResultData<ZenmeNiaAddOutput> BatchAddZenmeNia(List<AdZenmeNia> list)
        {
            // Add and update each convert their whole list through their own input type's
            // FromEntitys.
            return Call<ZenmeNiaAddOutput>("zenmenia/add", Account, p => p["list"] = ToJson(ZenmeNiaAddInput.FromEntitys(list)));
        }

        public ResultData<ZenmeNiaUpdateOutput> BatchUpdateZenmeNia(List<AdZenmeNia> list)
        {
            return Call<ZenmeNiaUpdateOutput>("zenmenia/update", Account, p => p["list"] = ToJson(ZenmeNiaUpdateInput.FromEntitys(list)));
        }

        public ResultData BatchDeleteZenmeNia(List<AdZenmeNia> list)
        {
            // Only the AdZenmeNiaID of each item is sent.
            return Call("zenmenia/delete", Account, p => p["ids"] = ToJson(list.Select(b => b.AdZenmeNiaID)));
        }

        public ResultData<List<AdStatusResultDto>> BatchGetZenmeNiaStatus(List<long> list)
        {
            return Call<List<AdStatusResultDto>>("zenmenia/status", Account, p => p["ids"] = ToJson(list));
        }

        #endregion

        #region 标签相关

        public Task<ResultData<List<Tag>>> GetKeywordTagList(Account account)
        {
            // Uses the passed account, not the Account property.
            return Task.Run(() => Call<List<Tag>>("tag/list", account));
        }

        public ResultData<TagBindOutput> BatchBindKeywordTag(bool isUnbind, string input)
        {
            // One method serves both directions: isUnbind picks tag/unbind over tag/bind, and
            // input goes unchanged as data, so the caller builds the payload.
            return Call<TagBindOutput>(isUnbind ? "tag/unbind" : "tag/bind", Account, p => p["data"] = input);
        }

        public ResultData<AdGroupIndustryTags> GetIndustryTagsByUser(long userId)
        {
            // Industry tags are read as the given user's session when one is kept, through
            // AccountOf.
            return Call<AdGroupIndustryTags>("tag/industryByUser", AccountOf(userId));
        }

        public ResultData<List<AllIndustryTagsDto>> GetAllIndustryTags()
        {
            return Call<List<AllIndustryTagsDto>>("tag/industryAll", Account);
        }

        #endregion

        #region 搜索配图

        public Task<object> GetPichouseList(long userId, PicSearchOptionOrder order, PicSearchOptionSource source, int pageNumber, int pageSize, long? width = null, long? height = null, int isband = 0, string tag = null)
        {
            // Uses Task.Run<object> directly because this Call form returns a
            // PichouseListResultData, which then reaches the caller boxed as object.
            return Task.Run<object>(() => Call<PichouseListResultData, object>("picture/list", AccountOf(userId), p =>
            {
                p["order"] = ((int)order).ToString();
                p["source"] = ((int)source).ToString();
                p["pn"] = pageNumber.ToString();
                p["rn"] = pageSize.ToString();
                // width, height and tag are sent only when given, while isband always goes, 0 by
                // default.
                if (width.HasValue)
                {
                    p["width"] = width.Value.ToString();
                }
                if (height.HasValue)
                {
                    p["height"] = height.Value.ToString();
                }
                p["isband"] = isband.ToString();
                if (!string.IsNullOrEmpty(tag))
                {
                    p["tag"] = tag;
                }
            }));
        }

        public Task<ResultData<List<RecommandPicture>>> GetRecommandPicList(long userId, IEnumerable<long> groupIds = null, string query = null)
        {
            return Task.Run(() => Call<List<RecommandPicture>>("picture/recommend", AccountOf(userId), p =>
            {
                // A null groupIds becomes an empty JSON array, and query is added only when not
                // empty.
                p["group_ids"] = ToJson(groupIds ?? Enumerable.Empty<long>());
                if (!string.IsNullOrEmpty(query))
                {
                    p["query"] = query;
                }
            }));
        }

        public Task<ResultData<SuggestTagsResultDto>> GetSuggestTags(long userId, long groupId, int pageNumber, int pageSize)
        {
            return Task.Run(() => Call<SuggestTagsResultDto>("picture/suggestTags", AccountOf(userId), p =>
            {
                p["group_id"] = groupId.ToString();
                p["pn"] = pageNumber.ToString();
                p["rn"] = pageSize.ToString();
            }));
        }

        public Task<object> AddToPichouse(long userId, PicSearchOptionSource source, IEnumerable<IAdPictureUploadModel> data)
        {
            return Untyped(() => Call("picture/add", AccountOf(userId), p =>
            {
                // The source goes as its integer enum value, and the upload models are serialized
                // as given.
                p["source"] = ((int)source).ToString();
                p["list"] = ToJson(data);
            }));
        }

        public Task<object> UpdatePicTags(long userId, long picId, IEnumerable<string> tags)
        {
            return Untyped(() => Call("picture/updateTags", AccountOf(userId), p =>
            {
                p["picid"] = picId.ToString();
                // A null tags collection is sent as an empty JSON array.
                p["tags"] = ToJson(tags ?? Enumerable.Empty<string>());
            }));
        }

        #endregion

        #region 公共接口

        public Task<object> UploadPicToPicasso(byte[] picture, bool isUseOrign)
        {
            // The picture bytes go as a multipart file field named file, with file name picture,
            // and use_origin is 1 or 0.
            return Untyped(() => Call<ResultData, object>("upload/picture", Account, p => p["use_origin"] = isUseOrign ? "1" : "0",
                addFiles: r => r.AddFile("file", picture, "picture")));
        }

        public Task<object> UploadVideo(byte[] video)
        {
            // Same upload shape as the picture upload, with no other parameters.
            return Untyped(() => Call<ResultData, object>("upload/video", Account, addFiles: r => r.AddFile("file", video, "video")));
        }

        public Task<object> Upload(string path)
        {
            // The file is read into memory only when the request is built inside the task, not
            // when Upload is called, and the field carries the path's file name.
            return Untyped(() => Call<ResultData, object>("upload/file", Account, addFiles: r => r.AddFile("file", File.ReadAllBytes(path), Path.GetFileName(path))));
        }

        #endregion
    }
}
