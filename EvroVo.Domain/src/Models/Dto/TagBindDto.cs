/*
 * Lists the items whose tag binding failed, each with an error code turned into a message.
 */
using System.Collections.Generic;
using NewLife;

namespace EvroVo.Domain.Models.Dto
{
    public class TagBindOutput : IDto
    {
        public List<TagBindFailure> Failures { get; set; }
    }

    public class TagBindFailure
    {
        public long Id { get; set; }

        public int Code { get; set; }

        /// <summary>
        /// Uses the description for the code loaded in ErrorCodeManager, falls back to the
        /// DianjingErrNo enum description when that is missing or empty, and returns an empty
        /// string when neither is found.
        /// </summary>
        public string GetErrorMsg()
        {
            if (!ErrorCodeManager.Current._errorCodeDescriptionsMap.TryGetValue(this.Code, out string errMsg)) errMsg = "";
            if (string.IsNullOrEmpty(errMsg))
                errMsg = ((DianjingErrNo)this.Code).GetDescription() ?? "";
            return errMsg;
        }
    }
}
