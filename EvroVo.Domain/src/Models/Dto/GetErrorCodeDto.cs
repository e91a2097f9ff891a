/*
 * Carries a list of error codes, each with its description and client-facing description.
 */
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto
{
    public class GetErrorCodeDto : IDto
    {
        public List<ErrorCodePair> List { get; set; }
    }

    public class ErrorCodePair
    {
        public int ID { get; set; }

        public string Description { get; set; }

        public string ClientDescription { get; set; }
    }
}
