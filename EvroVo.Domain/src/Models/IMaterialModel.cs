/*
 * Minimal contract: any material model exposes a settable long ID.
 */
namespace EvroVo.Domain.Models
{
    public interface IMaterialModel
    {
        long ID { get; set; }
    }
}
