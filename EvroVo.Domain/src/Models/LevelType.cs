namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 地域等级 (Area.AreaLevel): 0 is a province, the top of the area tree.
    /// </summary>
    public enum LevelType
    {
        Province = 0,
        City = 1,
        District = 2
    }
}
