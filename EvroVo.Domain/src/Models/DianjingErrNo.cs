/*
 * Gives each numeric result code a named member of one int-backed enum, and attaches a Description
 * attribute with readable text, in Chinese or English, to every member. Members are grouped into
 * blocks by value range: general and service codes, accounts and budgets, campaigns, groups,
 * creatives, Zenmenia items, keywords, pictures, tags, apps and login. Every value is set
 * explicitly, so moving a member changes nothing. Only the Description string is compiled
 * metadata, readable through reflection. The trailing // comments are not compiled and sometimes
 * say something different.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// The underlying type is int, and every value here fits in it; the largest is 5000003. Casting
    /// an int that no member declares still gives a DianjingErrNo. For example,
    /// (DianjingErrNo)54105 has no name, so ToString returns "54105" and Enum.IsDefined returns
    /// false. Callers that turn a raw code into an enum should check IsDefined before they look up
    /// a Description.
    /// </summary>
    public enum DianjingErrNo
    {
        /// <summary>
        /// Zero is also default(DianjingErrNo). An unassigned field, a default struct member, or
        /// the out value of a failed Enum.TryParse therefore all read as Success, not as an error.
        /// </summary>
        [Description("成功")]
        Success = 0,	//成功
        /// <summary>
        /// The two negative values lie outside every positive block below, so they can never
        /// collide with a numeric code listed later. Their texts mean "other unknown error" and
        /// "API response value error".
        /// </summary>
        [Description("其他未知错误")]
        OtherError = -1,	//其他未知错误
        [Description("接口响应值错误")]
        ApiError = -2,	//接口响应值错误
        /// <summary>
        /// 20351 falls inside the 203xx account range listed further down, but it is declared up
        /// here. All values are explicit, so where a member is declared has no effect on its value.
        /// </summary>
        [Description("密码输入错误次数过多")]
        PsdTooManyWrongAttempts = 20351,	//密码输入错误次数过多 ！
        /// <summary>
        /// This is one of three distinct "account does not exist" codes, alongside AccountNotExist
        /// (20301) and UCenterAccountNotExist (5007). Code that checks for a missing account has to
        /// test each of them separately.
        /// </summary>
        [Description("点睛账户不存在")]
        DianjingAccountNotExist = 80801,	//点睛账户不存在

        /// <summary>
        /// The 10001–10012 block holds generic outcomes: partial failure, total failure and "please
        /// retry". It then moves on to database, call-rate, clock and maintenance conditions.
        /// </summary>
        [Description("部分失败")]
        Partial = 10001,	//部分失败
        [Description("完全失败")]
        Fail = 10002,	//完全失败
        [Description("请重试")]
        TryAgain = 10003,	//请重试
        /// <summary>
        /// MysqlError (10006) and Database (90005) carry the same text, meaning "database error".
        /// Mapping a description back to a code is therefore not one-to-one.
        /// </summary>
        [Description("数据库错误")]
        MysqlError = 10006,	//数据库错误
        [Description("Pgsql link error")]
        PgsqlError = 10007,	//Pgsql link error
        [Description("Not install the php-pgsql extension")]
        PgsqlExtension = 10008,	//Not install the php-pgsql extension
        [Description("Call eapi too quickly")]
        TooQuickly = 10009,
        /// <summary>
        /// The text means: this request has expired; check that the computer clock matches Beijing
        /// time and that the network works.
        /// </summary>
        [Description("本次请求过期，请检查电脑时间是否和北京时间一致，网络是否正常")]
        ReqExpire = 10010,
        /// <summary>
        /// The text means "internal maintenance". ClientForbidden (10012) means the current client
        /// is banned from access.
        /// </summary>
        [Description("内部维护")]
        Repair = 10011,
        [Description("当前客户端被禁止访问")]
        ClientForbidden = 10012,

        /// <summary>
        /// The 900xx block covers server, permission and request-parameter errors. The 901xx,
        /// 902xx, 903xx, 904xx, 906xx and 907xx blocks follow for method, parameter-content, IP,
        /// quota, request-type and task-repetition conditions.
        /// </summary>
        [Description("服务器未知错误")]
        Unknown = 90001,	//服务器未知错误
        [Description("Service temporarily unavailable")]
        Service = 90002,	//Service temporarily unavailable
        /// <summary>
        /// The Description means "no manageable account", which differs from the trailing English
        /// comment. Reflection-based lookups see only the Description.
        /// </summary>
        [Description("没有可管理的点睛账户")]
        PermUserData = 90003,	//No permission to access user data !
        [Description("No permission to access data for this referer")]
        PermReferer = 90004,	//No permission to access data for this referer	
        [Description("数据库错误")]
        Database = 90005,	//数据库错误 !
        [Description("Invalid/Used call_id parameter")]
        ParamCallId = 90006,	//Invalid/Used call_id parameter	
        [Description("Incorrect signature")]
        ParamSignature = 90007,	//Incorrect signature	
        [Description("Too many parameters")]
        ParamTooMany = 90008,	//Too many parameters
        [Description("Unsupported signature method")]
        ParamSigmethod = 90009,	//Unsupported signature method
        [Description("Invalid user info field")]
        ParamUserField = 90010,
        [Description("Invalid user id")]
        ParamUserId = 90011,	//Invalid user id
        [Description("Invalid/Used timestamp parameter")]
        ParamTimestamp = 90012,	//Invalid/Used timestamp parameter
        [Description("Invalid page parameter")]
        ParamPage = 90013,	//Invalid page parameter
        /// <summary>
        /// ParamSize and the next member, AuditFail, are both 90014, so they are equal values under
        /// two names. A switch cannot list both as separate case labels, because the compiler
        /// rejects duplicate case values. Enum.GetName or ToString for 90014 returns one of the two
        /// names, and which one is not specified. A Description lookup keyed by that name can
        /// therefore return either "Invalid size parameter" or AuditFail's text.
        /// </summary>
        [Description("Invalid size parameter")]
        ParamSize = 90014,	//Invalid size parameter
        /// <summary>
        /// AuditFail's text means "interface call failed, please retry later". Its value 90014
        /// makes it indistinguishable from ParamSize at run time.
        /// </summary>
        [Description("接口调用失败，请稍后重试")]
        AuditFail = 90014,
        [Description("Unsupported eapi method")]
        Method = 90101,
        /// <summary>
        /// Apikey, RedisKey, SortNum and SortRedis (90102–90105) have empty Description strings.
        /// They carry no readable text of their own.
        /// </summary>
        [Description("")]
        Apikey = 90102,
        [Description("")]
        RedisKey = 90103,
        [Description("")]
        SortNum = 90104,
        [Description("")]
        SortRedis = 90105,
        /// <summary>
        /// The 902xx codes are for parameter errors, for text containing sensitive words, and for a
        /// badly formatted app launch URL (the deep link).
        /// </summary>
        [Description("参数错误")]
        ParameterError = 90201,
        [Description("包含敏感词")]
        Prohibited = 90202,
        [Description("请填写格式正确的应用调起网址")]
        DeeplinkError = 90203,

        /// <summary>
        /// 90301 stands alone in its block; its text is "Unauthorized client IP address".
        /// </summary>
        [Description("Unauthorized client IP address")]
        ClientIp = 90301,	//Unauthorized client IP address

        /// <summary>
        /// 90401 is for exceeded quota, 90601 for a wrong request type, and 90701, with an empty
        /// Description, for task repetition.
        /// </summary>
        [Description("Not enough quota is available to process this command")]
        ExceedQuota = 90401,
        [Description("请求类型错误")]
        BadRequestType = 90601,
        [Description("")]
        TaskRepetition = 90701,

        /// <summary>
        /// The 801xx codes cover a wrong ad account, an invalid access token and an invalid API
        /// key. The 804xx codes that follow cover request limits. The member name WrontAccount is
        /// spelled as it stands.
        /// </summary>
        [Description("Wrong ad account")]
        WrontAccount = 80101,	//Wrong ad account
        [Description("Invalid access Token")]
        InvalidAccessToken = 80102,	//Invalid access Token
        [Description("Invalid api key")]
        InvalidApiKey = 80103,	//Invalid api key
        /// <summary>
        /// 80401 is for exceeding the overall request limit, and 80402 for too many requests within
        /// one minute. Code that handles rate limits may need to treat them differently.
        /// </summary>
        [Description("Exceeded the limit of requests")]
        RequestExceededLimit = 80401,	//Exceeded the limit of requests
        [Description("Too many requests in one minute")]
        RequestFrequencyLimit = 80402,	//Too many requests in one minute

        /// <summary>
        /// The creative block runs from 50101 to 51019 and is split by the middle digits. 501xx is
        /// existence, 502xx missing fields, 504xx count and length limits, and 506xx URL domain,
        /// format and content checks. 507xx covers datetime, 508xx wildcards and ad type, 509xx
        /// mobile URLs, and 510xx game config and wildcard counts.
        /// </summary>
        [Description("创意不存在")]
        CreativeNotExist = 50101,	//创意不存在
        [Description("推广组不存在")]
        CreativeGroupNull = 50201,	//创意的推广组不存在
        [Description("创意标题不能为空")]
        CreativeTitleNull = 50202,	//创意标题不能为空
        [Description("创意描述不能为空")]
        CreativeDescNull = 50203,	//创意描述不能为空
        [Description("链接网址未填写")]
        CreativeDestUrlNull = 50204,	//创意的链接网址未填写
        /// <summary>
        /// CreativeIdNull (50205) has the same text as CreativeNotExist (50101), "creative does not
        /// exist", even though its name and value differ.
        /// </summary>
        [Description("创意不存在")]
        CreativeIdNull = 50205,
        /// <summary>
        /// 50206 means the creative ID list is empty. 50207–50210 then cover an invalid ID, image
        /// size ID, image URL and image type.
        /// </summary>
        [Description("创意id列表为空")]
        CreativeIdlistNull = 50206,
        [Description("creative id is invalid")]
        CreativeIdInvalid = 50207,	//creative id is invalid
        [Description("creative image size id is invalid")]
        CreativeImageSizeIdInvalid = 50208,	//creative image size id is invalid
        [Description("creative image url is null")]
        CreativeImageUrlNull = 50209,	//creative image url is null
        [Description("creative image type is invalid")]
        CreativeImageTypeInvalid = 50210,	//creative image type is invalid
        /// <summary>
        /// The limits in these texts, such as at most 1000 creatives and 50 creatives per group,
        /// are wording only. Nothing in this enum enforces them.
        /// </summary>
        [Description("创意数量超过限制，最多1000条创意")]
        CreativeExceedAction = 50401,	//创意数量超过限制，最多1000条创意 !
        [Description("创意描述超出长度限制")]
        CreativeDescExceedLength = 50402,	//创意描述超出长度限制 !
        [Description("创意标题长度超出限制")]
        CreativeTitleExceedLength = 50403,
        [Description("链接网址长度超过限制")]
        CreativeDestUrlExceedLength = 50404,	//链接网址长度超过限制 !
        [Description("显示网址长度超出限制")]
        CreativeShowUrlExceedLength = 50405,	//显示网址长度超出限制 !
        [Description("一个组下不能添加超过50个创意")]
        CreativeTooMany = 50406,	//一个组下不能添加超过50个创意 !
        /// <summary>
        /// 50407 rejects too many "^^" superscript marks in a description. 50408 and 50409 allow at
        /// most one "^" in a title and in a description respectively.
        /// </summary>
        [Description("创意描述包含过多的上标符^^")]
        CreativeDescContainsIllegalCaret = 50407,	//创意描述包含过多的上标符^^ !
        [Description("创意标题至多填一个^")]
        CreativeTitleContainsIllegalCaret = 50408,	//创意标题至多填一个^ !
        [Description("创意描述至多填一个^")]
        CreativeDescOneContainsIllegalCaret = 50409,	//创意描述至多填一个^ !
        /// <summary>
        /// 50601 and 50602 mean the display URL and the destination URL do not match the website in
        /// the registration info. 50603 forbids destination URLs that point to certain file types.
        /// </summary>
        [Description("显示网址与注册信息网址不一致")]
        CreativeShowUrlDomain = 50601,	//显示网址必须属于注册信息中的网址 !
        [Description("链接网址与注册信息网址不一致")]
        CreativeDestUrlDomain = 50602,	//链接网址必须属于注册信息中的网址 !
        [Description("链接网址不能指向指定类型的文件")]
        CreativeDestUrlFiletype = 50603,	//链接网址不能指向指定类型的文件
        [Description("Illegal display url")]
        CreativeShowUrlFormat = 50604,	//Illegal display url
        [Description("Illegal destination url")]
        CreativeDestUrlFormat = 50605,	//Illegal destination url
        /// <summary>
        /// 50606 means the text contains special characters that are not allowed. 50607 means it
        /// contains registered trademark words.
        /// </summary>
        [Description("不能包含特殊字符")]
        CreativeInvalidChar = 50606,	//不能包含特殊字符
        [Description("包含注册商标词")]
        CreativeTrademark = 50607,	//创意包含禁投的注册商标词
        [Description("包含不易推广词")]
        CreativeCompeteWord = 50608,	//创意包含禁投的不易推广词
        /// <summary>
        /// CreativeBlackword (50609) carries the same text as CreativeCompeteWord (50608),
        /// "contains hard-to-promote words". Only the trailing comment distinguishes it, as words
        /// forbidden from submission.
        /// </summary>
        [Description("包含不易推广词")]
        CreativeBlackword = 50609,	//创意包含禁止提交的词
        [Description("创意状态错误")]
        CreativeStatus = 50610,	//创意状态错误
        /// <summary>
        /// 50611 means a creative in a mobile-only plan cannot change its PC destination or display
        /// URL. 50612 means such a creative must supply mobile destination and display URLs.
        /// </summary>
        [Description("仅移动计划创意不能修改pc链接网址及显示网址")]
        CreativePcDevice = 50611,	//仅移动计划创意不能修改PC链接网址及PC显示网址 !
        [Description("仅移动计划创意必须填写移动链接网址及移动显示网址")]
        CreativeMobileDevice = 50612,	//仅移动计划创意必须填写移动链接网址及移动显示网址 !
        /// <summary>
        /// 50613 means the account lacks permission to create this creative type.
        /// </summary>
        [Description("账户没有创建八准创意权限")]
        CreativeAttribute = 50613,	//账户没有创建八准创意权限
        /// <summary>
        /// 50701 and 50702 reject datetimes too early or too far from now. The same pair appears
        /// for keywords at 60701 and 60702.
        /// </summary>
        [Description("Datetime too early than now")]
        CreativeDatetimeSmall = 50701,	//Datetime too early than now
        [Description("Datetime too far from now")]
        CreativeDatetimeBig = 50702,	//Datetime too far from now
        [Description("creative title can not include wildcard")]
        CreativeTitleWildcard = 50801,	//creative title can not include wildcard
        [Description("egoods id not belong this user")]
        CreativeEgoodsIdNotBelongUser = 50802,
        [Description("扩展类型不在指定范围内")]
        CreativeAdTypeNotMatch = 50803,	//扩展类型不在指定范围内
        [Description("ad type is invalid")]
        CreativeAdTypeInvalid = 50804,	//ad type is invalid

        /// <summary>
        /// The 509xx block mirrors the PC URL checks for mobile URLs. For example,
        /// CreativeShowUrlDomain is 50601, and its mobile counterpart CreativeMobileShowUrlDomain
        /// is 50906.
        /// </summary>
        [Description("显示网址错误")]
        CreativeDisplayUrl = 50901,
        [Description("移动目标网址格式不正确")]
        CreativeMobileTargetUrl = 50902,
        /// <summary>
        /// 50903 and 50904 both concern a missing mobile destination URL ("not filled in" and
        /// "cannot be empty"). 50911 and 50912 form the same pair for the mobile display URL.
        /// </summary>
        [Description("移动链接网址未填写")]
        CreativeMobileTargetUrlNull = 50903,
        [Description("移动链接网址不能为空")]
        CreativeMobileTargetUrlEmpty = 50904,
        [Description("移动显示网址错误")]
        CreativeMobileDisplayUrl = 50905,
        [Description("移动显示网址与注册信息网址不一致")]
        CreativeMobileShowUrlDomain = 50906,
        [Description("移动链接网址与注册信息网址不一致")]
        CreativeMobileDestUrlDomain = 50907,
        [Description("移动链接网址不能指向指定类型的文件")]
        CreativeMobileDestUrlFiletype = 50908,
        [Description("移动显示网址非法")]
        CreativeMobileShowUrlFormat = 50909,
        [Description("移动链接网址非法")]
        CreativeMobileDestUrlFormat = 50910,
        [Description("移动显示网址未填写")]
        CreativeMobileDisplayUrlNull = 50911,
        [Description("移动显示网址不能为空")]
        CreativeMobileDisplayUrlEmpty = 50912,
        /// <summary>
        /// 50913 means the destination URL format is incorrect. It closes the 509xx block.
        /// </summary>
        [Description("链接网址格式不正确")]
        CreativeTargetUrl = 50913,


        /// <summary>
        /// 51001–51004 cover invalid or empty game config sections, 51005 too many features, and
        /// 51006–51007 a null or invalid game keyword.
        /// </summary>
        [Description("Creative game config is invalid or empty")]
        CreativeGameConfig = 51001,	//Creative game config is invalid or empty
        [Description("Creative game attribute config is invalid or empty")]
        CreativeGameConfigAttribute = 51002,	//Creative game attribute config is invalid or empty
        [Description("Creative game type config is invalid or empty")]
        CreativeGameConfigType = 51003,	//Creative game type config is invalid or empty
        [Description("Creative game features config is invalid or empty")]
        CreativeGameConfigFeatures = 51004,	//Creative game features config is invalid or empty
        [Description("Creative game features number exceeded the system limit")]
        CreativeGameFeaturesTooMany = 51005,
        [Description("Creative game keyword is null")]
        CreativeGameKeywordIsNull = 51006,
        [Description("Creative game keyword is invalid")]
        CreativeGameKeywordIsInvalid = 51007,
        /// <summary>
        /// 51008–51011 cover too many or malformed wildcards in titles and descriptions. They
        /// complement CreativeTitleWildcard (50801), which forbids wildcards in titles outright.
        /// </summary>
        [Description("创意标题通配符太多")]
        CreativeTitleWildcardTooMany = 51008,	//创意标题通配符太多
        [Description("创意标题通配符错误")]
        CreativeTitleWildcardInvalid = 51009,	//创意标题通配符错误
        [Description("创意描述通配符太多")]
        CreativeDescWildcardTooMany = 51010,	//创意描述通配符太多
        [Description("创意描述通配符错误")]
        CreativeDescWildcardInvalid = 51011,	//创意描述通配符错误
        /// <summary>
        /// 51012 means the creative URL is empty, and 51013 means the creative name is a duplicate.
        /// </summary>
        [Description("创意URL地址为空")]
        CreativeUrlTypeNull = 51012,	//创意URL地址为空
        [Description("创意名称重复")]
        DuplicateAdvertName = 51013,	//创意名称重复
        /// <summary>
        /// CreativeRuleNull (51014) and 51016–51019 have empty Description strings. 51015 means the
        /// creative image list is empty.
        /// </summary>
        [Description("")]
        CreativeRuleNull = 51014,
        [Description("创意图片列表为空")]
        CreativeImageListNull = 51015,
        [Description("")]
        CreativeShowTitleNull = 51016,
        [Description("")]
        CreativeSubTitleNull = 51017,
        [Description("")]
        CreativeButtonNull = 51018,
        [Description("")]
        CreativeIconNull = 51019,

        /// <summary>
        /// The 54xxx block covers the Zenmenia creative type. Values 54105, 54209 and 54213 are
        /// skipped, so those codes have no member here.
        /// </summary>
        [Description("ad_type不在范围内，或凤舞参数格式错误")]
        ZenmeniaInvalidParam = 54101,
        /// <summary>
        /// ZenmeniaGroupNull shares the text "group does not exist" with CreativeGroupNull (50201)
        /// and GroupNotExist (40101). The text alone cannot tell these three codes apart.
        /// </summary>
        [Description("推广组不存在")]
        ZenmeniaGroupNull = 54102,
        /// <summary>
        /// 54103 means a Zenmenia creative of this type already exists in the same group. 54104
        /// means the number of Zenmenia creatives breaks the system limit.
        /// </summary>
        [Description("同一推广组下，已经存在该类型的凤舞创意")]
        ZenmeniaRepeated = 54103,
        [Description("凤舞创意个数不符合系统限制")]
        ZenmeniaNum = 54104,
        /// <summary>
        /// 54106 means the user has not enabled Zenmenia, and 54107 that the Zenmenia item does not
        /// exist.
        /// </summary>
        [Description("用户未开启凤舞")]
        ZenmeniaDisabled = 54106,
        [Description("凤舞不存在")]
        ZenmeniaNotExist = 54107,
        /// <summary>
        /// The 542xx codes check Zenmenia fields: the title (54201–54203), the description
        /// (54204–54205), the URL (54206–54207) and the image (54208).
        /// </summary>
        [Description("凤舞标题不能为空")]
        ZenmeniaTitleNull = 54201,
        [Description("凤舞标题长度超过系统限制")]
        ZenmeniaTitleExceedLen = 54202,
        [Description("凤舞标题重复")]
        ZenmeniaTitleRepeated = 54203,
        [Description("凤舞创意描述不能为空")]
        ZenmeniaDescNull = 54204,
        [Description("凤舞创意长度超过系统限制")]
        ZenmeniaDescExceedLen = 54205,
        [Description("凤舞URL不能为空")]
        ZenmeniaUrlNull = 54206,
        /// <summary>
        /// The text means the URL must belong to the company website or an allowed URL, and must
        /// not exceed 1024 bytes.
        /// </summary>
        [Description("凤舞URL必须属于公司网址或者允许的URL；并且长度不能超过1024字节")]
        ZenmeniaUrlInvalidDomain = 54207,
        [Description("凤舞图片不能为空")]
        ZenmeniaImgNull = 54208,
        /// <summary>
        /// ZenmeniaGuidesSubLinkNull (54210) carries the same text as ZenmeniaTitleNull (54201),
        /// "title cannot be empty".
        /// </summary>
        [Description("凤舞标题不能为空")]
        ZenmeniaGuidesSubLinkNull = 54210,
        [Description("凤舞标题文字不能为空")]
        ZenmeniaTextNull = 54211,
        [Description("凤舞导航标题格式有误")]
        ZenmeniaGuidesTitleInvalid = 54212,
        [Description("凤舞描述文字长度不符合系统限制")]
        ZenmeniaTextExceedLen = 54214,
        [Description("凤舞描述文字有重复")]
        ZenmeniaTextRepeated = 54215,
        /// <summary>
        /// 54216 limits the combined length of navigation labels and sub-links. 54217 requires item
        /// descriptions to be either all filled or all left empty.
        /// </summary>
        [Description("导航标签+总体子链长度超过系统限制")]
        ZenmeniaGuidesExceedLen = 54216,
        [Description("商品描述填写状况必须保持一致（如果填写就必须都填，否则都不填）")]
        ZenmeniaListsDescInvalid = 54217,
        [Description("凤舞点击标签不在允许范围内")]
        ZenmeniaClickTitleInvalid = 54218,
        [Description("凤舞图片重复")]
        ZenmeniaImgRepeated = 54219,
        /// <summary>
        /// 54220–54223 cover a missing Zenmenia ID, an invalid status, an invalid type and an
        /// invalid device type.
        /// </summary>
        [Description("凤舞ID不能为空")]
        ZenmeniaIDNull = 54220,
        [Description("凤舞状态值有误")]
        ZenmeniaStatusInvalid = 54221,
        [Description("凤舞类型无效")]
        ZenmeniaAdType = 54222,
        [Description("凤舞设备类型无效")]
        ZenmeniaDeviceTypeInvalid = 54223,
        /// <summary>
        /// After 54223 the next values are 54285 and 54286, for the question and answer lengths in
        /// a Q&amp;A item. No members exist between them.
        /// </summary>
        [Description("凤舞问答问题长度不符合系统限制")]
        ZenmeniaQuestionQuestionLength = 54285,
        [Description("凤舞问答答案长度不符合系统限制")]
        ZenmeniaQuestionAnswerLength = 54286,

        /// <summary>
        /// Budget codes use 202xx, 205xx, 207xx and 209xx. The IP exclusion codes (201xx) are
        /// declared among them.
        /// </summary>
        [Description("预算为空")]
        BudgetEmpty = 20201,
        /// <summary>
        /// The texts for 20501 and 20502 give the bounds "0 ~ 30" and 990000 as plain words. The
        /// member name BudgetBelowMax is used as it stands, for the upper bound.
        /// </summary>
        [Description("预算小于系统的限制 0 ~ 30")]
        BudgetBelowMini = 20501,
        [Description("预算超过系统限制 990000")]
        BudgetBelowMax = 20502,
        /// <summary>
        /// 20911 means the daily budget must exceed the highest keyword or group bid. It belongs to
        /// the x0911 pattern: CampaignPriceExcessive 30911, GroupPriceExcessive 40911 and
        /// KeywordPriceExcessive 60911 are all price-versus-budget checks.
        /// </summary>
        [Description("用户每日预算必须大于最高关键词出价或者最高组出价，含比邻最高出价")]
        BudgetBelowPrice = 20911,
        /// <summary>
        /// 20101–20105 cover the excluded-IP list: an empty or malformed list, too many IPs, too
        /// many IPs with two wildcards, a bad IP format, and a duplicate IP.
        /// </summary>
        [Description("IP列表参数为空或格式有误")]
        ExcludeIpNull = 20101,
        [Description("IP数量超过限制")]
        ExcludeIpMax = 20102,
        [Description("带两颗星的ip数量超过限制")]
        ExcludeIpDoubleStarMax = 20103,
        [Description("IP格式错误")]
        ExcludeIpWrong = 20104,
        [Description("IP重复")]
        ExcludeIpRepeat = 20105,
        /// <summary>
        /// 20205 means an illegal request or an unknown budget type.
        /// </summary>
        [Description("更新错误，非法请求或者没有找到预算类型")]
        BudgetIllegalRequest = 20205,
        /// <summary>
        /// The budget edit rate limits differ by tier. Normally the gap between edits is 10 minutes
        /// and the cap is 20 edits a day; the VIP variants (20208–20209) allow a 2-minute gap and
        /// 300 a day. 20210 caps budget changes at 3 per day. WorkTimeRate (20211) has no text.
        /// </summary>
        [Description("十分钟内不能连续修改预算")]
        BudgetRate = 20206,
        [Description("一天内修改不能超过20次")]
        BudgetTimes = 20207,
        [Description("两分钟内不能连续修改")]
        BudgetRateVip = 20208,
        [Description("一天内修改不能超过300次")]
        BudgetTimesVip = 20209,
        [Description("每日修改预算不可超过3次")]
        BudgetDayRate = 20210,
        [Description("")]
        WorkTimeRate = 20211,
        /// <summary>
        /// 20701 and 20702 repeat the empty-budget and minimum-budget checks of 20201 and 20501 for
        /// another budget type.
        /// </summary>
        [Description("mediav 预算为空")]
        MediavBudgetEmpty = 20701,
        [Description("mediav 预算小于系统的限制 0 ~ 30")]
        MediavBudgetBelowMini = 20702,


        /// <summary>
        /// The account block runs from 20301 to 20349. No members are declared for 20326–20329.
        /// </summary>
        [Description("用户不存在")]
        AccountNotExist = 20301,	//用户不存在
        /// <summary>
        /// Several account codes (20302–20304, 20308, 20312–20313, 20318–20319, 20321, 20323,
        /// 20338–20339, 20341, 20344–20345) have empty Description strings.
        /// </summary>
        [Description("")]
        AccountExistCompany = 20302,
        [Description("")]
        AccountExistWebsite = 20303,
        [Description("")]
        AccountCrmError = 20304,
        [Description("company is empty")]
        AccountCompanyNull = 20305,
        [Description("area is empty")]
        AccountAreaNull = 20306,
        [Description("contacter is empty")]
        AccountContacterNull = 20307,
        [Description("")]
        AccountEmailNull = 20308,
        [Description("website is empty")]
        AccountWebsiteNull = 20309,
        [Description("telphone is empty")]
        AccountTelNull = 20310,
        [Description("mobile is empty")]
        AccountMobileNull = 20311,
        [Description("")]
        AccountBusinesslicenseNull = 20312,
        [Description("")]
        AccountTypeNull = 20313,
        [Description("email is empty")]
        AccountEmailError = 20314,
        [Description("website is error")]
        AccountWebsiteError = 20315,
        [Description("telphone format is error")]
        AccountTelFormat = 20316,
        [Description("mobile format is error")]
        AccountMobileFormat = 20317,
        [Description("")]
        AccountTypeError = 20318,
        [Description("")]
        AccountAreaError = 20319,
        [Description("address is empty")]
        AccountAddressNull = 20320,
        [Description("")]
        AccountAssignError = 20321,
        /// <summary>
        /// 20322 means the user has no permission for this ad type.
        /// </summary>
        [Description("用户没有这个广告类型的权限")]
        AccountPremissionDenied = 20322,
        [Description("")]
        AccountAssignKa = 20323,
        [Description("user industry is null")]
        AccountUserIndustryNull = 20324,
        [Description("user industry is invalid")]
        AccountUserIndustryInvalid = 20325,
        [Description("accout has exist")]
        AccountExit = 20330,
        [Description("uid is empty")]
        AccountUidEmpty = 20331,
        /// <summary>
        /// 20332–20335 cover mcc relations: the account is an mcc, is not an mcc, is already bound,
        /// or the relation does not match.
        /// </summary>
        [Description("this accout is mcc")]
        AccountIsMcc = 20332,
        [Description("this account is not mcc")]
        AccountIsNotMcc = 20333,
        [Description("this accout has been bind")]
        AccountHaveBind = 20334,
        [Description("mcc relation not match")]
        AccountMccNotMatch = 20335,
        [Description("user name is empty")]
        AccountUsernameNull = 20336,
        [Description("uid is invalid")]
        AccountUidInvilid = 20337,
        [Description("")]
        AccountClientCatagory = 20338,
        [Description("")]
        AccountUserCatagory = 20339,
        /// <summary>
        /// 20340 means the search product line is not enabled. 20343 is an invalid status value.
        /// </summary>
        [Description("搜索产品线未开通，请确认产品线状态是否正常")]
        AccountPlatType = 20340,
        [Description("")]
        AccountHaveingBind = 20341,
        [Description("this account in crm black list")]
        AccountInCrmBlackList = 20342,
        [Description("无效的状态值")]
        AccountBudgetInvalidStatus = 20343,
        [Description("")]
        AccountListStyle = 20344,
        [Description("")]
        AccountMvError = 20345,
        /// <summary>
        /// 20346–20349 cover login failure, an expired account, a wrong name or password, and an
        /// account status that does not meet requirements.
        /// </summary>
        [Description("登录失败")]
        AccountLoginError = 20346,
        [Description("账户已过期")]
        AccountLoginExpire = 20347,
        [Description("账户名和密码错误")]
        AccountLoginMistake = 20348,
        [Description("账户点睛状态不符合要求")]
        AccountStatusInvalid = 20349,
        /// <summary>
        /// The 2300x codes are declared out of order, 23003 and 23004 before 23001 and 23002. They
        /// cap keywords and creatives per account, and negative and exact-negative words per
        /// campaign.
        /// </summary>
        [Description("账户关键词数量超过限制")]
        AccountKeywordTooMany = 23003,
        [Description("账户创意数量超过限制")]
        AccountCreativeTooMany = 23004,
        [Description("计划下否词数量超过限制")]
        CampainNwsTooMany = 23001,
        [Description("计划下精否词数量超过限制")]
        CampainExsTooMany = 23002,
        /// <summary>
        /// 80203 means the account lacks deep link permission. Its value places it beside the 801xx
        /// authentication codes, not in the 20xxx account range.
        /// </summary>
        [Description("账户未开通deeplink权限")]
        UserOffDeeplink = 80203,

        /// <summary>
        /// 21000–21003 are area codes with empty Description strings.
        /// </summary>
        [Description("")]
        AreaIdNull = 21000,
        [Description("")]
        AreaInfoNull = 21001,
        [Description("")]
        AreaProvinceNull = 21002,
        [Description("")]
        AreaProvinceIdNull = 21003,

        /// <summary>
        /// The campaign block runs from 30101 to 31111. 301xx is existence, 302xx missing name or
        /// ID, 303xx duplicates, 304xx–305xx limits and budget, 306xx status and schedule, 307xx
        /// type, 309xx price versus budget, 310xx concurrent-update failures, and 311xx targeting
        /// fields.
        /// </summary>
        [Description("计划不存在")]
        CampainNotExist = 30101,	//计划不存在
        [Description("计划名称为空")]
        CampainNameNull = 30201,	//计划名称为空
        [Description("计划ID为空")]
        CampainIdNull = 30202,	//计划ID为空
        [Description("非搜索计划")]
        CampainIdInvalid = 30203,	//非搜索计划
        [Description("计划名称重名")]
        DuplicateCampainName = 30301,	//计划名称重名
        [Description("计划名称长度超长")]
        CampainExceedLength = 30401,	//计划名称长度超长 !
        [Description("账户计划数量超过限制")]
        CampaignsTooMany = 30402,	//账户计划数量超过限制 !
        /// <summary>
        /// CampaignBelowMini (30501) repeats at campaign level the minimum-budget text of the
        /// account-level BudgetBelowMini (20501).
        /// </summary>
        [Description("预算不能少于30")]
        CampaignBelowMini = 30501,	//预算 小于系统限制，目前是  0 ~ 30
        [Description("价格不能高于999999")]
        CampaignExceedMax = 30502,	//价格不能高于 999999
        [Description("预算无效")]
        CampaignBudgetIsValid = 30503,	//预算无效
        [Description("预算不能为空")]
        CampaignBudgetNull = 30504,	//预算为空
        [Description("十分钟内不能连续修改计划预算")]
        CampaignBudgetRate = 30505,
        [Description("Invalid value for campaign Status")]
        CampaignStatus = 30601,	//Invalid value for campaign Status
        [Description("地域值格式不正确")]
        CampaignRegion = 30602,	//地域值格式不正确
        [Description("投放时段参数有误")]
        CampaignScheduleSetting = 30603,	//投放时段参数有误
        [Description("开始日期大于结束日期或者开始时间早于当天日期")]
        CampaignDateRange = 30604,	//开始日期大于结束日期或者开始时间早于当天日期
        [Description("开始日期或结束日期格式不正确")]
        CampaignInvalidDate = 30605,	//开始日期或结束日期格式不正确
        /// <summary>
        /// The text lists the allowed type values 1, 2, 7 and 10. The enum itself does not check
        /// them.
        /// </summary>
        [Description("类型值非法 1,2,7,10")]
        CampaignInvalidType = 30701,	//类型值非法 1,2,7,10
        [Description("类型值为空")]
        CampaignTypeNull = 30702,	//类型值为空
        [Description("广告扩展类型错误")]
        CampaignInvalidExtType = 30703,	//广告扩展类型错误
        /// <summary>
        /// 31000–31005 are failures of concurrent updates to the plan, its area, its service, both,
        /// its ad extension type, and the group price. The trailing comments give the fuller
        /// wording.
        /// </summary>
        [Description("concurrent update plan is fail")]
        CampaignMultiCommitFail = 31000,	//concurrent update plan is fail
        [Description("area is fail")]
        CampaignAreaFail = 31001,	//concurrent update area is fail
        [Description("service is fail")]
        CampaignServiceFail = 31002,	//concurrent update service is fail
        [Description("area and service is fail")]
        CampaignAreaServiceFail = 31003,	//concurrent update area or service is fail
        [Description("ad ext type is fail")]
        CampaignAdExtTypeFail = 31004,	//concurrent update ad ext type is fail
        [Description("group price update fail")]
        CampaignGroupPriceFail = 31005,	//concurrent create interest pack group price is fail， please check price condition
        /// <summary>
        /// 30911 means the campaign budget must exceed group and keyword bids and must not exceed
        /// the search budget. 30912 and 30913 cover a keyword bid above the plan budget and a
        /// failure to get the keyword price.
        /// </summary>
        [Description("计划预算须高于推广组出价/关键词出价，计划预算不得高于搜索推广预算")]
        CampaignPriceExcessive = 30911,
        [Description("key price upper than plan budget")]
        CampaignKeyPriceUpperThanBudget = 30912,	//关键词出价 > 计划预算
        [Description("get key price failed")]
        CampaignKeyPriceFail = 30913,
        [Description("optype is invalid")]
        CampaignOptypeInvalid = 31011,
        /// <summary>
        /// 31101–31109 cover invalid targeting fields, and all but 31101 have empty texts. No
        /// member is declared at 31110, and 31111 means a device type is not allowed.
        /// </summary>
        [Description("device type is invalid")]
        CampaignDeviceTypeInvalid = 31101,
        [Description("")]
        CampaignPlatformInvalid = 31102,
        [Description("")]
        CampaignSexInvalid = 31103,
        [Description("")]
        CampaignOsInvalid = 31104,
        [Description("")]
        CampaignOperatorInvalid = 31105,
        [Description("")]
        CampaignCategoryInvalid = 31106,
        [Description("")]
        CampaignNetInvalid = 31107,
        [Description("")]
        CampaignOrientPriceInvalid = 31108,
        [Description("")]
        CampaignOrientPriceExcessive = 31109,
        [Description("计划的设备类型不正确")]
        CampaignDeviceTypeNotAllowed = 31111,

        /// <summary>
        /// The group block runs from 40101 to 41002. 403xx handles duplicate and conflicting
        /// negative keywords, 404xx counts and lengths, 405xx minimum price, and 407xx interest
        /// lookups.
        /// </summary>
        [Description("推广组不存在")]
        GroupNotExist = 40101,	//组不存在
        [Description("组名为空")]
        GroupNameNull = 40201,	//组名为空
        [Description("组默认出价为空")]
        GroupPriceNull = 40202,	//组默认出价为空
        [Description("组id为空")]
        GroupIdNull = 40203,	//组id为空
        [Description("group id invalid")]
        GroupIdInvalid = 40204,	//group id invalid
        [Description("组名重名")]
        DuplicateGroupName = 40301,	//组名重名 !
        [Description("关键词中包含重复数据")]
        NegativeKeywordConficted = 40302,	//关键词中包含重复数据 !
        /// <summary>
        /// NegativeWordExceedLength (40303) and ExceededMaxNegativeKeyword (40403) carry identical
        /// text: the negative or exact-negative keyword is over 40 characters.
        /// </summary>
        [Description("否定/精确否定关键词过长（超过40字符）")]
        NegativeWordExceedLength = 40303,	//否定/精确否定关键词过长！
        [Description("出价须小于1000元")]
        BiddingPriceMax = 40401,	//出价须小于1000元
        [Description("组名超过最大长度")]
        GroupNameExceeded = 40402,	//组名超过最大长度 !
        [Description("否定/精确否定关键词过长（超过40字符）")]
        ExceededMaxNegativeKeyword = 40403,	//否定/精确否定关键词过长！
        [Description("一个计划下不能添加超过1000个组")]
        TooManyGroupsInOne = 40404,	//一个计划下不能添加超过1000个组
        [Description("一个组下不能添加超过200个否定关键词")]
        NegativeKeywordExceeded = 40405,
        /// <summary>
        /// ExactNegativewordExceeded is 40411 but is declared between 40405 and 40406. The limit is
        /// 400 exact-negative keywords per group, against 200 ordinary negative keywords for 40405.
        /// </summary>
        [Description("一个组下不能添加超过400个精确否定关键词")]
        ExactNegativewordExceeded = 40411,	//精确否定关键词个数超过最大400个限制
        [Description("否定关键词格式有误")]
        NegativeKeywordInvalid = 40406,	//否定关键词格式有误 !
        [Description("group type is null")]
        GroupTypeNull = 40407,	//group type is null
        [Description("组的类型错误")]
        GroupTypeInvalid = 40408,	//组的类型错误
        [Description("关键词不能重复添加或同时添加为否定关键词和精确否定关键词")]
        NegativeKeywordRepetition = 40409,	//同一个词不能重复添加或同时添加为否定关键词和精确否定关键词 !
        /// <summary>
        /// The 0.3 yuan minimum bid text recurs in KeywordPriceLowSystem and KeywordPriceLowBid
        /// (60501–60502).
        /// </summary>
        [Description("出价不能低于最低价0.3元")]
        PriceBelowMini = 40501,	//出价不能低于最低价0.3元
        [Description("Invalid value for group Status")]
        GroupInvalidStatus = 40601,	//Invalid value for group Status
        [Description("none interest found under the group")]
        GroupInterestEmpty = 40701,	//none interest found under the group
        [Description("not found image size for this interest")]
        GroupInterestImageSizeEmpty = 40702,	//not found image size for this interest
        [Description("组出价须低于计划预算/账户预算")]
        GroupPriceExcessive = 40911,
        /// <summary>
        /// 41001 and 41002 cover a goods package ID that is empty or invalid.
        /// </summary>
        [Description("商品包ID为空")]
        GoodsIDEmpty = 41001,
        [Description("商品包无效")]
        GoodsPackageInvalid = 41002,

        /// <summary>
        /// The keyword block runs from 60101 to 61101. 601xx–602xx cover existence and IDs, 603xx
        /// duplicates, 604xx limits, 606xx content and URL checks, 607xx datetime, 608xx batch and
        /// price warnings, 609xx price versus budget, 610xx multi-update failures, and 611xx a
        /// missing left price.
        /// </summary>
        [Description("关键词不存在")]
        KeywordNotExist = 60101,	//关键词不存在
        [Description("关键词为空")]
        KeywordNull = 60102,	//关键词为空
        [Description("关键词格式错误")]
        KeywordInvalid = 60103,	//关键词格式错误
        [Description("关键词所在组为空")]
        KeywordGroupNull = 60201,	//关键词的组id为空
        [Description("关键词id为空")]
        KeywordIdNull = 60202,	//关键词id为空（更新时的关键词必须要有id）
        [Description("关键词id列表为空")]
        KeywordIdlistNull = 60203,	//关键词id列表为空
        [Description("关键词id无效")]
        KeywordIdInvalid = 60204,	//关键词id无效
        /// <summary>
        /// The duplicate variants are 60304 (a general duplicate), 60305 (a duplicate deletion) and
        /// 60306 (duplicates within one request).
        /// </summary>
        [Description("关键词重复")]
        KeywordDuplicate = 60304,	//关键词重复
        [Description("关键词重复删除")]
        KeywordDuplicateDeleted = 60305,	//关键词重复删除
        [Description("提交的关键词有重复")]
        KeywordDuplicateInRequest = 60306,	//提交的关键词有重复
        /// <summary>
        /// The text limits a single add to 1000 keywords. KeywordTooMany (60405) separately caps a
        /// group at 5000 keywords.
        /// </summary>
        [Description("添加关键词数量不能超过1000")]
        KeywordExceedAction = 60401,	//添加的普通关键词数量不能超过1000 !
        [Description("Too Many results in one request")]
        KeywordExceedResult = 60402,	//Too Many results in one request
        [Description("关键词出价不能大于1000")]
        KeywordPriceExceedSystem = 60403,	//出价不能超出系统允许的上限值 !
        [Description("关键词出价超出出价范围")]
        KeywordPriceExceedQuota = 60404,	//关键词出价超出出价范围
        [Description("一个组下不能添加超过5000个关键词")]
        KeywordTooMany = 60405,	//一个组下不能添加超过5000个关键词 !
        [Description("关键词长度超过最大限制")]
        KeywordExceedLength = 60406,	//关键词长度超过最大限制 !
        [Description("访问网址超出最大度")]
        KeywordDestUrlExceedLength = 60407,
        /// <summary>
        /// KeywordPriceLowSystem and KeywordPriceLowBid share one text. The trailing comments
        /// separate a system minimum from a minimum derived from the group bid.
        /// </summary>
        [Description("出价不能低于最低价0.3元！")]
        KeywordPriceLowSystem = 60501,	//价格不能小于系统的下限值
        [Description("出价不能低于最低价0.3元！")]
        KeywordPriceLowBid = 60502,	//出价不能低于组出价的下限值
        [Description("关键词状态为空")]
        KeywordStatus = 60601,	//关键词状态为空
        [Description("访问网址与注册信息网址不一致")]
        KeywordUrlDomain = 60602,	//访问网址必须属于注册信息中的网址 !
        [Description("网址文件类型不支持")]
        KeywordUrlFiletype = 60603,	//网址中包含不支持的文件类型 !
        [Description("访问地址格式错误")]
        KeywordUrlFormat = 60604,	//访问地址的格式不符合规则 !
        [Description("关键词匹配模式错误")]
        KeywordMatchType = 60605,	//关键词的匹配模式不合法 !
        [Description("字符类型错误")]
        KeywordInvalidChar = 60606,	//关键词包含非法字符 !
        [Description("Included trademark")]
        KeywordTrademark = 60607,	//Included trademark
        [Description("Included competing word")]
        KeywordCompeteWord = 60608,	//Included competing word
        [Description("Included blackword")]
        KeywordBlackword = 60609,	//Included blackword
        [Description("Competing word id is null")]
        KeywordCompeteWordIdNull = 60610,	//Competing word id is null
        [Description("Competing word id invalid")]
        KeywordCompeteWordIdInvalid = 60611,	//Competing word id invalid
        [Description("Competing word over max num")]
        KeywordCompeteWordTooMany = 60612,	//Competing word over max num
        [Description("Competing word not exist")]
        KeywordCompeteWordNotExist = 60613,	//Competing word not exist
        [Description("Word Match is null")]
        KeywordMatchTypeIsNull = 60614,	//Word Match is null
        [Description("Keyword Status is null")]
        KeywordStatusIsNull = 60615,	//Keyword Status is null
        [Description("Datetime too early than now")]
        KeywordDatetimeSmall = 60701,	//Datetime too early than now
        [Description("Datetime too far from now")]
        KeywordDatetimeBig = 60702,	//Datetime too far from now
        [Description("Words do not belong to the group")]
        KeywordDiffGroup = 60801,	//Words do not belong to the group
        [Description("")]
        KeywordParamWarning = 60802,
        [Description("")]
        KeywordPriceWarning = 60803,
        [Description("Nums of batch operate words is invalid")]
        KeywordBatchNumInvalid = 60804,	//Nums of batch operate words is invalid
        [Description("请输入有效的数字格式")]
        KeywordPriceInvalid = 60805,	//Keyword price format is invalid
        /// <summary>
        /// The "%d" in the trailing comment is a format placeholder in that comment only. The
        /// Description is plain text meaning "bid cannot be empty".
        /// </summary>
        [Description("出价不能为空")]
        KeywordPriceIsNull = 60806,	//wordInfo[%d].price is null
        [Description("")]
        KeywordLeftPriceInvalid = 60807,
        [Description("关键词出价须低于计划预算/账户预算")]
        KeywordPriceExcessive = 60911,
        /// <summary>
        /// 61001–61003 are multi-update failures with empty texts. 61004 means a keyword in a
        /// mobile-only plan cannot change its PC URL.
        /// </summary>
        [Description("")]
        KeywordUpdateMultiAllFail = 61001,
        [Description("")]
        KeywordUpdateMultiFail = 61002,
        [Description("")]
        KeywordExtUpdateMultiFail = 61003,
        [Description("仅移动计划关键词不能修改pc访问网址")]
        KeywordDeviceType = 61004,
        [Description("")]
        KeywordLeftPriceNotExist = 61101,


        /// <summary>
        /// Picture codes use six digits: 2500xx for gallery and upload checks, 2501xx for picture
        /// topics, 2502xx for device mismatches, and 2503xx for encoding and file creation.
        /// </summary>
        [Description("图片不在我的图库")]
        PicNotExist = 250001,	//图片不在我的图库
        [Description("组下图片超过限额")]
        PicNumExceeded = 250002,	//组下图片超过限额
        [Description("组下图片重复")]
        PicDuplicated = 250003,	//组下图片重复
        [Description("图片大小无效")]
        PicInvalidSize = 250004,	//图片大小无效
        [Description("图片上传失败")]
        PicUploadFailed = 250005,	//图片上传失败
        [Description("文件大小无效")]
        PicInvalidFileSize = 250006,	//文件大小无效
        [Description("图片尺寸比例不合法")]
        PicInvalidRatio = 250007,	//图片尺寸比例不合法
        [Description("无效的文件类型")]
        PicInvalidFileType = 250008,	//无效的文件类型
        [Description("图片一次请求超过限额")]
        PicNumExceededInOneReq = 250009,	//图片一次请求超过限额

        [Description("图片主题为空")]
        PicTagNull = 250101,	//图片主题为空！
        [Description("图片主题不能超过40个字节")]
        PicTagLength = 250102,	//图片主题不能超过40个字节！
        [Description("图片主题超过限额")]
        PicTagNum = 250103,	//图片主题超过限额！

        [Description("pc图片投放到仅能投放移动的计划中")]
        PicGroupDeviceError = 250201,	//pc图片投放到仅能投放移动的计划中！

        [Description("图片编码错误")]
        PicEncodeError = 250301,	//图片编码错误
        [Description("获取不到图片ext信息")]
        PicExtError = 250302,	//获取不到图片ext信息
        [Description("不允许上传的图片类型")]
        PicExtNotAllow = 250303,	//不允许上传的图片类型
        [Description("无法在服务器上创建图片文件")]
        PicExtCreateFailed = 250304,	//无法在服务器上创建图片文件

        /// <summary>
        /// The tag block runs from 28201 to 28506. The texts state limits of 10 ordinary tags,
        /// 32-character names, 2000 keywords in the important-keyword tag, and 500,000 bindings.
        /// </summary>
        [Description("标签名称为空")]
        TagNameNull = 28201,	//标签名称为空
        [Description("标签ID为空")]
        TagIDNull = 28202,	//标签ID为空
        [Description("设置了当前账户不存在的标签（请先下载账户物料同步账户最新标签信息）")]
        TagIDInvalid = 28203,	//设置了当前账户不存在的标签（请先下载账户物料同步账户最新标签信息）
        [Description("普通标签数量超出限制(10个)")]
        TagTooMany = 28204,	//普通标签数量超出限制(10个)
        [Description("标签名称重复")]
        DuplicateTagName = 28301,	//标签名称重复
        [Description("标签名称不允许超出32个字符")]
        TagExceedLength = 28401,	//标签名称不允许超出32个字符
        [Description("重点关键词标签不允许被编辑或删除")]
        TagIsImportant = 28501,	//重点关键词标签不允许被编辑或删除
        [Description("重点关键词标签内关键词数量已达上限(2000个)")]
        TagImportantBindTooMany = 28502,	//重点关键词标签内关键词数量已达上限(2000个)
        [Description("标签绑定关系数量已达上限（50万）")]
        TagBindTooMany = 28503,	//标签绑定关系数量已达上限（50万）
        [Description("商品计划下的关键词不允许被标记为“重点关键词标签”")]
        TagPlanTypeInvalid = 28504,	//商品计划下的关键词不允许被标记为“重点关键词标签”
        [Description("关键词已绑定此标签")]
        TagBindExist = 28505,	//关键词已绑定此标签
        [Description("关键词未绑定此标签")]
        TagBindNotExist = 28506,	//关键词未绑定此标签

        /// <summary>
        /// The invite-code codes 22001–22004 have English descriptions and Chinese trailing
        /// comments with the same meaning.
        /// </summary>
        [Description("invite code invalid")]
        InviteCodeInvalid = 22001,	//无效的推广码
        [Description("invite code has exist")]
        InviteCodeExist = 22002,	//推广码已存在
        [Description("invite code not exist")]
        InviteCodeNotExist = 22003,	//推广码不存在
        [Description("invite code has been used")]
        InviteCodeUsed = 22004,	//推广码已被使用

        /// <summary>
        /// 100001–100102 are interface format and parameter errors, including a negative price.
        /// </summary>
        [Description("wrong format")]
        InterfaceWrongFormat = 100001,	//接口调用错误
        [Description("params invalid")]
        InterfaceParamsInvalid = 100101,	//参数不合法
        [Description("param price is under 0")]
        InterfaceParamsPriceUnderZero = 100102,	//价格参数为负数

        /// <summary>
        /// 70101 means the interest ID is null. 70109 means yesterday's report is not yet
        /// generated, and 70110 that an identical report is already being customised.
        /// </summary>
        [Description("interest id is null")]
        InterestId = 70101,	//interest id is null
        [Description("Yesterday's report has not been generated")]
        ReportUnvailable = 70109,
        [Description("已经有相同的报表正在定制")]
        ReportRepetition = 70110,

        /// <summary>
        /// The cert codes 60001–60004 have empty texts. Numerically they sit just below the keyword
        /// block that starts at 60101.
        /// </summary>
        [Description("")]
        CertDataError = 60001,
        [Description("")]
        CertCountOverflow = 60002,
        [Description("")]
        CertDataEmpty = 60003,
        [Description("")]
        CertExpireShort = 60004,

        /// <summary>
        /// The egoods codes 100201–100208 share the 100xxx range with the interface codes but use
        /// the 1002xx sub-range.
        /// </summary>
        [Description("egoods premission denied")]
        EgoodsPremissionDenied = 100201,
        [Description("not match egoods group type")]
        EgoodsGroupNotMatchType = 100202,
        [Description("egood id invalid")]
        EgoodsIdInvalid = 100203,
        [Description("get apith info fail")]
        EgoodsInfoFail = 100204,
        [Description("product has been off line")]
        EgoodsOffline = 100205,	//product has been off line
        [Description("egood id is null")]
        EgoodsIdIsNull = 100206,
        [Description("goodsInfo is null")]
        EgoodsInfoIsNull = 100207,
        [Description("goodsInfo invalid")]
        EgoodsInfoInvalid = 100208,

        /// <summary>
        /// 160001–160003 cover an empty import ID, an empty oper_type and an invalid exchange.
        /// 160004–160006 have empty texts.
        /// </summary>
        [Description("empty import id")]
        BatchImportId = 160001,
        [Description("empty oper_type")]
        BatchOperType = 160002,
        [Description("invalid exchange")]
        BatchExchange = 160003,
        [Description("")]
        BatchPlanListError = 160004,
        [Description("")]
        BatchConditionExist = 160005,
        [Description("")]
        BatchWaiting = 160006,

        /// <summary>
        /// The expand block runs from 180001 to 180019. Several members have empty texts, and for
        /// those only the trailing comment hints at the condition.
        /// </summary>
        [Description("")]
        ExpandPlanId = 180001,	//plan id should be interger
        [Description("请求缺少推广组主键")]
        ExpandGroupId = 180002,	//group id not exists
        [Description("扩展类型错误")]
        ExpandAdtype = 180003,	//ad type error
        [Description("")]
        ExpandDataEmpty = 180004,	//add no extention
        [Description("数量超过限制")]
        ExpandDataNum = 180005,	//too many extentions
        [Description("")]
        ExpandDataHas = 180006,	//add extention but exists
        /// <summary>
        /// The text says the words must not contain "{^}".
        /// </summary>
        [Description("文字不得含有{^}")]
        ExpandCaption = 180007,	//word containt prhibited char
        [Description("")]
        ExpandLengthMin = 180008,	//char length too small
        [Description("")]
        ExpandLengthMax = 180009,	//char length too big
        [Description("扩展字段缺失")]
        ExpandEmpty = 180010,	//extention is empty
        [Description("比翼id不存在")]
        ExpandId = 180011,	//monkeyof not exists
        [Description("")]
        ExpandUserId = 180012,	//user id error
        [Description("URL格式不合法")]
        ExpandUrlDomain = 180013,	//expand url domain error
        [Description("电话格式错误")]
        ExpandPhone = 180014,	//phone number format error
        [Description("扩展数量太多")]
        ExpandTooMany = 180015,	//add too many extention
        [Description("图片链接无效")]
        ExpandImgurlInvalid = 180016,	//imgurl invalid
        [Description("图片链接文件类型错误")]
        ExpandImgurlFiletypeInvalid = 180017,	//imgurl filetype error
        [Description("扩展app id无效")]
        ExpandAppIdInvalid = 180018,	//appid invalid
        [Description("")]
        ExpandStatus = 180019,	//status invalid

        /// <summary>
        /// BaseGoodId is 17001, with five digits. It is distinct from KrRecyclebinAddFail at
        /// 170001, with six digits.
        /// </summary>
        [Description("empty good id")]
        BaseGoodId = 17001,	//empty good id
        /// <summary>
        /// 70700–70704 cover the assist-app cases: an empty or offline unit ID, missing user info,
        /// bad paging values, and a blacklisted app.
        /// </summary>
        [Description("")]
        AssistAppNull = 70700,	//open unit id empty
        [Description("")]
        AssistAppOffline = 70701,	//open unit id offline
        [Description("user id or user name")]
        AssistAppUserInfo = 70702,	//empty user id or user name
        [Description("pn or rn is warning!")]
        AssistAppPageWarning = 70703,	//page or row count error
        [Description("")]
        AppIsBlack = 70704,	//app is black

        /// <summary>
        /// 110001–110102 cover audit connection and blacklist or keyword check failures.
        /// </summary>
        [Description("操作失败")]
        AuditConnectFail = 110001,	//get audit connect fail
        [Description("blacklist check was fail")]
        AuditCheckBlackListFail = 110101,	//audit check blacklist error
        [Description("keyword blacklist check fail")]
        AuditCheckKeywordError = 110102,	//audit check keyword fail

        [Description("mqproxy setting faild")]
        ProxySettingFaild = 190001,	//mqproxy setting faild

        /// <summary>
        /// The app block runs from 150001 to 150038. Place, style, location and plan-relation codes
        /// follow at 151xxx, 152xxx, 153xxx and 154xxx, all with empty texts.
        /// </summary>
        [Description("unexist app id")]
        AppId = 150001,	//unexist app id
        [Description("unexist user id")]
        AppUserId = 150002,	//unexist user id
        [Description("unexist both user id and app id")]
        AppUserAppId = 150003,	//unexist both user id and app id
        [Description("app level is empty")]
        AppLeverEmpty = 150004,	//app level is empty
        [Description("exist user app relationship")]
        AppRelationExist = 150005,	//exist user app relationship
        [Description("unexist user app relationship")]
        AppRelationNotExist = 150006,	//unexist user app relationship
        [Description("app search condition invalid")]
        AppSearchConditionInvalid = 150007,	//app search condition invalid
        [Description("app level invalid")]
        AppLevelInvalid = 150008,	//app level invalid
        [Description("app fields invalid")]
        AppFieldsInvalid = 150009,	//app fields invalid
        [Description("app token check failed")]
        AppTokenCheckFailed = 150010,	//app token check failed
        [Description("app advert status check failed")]
        AppAdvertStatusCheckFailed = 150011,	//app advert status check failed
        [Description("app level not pass")]
        AppLevelNotPass = 150012,	//app level not pass
        [Description("app advert in audit status")]
        AppAdvertStatusAudit = 150013,	//app advert in audit status
        [Description("app advert in deny status")]
        AppAdvertStatusDeny = 150014,	//app advert in deny status
        [Description("app advert in re-audit status")]
        AppAdvertStatusReaudit = 150015,	//app advert in re-audit status
        [Description("apkids is not exist")]
        AkpidNotExist = 150016,
        /// <summary>
        /// 150035 means the app does not exist. 150017–150034 have no members.
        /// </summary>
        [Description("app 不存在")]
        AppNotExist = 150035,
        [Description("")]
        AppHaveExist = 150036,
        [Description("")]
        AppNumFull = 150037,
        [Description("")]
        AppidIsDiff = 150038,
        [Description("")]
        PlaceIdNull = 151001,	//广告详细位置id为空
        [Description("")]
        PlaceNotExist = 151002,	//广告详细位置元组不存在
        [Description("")]
        PlaceIdHaveNull = 151003,	//广告详细位置id有空值
        [Description("")]
        StyleNotExist = 152001,	//广告样式元组不存在
        [Description("")]
        StyleIdNull = 152002,	//广告样式id为空
        [Description("")]
        StylePlanTypeNull = 152003,	//广告租计划类型为空
        [Description("")]
        LocationNotExist = 153001,	//定价位置tuple不存在
        [Description("")]
        LocationIdNull = 153002,	//定价位置id为空
        /// <summary>
        /// The trailing comment describes a location CPM below 0.6 yuan. The Description is empty.
        /// </summary>
        [Description("")]
        LocationLowPrice = 153003,	//定价位置cpm指标存在小于0.6元
        [Description("")]
        LocationTypeInvalid = 153004,	//定价样式类型无效
        [Description("")]
        AppplanNotExist = 154001,	//计划关联信息无效

        /// <summary>
        /// 170001–170015 cover recycle bin add and remove failures, tag and style checks, query and
        /// quantity limits, and insid and word parameters.
        /// </summary>
        [Description("keywords add kr recyclebin failed")]
        KrRecyclebinAddFail = 170001,	//keyword add to kr recyclebin failed
        [Description("keywords remove kr recyclebin failed")]
        KrRecyclebinRemoveFail = 170002,	//keyword remove from kr recyclebin failed
        [Description("tag invalid")]
        KrTagInvalid = 170003,	//tag invalid
        [Description("reStyle invalid")]
        KrRestyleInvalid = 170004,	//restyle invalid
        [Description("query is null")]
        KrQueryNull = 170005,	//query is null
        [Description("quantity invalid")]
        KrQuantityInvalid = 170006,	//quantity invalid
        [Description("too much quantity")]
        KrQuantityMax = 170007,	//too much quantity
        [Description("keyword is empty")]
        KrRecyclebinWordEmpty = 170008,	//keyword not set
        [Description("keyword exceed")]
        KrRecyclebinWordExceed = 170009,	//keyword too long
        [Description("keywords num exceed the system allow")]
        KrRecyclebinWordTooMany = 170010,	//too many keywords
        [Description("Param insid is null")]
        KrInsidNull = 170011,	//insid is null
        [Description("Param insid is invalid")]
        KrInsidInvalid = 170012,	//insid is invalid
        [Description("Param word is null")]
        KrWordNull = 170013,	//word is null
        [Description("Param word is invalid")]
        KrWordInvalid = 170014,	//word is invalid
        [Description("Param word too many")]
        KrWordTooMany = 170015,	//too many words

        /// <summary>
        /// The folder codes 200001–200009 all have empty Description strings.
        /// </summary>
        [Description("")]
        FolderParamTypeEmpty = 200001,
        [Description("")]
        FolderParamFidEmpty = 200002,
        [Description("")]
        FolderParamQuerytime = 200003,
        [Description("")]
        FolderParamFoldernameEmpty = 200004,
        [Description("")]
        FolderParamFoldernameLength = 200005,
        [Description("")]
        FolderExist = 200006,
        [Description("")]
        FolderMax = 200007,
        [Description("")]
        FolderCreateFail = 200008,
        [Description("")]
        FolderKeywordFail = 200009,

        /// <summary>
        /// The ranking codes skip 210004 and 210005. 210006 limits ranking-watch keywords to 200.
        /// </summary>
        [Description("")]
        RankingParamType = 210001,
        [Description("")]
        RankingParamKid = 210002,
        [Description("")]
        RankingParamStatus = 210003,
        [Description("最多添加200个看排名关键词")]
        RankingParamLengthLimit = 210006,

        /// <summary>
        /// The strategy codes 220001–220011 all have empty Description strings.
        /// </summary>
        [Description("")]
        StrategyParamSidEmpty = 220001,
        [Description("")]
        StrategyDataError = 220002,
        [Description("")]
        StrategyParamSnameEmpty = 220003,
        [Description("")]
        StrategyParamPremiumEmpty = 220004,
        [Description("")]
        StrategyParamSnameLengthLimit = 220005,
        [Description("")]
        StrategyParamPremiumLengthLimit = 220006,
        [Description("")]
        StrategyExist = 220007,
        [Description("")]
        StrategyCreateFail = 220008,
        [Description("")]
        StrategyKeywordOverLimit = 220009,
        [Description("")]
        StrategyUpdateNull = 220010,
        [Description("")]
        StrategyIdError = 220011,

        [Description("")]
        SearchImageNum = 230001,

        /// <summary>
        /// The login codes mix small values (1000, 1004, 1351, 4001–5099), 20000 and 20005,
        /// 65006–65007 and 1020400. None of them collides with a value elsewhere in the enum.
        /// </summary>
        [Description("参数不正确 ")]
        ParameterWrong = 4001,
        /// <summary>
        /// ParameterWrong (4001) and UCenterParameterError (4002) have the same text, "parameter
        /// incorrect", including a trailing space.
        /// </summary>
        [Description("参数不正确 ")]
        UCenterParameterError = 4002,
        [Description("密码不能为空")]
        PasswordEmpty = 5002,
        [Description("帐号不能为空")]
        UserNameEmpty = 5006,
        [Description("帐号不存在")]
        UCenterAccountNotExist = 5007,
        [Description("系统错误，无法获取用户信息 ")]
        CanNotGetUserInfo = 5008,
        [Description("密码错误")]
        PasswordWrong = 5009,
        [Description("需要显示验证码 ")]
        NeedAuthCode = 5010,
        [Description("验证码错误")]
        AuthCodeWrong = 5011,
        /// <summary>
        /// AuthCodeErrorCountRestrict is 1020400, far outside the 50xx login codes it is declared
        /// among. The text means too many wrong verification codes, please retry later.
        /// </summary>
        [Description("验证码错误次数过多，请稍后重试")]
        AuthCodeErrorCountRestrict = 1020400,
        [Description("无效的请求")]
        InvalidRequest = 5012,
        [Description("密码错误次数超限，请改天再试")]
        PasswordWrongCountRestrict = 5025,
        [Description("未知错误")]
        UnknownError = 5099,
        [Description("手机卫士老帐号登录")]
        MobileDefenderOldAccount = 1000,
        [Description("手机号未经真实性校验，须激活后方可使用")]
        MobileNeedVerify = 1004,
        /// <summary>
        /// EmailNotActive (20000) and EmailActiveNotComplete (20005) fall just below the 201xx
        /// excluded-IP codes. They are separate login conditions despite the nearby values.
        /// </summary>
        [Description("登录邮箱已被注册但未激活")]
        EmailNotActive = 20000,
        [Description("登录邮箱未完成验证，请输入原帐号")]
        EmailActiveNotComplete = 20005,
        [Description("短信登录时验证码输入错误")]
        SMSAuthCodeError = 1351,
        /// <summary>
        /// 65006 and 65007 cover abnormal IP activity and overly frequent logins from one phone
        /// number during SMS login.
        /// </summary>
        [Description("短信登录时IP操作异常，请稍后再试")]
        SMSAuthIpAbnormal = 65006,
        [Description("短信登录时同一手机号登录过于频繁,请稍后再试")]
        SmsLoginTooFrequently = 65007,
        /// <summary>
        /// The texts contain "(404)" and "(502)", but the values are 5000000 and 5000002. Casting
        /// 404 or 502 gives no member.
        /// </summary>
        [Description("(404)接口超时，请稍后重试。")]
        ConnectTimeOut = 5000000,
        [Description("无法响应")]
        ServerWrong = 5000001,
        [Description("(502)网络异常，请查看您的网络或者联系网管。")]
        UnConnectToServer = 5000002,
        /// <summary>
        /// This is the last member and has no trailing comma, so a member appended after it needs
        /// one. An appended member written without an explicit value would get 5000004.
        /// </summary>
        [Description("该帐户非点睛用户，无法在此客户端登录")]
        InvalidDianjingUser = 5000003 //非点睛用户账号
    }
}
