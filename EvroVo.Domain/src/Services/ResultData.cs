/*
 * Wraps a service result as an error number, a payload and a message; GetErrorMsg turns the number
 * into display text, and ResultData.Convert copies a generic result into the non-generic subclass.
 */
namespace EvroVo.Domain.Services
{
    using System;
    using EvroVo.Domain.Models;
    using NewLife;

    public class ResultData<T>
    {
        public int Errno { get; set; } = -1;

        public T Data { get; set; }

        public string Message { get; set; }

        public string GetErrorMsg()
        {
            // -1 is also the default Errno, so an unset result shows its raw Message.
            if (Errno == -1)
            {
                return Message;
            }
            else if (Errno == 90202)
            {
                return $"您所提交的内容包含敏感词：{Message}";
            }

            if (!ErrorCodeManager.Current._errorCodeDescriptionsMap.TryGetValue(Errno, out string msg))
            {
                msg = "";
            }

            // Reached when the map lacks the code or maps it to an empty string; a null enum
            // description also ends as an empty string.
            if (string.IsNullOrEmpty(msg))
            {
                msg = EnumHelper.GetDescription((DianjingErrNo)Errno) ?? "";
            }

            return msg;
        }
    }

    public class ResultData : ResultData<object>
    {
        public static ResultData Convert(ResultData<object> result)
        {
            return new ResultData
            {
                Errno = result.Errno,
                Data = result.Data,
                Message = result.Message
            };
        }
    }
}
