namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Ordinal values; inserting members renumbers all later ones.
    /// </summary>
    public enum ModalInteractType
    {
        CheckNewVersion,

        SystemSetting,

        PCSetting,

        Closed,

        AboutUs,

        OpenLicence,

        DataGuide,

        DataMigration,

        DataMigrationResult,

        StartPage,

        Login,

        AccountConsume,

        MaterialDownload,

        // 下载物料后确认弹窗
        ConfirmMaterialDownload,

        MaterialUpload,

        Import,

        ZenmeNiaImport,

        Export,

        

        #region 账户层级文字修改：预算 日最低预算限额 地域 IP排除

        /// <summary>
        /// Account-level text edits are batch text and track URL.
        /// </summary>
        BatchTextEdit,

        BatchSetTrackUrl,

        #endregion

        #region 物料层级文字修改

        /// <summary>
        /// 创意
        /// </summary>
        IedaBatchTextEdit,

        /// <summary>
        /// 关键词移动链接
        /// </summary>
        KeywordBatchTextEdit,

        /// <summary>
        /// 凤舞
        /// </summary>
        ZenmeNiaBatchTextEdit,

        #endregion

        #region 日程
        /// <summary>
        /// Schedule dialog.
        /// </summary>
        Schedule,
        #endregion

        Region,

        #region 账户层级设置：地域 日最低预算限额 IP排除
        /// <summary>
        /// Region opens alongside account-level setting dialogs from here on.
        /// </summary>
        AreaChoose,

        AdGroupAdd,

        /// <summary>
        /// 新建合并出价推广组弹窗
        /// </summary>
        AdGroupBusiness,

        AdPlanAdd,

        NegativewordsSetting,

        /// <summary>
        /// 推广组批量修改价格
        /// </summary>
        AdGroupBatchPriceEdit,

        AdGroupBatchEdit,

        AdIdeaAdd,

        AdIdeaBatchAdd,

        /// <summary>
        /// 横向添加关键词界面
        /// </summary>
        KeywordsAdd,

        KeywordsBatchPriceEdit,

        KeywordsBatchEdit,

        /// <summary>
        /// 添加关键词界面，一键添加界面
        /// </summary>
        KeywordAddByOneKey,

        /// <summary>
        /// 账户日预算设置
        /// </summary>
        AccountDailyBudgetSet,

        /// <summary>
        /// IP排除设置
        /// </summary>
        AccountIpExcludeSet,

        /// <summary>
        /// 选择添加物料的分组
        /// </summary>
        ChooseGroup,

        /// <summary>
        /// 凤舞选择添加物料的分组
        /// </summary>
        ZenmeNiaChooseGroup,

        /// <summary>
        /// 挖词工坊
        /// </summary>
        PickWords,

        /// <summary>
        /// 添加到账户否定词
        /// </summary>
        AddToAccountNegativeWords,

        /// <summary>
        /// 推广组和关键词级别 选择区域
        /// </summary>
        AreaSelect,

        /// <summary>
        /// 管理关键词
        /// </summary>
        ManageKeywords,

        /// <summary>
        /// 关键词出价建议批量调价
        /// </summary>
        RankingBatchPriceEdit,

        /// <summary>
        /// 创意配图选择弹窗
        /// </summary>
        IdeaPictureAdd,

        /// <summary>
        /// 创意配图标签批量修改弹窗
        /// </summary>
        IdeaPictureTagEdit,

        /// <summary>
        /// 创意配图批量修改弹窗
        /// </summary>
        IdeaPictureBatchEdit,

        /// <summary>
        /// 凤舞物料依赖推广组批量修改弹框
        /// </summary>
        ZenmeNiaBatchEdit,

        /// <summary>
        /// 配置账户内关键词重复弹覆
        /// </summary>
        ConfigRepeatKeywordSet,

        /// <summary>
        /// 选择文件下载报告
        /// </summary>
        ChooseReportFile,
        #endregion

        /// <summary>
        /// 查询账户消费
        /// </summary>
        QueryUserConsum,

        #region 凤舞物料

        /// <summary>
        /// 橱窗图片选择弹窗
        /// </summary>
        ZenmeNiaWindowPictureAdd,

        /// <summary>
        /// 大图营销图片弹窗
        /// </summary>
        ZenmeNiaLaimgPictureAdd,


        /// <summary>
        /// 品牌活动图片选择弹窗
        /// </summary>
        ZenmeNiaBrandPromotionPictureAdd,

        /// <summary>
        /// 品牌商品图片选择弹窗
        /// </summary>
        ZenmeNiaBrandProductPictureAdd,

        /// <summary>
        /// 橱窗图片批量修改弹窗
        /// </summary>
        ZenmeNiaWindowPictureBatchEdit,
        #endregion

        /// <summary>
        /// 更换账号
        /// </summary>
        SelectAccount,

        /// <summary>
        /// 从关键词编辑界面更新推广标签
        /// </summary>
        EditKeywordsTag,

        /// <summary>
        /// 创意推荐创意按钮 弹窗
        /// </summary>
        IdeaRecommandTitle,
        /// <summary>
        /// Recommendation dialog keyed by description, paired with the title one above.
        /// </summary>
        IdeaRecommandDesc,

        /// <summary>
        /// 创意推荐按钮， 根据 标题 和描述分别搜索 弹窗
        /// </summary>
        IdeaRecommand,
    }
}
