/*
 * Turns the raw JSON strings of an advert add response into typed lists. ConvertRaw fills Success
 * from CreativeIdList and FailureList from Failures, and AdvertFailure.GetErrorMsg maps a
 * failure's error number to display text. Either payload may be a JSON array, or an object whose
 * keys are positions in the request; object forms are sorted by key to restore request order.
 * ConvertRaw must run after the raw strings are set and before Success or FailureList are read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using NewLife;

namespace EvroVo.Domain.Models.Dto
{
    public class AdvertAddResultDto : IDto
    {

        /// <summary>
        /// 成功的广告id列表
        /// </summary>
        public List<long> Success { get; set; }

        /// <summary>
        /// 成功的创意id列表(格式：key为在本次添加中的顺序，value为创意Id)
        /// </summary>
        public string CreativeIdList { get; set; }

        /// <summary>
        /// 失败的关键词Id列表
        /// </summary>
        public List<AdvertFailure> FailureList { get; set; }

        /// <summary>
        /// 失败的关键词Id列表(格式：key为在本次添加中的顺序，value为创意Id)
        /// </summary>
        public string Failures { get; set; }

        /// <summary>
        /// Empty, "{}" and "[]" payloads are skipped and leave Success or FailureList as they were.
        /// A payload that parses to neither an array nor an object is also ignored, but by then
        /// Success has already been reset to an empty list.
        /// </summary>
        public void ConvertRaw()
        {
            if (!string.IsNullOrWhiteSpace(CreativeIdList) && CreativeIdList != "{}" && CreativeIdList != "[]")
            {
                Success = new List<long>();
                //key：值为padId在本次推广计划添加请求中的“顺序号”（从0开始），
                //value：为padId。返回的格式可能是JArray，也可能是JObject，所以需用weakType。
                var weakType = JsonConvert.DeserializeObject(CreativeIdList);
                var type = weakType.GetType();
                if (type == typeof(JArray))
                {
                    var array = (JArray)weakType;
                    foreach (var item in array)
                    {
                        Success.Add((long)item);
                    }
                }
                else if (type == typeof(JObject))
                {
                    var jsonObject = (JObject)weakType;

                    var pairs = new Dictionary<int, long>();

                    // Keys are converted to int so the pairs can be sorted by position. If two
                    // keys convert to the same number, Dictionary.Add throws ArgumentException.
                    foreach (var kv in jsonObject)
                    {
                        pairs.Add(kv.Key.ToInt(), kv.Value.ToLong());
                    }

                    //保证扔出的顺序和传剑的顺序一致
                    foreach (var pair in pairs.OrderBy(k => k.Key))
                    {
                        Success.Add(pair.Value);
                    }
                }
            }

            if (!string.IsNullOrEmpty(Failures) && Failures != "{}" && Failures != "[]")
            {
                var weakType = JsonConvert.DeserializeObject(Failures);
                var type = weakType.GetType();
                if (type == typeof(JArray))
                {
                    var array = (JArray)weakType;
                    FailureList = new List<AdvertFailure>();
                    foreach (var item in array)
                    {
                        var failure = new AdvertFailure();
                        // Each array entry is read as an object with errno and message properties.
                        failure.Errno = item.Value<int>("errno");
                        failure.Message = item.Value<string>("message");
                        FailureList.Add(failure);
                    }
                }
                else if (type == typeof(JObject))
                {
                    var jsonObject = (JObject)weakType;

                    FailureList = new List<AdvertFailure>();


                    var pairs = new Dictionary<int, JToken>();

                    foreach (var kv in jsonObject)
                    {
                        pairs.Add(kv.Key.ToInt(), kv.Value);
                    }

                    //保证扔出的顺序和传剑的顺序一致
                    foreach (var pair in pairs.OrderBy(k => k.Key))
                    {
                        var item = pair.Value;

                        var failure = new AdvertFailure();
                        failure.Errno = item.Value<int>("errno");
                        failure.Message = item.Value<string>("message");
                        FailureList.Add(failure);
                    }
                }
            }
        }
    }

    public class AdvertFailure
    {
        /// <summary>
        /// 错误号
        /// </summary>
        public int Errno { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 获取错误码对应的描述
        /// </summary>
        /// <returns></returns>
        public string GetErrorMsg()
        {
            // Eight fixed error numbers return early with a prefixed message built from Message.
            // Any other number is looked up first in the description map of
            // ErrorCodeManager.Current. If that entry is missing or empty, the code falls back to
            // the Description of the DianjingErrNo value with the same number, and a null there
            // becomes an empty string, so the result is never null.
            if (new List<int>
            {
            60606,
            60607,
            60609,
            60608 ,
            50606,
            50607,
            50609,
            50608
            }.Contains(this.Errno))
            {
                return string.Format("包含不宜推广词：{0}", this.Message);
            }
            string desc;
            if (!ErrorCodeManager.Current._errorCodeDescriptionsMap.TryGetValue(this.Errno, out desc))
            {
                desc = "";
            }

            //本地
            if (string.IsNullOrEmpty(desc))
            {
                desc = ((DianjingErrNo)this.Errno).GetDescription() ?? "";
            }

            return desc;
        }
    }
}
