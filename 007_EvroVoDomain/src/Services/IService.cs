namespace EvroVo.Domain.Services
{
    /// <summary>
    /// Marker of the services the container hands out.
    /// </summary>
    public interface IService
    {
    }
}
