using System.ComponentModel;
using EvroVo.Common;
using EvroVo.Common.Converters;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 上传阶段
    /// </summary>
    public enum UploadStep {
        /// <summary>
        /// 选择阶段
        /// </summary>
        [Description("选择阶段")]
        Select = 0,

        /// <summary>
        /// 验证阶段
        /// </summary>
        [Description("验证数据阶段")]
        Validate = 1,

        /// <summary>
        /// 上传阶段
        /// </summary>
        [Description("上传阶段")]
        Upload = 2
    }

    /// <summary>
    /// This enum has no TypeConverter, so the Description captions are not applied by the
    /// converter.
    /// </summary>
    public enum UploadTabShow {
        /// <summary>
        /// 查看发布检查
        /// </summary>
        [Description("查看发布检查")]
        Validate = 0,

        /// <summary>
        /// 查看验证错误
        /// </summary>
        [Description("查看验证错误")]
        ValidateError = 1,

        /// <summary>
        /// 查看上传发布
        /// </summary>
        [Description("查看上传发布")]
        Upload = 2,

        /// <summary>
        /// 查看上传错误
        /// </summary>
        [Description("查看上传错误")]
        UploadError = 3
    }
}
