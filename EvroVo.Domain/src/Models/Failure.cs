/*
 * Represents an error code with its message and turns a numeric code into user-facing text.
 * Sensitive-word and negative-word codes get a fixed prefix in front of the caller's message.
 * Other codes are looked up in ErrorCodeManager's description map and then in the DianjingErrNo
 * enum description, with an empty string as the final result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewLife;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 错误码。
    /// </summary>
    public class Failure
    {
        /// <summary>
        /// 编号
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <returns></returns>
        public string GetErrorMsg()
        {
            // The instance form passes its own Code and Message to the static form.
            return Failure.GetErrorMsg(this.Code, this.Message);
        }
        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <returns></returns>
        public static string GetErrorMsg(int code, string msg)
        {
            // The set is rebuilt on each call; it holds four codes from the 6060x range and four
            // from the 5060x range.
            HashSet<int> negativeWordsErrorCodeHash = new HashSet<int>()
            {
                60606,
                60607,
                60609,
                60608,
                50606,
                50607,
                50609,
                50608
            };

            if (code == 90202)
            {
                return $"您所提交的内容包含敏感词：{msg}";
            }
            if (negativeWordsErrorCodeHash.Contains(code))
            {
                return $"包含不宜推广词：{msg}";
            }

            string errMsg;
            // A missed lookup gives a null string, so it is set to empty before the check below.
            if (!ErrorCodeManager.Current._errorCodeDescriptionsMap.TryGetValue(code, out errMsg))
            {
                errMsg = "";
            }
            if (string.IsNullOrEmpty(errMsg))
            {
                // An int cast to the enum works even for undefined values; the ?? "" keeps the
                // result non-null.
                errMsg = ((DianjingErrNo)code).GetDescription() ?? "";
            }
            return errMsg;
        }
    }

}
