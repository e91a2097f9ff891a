namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 图片绑定的对象类型
    /// </summary>
    public enum PictureBindType
    {
        /// <summary>
        /// 推广组
        /// </summary>
        Group
    }
}
