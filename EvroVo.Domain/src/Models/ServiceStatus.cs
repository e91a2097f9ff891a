namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Status of a material on the server, as kept in its StatusBackup column (1 enabled, 0
    /// paused, like EnableState).
    /// </summary>
    public enum ServiceStatus
    {
        Normal = 1
    }
}
