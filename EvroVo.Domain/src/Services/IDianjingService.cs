using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Models.Dto.Advert;
using EvroVo.Domain.Models.Dto.Keywords;

namespace EvroVo.Domain.Services {
    /// <summary>
    /// 点金服务接口类
    /// </summary>
    public interface IDianjingService {
        /// <summary>
        /// Current account, used by calls that take no Account parameter.
        /// </summary>
        Account Account { get; set; }

        /// <summary>
        /// 根据账号获取城市列表
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task<ResultData> GetRegionList(Account account);

        /// <summary>
        /// 获取加密盐
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task<object> GetSaltCode(Account account);

        /// <summary>
        /// 获取账户详情
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task<object> GetAccountDetail(Account account);

        /// <summary>
        /// 获取账户概述
        /// </summary>
        /// <param name="account"></param>
        /// <param name="materiel">是否获取物料数</param>
        /// <returns></returns>
        [Obsolete]
        Task<object> GetAccountGeneralInfo(Account account, bool materiel = true);

        /// <summary>
        /// 登录客户账号 返回用户账号对象结果
        /// </summary>
        /// <param name="username"></param>
        /// <param name="md5Password"></param>
        /// <returns></returns>
        Task<CustomerLoginResultData> LoginCustomer(string username, string md5Password);

        /// <summary>
        /// 获取e号信息
        /// </summary>
        /// <param name="accessUid"></param>
        /// <param name="crmRoleId"></param>
        /// <returns></returns>
        Task<object> getEinfo(string accessUid, string crmRoleId = null);

        /// <summary>
        /// 获取计划列表
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<object> GetPlanList(long userId);

        #region 账户物料
        /// <summary>
        /// 添加账户下载任务
        /// </summary>
        /// <param name="downloadType">下载类型</param>
        /// <param name="downUnpopuloarWords">边缘词</param>
        /// <param name="planList">计划id 空是全部，传了为指定</param>
        /// <returns></returns>
        object AddDownTask(Account authUser, MaterialDownloadType downloadType, int downUnpopuloarWords, IEnumerable<long> planList);
        /// <summary>
        /// 获取任务
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        object GetDownTask(Account authUser, long taskId);
        #endregion

        #region 消费报告
        /// <summary>
        /// 获取账户消费
        /// </summary>
        /// <param name="account"></param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="isGroupByDay">是否按天分组</param>
        /// <param name="deviceType">设备类型</param>
        /// <returns></returns>
        Task<object> GetAccountConsum(Account account, DateTime startDate, DateTime endDate, bool isGroupByDay = true, int deviceType = 0);

        /// <summary>
        /// 获取计划消费报告
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="planIds">计划id集合</param>
        /// <param name="source">设备类型</param>
        /// <param name="isGroupByDay">是否按天分组</param>
        /// <returns></returns>
        Task<object> GetPlanConsumeReport(long userId, DateTime startDate, DateTime endDate, IEnumerable<long> planIds, ReportDeviceType source, bool isGroupByDay = false);

        /// <summary>
        /// 获取推广组消费报告
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="groupIds">推广组id集合</param>
        /// <param name="source">设备类型</param>
        /// <param name="isGroupByDay">是否按天分组</param>
        /// <returns></returns>
        Task<object> GetGroupConsumeReport(long userId, DateTime startDate, DateTime endDate, IEnumerable<long> groupIds, ReportDeviceType source, bool isGroupByDay = false);

        /// <summary>
        /// 获取创意消费报告
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="ideaIds">创意id集合</param>
        /// <param name="source">设备类型</param>
        /// <param name="isGroupByDay">是否按天分组</param>
        /// <returns></returns>
        Task<object> GetIdeaConsumeReport(long userId, DateTime startDate, DateTime endDate, IEnumerable<long> ideaIds, ReportDeviceType source, bool isGroupByDay = false);

        /// <summary>
        /// 获取关键词消费报告
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="keywordsIds">关键词id集合</param>
        /// <param name="source">设备类型</param>
        /// <param name="isGroupByDay">是否按天分组</param>
        /// <returns></returns>
        Task<object> GetKeyWordsConsumeReport(long userId, DateTime startDate, DateTime endDate, IEnumerable<long> keywordsIds, ReportDeviceType source, bool isGroupByDay = false);
        #endregion

        #region 客户端
        /// <summary>
        /// 检查客户端版本
        /// </summary>
        /// <returns></returns>
        Task<object> CheckClientVersion();

        /// <summary>
        /// 获取公告列表
        /// </summary>
        /// <returns></returns>
        Task<object> GetNoticeList();
        #endregion

