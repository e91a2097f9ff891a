/*
 * Lists the groups that failed, each with its error number, and turns that number into a message.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using NewLife;

namespace EvroVo.Domain.Models.Dto
{
    public class PicGroupOutput : IDto
    {
        public List<PicGroupFailure> Failures { get; set; }
    }

    public class PicGroupFailure
    {
        public long group_id { get; set; }
        public int errno { get; set; }
        /// <summary>
        /// Uses the ErrorCodeManager map first; an absent or empty entry falls back to the
        /// DianjingErrNo description, then to an empty string.
        /// </summary>
        public string GetErrorMsg()
        {
            string v;
            if (!ErrorCodeManager.Current._errorCodeDescriptionsMap.TryGetValue(errno, out v))
            {
                v = "";
            }
            if (string.IsNullOrEmpty(v))
            {
                v = ((DianjingErrNo)errno).GetDescription() ?? "";
            }
            return v;
        }
    }
   
}
