/*
 * Reads a downloaded ad's fields from a JSON string by walking its tokens one at a time, without
 * binding through the JsonProperty names. Each property name is remembered, and the next non-null
 * scalar value is stored in the matching field. Numbers are converted with int.Parse, and the two
 * status fields go through GetValueFromDescription. Values of any property not listed here are
 * ignored.
 */
using Newtonsoft.Json;
using EvroVo.Common.Extensions;
using EvroVo.Domain.Data;
using System.IO;

namespace EvroVo.Domain.Models
{
    public class AdZenmeniaDownloadModel
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("device_type")]
        public int Device { get; set; }
        [JsonProperty("status")]
        public EnableState Status { get; set; }
        [JsonProperty("audit_status")]
        public ZenmeniaDisplayStatus AuditStatus { get; set; }
        [JsonProperty("ad_type")]
        public int AdType { get; set; }
        [JsonProperty("data")]
        public string Data { get; set; }

        public static AdZenmeniaDownloadModel DeserializeFromJson(string jsonStr)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(jsonStr)))
            {
                var model = new AdZenmeniaDownloadModel();
                // Holds the most recent property name. It is not cleared, so a later value token
                // is still matched against it until another name appears, and properties nested
                // inside an object or array overwrite it.
                var fieldName = string.Empty;
                while (reader.Read())
                {
                    // Null JSON values and structural tokens such as StartObject have no Value, so
                    // they are skipped and the field keeps its default.
                    if (reader.Value != null)
                    {
                        if (reader.TokenType == JsonToken.PropertyName)
                        {
                            fieldName = reader.Value.ToString();
                        }
                        else if (fieldName == "title")
                        {
                            model.Title = reader.Value.ToString();
                        }
                        else if (fieldName == "device_type")
                        {
                            // int.Parse throws if the text is not an integer, for example a
                            // device_type of "pc".
                            model.Device = int.Parse(reader.Value.ToString());
                        }
                        else if (fieldName == "status")
                        {
                            model.Status = reader.Value.ToString().GetValueFromDescription<EnableState>();
                        }
                        else if (fieldName == "audit_status")
                        {
                            model.AuditStatus = reader.Value.ToString().GetValueFromDescription<ZenmeniaDisplayStatus>();
                        }
                        else if (fieldName == "ad_type")
                        {
                            model.AdType = int.Parse(reader.Value.ToString());
                        }
                        else if (fieldName == "data")
                        {
                            model.Data = reader.Value.ToString();
                        }
                    }
                }
                return model;
            }
        }

    }
}
