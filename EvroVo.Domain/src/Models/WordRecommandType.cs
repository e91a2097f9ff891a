using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 关键词推荐类型
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum WordRecommandType {
        /// <summary>
        /// 移动关键词
        /// </summary>
        [Description("移动好词")]
        Mobile = 1,

        /// <summary>
        ///  黑马词
        /// </summary>
        [Description("黑马词")]
        Qiangzhan = 2,

        /// <summary>
        /// 热搜关键词
        /// </summary>
        [Description("热搜词")]
        Reshou = 3,

        /// <summary>
        /// 转化关键词
        /// </summary>
        [Description("转化好词")]
        Zhuanhua = 4,

        /// <summary>
        /// 同行买词
        /// </summary>
        [Description("同行买词")]
        Tonghang = 5,

        /// <summary>
        /// 咨询词
        /// </summary>
        [Description("咨询词")]
        Zixun = 6,

        /// <summary>
        /// 价格词
        /// </summary>
        [Description("价格词")]
        Jiage = 7,

        /// <summary>
        /// 周末好词
        /// </summary>
        [Description("周末好词")]
        Zhoumo = 8,

        /// <summary>
        /// 夜间好词
        /// </summary>
        [Description("夜间好词")]
        Yejian = 9,

        /// <summary>
        /// 搜索联想词
        /// </summary>
        [Description("搜索联想词")]
        Sug = 10
    }
}
