namespace EvroVo.Domain.Models.Dto
{
    /// <summary>
    /// Marker for the objects exchanged with the ad platform's API.
    /// </summary>
    public interface IDto
    {
    }
}
