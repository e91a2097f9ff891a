using System.Collections.Generic;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data.Repositories
{
    /// <summary>
    /// 图片绑定：PictureRepository按推广组的配图数据实现
    /// </summary>
    [DBRepository(RepositoryType = Models.DBRepositoryType.MaterialData)]
    public interface IPictureBindRepository : IRepository
    {
        /// <summary>
        /// 绑定在指定对象（本地ID）上的图片
        /// </summary>
        IEnumerable<PictureBind> GetBindPictures(PictureBindType bindType, long id);
    }
}
