/*
 * Holds the user-facing validation messages (Chinese text) for an ad-campaign domain as public
 * string constants, grouped by the level they describe: plan, group, keyword, creative and a
 * multi-product window style. Each message states the rule it reports, so the limits in the text
 * are the reference a maintainer sees. Since every member is a compile-time const, callers in
 * other assemblies embed the text when they are built and need a rebuild to pick up an edited
 * message.
 */
namespace EvroVo.Domain.Models
{
    public class ErrorTip
    {
        /// <summary>
        /// A Windows CRLF line break rather than a message, kept beside the messages for building
        /// multi-line text.
        /// </summary>
        public const string EOF = "\r\n";

        #region 计划
        /// <summary>
        /// Plan-level messages start here: negative-keyword length and conflicts, plan name,
        /// budget, schedule and mobile bidding.
        /// </summary>
        public const string NegativewordsExceedLength   = "否定关键词中的关键词长度过长";
        public const string ExactNegativewordsExceedLength = "精确否定关键词中的关键词长度过长";
        public const string NegativewordsConflict       = "否定关键词与精确否定关键词有冲突";
        public const string PlanTitleEmpty              = "推广计划名称不能为空";
        public const string PlanTitleDuplicate          = "推广计划名称已存在，不允许重复";
        /// <summary>
        /// The name limit is counted in bytes, not characters, so a name in a double-byte encoding
        /// fits fewer Chinese characters than the number suggests.
        /// </summary>
        public const string PlanTitleExceedLength       = "计划名称不能超过32字节";
        public const string PlanExpAmtBelowMini         = "计划预算须大于等于30";
        /// <summary>
        /// Together with the minimum above, the message describes a budget range of 30 to 10000000
        /// that is also capped by the product-line budget.
        /// </summary>
        public const string PlanExpAmtExceedMax         = "计划预算不能高于10000000";
        public const string PlanExpAmtExcessive         = "计划预算不能高于产品线预算";
        public const string PlanStartDateInvalid        = "开始日期不能早于当天日期";
        public const string PlanEndDateInvalid          = "开始日期不能晚于结束日期";
        /// <summary>
        /// The mobile bid ratio must be a whole number from 20 to 999 that is a multiple of 10, so
        /// the real top value is 990: 150 passes, while 155 and 1000 fail.
        /// </summary>
        public const string PlanMPercentInvalid         = "移动出价比例必须是20-999之间的整数，且为10的整数倍";
        /// <summary>
        /// The premium factor is a decimal range, so 1.0 and 10.0 themselves fall inside it.
        /// </summary>
        public const string PlanMobileHQPInvalid        = "移动优质流量溢价系数必须在1.0-10.0之间";
        #endregion

        #region 分组
        
        /// <summary>
        /// Group-level messages: group name, group bid, image counts and the business tags the
        /// group targets.
        /// </summary>
        public const string GroupTitleEmpty             = "推广组名称不能为空";
        public const string GroupTitleDuplicate         = "推广组名称已存在，不允许重复";
        public const string GroupTitleExceedLength      = "推广组名称不能超过32字节";
        /// <summary>
        /// Group bids run from 0.3 up to but not including 1000, and may not exceed the plan or
        /// product-line budget.
        /// </summary>
        public const string GroupPriceBelowMini         = "组出价须大于等于0.3元";
        public const string GroupPriceExceedMax         = "组出价须小于1000";
        public const string GroupPriceExcessive         = "组出价不能高于产品线预算/计划预算";
        public const string GroupPcPicExceedMax         = "pc单图超过10张";
        public const string GroupMPicExceedMax          = "移动单图超过10张";
        public const string GroupIndustryTagsEmpty      = "推广组投放业务不能为空";
        public const string GroupIndustryTagsNotMatch   = "投放业务填写有误";
        #endregion

        #region 关键词
        /// <summary>
        /// Keyword-level messages: the word itself, its bid and its PC and mobile landing URLs.
        /// </summary>
        public const string KeywordsWordEmpty        = "关键词不能为空";
        public const string KeywordsWordDuplicate    = "该关键词与推广组中另一关键词相同";
        /// <summary>
        /// The length rule counts one Chinese character as two ordinary characters: 20 Chinese
        /// characters or 40 Latin ones are the same limit.
        /// </summary>
        public const string KeywordsWordExceedLength = "关键词长度不超过20个汉字或40个字符";
        public const string KeywordsPriceBelowMini   = "关键词出价须大于等于0.3元";
        public const string KeywordsPriceExceedMax   = "关键词出价须小于1000元";
        public const string KeywordsPriceExcessive   = "关键词出价不能高于产品线预算/计划预算";
        public const string KeywordsUrlShouldBeEmpty = "仅移动计划下没有访问网址";
        public const string KeywordsUrlInvalid       = "访问网址文件类型不支持";
        public const string KeywordsUrlDomain        = "访问网址与注册信息网址不一致";
        public const string KeywordsUrlExceedLength  = "访问网址长度不能超过1024个字符";
        public const string KeywordsMUrlInvalid      = "移动访问网址文件类型不支持";
        public const string KeywordsMUrlDomain       = "移动访问网址与注册信息网址不一致";
        public const string KeywordsMUrlExceedLength = "移动访问网址长度不能超过1024个字符";
        #endregion

