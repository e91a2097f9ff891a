namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 数据库实体的标记接口
    /// </summary>
    public interface IEntity
    {
    }
}
