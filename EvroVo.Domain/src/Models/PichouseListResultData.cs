/*
 * Adds a long Count to the shared ResultData shape.
 */
using EvroVo.Domain.Services;

namespace EvroVo.Domain.Models
{
    public class PichouseListResultData : ResultData
    {
        public long Count { get; set; }
    }
}
