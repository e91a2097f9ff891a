/*
 * Wraps one CSV row and exposes each column as a string property, finding columns by header text
 * rather than by fixed position. A static map ties each property name to the header title it
 * expects. An instance map, supplied per file, ties each header title to its column index. Every
 * getter goes through GetValue, which chains the two lookups and then reads the field from the
 * reader. Columns may therefore appear in any order in the file, as long as the header row carries
 * the expected titles.
 */
using EvroVo.Common.Utils;
using System.Collections.Generic;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// Nothing is cached: each property access repeats the whole lookup chain and reads from the
    /// stored reader at that moment.
    /// </summary>
    public class MaterialCsvDataItem {
        /// <summary>
        /// Maps property name to expected header title. It is shared by all instances and filled
        /// once by the static constructor. A property whose name is missing here makes GetValue
        /// throw, so adding a new property also needs a matching entry.
        /// </summary>
        static Dictionary<string, string> _InnerPropertyTitleMap;
        /// <summary>
        /// Runs once, before the type is first used. The entries are added through a collection
        /// initializer, so a repeated key would throw here and make every later use of the type
        /// fail with TypeInitializationException.
        /// </summary>
        static MaterialCsvDataItem() {
            _InnerPropertyTitleMap = new Dictionary<string, string>() {
                { "ID", "ID" },

                { "PlanTitle", "推广计划名称" },
                { "PlanExpAmt", "推广计划每日预算"},
                { "Device", "推广计划设备类型"},
                { "PlanStatus", "推广计划状态"},
                { "PlanSystemStatus", "推广计划系统状态"},
                { "Region", "推广计划推广地域"},
                { "AdPlanAreaRatio", "推广计划推广地域系数"},
                { "PlanServiceRatio", "推广计划推广时段系数"},
                { "IsSearchLocation", "搜索地域意图定位"},
                { "Schedule", "推广计划推广时段"},
                { "MobileHighQualitySwitch", "移动优质流量时段投放开关"},
                { "MobileHighQualityPremium", "移动优质流量时段溢价系数"},
                { "StartDate", "推广计划开始时间"},
                { "EndDate", "推广计划结束时间"},
                { "MPricePercent", "移动搜索出价比例"},

                { "GroupTitle", "推广组名称"},
                { "GroupPrice", "推广组出价"},
                { "GroupStatus", "推广组状态"},
                { "GroupSystemStatus", "推广组系统状态"},
                { "GroupImageInfo", "推广组创意配图"},
                { "GroupIndustryTags", "推广组投放业务"},
                { "PlanNegativewords", "计划否定关键词"},
                { "PlanAccurateNegativewords", "计划精确否定关键词" },
                { "GroupNegativewords", "组否定关键词"},
                { "GroupAccurateNegativewords", "组精确否定关键词"},

                { "KeywordTitle", "关键词"},
                { "MatchType", "关键词匹配模式"},
                { "KeywordPrice", "关键词出价"},
                { "KeywordState", "关键词状态"},
                { "UnpopularWordsTag", "是否冷门关键词"},
                { "KeywordSystemState", "关键词系统状态"},
                { "KeywordMAuditStatus", "关键词移动系统状态"},
                { "MinPrice", "关键词建议最低起价"},
                { "Score", "关键词质量度"},
                { "MScore", "关键词移动质量度"},
                { "MUrl", "关键词移动链接网址"},
                { "Left3Price", "关键词左侧前三建议价"},
                { "LeftPrice", "关键词左侧建议价"},
                { "IsWildcard", "关键词不可带入"},
                { "WildcardFialCause", "关键词不可带入原因"},

                { "CreativityTitle", "创意标题"},
                { "Description1", "创意描述1"},
                { "Description2", "创意描述2"},
                { "CreativityStatus", "创意状态"},
                { "CreativitySystemStatus", "创意系统状态"},
                { "CreativityMAuditStatus", "创意移动系统状态"},
                { "IdealPreference", "创意偏好"},
                { "DisplayUrl", "显示网址"},
                { "TargetUrl", "链接网址"},
                { "MDisplayUrl", "创意移动显示网址"},
                { "MTargetUrl", "创意移动链接网址"},
                { "ZenmeniaData", "凤舞数据"},
                { "ZenmeniaState", "凤舞状态"},
                { "ZenmeniaSystemState", "凤舞系统状态"},

                { "RejectCause", "拒绝原因"},
                { "MRejectCause", "移动拒绝原因"},

                { "CreateTime", "创建时间"},
                { "ModifyTime", "修改时间"},

                { "MaterialType", "物料类型"},
                { "PlanType", "计划类型"},
                { "Tag", "标签"},

                { "DeepLinkUrl", "应用调起网址"},
            };
        }
        /// <summary>
        /// Maps header title to the column position for the file this row came from. It is supplied
        /// by the caller and kept by reference, so one map built from the header row can be shared
        /// by every row of that file.
        /// </summary>
        Dictionary<string, int> _InnerTitleColumnMap;
        /// <summary>
        /// Source of the field values, indexed by the positions taken from the header map.
        /// </summary>
        ICsvReader _InnerCsvItem;
        /// <summary>
        /// Only emptiness is checked here. Whether the header map actually contains the title a
        /// given property needs is found out later, the first time that property is read, so a
        /// half-matching header still constructs without error.
        /// </summary>
        public MaterialCsvDataItem(Dictionary<string,int> titleColumnMap,ICsvReader csvItem) {
            _InnerTitleColumnMap = titleColumnMap;
            _InnerCsvItem = csvItem;
            if (_InnerCsvItem == null || _InnerCsvItem.FieldsCount == 0) {
                throw new System.Exception("数据行不能为空！");
            }
            if (_InnerTitleColumnMap == null || _InnerTitleColumnMap.Count == 0) {
                throw new System.Exception("数据列头不能为空！");
            }
        }

        /// <summary>
        /// Resolves a property in three steps, each with its own exception: property name to title
        /// through the static map, title to column index through the header map, then a bounds
        /// check against the row's field count. Example: if the header map puts the GroupPrice
        /// title at index 7 but this row has only 5 fields, the third check throws with the
        /// property name instead of letting the reader's indexer fail.
        /// </summary>
        string GetValue(string propertyName) {
            // The getters always pass nameof(...), so this null result is reachable only from a
            // direct call with an empty name.
            if (string.IsNullOrEmpty(propertyName)) {
                return null;
            }
            string titleStr;
            if (!_InnerPropertyTitleMap.TryGetValue(propertyName,out titleStr)) {
                throw new System.Exception($"{propertyName}未配置对应数据列！");
            }
            int titleColumnIndex;
            if (!_InnerTitleColumnMap.TryGetValue(titleStr,out titleColumnIndex)) {
                throw new System.Exception($"表头不存在{titleStr}数据列！");
            }
            // Catches short rows, such as a line with fewer fields than the header row declared.
            if (titleColumnIndex >= _InnerCsvItem.FieldsCount) {
                throw new System.Exception($"{propertyName}数据列索引超出表头最大范围！");
            }
            // The raw field text is returned unparsed; converting numbers, dates or statuses is
            // left to callers.
            return _InnerCsvItem[titleColumnIndex];
        }

        /// <summary>
        /// Every property below follows one pattern: the getter passes its own name to GetValue. A
        /// property name must therefore match a key in the static map exactly, and renaming a
        /// property without renaming its key makes reads of it throw.
        /// </summary>
        public string ID {
            get {
                return GetValue(nameof(ID));
            }
        }
        /// <summary>
        /// 计划名称
        /// </summary>
        public string PlanTitle {
            get {
                return GetValue(nameof(PlanTitle));
            }
        }

        public string PlanExpAmt {
            get {
                return GetValue(nameof(PlanExpAmt));
            }
        }

        public string Device {
            get {
                return GetValue(nameof(Device));
            }
        }

        public string PlanStatus {
            get {
                return GetValue(nameof(PlanStatus));
            }
        }

        public string PlanSystemStatus {
            get {
                return GetValue(nameof(PlanSystemStatus));
            }
        }

        public string Region {
            get {
                return GetValue(nameof(Region));
            }
        }

        public string AdPlanAreaRatio {
            get {
                return GetValue(nameof(AdPlanAreaRatio));
            }
        }

        public string PlanServiceRatio {
            get {
                return GetValue(nameof(PlanServiceRatio));
            }
        }

        public string IsSearchLocation {
            get {
                return GetValue(nameof(IsSearchLocation));
            }
        }

        public string Schedule {
            get {
                return GetValue(nameof(Schedule));
            }
        }

        /// <summary>
        /// Declared among the plan properties, but the column it reads depends only on its map
        /// entry; the order of property declarations never affects which column is used.
        /// </summary>
        public string PlanNegativewords {
            get {
                return GetValue(nameof(PlanNegativewords));
            }
        }

        public string PlanAccurateNegativewords {
            get {
                return GetValue(nameof(PlanAccurateNegativewords));
            }
        }

        public string MobileHighQualitySwitch {
            get {
                return GetValue(nameof(MobileHighQualitySwitch));
            }
        }

        public string MobileHighQualityPremium {
            get {
                return GetValue(nameof(MobileHighQualityPremium));
            }
        }

        public string StartDate {
            get {
                return GetValue(nameof(StartDate));
            }
        }

        public string EndDate {
            get {
                return GetValue(nameof(EndDate));
            }
        }

        public string MPricePercent {
            get {
                return GetValue(nameof(MPricePercent));
            }
        }

        /// <summary>
        /// 组名称
        /// </summary>
        public string GroupTitle {
            get {
                return GetValue(nameof(GroupTitle));
            }
        }

        public string GroupPrice {
            get {
                return GetValue(nameof(GroupPrice));
            }
        }

        public string GroupStatus {
            get {
                return GetValue(nameof(GroupStatus));
            }
        }
        public string GroupSystemStatus {
            get {
                return GetValue(nameof(GroupSystemStatus));
            }
        }

        public string GroupImageInfo {
            get {
                return GetValue(nameof(GroupImageInfo));
            }
        }

        public string GroupIndustryTags {
            get {
                return GetValue(nameof(GroupIndustryTags));
            }
        }

        public string GroupNegativewords {
            get {
                return GetValue(nameof(GroupNegativewords));
            }
        }
        public string GroupAccurateNegativewords {
            get {
                return GetValue(nameof(GroupAccurateNegativewords));
            }
        }
        /// <summary>
        /// 关键词
        /// </summary>
        public string KeywordTitle {
            get {
                return GetValue(nameof(KeywordTitle));
            }
        }

        public string MatchType {
            get {
                return GetValue(nameof(MatchType));
            }
        }

        public string KeywordPrice {
            get {
                return GetValue(nameof(KeywordPrice));
            }
        }

        public string KeywordState {
            get {
                return GetValue(nameof(KeywordState));
            }
        }

        public string UnpopularWordsTag {
            get {
                return GetValue(nameof(UnpopularWordsTag));
            }
        }

        public string KeywordSystemState {
            get {
                return GetValue(nameof(KeywordSystemState));
            }
        }

        public string KeywordMAuditStatus {
            get {
                return GetValue(nameof(KeywordMAuditStatus));
            }
        }
        
        public string MinPrice {
            get {
                return GetValue(nameof(MinPrice));
            }
        }

        public string Score {
            get {
                return GetValue(nameof(Score));
            }
        }
        public string MScore {
            get {
                return GetValue(nameof(MScore));
            }
        }

        public string MUrl {
            get {
                return GetValue(nameof(MUrl));
            }
        }

        public string Left3Price {
            get {
                return GetValue(nameof(Left3Price));
            }
        }

        public string LeftPrice {
            get {
                return GetValue(nameof(LeftPrice));
            }
        }

        public string IsWildcard {
            get {
                return GetValue(nameof(IsWildcard));
            }
        }

        /// <summary>
        /// The property name, spelling included, is also the key in the static map, so changing one
        /// without the other breaks the lookup.
        /// </summary>
        public string WildcardFialCause {
            get {
                return GetValue(nameof(WildcardFialCause));
            }
        }

        public string CreativityTitle {
            get {
                return GetValue(nameof(CreativityTitle));
            }
        }

        public string Description1 {
            get {
                return GetValue(nameof(Description1));
            }
        }

        public string Description2 {
            get {
                return GetValue(nameof(Description2));
            }
        }

        public string CreativityStatus {
            get {
                return GetValue(nameof(CreativityStatus));
            }
        }

        public string CreativitySystemStatus {
            get {
                return GetValue(nameof(CreativitySystemStatus));
            }
        }
        public string CreativityMAuditStatus {
            get {
                return GetValue(nameof(CreativityMAuditStatus));
            }
        }

        public string IdealPreference {
            get {
                return GetValue(nameof(IdealPreference));
            }
        }

        public string DisplayUrl {
            get {
                return GetValue(nameof(DisplayUrl));
            }
        }

        public string MDisplayUrl {
            get {
                return GetValue(nameof(MDisplayUrl));
            }
        }

        public string MTargetUrl {
            get {
                return GetValue(nameof(MTargetUrl));
            }
        }

        public string TargetUrl {
            get {
                return GetValue(nameof(TargetUrl));
            }
        }

        public string ZenmeniaData {
            get {
                return GetValue(nameof(ZenmeniaData));
            }
        }

        public string ZenmeniaState {
            get {
                return GetValue(nameof(ZenmeniaState));
            }
        }

        public string ZenmeniaSystemState {
            get {
                return GetValue(nameof(ZenmeniaSystemState));
            }
        }

        /// <summary>
        /// Time values come back as the raw strings in whatever format the file uses; no date
        /// parsing happens here.
        /// </summary>
        public string CreateTime {
            get {
                return GetValue(nameof(CreateTime));
            }
        }

        public string ModifyTime {
            get {
                return GetValue(nameof(ModifyTime));
            }
        }

        public string RejectCause {
            get {
                return GetValue(nameof(RejectCause));
            }
        }

        public string MRejectCause {
            get {
                return GetValue(nameof(MRejectCause));
            }
        }

        public string MaterialType {
            get {
                return GetValue(nameof(MaterialType));
            }
        }

        public string PlanType {
            get {
                return GetValue(nameof(PlanType));
            }
        }

        public string Tag {
            get {
                return GetValue(nameof(Tag));
            }
        }

        /// <summary>
        /// As with every property, a header that lacks this title throws only when this property is
        /// read, not when the item is built.
        /// </summary>
        public string DeepLinkUrl {
            get {
                return GetValue(nameof(DeepLinkUrl));
            }
        }
    }
}
