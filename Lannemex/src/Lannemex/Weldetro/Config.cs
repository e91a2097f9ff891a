using System;
using System.Collections.Generic;
using System.Configuration;

namespace Lannemex.Weldetro
{
    class Config
    {
        /// <summary>
        /// The collector's address, read from the appSettings key "stat_log_address"; none when the key is absent.
        /// </summary>
        public string LogServerAddress { get; set; } = ConfigurationManager.AppSettings["stat_log_address"];

        /// <summary>
        /// Timer period, and the minimum gap between non-forced uploads.
        /// </summary>
        public TimeSpan UploadTimerPeriod { get; set; } = TimeSpan.FromSeconds(10);

        public ISet<string> ImmediatelyUploadEventNames { get; set; } = new HashSet<string>();

    }
}