        #region 创意、图片管理
        /// <summary>
        /// 获取创意推荐
        /// </summary>
        /// <param name="query">关键词</param>
        /// <param name="industry">行业id</param>
        /// <param name="groupIds">推广组id</param>
        /// <returns></returns>
        Task<AdvertRecommandResultData> GetRecommendCreative(CreativeRecommendType recType, string query, int? industry, IEnumerable<long> groupIds);

        /// <summary>
        /// 获取行业数据
        /// </summary>
        /// <returns></returns>
        Task<ResultData<List<Industry>>> GetCreativeIndustry();

        /// <summary>
        /// 批量添加创意
        /// </summary>
        /// <param name="list">创意添加对象</param>
        /// <returns></returns>
        ResultData<AdvertAddResultDto> BatchAddAdvert(List<AdAdvert> list);

        /// <summary>
        /// 修改创意
        /// </summary>
        /// <param name="list">创意修改对象</param>
        /// <returns></returns>
        ResultData<AdvertUpdateResultDto> BatchUpdateAdvert(List<AdAdvert> list);

        /// <summary>
        /// 批量删除创意
        /// </summary>
        /// <param name="list">创意删除对象</param>
        /// <returns></returns>
        ResultData BatchDeleteAdvert(List<AdAdvert> list);

        /// <summary>
        /// 批量获取创意的状态
        /// </summary>
        /// <param name="list">创意Id列表</param>
        /// <returns></returns>
        ResultData<List<AdStatusResultDto>> BatchGetAdvertStatus(List<long> list);
        #endregion

        #region 排名查询

        /// <summary>
        /// 获取排名
        /// </summary>
        /// <param name="areaID">城市区县ID</param>
        /// <param name="areaFID">城市地级市ID</param>
        /// <returns></returns>
        ResultData<List<RankingDto>> GetRanking(long areaID, long areaFID);

        /// <summary>
        /// 批量添加排名
        /// </summary>
        /// <param name="list">排名添加对象</param>
        /// <returns></returns>
        ResultData BatchAddRanking(List<RankingModel> list);

        /// <summary>
        /// 批量删除排名
        /// </summary>
        /// <param name="list">排名删除对象</param>
        /// <returns></returns>
        ResultData BatchDeleteRanking(List<RankingModel> list);

        /// <summary>
        /// 获取推荐
        /// </summary>
        /// <returns></returns>
        List<RecommendDto> GetRecommend();

        /// <summary>
        /// 批量下载
        /// </summary>
        /// <param name="planIDs">计划id集合</param>
        /// <param name="groupIDs">推广组id集合</param>
        /// <param name="wordIDs">关键词id集合</param>
        /// <returns></returns>
        ResultData<BatchDownloadOutput> BatchDownload(List<long> planIDs, List<long> groupIDs, List<long> wordIDs);

        /// <summary>
        /// 批量保存PV
        /// </summary>
        /// <param name="list"></param>
        /// <param name="timeout">超时时间</param>
        /// <returns></returns>
        ResultData BatchSavePV(IEnumerable<PVModel> list, int? timeout = null);
        #endregion

        #region 设置账户附属信息
        /// <summary>
        /// 更新账户IP排除信息
        /// </summary>
        /// <param name="exlucdeIps"></param>
        /// <returns></returns>
        Task<ResultData> UpdateExludeIP(string exlucdeIps);

        /// <summary>
        /// 更新账户预算
        /// </summary>
        /// <param name="budget">预算数</param>
        /// <returns></returns>
        Task<ResultData> UpdateBudget(decimal budget);
        #endregion

        #region 推广计划
        /// <summary>
        /// 添加计划
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        ResultData AddPlan(AdPlan entity);

        #endregion

        #region 批量操作

        /// <summary>
        /// 批量增量更新计划
        /// </summary>
        /// <param name="list">计划更新对象</param>
        /// <returns></returns>
        ResultData<BatchUpdateResultDto> BatchUpdatePlan(List<AdPlan> list);

        /// <summary>
        /// 批量删除计划
        /// </summary>
        /// <param name="list">计划删除对象</param>
        /// <returns></returns>
        ResultData BatchDeletePlan(List<AdPlan> list);

        /// <summary>
        /// 批量获取计划状态
        /// </summary>
        /// <param name="list">计划Id列表</param>
        /// <returns></returns>
        ResultData<List<AdStatusResultDto>> BatchGetPlanStatus(List<long> list);
        #endregion

