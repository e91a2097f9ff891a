/*
 * Two background work kinds: Download is 0 and the default, Upload is 1.
 */
namespace EvroVo.Domain.Models
{
    public enum BackGroundWorkerType
    {
        Download = 0,
        Upload = 1
    }
}
