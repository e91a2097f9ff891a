/*
 * Batch update outcome: succeeded IDs and failure entries, with no logic.
 */
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto
{
    public class BatchUpdateResultDto : IDto
    {
        public List<long> Success { get; set; }

        public List<Failure> Failures { get; set; }
    }
}
