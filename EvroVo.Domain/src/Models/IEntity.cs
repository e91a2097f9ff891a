namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Marker for the rows of the local database.
    /// </summary>
    public interface IEntity
    {
    }
}
