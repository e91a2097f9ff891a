/*
 * Holds the outcome of adding ad groups: the created group IDs, plus failures that arrive as raw
 * JSON text in Failures. ConvertRaw parses that text into FailureList, so it must run after
 * Failures is filled. It accepts two shapes: an array of objects with code and message fields, or
 * one object holding parallel code and message arrays.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NewLife;

namespace EvroVo.Domain.Models.Dto
{
    public class AdGroupAddResultDto : IDto
    {
        public List<long> GroupIdList { get; set; }

        public List<Failure> FailureList { get; set; }

        public string Failures { get; set; }

        public void ConvertRaw()
        {
            // Empty text and the literal "{}" or "[]" are skipped, so FailureList keeps its prior
            // value, which is null unless it was assigned.
            if (!string.IsNullOrEmpty(Failures) && Failures != "{}" && Failures != "[]")
            {
                var failuresData = JsonConvert.DeserializeObject(Failures);
                Type dataType = failuresData.GetType();
                // Array shape: each element becomes one Failure, read from its code and message
                // fields.
                if (dataType == typeof(JArray))
                {
                    JArray failuresArray = (JArray)failuresData;
                    FailureList = new List<Failure>();
                    foreach (JToken item in failuresArray)
                    {
                        Failure failure = new Failure();
                        failure.Code = item.Value<int>("code");
                        failure.Message = item.Value<string>("message");
                        FailureList.Add(failure);
                    }
                    
                }
                else if (dataType == typeof(JObject))
                {
                    JObject failuresObject = (JObject)failuresData;
                    // Object shape pairs entries by index, so codes [101,102] with messages ["a"]
                    // give (101,"a") and (102,null). The codes set the count, and a missing or
                    // empty code array leaves FailureList unset.
                    JArray codeArray = failuresObject["code"] as JArray;
                    JArray messageArray = failuresObject["message"] as JArray;
                    if (codeArray != null && codeArray.Count > 0)
                    {
                        FailureList = new List<Failure>();
                        for (int i = 0; i < codeArray.Count; i++)
                        {
                            Failure failure = new Failure();
                            failure.Code = Utility.ToInt(codeArray[i], 0);
                            failure.Message = messageArray != null && messageArray.Count > i ? messageArray[i].ToString() : null;
                            FailureList.Add(failure);
                        }
                    }
                }
            }
        }
    }
}
