/*
 * Describes one usage record. The parameterless constructor stamps MAC, OS, machine name, current
 * user (0 when none) and local time. The typed constructors add kind, count, remark, properties or
 * an exception. exception and properties are excluded from JSON and are read by PVManager for
 * StatAgent. CrmLoginPv renders itself as JSON through ToString.
 */
using EvroVo.Common.Utils;
using EvroVo.Domain.Services;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace EvroVo.Domain.Models
{
    public class PVModel
    {
        public int pv_value { get; set; }
        public PVType pv_type { get; set; }
        public string mac { get; set; }
        public string os { get; set; }
        public string machine_name { get; set; }
        public string remark { get; set; }
        public string make_time { get; set; }
        public long ad_user_id { get; set; }

        /// <summary>
        /// 全局异常
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Exception exception { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Dictionary<string, object> properties { get; set; }

        public PVModel()
        {
            mac = CommonHelper.Mac;
            os = CommonHelper.OSName;
            machine_name = Environment.MachineName;
            ad_user_id = Global.CurrentUser == null ? 0 : Global.CurrentUser.UserId;
            // Local time as text on a 24-hour clock.
            make_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public PVModel(PVType type, int count = 1, string remark = null, Dictionary<string, object> prop = null) : this()
        {
            this.pv_type = type;
            this.pv_value = count;
            this.properties = prop;
            // Ampersands are removed from the remark; a null remark stays null.
            this.remark = remark?.Replace("&", "");
        }
        public PVModel(PVType type, int count, Exception ex) : this()
        {
            this.pv_type = type;
            this.pv_value = count;
            if (ex != null)
            {
                // The remark lists type, message, source and stack trace on separate lines. With a
                // null exception, both remark and exception stay null.
                var trace = $"异常类型：{ex.GetType()}\r\n异常详情：{ex.Message}\r\n异常来源：{ex.Source}\r\n异常堆栈：{ex.StackTrace}";
                this.remark = trace.Replace("&", "");
                this.exception = ex;
            }
        }

    }


    public class CrmLoginPv
    {
        public string crm_id { get; set; }
        public List<long> user_id_list { get; set; }

        public override string ToString()
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
            catch (Exception ex)
            {
                // After logging, returns null when serialization throws.
                CommonHelper.Logger.LogException(ex);
                return null;
            }
        }
    }

}
