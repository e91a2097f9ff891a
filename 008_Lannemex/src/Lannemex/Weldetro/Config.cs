using System;
using System.Collections.Generic;

namespace Lannemex.Weldetro
{
    class Config
    {
        public string LogServerAddress { get; set; } = "https://log.collector.example/pstat/plog.php";

        /// <summary>
        /// Timer period, and the minimum gap between non-forced uploads.
        /// </summary>
        public TimeSpan UploadTimerPeriod { get; set; } = TimeSpan.FromSeconds(10);

        public ISet<string> ImmediatelyUploadEventNames { get; set; } = new HashSet<string>();

    }
}