        #region 推广组
        /// <summary>
        /// 批量添加推广组
        /// </summary>
        /// <param name="list">推广组添加对象</param>
        /// <returns></returns>
        ResultData<AdGroupAddResultDto> BatchAddGroup(List<AdGroup> list);

        /// <summary>
        /// 批量增量更新推广组
        /// </summary>
        /// <param name="list">推广组更新对象</param>
        /// <returns></returns>
        ResultData<BatchUpdateResultDto> BatchUpdateGroup(List<AdGroup> list);

        /// <summary>
        /// 获取填充的错误码数据
        /// </summary>
        /// <returns></returns>
        ResultData<GetErrorCodeDto> GetErrorCodeList();
        /// <summary>
        /// 批量删除推广组
        /// </summary>
        /// <param name="list">推广组删除对象</param>
        /// <returns></returns>
        ResultData BatchDeleteGroup(List<AdGroup> list);

        /// <summary>
        /// 批量获取组的状态
        /// </summary>
        /// <param name="list">推广组Id列表</param>
        /// <returns></returns>
        ResultData<List<AdStatusResultDto>> BatchGetGroupStatus(IList<long> list);

        /// <summary>
        /// 批量添加图片到组
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        ResultData<PicGroupOutput> BatchBindPicGroup(IEnumerable<PicGroupInput> list);

        /// <summary>
        /// 批量解绑图片
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        ResultData BatchUnbindPicGroup(IEnumerable<UnbindPicGroupInput> list);

        /// <summary>
        /// 批量查询配图
        /// </summary>
        /// <param name="list">组id集合</param> 
        /// <returns></returns>
        ResultData<List<GetGroupPicOutput>> BatchGetGroupPic(List<long> list);

        #endregion

        #region 关键词
        /// <summary>
        /// Takes no account or group parameters.
        /// </summary>
        ResultData<KeyWordByOneKeyRes> GetKeywordsByOneKey();
        /// <summary>
        /// 推荐关键词
        /// </summary>
        /// <param name="query">关键词</param>
        /// <param name="groupId">推广组id</param>
        /// <param name="province">省地域集合</param>
        /// <param name="city">市地域集合</param>
        /// <param name="style">关键词样式</param>
        /// <param name="industryTags">行业标签</param>
        /// <returns></returns>
        ResultData<KeywordRecommendRes> GetRecommendKeywords(string query, long? groupId, List<long> province, List<long> city, int style, string industryTags);

        /// <summary>
        /// 批量添加关键词
        /// </summary>
        /// <param name="list">关键词添加对象</param>
        /// <returns></returns>
        ResultData<KeywordsAddResultDto> BatchAddKeywords(List<AdSearchKeywords> list);
        /// <summary>
        /// 批量修改关键词
        /// </summary>
        /// <param name="list">关键词修改对象</param>
        /// <returns></returns>
        ResultData<KeywordsUpdateResultDto> BatchUpdateKeywords(List<AdSearchKeywords> list);
        /// <summary>
        /// 批量删除关键词
        /// </summary>
        /// <param name="list">关键词删除对象</param>
        /// <returns></returns>
        ResultData BatchDeleteKeywords(List<AdSearchKeywords> list);
        /// <summary>
        /// 批量获取关键词的状态
        /// </summary>
        /// <param name="list">关键词状态Id</param>
        /// <returns></returns>
        ResultData<List<AdStatusResultDto>> BatchGetKeywordsStatus(List<long> list);

        /// <summary>
        /// 查出某些关键词的出价（ 当出价低于建议行情出价时，效果差；当不落在行情范围内时，影响看词的准确性）
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="insid"></param>
        /// <returns></returns>
        List<KeywordsDto> GetKeywordsPrice(IEnumerable<string> keywords, int insid);

        /// <summary>
        /// 批量获取单个关键词信息
        /// </summary>
        /// <param name="list">组id集合</param>
        /// <returns></returns>
        ResultData<List<Object>> BatchGetKeywords(List<long> list);

        /// <summary>
        /// 获取关键词包
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="pn">起始页码</param>
        /// <param name="rn">总页数</param>
        /// <returns></returns>
        ResultData<KeywordsPkgDto> GetKeywordsPkg(long userId, int pn, int rn);
        /// <summary>
        /// 查询关键词包下的关键词
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="pid">查询的关键词包ID，为0则查询类目下的关键词</param>
        /// <param name="needTotal">是否需要返回总数</param>
        /// <param name="searchAfter">分页长度</param>
        /// <param name="rn">rn  与有无关键词包相关，如果没有则查询并不是分页，而是直接查询类目下的关键词列表，但是因为后端的限制最大返回100，有关键词包时分页长度最大为200，rn没有下限但是查询关键词包时建议为20或相关倍数
        /// </param>
        /// <param name="order"></param>
        /// <returns></returns>
        ResultData<KeywordsByPidRes> GetKeywordsByPid(long userId, long pid, int needTotal, long searchAfter, int rn, int order);
        #endregion

