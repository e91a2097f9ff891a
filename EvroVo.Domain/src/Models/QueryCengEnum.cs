using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 来自基础查询接口的层级
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum QueryCengEnum {
        /// <summary>
        /// 产品
        /// </summary>
        [Description("产品线")]
        Product = 1,

        /// <summary>
        /// 计划
        /// </summary>
        [Description("推广计划")]
        AdPlan = 2,

        /// <summary>
        /// 组
        /// </summary>
        [Description("推广组")]
        AdGroup = 3,

        /// <summary>
        /// 创意
        /// </summary>
        [Description("基础创意")]
        AdCreative = 4,

        /// <summary>
        /// 关键词
        /// </summary>
        [Description("关键词")]
        Key = 5,

        /// <summary>
        /// 搜索词
        /// </summary>
        [Description("搜索词")]
        SearchKey = 6,

        /// <summary>
        /// 创意-电话
        /// </summary>
        [Description("推广电话")]
        Phone = 12,

        /// <summary>
        /// 创意-app
        /// </summary>
        [Description("推广APP")]
        App = 13,
        /// <summary>
        /// 高级创意
        /// </summary>
        [Description("高级创意")]
        ZenmeNia = 14,

        /// <summary>
        /// 包
        /// </summary>
        [Description("oCPC")]
        OCPC = 20,
        /// <summary>
        /// 人群
        /// </summary>
        [Description("人群集合")]
        CrowdSet = 21
    }
}
