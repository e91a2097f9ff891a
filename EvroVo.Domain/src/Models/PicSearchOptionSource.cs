using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// Picture source filter; the values are not contiguous, so keep them explicit rather than
    /// relying on position.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PicSearchOptionSource {
        /// <summary>
        /// 第三方
        /// </summary>
        [Description("通过其他途径添加")]
        Other = -1,


        /// <summary>
        /// 全部来源
        /// </summary>
        [Description("全部图片来源")]
        All = 0,

        /// <summary>
        ///  图库素材
        /// </summary>
        [Description("来自图库")]
        Gallery = 1,

        /// <summary>
        ///  通过创意
        /// </summary>
        [Description("通过创意添加")]
        Idea = 2,

        /// <summary>
        /// 凤舞上传
        /// </summary>
        [Description("通过凤舞添加 ")]
        ZenmeNia = 4,

        /// <summary>
        /// OpenApi
        /// </summary>
        [Description("通过OpenApi添加")]
        OpenApi = 5,

        /// <summary>
        /// 系统推荐
        /// </summary>
        [Description("通过系统推荐添加")]
        Recommand = 9
    }
}