        #region 凤舞设计

        /// <summary>
        /// 批量添加凤舞设计
        /// </summary>
        /// <param name="list">凤舞设计添加对象</param>
        /// <returns></returns>
        ResultData<ZenmeNiaAddOutput> BatchAddZenmeNia(List<AdZenmeNia> list);

        /// <summary>
        /// 批量增量更新凤舞设计
        /// </summary>
        /// <param name="list">凤舞设计更新对象</param>
        /// <returns></returns>
        ResultData<ZenmeNiaUpdateOutput> BatchUpdateZenmeNia(List<AdZenmeNia> list);

        /// <summary>
        /// 批量删除凤舞设计
        /// </summary>
        /// <param name="list">凤舞设计删除对象</param>
        /// <returns></returns>
        ResultData BatchDeleteZenmeNia(List<AdZenmeNia> list);
        #region 状态控制
        /// <summary>
        /// 批量获取凤舞设计的状态
        /// </summary>
        /// <param name="list">凤舞Id列表</param>
        /// <returns></returns>
        ResultData<List<AdStatusResultDto>> BatchGetZenmeNiaStatus(List<long> list);
        #endregion

        #endregion

        #region 标签相关

        /// <summary>
        /// 获取标签
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        Task<ResultData<List<Tag>>> GetKeywordTagList(Account account);

        /// <summary>
        /// 批量设置标签
        /// </summary>
        /// <param name="input"></param>
        /// <param name="isUnbind"></param>
        /// <returns></returns>
        ResultData<TagBindOutput> BatchBindKeywordTag(bool isUnbind, string input);

        /// <summary>
        /// 获取行业标签库
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>        
        ResultData<AdGroupIndustryTags> GetIndustryTagsByUser(long userId);

        /// <summary>
        /// 获取所有行业账户标签
        /// </summary>
        /// <returns></returns>
        ResultData<List<Domain.Models.Dto.Keywords.AllIndustryTagsDto>> GetAllIndustryTags();

        #endregion
        #region 搜索配图
        /// <summary>
        /// 获取配图列表
        /// </summary>
        /// <param name="userId">账户id</param>
        /// <param name="order">排序</param>
        /// <param name="source">来源</param>
        /// <param name="pageNumber">页码</param>
        /// <param name="pageSize">页数</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="tag">标签</param>
        /// <returns></returns>
        Task<object> GetPichouseList(long userId, PicSearchOptionOrder order, PicSearchOptionSource source, int pageNumber, int pageSize, long? width = null, long? height = null, int isband = 0, string tag = null);

        /// <summary>
        /// 获取推荐配图
        /// </summary>
        /// <returns></returns>
        Task<ResultData<List<RecommandPicture>>> GetRecommandPicList(long userId, IEnumerable<long> groupIds = null, string query = null);

        /// <summary>
        /// 建议标签
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="groupId"></param>
        /// <param name="pageNumber">行业类目ID</param>
        /// <param name="pageSize">类型，0到搜索页面，1到详情页</param>
        /// <returns></returns>
        Task<ResultData<SuggestTagsResultDto>> GetSuggestTags(long userId, long groupId, int pageNumber, int pageSize);

        /// <summary>
        /// 添加到配图
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="source"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        Task<object> AddToPichouse(long userId, PicSearchOptionSource source, IEnumerable<IAdPictureUploadModel> data);

        /// <summary>
        /// 更新配图标签
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="picId"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        Task<object> UpdatePicTags(long userId, long picId, IEnumerable<string> tags);
        #endregion

        #region 公共接口
        /// <summary>
        /// 上传图片到图片系统
        /// </summary>
        /// <param name="picture"></param>
        /// <param name="isUseOrign">是否使用原图大小</param>
        /// <returns></returns>
        Task<object> UploadPicToPicasso(byte[] picture, bool isUseOrign);

        /// <summary>
        /// 上传视频到图片系统
        /// </summary>
        /// <param name="video"></param>
        /// <returns></returns>
        Task<object> UploadVideo(byte[] video);

        /// <summary>
        /// 上传到AHAS
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        Task<object> Upload(string path);
        #endregion
    }
}
