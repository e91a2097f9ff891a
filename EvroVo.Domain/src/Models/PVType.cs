/*
 * Declares PVType, a flat set of explicitly numbered codes, each paired with a text name through
 * System.ComponentModel's DescriptionAttribute. The numbers fall into blocks by leading digits.
 * 1xxxx holds general and filter codes and 2xxxx holds account-wide actions. 30000, 40000, 50000
 * and 60000 hold the plan, group, keywords and advert screens. 7xxxx to 11xxxx hold report,
 * keyword tool, ZenmeNia material and recommendation actions. Every member has an explicit value,
 * so declaration order carries no meaning and a new member can go anywhere without shifting
 * existing numbers; the Description text is a second identity that often differs from the member
 * name.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// The underlying type is the default int, and the largest value, 110009, fits easily. No
    /// member is 0, so default(PVType) or an unassigned field holds a value that Enum.IsDefined
    /// rejects and ToString prints as "0". Enum.GetValues returns members sorted by value, so the
    /// three filters declared last come back between 10125 and 10150.
    /// </summary>
    public enum PVType
    {
        /// <summary>
        /// 0.软件通用.
        /// </summary>

        #region 0.软件通用

        [Description("Install")] Install = 10000,
        [Description("Uninstall")] Uninstall = 10001,
        [Description("Upgrade")] Upgrade = 10002,
        [Description("Download")] Download = 10003,
        /// <summary>
        /// The member name Start and the Description "StartUp" differ, so any lookup from the
        /// Description text back to a value has to use "StartUp", not the member name.
        /// </summary>
        [Description("StartUp")] Start = 10004,
        [Description("Exception")] Exception = 10005,
        /// <summary>
        /// The sequence jumps from 10005 to 10007; casting 10006 to PVType gives a value with no
        /// name.
        /// </summary>
        [Description("PicUpload")] PicUpload = 10007,
        [Description("MaterialDownload")] MaterialDownload = 10008,
        [Description("SearchOverviewTab")] SearchOverviewTab = 10009,
        /// <summary>
        /// OpenWebSite's Description text is longer than its member name, so parsing by member name
        /// and matching by Description text need different strings.
        /// </summary>
        [Description("OpenDianjingWebSite")] OpenWebSite = 10010,
        [Description("OpenSysSetting")] OpenSysSetting = 10011,

        #endregion 0.软件通用

        #region 1.10101-10150 过滤器相关统计

        /// <summary>
        /// The filter block opens with insert, edit and delete at 10101 to 10103; the Description
        /// says "Edit" where the member name says Update.
        /// </summary>
        [Description("Filter_Insert")] InsertFilter = 10101,
        [Description("Filter_Edit")] UpdateFilter = 10102,
        [Description("Filter_Delete")] DeleteFilter = 10103,
        /// <summary>
        /// The three price filters use the order Left3, Left, Min, which the keywords block repeats
        /// at 50010 to 50012 and 50109 to 50111.
        /// </summary>
        [Description("Filter_LessLeft3Price")] LessLeft3PriceFilter = 10111,
        [Description("Filter_LessLeftPrice")] LessLeftPriceFilter = 10112,
        [Description("Filter_LessMinPrice")] LessMinPriceFilter = 10113,
        /// <summary>
        /// 10120 to 10125 run unbroken, and 10126 to 10128 are taken by the members declared at the
        /// end of the enum, so the next free number here is 10129.
        /// </summary>
        [Description("Filter_DuplicateKewords")] DuplicateKewordsFilter = 10120,
        [Description("Filter_DuplicateAdvert")] DuplicateAdvertFilter = 10121,
        [Description("Filter_NotWildcardAdvert")] NotWildcardAdvertFilter = 10122,
        [Description("Filter_NotKeywordsGroup")] NotKeywordsGroupFilter = 10123,
        [Description("Filter_NotAdvertGroup")] NotAdvertGroupFilter = 10124,
        [Description("Filter_NotEffectiveAdvertGroup")] NotEffectiveAdvertGroupFilter = 10125,
        /// <summary>
        /// HasErrorsFilter sits at 10150, the top of the filter range named in the region, so new
        /// filters fit between 10129 and 10149 and stay below it.
        /// </summary>
        [Description("Filter_HasErrors")] HasErrorsFilter = 10150,

        #endregion 1.10101-10150 过滤器相关统计

        #region 2.20000-20097.账户行为和数据统计

        [Description("AccountLogin")] AccountLogin = 20000,
        [Description("CrmLogin")] CrmLogin = 20001,
        [Description("AdminLogin")] AdminLogin = 20002,
        /// <summary>
        /// The download codes sit at 20010 to 20012, separate from the per-level upload, restore
        /// and import rows in the 20030s to 20050s.
        /// </summary>
        [Description("AllPlanDownload")] AllPlanDownload = 20010,
        [Description("PartPlanDownload")] PartPlanDownload = 20011,
        [Description("StatusDownload")] StatusDownload = 20012,
        /// <summary>
        /// Upload is 20018 with the Description "Material_Upload", unlike the per-level upload
        /// codes at 20031 to 20036, whose texts start with "Upload_".
        /// </summary>
        [Description("Material_Upload")] Upload = 20018,
        [Description("AccountUploadBudget")] AccountUploadBudget = 20020,
        [Description("AccountUploadExcludeIps")] AccountUploadExcludeIps = 20021,
        [Description("AccountTab")] AccountTab = 20025,
        /// <summary>
        /// AccountData's Description is "FreshAccountData" and DataReport's is "ViewDataReport", so
        /// neither text can be built from its member name.
        /// </summary>
        [Description("FreshAccountData")] AccountData = 20026,
        [Description("ViewDataReport")] DataReport = 20027,

        /// <summary>
        /// 上传、还原、导入统计.
        /// </summary>
        [Description("Upload_Account")] UploadAccount = 20031,
        /// <summary>
        /// Codes in the 20030s, 20040s and 20050s run in the same level order within each ten:
        /// account, plan, group, keywords, advert, ZenmeNia. For example, 20034 is the upload of
        /// keywords and 20054 is the import of keywords.
        /// </summary>
        [Description("Upload_Plan")] UploadPlan = 20032,
        [Description("Upload_Group")] UploadGroup = 20033,
        [Description("Upload_Keywords")] UploadKeywords = 20034,
        [Description("Upload_Advert")] UploadAdvert = 20035,
        [Description("Upload_ZenmeNia")] UploadZenmeNia = 20036,
        /// <summary>
        /// Each restore code is the matching upload code plus 10, for example RestoreGroup 20043 =
        /// UploadGroup 20033 + 10; import codes add 20 instead.
        /// </summary>
        [Description("Restore_Account")] RestoreAccount = 20041,
        [Description("Restore_Plan")] RestorePlan = 20042,
        [Description("Restore_Group")] RestoreGroup = 20043,
        [Description("Restore_Keywords")] RestoreKeywords = 20044,
        [Description("Restore_Advert")] RestoreAdvert = 20045,
        [Description("Restore_ZenmeNia")] RestoreZenmeNia = 20046,
        [Description("Import_Account")] ImportAccount = 20051,
        [Description("Import_Plan")] ImportPlan = 20052,
        [Description("Import_Group")] ImportGroup = 20053,
        [Description("Import_Keywords")] ImportKeywords = 20054,
        [Description("Import_Advert")] ImportAdvert = 20055,
        [Description("Import_ZenmeNia")] ImportZenmeNia = 20056,
        /// <summary>
        /// ImportBaidu at 20057 extends only the import row past ZenmeNia; 20037 and 20047 have no
        /// members.
        /// </summary>
        [Description("Import_Baidu")] ImportBaidu = 20057,
        /// <summary>
        /// The batch text row starts with plan at 20061 and has no account slot, so each level sits
        /// one lower than in the upload row: keywords is 20063 here against 20034 there.
        /// </summary>
        [Description("BatchText_Plan")] BatchTextPlan = 20061,
        [Description("BatchText_Group")] BatchTextGroup = 20062,
        [Description("BatchText_Keywords")] BatchTextKeywords = 20063,
        [Description("BatchText_Advert")] BatchTextAdvert = 20064,
        [Description("BatchText_ZenmeNia")] BatchTextZenmeNia = 20065,
        /// <summary>
        /// BatchPictureEdit takes 20066, the slot after ZenmeNia in the batch row.
        /// </summary>
        [Description("BatchPicture_Edit")] BatchPictureEdit = 20066,
        [Description("Add_Keywords")] AddKeywords = 20071,
        [Description("Add_Advert")] AddAdvert = 20072,
        [Description("PreviewZenmeNia")] PreviewZenmeNia = 20073,

        /// <summary>
        /// DataGrid统计调整.
        /// </summary>
        [Description("DataGridFilter_Plan")] FilterPlan = 20081,
        /// <summary>
        /// The grid filter row 20081 to 20084 covers plan, group and keywords, then update time in
        /// the fourth slot, where the other rows have advert.
        /// </summary>
        [Description("DataGridFilter_Group")] FilterGroup = 20082,
        [Description("DataGridFilter_Keywords")] FilterKeywords = 20083,
        [Description("DataGridFilter_UpdateTime")] FilterUpdateTime = 20084,
        /// <summary>
        /// The column define row keeps the plan, group, keywords, advert, ZenmeNia order but starts
        /// plan at 1, like the batch row: DefineKeywords is 20093 against UploadKeywords 20034.
        /// 20096 adds a wildcard column beyond that order.
        /// </summary>
        [Description("DataGridColumnDefine_Plan")] DefinePlan = 20091,
        [Description("DataGridColumnDefine_Group")] DefineGroup = 20092,
        [Description("DataGridColumnDefine_Keywords")] DefineKeywords = 20093,
        [Description("DataGridColumnDefine_Advert")] DefineAdvert = 20094,
        [Description("DataGridColumnDefine_ZenmeNia")] DefineZenmeNia = 20095,
        [Description("DataGridColumnDefine_IsWildcard")] DefineIsWildcard = 20096,
        /// <summary>
        /// SwitchUser at 20097 is the highest number in the 2xxxx block and matches the upper bound
        /// in the region label.
        /// </summary>
        [Description("SwitchUser")] SwitchUser = 20097,

        #endregion 2.20000-20097.账户行为和数据统计

        #region 30000-60000.渠道账户

        #region 30000.计划

        /// <summary>
        /// 上传.
        /// </summary>
        [Description("Plan_Tab")] PlanTab = 30000,
        /// <summary>
        /// The four level blocks share offsets from their base: +0 tab and +1, +2, +3 for upload
        /// insert, update and delete. For example, GroupUploadDelete is 40000 + 3 = 40003, and
        /// AdvertUploadDelete is 60003.
        /// </summary>
        [Description("Plan_UploadInsert")] PlanUploadInsert = 30001,
        [Description("Plan_UploadUpdate")] PlanUploadUpdate = 30002,
        [Description("Plan_UploadDelete")] PlanUploadDelete = 30003,

        /// <summary>
        /// 数据查询.
        /// </summary>
        [Description("Plan_LocalOptFilter")] PlanLocalOptFilter = 30100,
        /// <summary>
        /// Query filters start at base + 100 with LocalOptFilter, but what follows differs per
        /// level. StatusFilter is 30102, 40103, 50104 and 60110, so code that maps a filter between
        /// levels must go member by member rather than add 10000.
        /// </summary>
        [Description("Plan_TitleFilter")] PlanTitleFilter = 30101,
        [Description("Plan_StatusFilter")] PlanStatusFilter = 30102,
        [Description("Plan_EnablePauseFilter")] PlanEnablePauseFilter = 30103,
        [Description("Plan_BudgetFilter")] PlanBudgetFilter = 30104,
        [Description("Plan_DeviceFilter")] PlanDeviceFilter = 30105,
        [Description("Plan_PreciseFilter")] PlanPreciseFilter = 30106,
        [Description("Plan_BiYiFilter")] PlanBiYiFilter = 30107,
        [Description("Plan_ZenmeNiaFilter")] PlanZenmeNiaFilter = 30108,
        [Description("Plan_MPercentFilter")] PlanMPercentFilter = 30109,
        [Description("Plan_UpdateTimeFilter")] PlanUpdateTimeFilter = 30110,
        [Description("Plan_TextFilter")] PlanTextFilter = 30111,

        /// <summary>
        /// 效果报告.
        /// </summary>
        [Description("Plan_ReportFilter")] PlanReportFilter = 30140,
        /// <summary>
        /// Report filter and report export sit at base + 140 and base + 141 in every level block.
        /// </summary>
        [Description("Plan_ReportExport")] PlanReportExport = 30141,

        /// <summary>
        /// ---指标筛选.
        /// </summary>
        [Description("Plan_ViewsFilter")] PlanViewsFilter = 30150,
        /// <summary>
        /// The metric filters run from base + 150 to base + 154 in the same order (Views, Clicks,
        /// Ctr, CPC, TotalCost) at every level. These offsets can be computed: KeywordsCtrFilter is
        /// 50000 + 152 and AdvertCtrFilter is 60000 + 152.
        /// </summary>
        [Description("Plan_ClicksFilter")] PlanClicksFilter = 30151,
        [Description("Plan_CtrFilter")] PlanCtrFilter = 30152,
        [Description("Plan_CPCFilter")] PlanCPCFilter = 30153,
        [Description("Plan_TotalCostFilter")] PlanTotalCostFilter = 30154,

        #endregion 30000.计划

        #region 40000.单元

        /// <summary>
        /// 上传.
        /// </summary>
        [Description("Group_Tab")] GroupTab = 40000,
        [Description("Group_UploadInsert")] GroupUploadInsert = 40001,
        [Description("Group_UploadUpdate")] GroupUploadUpdate = 40002,
        [Description("Group_UploadDelete")] GroupUploadDelete = 40003,
        /// <summary>
        /// GroupUploadPicUpdate is 40005 and 40004 has no member; no other level block has a
        /// picture update code.
        /// </summary>
        [Description("Group_UploadPicUpdate")] GroupUploadPicUpdate = 40005,

        /// <summary>
        /// 数据查询.
        /// </summary>
        [Description("Group_LocalOptFilter")] GroupLocalOptFilter = 40100,
        [Description("Group_TitleFilter")] GroupTitleFilter = 40101,
        /// <summary>
        /// GroupPlanTitleFilter takes 40102, which shifts the group block's status filter one
        /// higher than the plan block's.
        /// </summary>
        [Description("Group_PlanTitleFilter")] GroupPlanTitleFilter = 40102,
        [Description("Group_StatusFilter")] GroupStatusFilter = 40103,
        [Description("Group_EnablePauseFilter")] GroupEnablePauseFilter = 40104,
        [Description("Group_PriceFilter")] GroupPriceFilter = 40105,
        [Description("Group_DeviceFilter")] GroupDeviceFilter = 40106,
        [Description("Group_UpdateTimeFilter")] GroupUpdateTimeFilter = 40107,
        [Description("Group_TextFilter")] GroupTextFilter = 40108,

        /// <summary>
        /// 效果报告.
        /// </summary>
        [Description("Group_ReportFilter")] GroupReportFilter = 40140,
        [Description("Group_ReportExport")] GroupReportExport = 40141,

        /// <summary>
        /// --指标筛选.
        /// </summary>
        [Description("Group_ViewsFilter")] GroupViewsFilter = 40150,
        [Description("Group_ClicksFilter")] GroupClicksFilter = 40151,
        [Description("Group_CtrFilter")] GroupCtrFilter = 40152,
        [Description("Group_CPCFilter")] GroupCPCFilter = 40153,
        [Description("Group_TotalCostFilter")] GroupTotalCostFilter = 40154,

        #endregion 40000.单元

        #region 50000.关键词

        /// <summary>
        /// 上传.
        /// </summary>
        [Description("Keywords_Tab")] KeywordsTab = 50000,
        [Description("Keywords_UploadInsert")] KeywordsUploadInsert = 50001,
        [Description("Keywords_UploadUpdate")] KeywordsUploadUpdate = 50002,
        [Description("Keywords_UploadDelete")] KeywordsUploadDelete = 50003,
        /// <summary>
        /// Keywords extends its upload range with 50004 and 50005; the member
        /// KeywordUploadTagUpdate has no "s" after Keyword, while its Description starts
        /// "Keywords_".
        /// </summary>
        [Description("Keywords_GetPrice")] KeywordsGetPrice = 50004,
        [Description("Keywords_UploadTagUpdate")] KeywordUploadTagUpdate = 50005,
        /// <summary>
        /// The next six codes put views for Left3, Left and Min at +10 to +12 and accepts at +13 to
        /// +15 in the same order. Each Accept code is therefore its Views code plus 3, for example
        /// KeywordsLeftPriceAccept 50014 = 50011 + 3.
        /// </summary>
        [Description("Keywords_Left3PriceViews")] KeywordsLeft3PriceViews = 50010,
        [Description("Keywords_LeftPriceViews")] KeywordsLeftPriceViews = 50011,
        [Description("Keywords_MinPriceViews")] KeywordsMinPriceViews = 50012,
        [Description("Keywords_Left3PriceAccept")] KeywordsLeft3PriceAccept = 50013,
        [Description("Keywords_LeftPriceAccept")] KeywordsLeftPriceAccept = 50014,
        [Description("Keywords_MinPriceAccept")] KeywordsMinPriceAccept = 50015,
        /// <summary>
        /// KeywordsTagEdit at 50016 follows the accept codes and is separate from the upload-side
        /// tag code at 50005.
        /// </summary>
        [Description("Keywords_TagEdit")] KeywordsTagEdit = 50016,

        /// <summary>
        /// 数据查询.
        /// </summary>
        [Description("Keywords_LocalOptFilter")] KeywordsLocalOptFilter = 50100,
        /// <summary>
        /// At base + 101, KeywordsFilter has the Description "Keywords_Filter", while the plan and
        /// group blocks put a TitleFilter in that slot.
        /// </summary>
        [Description("Keywords_Filter")] KeywordsFilter = 50101,
        [Description("Keywords_PlanTitleFilter")] KeywordsPlanTitleFilter = 50102,
        [Description("Keywords_GroupTitleFilter")] KeywordsGroupTitleFilter = 50103,
        [Description("Keywords_StatusFilter")] KeywordsStatusFilter = 50104,
        [Description("Keywords_EnablePauseFilter")] KeywordsEnablePauseFilter = 50105,
        [Description("Keywords_MStatusFilter")] KeywordsMStatusFilter = 50106,
        [Description("Keywords_PriceFilter")] KeywordsPriceFilter = 50107,
        [Description("Keywords_DeviceFilter")] KeywordsDeviceFilter = 50108,
        /// <summary>
        /// These price filters keep the Left3, Left, Min order of 50010 to 50012, eight hundred and
        /// ninety-nine higher each time: 50109 = 50010 + 99.
        /// </summary>
        [Description("Keywords_Left3PriceFilter")] KeywordsLeft3PriceFilter = 50109,
        [Description("Keywords_LeftPriceFilter")] KeywordsLeftPriceFilter = 50110,
        [Description("Keywords_MinPriceFilter")] KeywordsMinPriceFilter = 50111,
        [Description("Keywords_ScoreFilter")] KeywordsScoreFilter = 50112,
        /// <summary>
        /// Each M-prefixed filter directly follows its unprefixed partner: ScoreFilter 50112 and
        /// MScoreFilter 50113, then UrlFilter 50114 and MUrlFilter 50115.
        /// </summary>
        [Description("Keywords_MScoreFilter")] KeywordsMScoreFilter = 50113,
        [Description("Keywords_UrlFilter")] KeywordsUrlFilter = 50114,
        [Description("Keywords_MUrlFilter")] KeywordsMUrlFilter = 50115,
        [Description("Keywords_MatchTypeFilter")] KeywordsMatchTypeFilter = 50116,
        [Description("Keywords_UpdateTimeFilter")] KeywordsUpdateTimeFilter = 50117,
        /// <summary>
        /// TextFilter is the last query filter in every level block, at 30111, 40108, 50118 and
        /// 60115, so the number of query filters differs by level.
        /// </summary>
        [Description("Keywords_TextFilter")] KeywordsTextFilter = 50118,

        /// <summary>
        /// 效果报告.
        /// </summary>
        [Description("Keywords_ReportFilter")] KeywordsReportFilter = 50140,
        [Description("Keywords_ReportExport")] KeywordsReportExport = 50141,

        /// <summary>
        /// --指标筛选.
        /// </summary>
        [Description("Keywords_ViewsFilter")] KeywordsViewsFilter = 50150,
        [Description("Keywords_ClicksFilter")] KeywordsClicksFilter = 50151,
        [Description("Keywords_CtrFilter")] KeywordsCtrFilter = 50152,
        [Description("Keywords_CPCFilter")] KeywordsCPCFilter = 50153,
        [Description("Keywords_TotalCostFilter")] KeywordsTotalCostFilter = 50154,

        #endregion 50000.关键词

        #region 60000.创意

        /// <summary>
        /// 上传.
        /// </summary>
        [Description("Advert_Tab")] AdvertTab = 60000,
        [Description("Advert_UploadInsert")] AdvertUploadInsert = 60001,
        [Description("Advert_UploadUpdate")] AdvertUploadUpdate = 60002,
        [Description("Advert_UploadDelete")] AdvertUploadDelete = 60003,

        /// <summary>
        /// 数据查询.
        /// </summary>
        [Description("Advert_LocalOptFilter")] AdvertLocalOptFilter = 60100,
        /// <summary>
        /// The advert block starts its query filters with Caption at 60101 rather than a title,
        /// then both description fields, then URL filters.
        /// </summary>
        [Description("Advert_CaptionFilter")] AdvertCaptionFilter = 60101,
        [Description("Advert_Description1Filter")] AdvertDescription1Filter = 60102,
        [Description("Advert_Description2Filter")] AdvertDescription2Filter = 60103,
        [Description("Advert_TargetUrlFilter")] AdvertTargetUrlFilter = 60104,
        [Description("Advert_DisplayUrlFilter")] AdvertDisplayUrlFilter = 60105,
        /// <summary>
        /// The M-prefixed URL filters at 60106 and 60107 repeat the target-then-display order of
        /// 60104 and 60105.
        /// </summary>
        [Description("Advert_MTargetUrlFilter")] AdvertMTargetUrlFilter = 60106,
        [Description("Advert_MDisplayUrlFilter")] AdvertMDisplayUrlFilter = 60107,
        [Description("Advert_PlanTitleFilter")] AdvertPlanTitleFilter = 60108,
        [Description("Advert_GroupTitleFilter")] AdvertGroupTitleFilter = 60109,
        /// <summary>
        /// The advert status filter lands at 60110, the highest base + 100 offset for status among
        /// the four levels, because ten text and URL filters precede it.
        /// </summary>
        [Description("Advert_StatusFilter")] AdvertStatusFilter = 60110,
        [Description("Advert_EnablePauseFilter")] AdvertEnablePauseFilter = 60111,
        [Description("Advert_MStatusFilter")] AdvertMStatusFilter = 60112,
        [Description("Advert_DeviceFilter")] AdvertDeviceFilter = 60113,
        [Description("Advert_UpdateTimeFilter")] AdvertUpdateTimeFilter = 60114,
        [Description("Advert_TextFilter")] AdvertTextFilter = 60115,

        /// <summary>
        /// 效果报告.
        /// </summary>
        [Description("Advert_ReportFilter")] AdvertReportFilter = 60140,
        [Description("Advert_ReportExport")] AdvertReportExport = 60141,

        /// <summary>
        /// --指标筛选.
        /// </summary>
        [Description("Advert_ViewsFilter")] AdvertViewsFilter = 60150,
        [Description("Advert_ClicksFilter")] AdvertClicksFilter = 60151,
        [Description("Advert_CtrFilter")] AdvertCtrFilter = 60152,
        [Description("Advert_CPCFilter")] AdvertCPCFilter = 60153,
        [Description("Advert_TotalCostFilter")] AdvertTotalCostFilter = 60154,

        #endregion 60000.创意

        #endregion 30000-60000.渠道账户

        /// <summary>
        /// 4.数据执行效果-数据分析|效果报告.
        /// </summary>

        #region 70000-80000.数据执行效果

        #region 70000-70010.数据分析|效果数据

        [Description("Report_DataRender")] ReportDataRender = 70000,
        /// <summary>
        /// The render codes run 70000 to 70002, and the tab codes start at 70010, leaving 70003 to
        /// 70009 without members.
        /// </summary>
        [Description("Report_AreaRender")] ReportAreaRender = 70001,
        [Description("Report_SearchKeyRender")] ReportSearchKeyRender = 70002,
        /// <summary>
        /// EffectTab and PickWordsTab are tab codes. The pick-words actions themselves are 80010
        /// and 80011 in the keyword tool block.
        /// </summary>
        [Description("Effect_Tab")] EffectTab = 70010,
        [Description("PickWordsTab")] PickWordsTab = 70011,

        #endregion 70000-70010.数据分析|效果数据

        #endregion 70000-80000.数据执行效果

        /// <summary>
        /// 5.关键词工具-数据分析|关键词排行.
        /// </summary>

        #region 80000-90000.关键词工具

        [Description("Ranking")] Ranking = 80000,
        /// <summary>
        /// 80001 to 80009 have no members, so the pick codes start ten above Ranking.
        /// </summary>
        [Description("PickWords")] PickWords = 80010,
        [Description("PickNegativewords")] PickNegativewords = 80011,

        #endregion 80000-90000.关键词工具

        /// <summary>
        /// 6.风舞项目需求-素材管理|风舞素材.
        /// </summary>

        #region 90000-95000.风舞素材

        [Description("ZenmeNiaTab")] ZenmeNiaTab = 90000,
        /// <summary>
        /// From 90001, each material kind has triplets in the order Add, Update, Delete, PC before
        /// M. In the unbroken run up to 90033, the kind index is (value - 90001) / 6 and the PC or
        /// M choice is ((value - 90001) / 3) % 2. For example, WindowMUpdate 90011 gives 10 / 6 =
        /// 1, the second kind, and (10 / 3) % 2 = 1, M.
        /// </summary>
        [Description("FW_Guide_PC_Add")] GuidePCAdd = 90001,
        [Description("FW_Guide_PC_Update")] GuidePCUpdate = 90002,
        [Description("FW_Guide_PC_Delete")] GuidePCDelete = 90003,
        [Description("FW_Guide_M_Add")] GuideMAdd = 90004,
        [Description("FW_Guide_M_Update")] GuideMUpdate = 90005,
        [Description("FW_Guide_M_Delete")] GuideMDelete = 90006,
        [Description("FW_Window_PC_Add")] WindowPCAdd = 90007,
        [Description("FW_Window_PC_Update")] WindowPCUpdate = 90008,
        [Description("FW_Window_PC_Delete")] WindowPCDelete = 90009,
        [Description("FW_Window_M_Add")] WindowMAdd = 90010,
        [Description("FW_Window_M_Update")] WindowMUpdate = 90011,
        [Description("FW_Window_M_Delete")] WindowMDelete = 90012,
        [Description("FW_List_PC_Add")] ListPCAdd = 90013,
        [Description("FW_List_PC_Update")] ListPCUpdate = 90014,
        [Description("FW_List_PC_Delete")] ListPCDelete = 90015,
        [Description("FW_List_M_Add")] ListMAdd = 90016,
        [Description("FW_List_M_Update")] ListMUpdate = 90017,
        [Description("FW_List_M_Delete")] ListMDelete = 90018,
        [Description("FW_Link_PC_Add")] LinkPCAdd = 90019,
        [Description("FW_Link_PC_Update")] LinkPCUpdate = 90020,
        [Description("FW_Link_PC_Delete")] LinkPCDelete = 90021,
        [Description("FW_Link_M_Add")] LinkMAdd = 90022,
        [Description("FW_Link_M_Update")] LinkMUpdate = 90023,
        [Description("FW_Link_M_Delete")] LinkMDelete = 90024,
        [Description("FW_SubLink_PC_Add")] SubLinkPCAdd = 90025,
        [Description("FW_SubLink_PC_Update")] SubLinkPCUpdate = 90026,
        [Description("FW_SubLink_PC_Delete")] SubLinkPCDelete = 90027,
        [Description("FW_SubLink_M_Add")] SubLinkMAdd = 90028,
        [Description("FW_SubLink_M_Update")] SubLinkMUpdate = 90029,
        [Description("FW_SubLink_M_Delete")] SubLinkMDelete = 90030,
        [Description("FW_LaimgSublinks_PC_Add")] LaimgSublinksPCAdd = 90031,
        [Description("FW_LaimgSublinks_PC_Update")] LaimgSublinksPCUpdate = 90032,
        [Description("FW_LaimgSublinks_PC_Delete")] LaimgSublinksPCDelete = 90033,
        /// <summary>
        /// The numbering steps from 90033 to 90035 and 90034 has no member, so the triplet
        /// arithmetic counted from 90001 is off by one from here on.
        /// </summary>
        [Description("FW_LaimgSublinks_M_Add")] LaimgSublinksMAdd = 90035,
        [Description("FW_LaimgSublinks_M_Update")] LaimgSublinksMUpdate = 90036,
        [Description("FW_LaimgSublinks_M_Delete")] LaimgSublinksMDelete = 90037,
        /// <summary>
        /// Laimg has only an M triplet at 90038 to 90040, with no PC triplet before it.
        /// </summary>
        [Description("FW_Laimg_M_Add")] LaimgMAdd = 90038,
        [Description("FW_Laimg_M_Update")] LaimgMUpdate = 90039,
        [Description("FW_Laimg_M_Delete")] LaimgMDelete = 90040,
        /// <summary>
        /// Question returns to the PC-then-M pair of triplets at 90041 to 90046.
        /// </summary>
        [Description("FW_Question_PC_Add")] QuestionPCAdd = 90041,
        [Description("FW_Question_PC_Update")] QuestionPCUpdate = 90042,
        [Description("FW_Question_PC_Delete")] QuestionPCDelete = 90043,
        [Description("FW_Question_M_Add")] QuestionMAdd = 90044,
        [Description("FW_Question_M_Update")] QuestionMUpdate = 90045,
        [Description("FW_Question_M_Delete")] QuestionMDelete = 90046,
        /// <summary>
        /// Video and ShortGuide have only PC triplets, 90047 to 90049 and 90050 to 90052, and
        /// ShortGuidePCDelete is the highest material code.
        /// </summary>
        [Description("FW_Video_PC_Add")] VideoPCAdd = 90047,
        [Description("FW_Video_PC_Update")] VideoPCUpdate = 90048,
        [Description("FW_Video_PC_Delete")] VideoPCDelete = 90049,
        [Description("FW_ShortGuide_PC_Add")] ShortGuidePCAdd = 90050,
        [Description("FW_ShortGuide_PC_Update")] ShortGuidePCUpdate = 90051,
        [Description("FW_ShortGuide_PC_Delete")] ShortGuidePCDelete = 90052,

        #endregion 90000-95000.风舞素材

        #region 100000-110009.行业推荐

        /// <summary>
        /// The keyword recommendation codes fill 100000 to 100009, and the creative codes start at
        /// 110000, so everything between is unused even though the region label spans both.
        /// </summary>
        [Description("KeywordAddEntry_Recommand")] KeywordAddEntryRecommand = 100000,
        [Description("KeywordBatchAddEntry_Recommand")] KeywordBatchAddEntryRecommand = 100001,
        [Description("KeywordRecommandTool_Search")] KeywordRecommandToolSearch = 100002,
        [Description("KeywordRecommandTool_Download")] KeywordRecommandToolDownload = 100003,
        [Description("KeywordRecommandTool_FilterBuyWord")] KeywordRecommandToolFilterBuyWord = 100004,
        [Description("KeywordRecommandTool_WordFilter")] KeywordRecommandToolWordFilter = 100005,
        [Description("KeywordRecommandTool_CauseFilter")] KeywordRecommandToolCauseFilter = 100006,
        [Description("KeywordRecommandTool_GetNicePkg")] KeywordRecommandToolGetNicePkg = 100007,
        [Description("KeywordRecommandTool_GetNiceKeywords")] KeywordRecommandToolGetNiceKeywords = 100008,
        [Description("KeywordRecommandTool_DownloadPackage")] KeywordRecommandToolDownloadPackage = 100009,

        /// <summary>
        /// Creative recommendation codes come per stage: Add has Title and Desc at 110000 and
        /// 110001, while Edit and BatchAdd each add a third code without a suffix, at 110004 and
        /// 110007.
        /// </summary>
        [Description("CreativeAdd_GetRecommandTitle")] CreativeAddGetRecommandTitle = 110000,
        [Description("CreativeAdd_GetRecommandDesc")] CreativeAddGetRecommandDesc = 110001,
        [Description("CreativeEdit_GetRecommandTitle")] CreativeEditGetRecommandTitle = 110002,
        [Description("CreativeEdit_GetRecommandDesc")] CreativeEditGetRecommandDesc = 110003,
        [Description("CreativeEdit_GetRecommand")] CreativeEditGetRecommand = 110004,
        [Description("CreativeBatchAdd_GetRecommandTitle")] CreativeBatchAddGetRecommandTitle = 110005,
        [Description("CreativeBatchAdd_GetRecommandDesc")] CreativeBatchAddGetRecommandDesc = 110006,
        [Description("CreativeBatchAdd_GetRecommand")] CreativeBatchAddGetRecommand = 110007,
        /// <summary>
        /// The high-CTR filter and download at 110008 and 110009 close the range named in the
        /// region label.
        /// </summary>
        [Description("CreativeRecommand_FiltHighCtr")] CreativeRecommandFiltHighCtr = 110008,
        [Description("CreativeRecommand_Download")] CreativeRecommandDownload = 110009,

        #endregion 100000-110009.行业推荐

        /// <summary>
        /// Quick filters without a code above; they take unused numbers in the filter block.
        /// </summary>
        [Description("Filter_AuditReject")] AuditRejectFilter = 10126,
        /// <summary>
        /// These members sit outside every region block, yet their numbers and their "Filter_"
        /// Description prefix belong to the filter block at 10101 to 10150.
        /// </summary>
        [Description("Filter_DingchengTool")] DingchengToolFilter = 10127,
        /// <summary>
        /// The last member has no trailing comma. Because 10126 to 10128 are taken here, another
        /// filter of this kind would take 10129.
        /// </summary>
        [Description("Filter_WirelessQuickMatch")] WirelessQuickMatchFilter = 10128
    }
}
