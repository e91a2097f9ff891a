using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 报告类型
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReportTypeEnum {
        /// <summary>
        /// 数据报告
        /// </summary>
        [Description("数据报告")]
        DataReport = 1,

        /// <summary>
        /// 省级地域报告
        /// </summary>
        [Description("省级地域报告")]
        ProvinceAreaReport = 2,

        /// <summary>
        /// 无效点击报告
        /// </summary>
        [Description("无效点击报告")]
        InvalidClickReport = 4,

        /// <summary>
        /// 市级地域报告
        /// </summary>
        [Description("市级地域报告")]
        CityAreaReport = 5,

        /// <summary>
        /// 分触发模式数据报告
        /// </summary>
        [Description("分触发模式报告")]
        TouchPatternReport = 6,

        /// <summary>
        /// 分创意类型数据报告
        /// </summary>
        [Description("分创意类型报告")]
        CreativeTypeReport = 7,

        /// <summary>
        /// 手动匹配
        /// </summary>
        [Description("手动匹配")]
        CreativePictureManualReport = 8,

        /// <summary>
        /// 系统匹配
        /// </summary>
        [Description("系统匹配")]
        CreativePictureSystemReport = 9,

        /// <summary>
        /// 分OCPC投放包数据
        /// </summary>
        [Description("分oCPC投放包数据")]
        OcpcPackageData = 12,

        /// <summary>
        /// 推广计划数据
        /// </summary>
        [Description("分推广计划数据")]
        PlanDataForOCPC = 13,

        /// <summary>
        /// 推广计划数据
        /// </summary>
        [Description("分推广计划数据")]
        PlanDataForCrowdSet = 15,
        /// <summary>
        /// 推广组数据
        /// </summary>
        [Description("分推广组数据")]
        GroupDataForOCPC = 17,
        /// <summary>
        /// 关键词数据
        /// </summary>
        [Description("分关键词数据")]
        KeywordDataForOCPC = 18,
        /// <summary>
        /// 搜索词数据
        /// </summary>
        [Description("分搜索词数据")]
        QueryDataForOCPC = 19,
        /// <summary>
        /// 分人群集合
        /// </summary>
        [Description("分人群集合数据")]
        CrowdSetDataMock = 900,
        /// <summary>
        /// 创意配图报告
        /// </summary>
        [Description("创意配图报告")]
        CreativePictureReportMock = 901,
    }
}
