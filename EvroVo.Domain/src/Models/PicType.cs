using EvroVo.Common;
using EvroVo.Common.Converters;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 图片类型
    /// </summary>
    public enum PicType {
        /// <summary>
        /// PC端
        /// </summary>        
        PC = 1,
        /// <summary>
        /// 移动端
        /// </summary>        
        Mobile = 2,
        /// <summary>
        /// 凤舞
        /// </summary>
        ZenmeNia = 3
    }
}
