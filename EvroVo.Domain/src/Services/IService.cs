namespace EvroVo.Domain.Services
{
    /// <summary>
    /// Marker for the clients of the remote services.
    /// </summary>
    public interface IService
    {
    }
}
