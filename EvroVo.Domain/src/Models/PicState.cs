using EvroVo.Common;
using EvroVo.Common.Converters;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 保存图片状态
    /// 由于第三方系统存储了该值，以后不能在修改该值的输出顺序
    /// </summary>
    public enum PicState {
        /// <summary>
        /// 新建
        /// </summary>
        NewCreate = 0,

        /// <summary>
        /// The summary requires these numbers to stay fixed, because another system stores them.
        /// </summary>
        Valid = 1,

        /// <summary>
        /// Delete is -1, so a check such as state &gt; 0 covers Valid only.
        /// </summary>
        Delete = -1
    }
}
