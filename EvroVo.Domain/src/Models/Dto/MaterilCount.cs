/*
 * Pairs a group's local ID with a material count; it is a plain holder with no logic.
 */
using EvroVo.Common;
using EvroVo.Domain.Models.Dto;

namespace EvroVo.Domain.Models.Dto
{
    public class MaterilCount {
        public long GroupLocalId
        {
            get;
            set;
        }
        public long MetrialCount
        {
            get;
            set;
        }
    }
}
