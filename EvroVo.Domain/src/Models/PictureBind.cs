namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 绑定在推广组等对象上的一张图片
    /// </summary>
    public class PictureBind
    {
        /// <summary>
        /// 图片ID
        /// </summary>
        public long PictureId { get; set; }
    }
}
