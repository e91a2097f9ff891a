/*
 * Describes a recommended picture: its title, image and thumbnail addresses, MD5 key and
 * dimensions.
 */
namespace EvroVo.Domain.Models.Dto
{
    public class RecommandPicture
    {
        public string Title { get; set; }
        public string PicUrl { get; set; }
        public string Thumbnail { get; set; }
        public string Md5Key { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