        #region 创意
        /// <summary>
        /// Creative-level messages: caption, two descriptions, PC and mobile link and display URLs,
        /// and the app deep-link URL.
        /// </summary>
        public const string AdvertDescription1Empty            = "描述1不能为空";
        public const string AdvertCaptionWildcardsError        = "标题中通配符最多可输入3个，且不能嵌套";
        /// <summary>
        /// Description 1 may hold at most one ^ and not at either end, so "a^b" passes while "^ab"
        /// and "a^b^c" fail.
        /// </summary>
        public const string AdvertDescription1SpecialCharacterLimit       = "描述1最多填写一个^,且^不得位于第一位和最后一位";
        public const string AdvertDescription2SpecialCharacterLimit       = "描述2不支持特殊字符^";
        public const string AdvertDescription1WildcardsError   = "描述1通配符最多可输入3个，且不能嵌套";
        public const string AdvertDescription2WildcardsError   = "描述2通配符最多可输入3个，且不能嵌套";
        public const string AdvertTargetUrlExceedLength        = "链接网址不能超过1024字符";
        public const string AdvertDisplayUrlExceedLength       = "显示网址不能超过40字符";
        public const string AdvertMTargetUrlExceedLength       = "移动链接网址不能超过1024字符";
        public const string AdvertMDisplayUrlExceedLength      = "移动显示网址不能超过40字符";
        public const string DeepLinkUrlExceedLength            = "应用调起网址不能超过1024字符";
        public const string DeepLinkUrlInvalid                 = "应用调起网址格式不正确";
        public const string AdvertCaptionEmpty                 = "创意名称不能为空";
        public const string AdvertCaptionExceedLength          = "创意名称不能超过50字节";
        public const string AdvertCaptionSpecialCharacterLimit = "创意标题至多填一个^";
        public const string AdvertDescription1ExceedLength     = "创意描述1不能超过80字节";
        public const string AdvertDescription2ExceedLength     = "创意描述2不能超过80字节";
        public const string AdvertTargetUrlInvalid             = "链接网址文件类型不支持";
        public const string AdvertTargetUrlDomain              = "链接网址与注册信息网址不一致";
        public const string AdvertDisplayUrlInvalid            = "显示网址文件类型不支持";
        public const string AdvertDisplayUrlDomain             = "显示网址与注册信息网址不一致";
        public const string AdvertMTargetUrlRequired           = "仅移动计划创意必须填写移动链接网址";
        public const string AdvertMTargetUrlInvalid            = "移动链接网址文件类型不支持";
        public const string AdvertMTargetUrlDomain             = "移动链接网址与注册信息网址不一致";
        public const string AdvertMDisplayUrlRequired          = "仅移动计划创意必须填写移动显示网址";
        public const string AdvertLinkUrlShouldBeEmpty         = "仅移动计划没有pc链接网址";
        public const string AdvertDisplayUrlShouldBeEmpty      = "仅移动计划没有pc显示网址";
        public const string AdvertTargetUrlRequired            = "pc+移动计划必须填写链接网址";
        public const string AdvertPCMTargetUrlRequired         = "pc+移动计划必须填写移动链接网址";
        /// <summary>
        /// The text names the visit URL, although the constant concerns the display URL.
        /// </summary>
        public const string AdvertDisplayUrlRequired           = "pc+移动计划必须填写访问网址";
        public const string AdvertPCMDisplayUrlRequired        = "pc+移动计划必须填写移动显示网址";
        public const string AdvertPCBothWrite                  = "移动链接网址和移动显示网址需要同时填写";
        public const string AdvertMDisplayUrlInvalid           = "移动显示网址文件类型不支持";
        /// <summary>
        /// A deep-link URL requires both mobile URLs, as this and the next message state.
        /// </summary>
        public const string AdvertMDisplayUrlEmptyWhenHasDeeplink = "填写应用调起网址必须同时填写移动显示网址";
        public const string AdvertMTargetUrlEmptyWhenHasDeeplink = "填写应用调起网址必须同时填写移动链接网址";
        public const string AdvertMDisplayUrlDomain            = "移动显示网址与注册信息网址不一致";
        /// <summary>
        /// If a display URL is a site-builder URL, the matching link URL must be one too; the next
        /// message applies the same rule to the mobile pair.
        /// </summary>
        public const string AdvertTargertUrlMSiteDomain      = "显示网址为建站url，则链接网址必须为建站url";
        public const string AdvertMTargertUrlMSiteDomain     = "移动显示网址为建站url，则移动链接网址必须为建站url";
        #endregion

        #region 蜂窝图文窗
        /// <summary>
        /// Messages for the multi-product window style: exactly four products are required, and a
        /// group may not hold two advanced styles of the same type on the same device.
        /// </summary>
        public const string ZenmeniaWindowAmountShouBeFour = "需填写4个商品";
        public const string ZenmeniaRepeate = "同一推广组下不能出现两条同类型同设备高级样式";
        #endregion

      
    }
}
