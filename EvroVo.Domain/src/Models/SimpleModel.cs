/*
 * Plain data holders with IDs and status fields and no logic. A base record holds a local status
 * and an error flag. A group update variant adds a plan link and a picture status. A group record
 * holds plan, group and display status. A picture record holds status codes and a file name.
 */
namespace EvroVo.Domain.Models
{

    /// <summary>
    /// 精简model
    /// </summary>
    public class SimpleModel
    {
        public long ID { get; set; }
        /// <summary>本地状态</summary>
        public int LocalStatus { get; set; }
        /// <summary>服务器商品是否失效</summary>
        public bool? IsError { get; set; }
    }

    /// <summary>
    /// 精简model(单元类)
    /// </summary>
    public class SimpleGroupUpdateModel : SimpleModel
    {
        public long AdPlanLocalID { get; set; }
        public int? PictureStatus { get; set; }
    }

    /// <summary>
    /// 精简model(单元类)
    /// </summary>
    public class SimpleGroupModel
    {
        public long ID { get; set; }

        public long AdPlanID { get; set; }

        public long AdGroupID { get; set; }
        public int? DisplayStatus { get; set; }
    }

    /// <summary>
    /// 精简model(图片类)
    /// </summary>
    public class SimplePicModel
    {
        public long ID { get; set; }
        /// <summary>本地状态</summary>
        public int? PictureStatus { get; set; }
        /// <summary>服务器图片是否失效</summary>
        public int? PicStatusCode { get; set; }
        /// <summary>文件名</summary>
        public string Picture { get; set; }
    }
}
