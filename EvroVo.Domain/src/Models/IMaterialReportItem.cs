/*
 * Report row for one point in time: decimal cost, integer views and clicks, and a timestamp.
 */
using System;

namespace EvroVo.Domain.Models
{
    public interface IMaterialReportItem
    {
        decimal Cost { get; set; }

        int Views { get; set; }

        int Clicks { get; set; }

        DateTime Time { get; set; }
    }
}
