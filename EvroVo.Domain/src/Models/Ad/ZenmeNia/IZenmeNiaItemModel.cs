namespace EvroVo.Domain.Models.Ad.ZenmeNia
{
    /// <summary>
    /// Marker for one item of an advanced style's list.
    /// </summary>
    public interface IZenmeNiaItemModel
    {
    }
}
