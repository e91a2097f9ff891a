/*
 * Report row types for plans, creatives, keywords and groups. Each implements IMaterialReportItem
 * and carries its own material ID along with the same Cost, Views, Clicks and Time metrics. Rows
 * below plan level also carry their parents' titles: group rows add the plan title, and keyword
 * and creative rows add both the plan and the group title.
 */
using System;

namespace EvroVo.Domain.Models
{
    public class AdplanReportItem : IMaterialReportItem
    {
        public long PlanId { get; set; }

        public string PlanTitle { get; set; }

        /// <summary>
        /// decimal holds the amount in base ten, so sums of costs avoid binary rounding error.
        /// </summary>
        public decimal Cost { get; set; }

        public int Views { get; set; }

        public int Clicks { get; set; }

        /// <summary>
        /// Time is the point in time the row's metrics belong to.
        /// </summary>
        public DateTime Time { get; set; }
    }

    public class IdeaReportItem : IMaterialReportItem
    {
        public long IdeaId { get; set; }

        public string PlanTitle { get; set; }

        public string GroupTitle { get; set; }

        public string IdeaCaption { get; set; }

        public string IdeaDesCription1 { get; set; }

        public string IdeaDesCription2 { get; set; }

        public decimal Cost { get; set; }

        public int Views { get; set; }

        public int Clicks { get; set; }

        public DateTime Time { get; set; }
    }

    public class KeywordReportItem : IMaterialReportItem
    {
        /// <summary>
        /// Keyword rows also carry the keyword's link URLs, KeyUrl and MKeyUrl.
        /// </summary>
        public long KeywordId { get; set; }

        public string PlanTitle { get; set; }

        public string GroupTitle { get; set; }

        public string KeywordCaption { get; set; }

        public string KeyUrl { get; set; }

        public string MKeyUrl { get; set; }

        public decimal Cost { get; set; }

        public int Views { get; set; }

        public int Clicks { get; set; }

        public DateTime Time { get; set; }
    }

    public class AdGroupReportItem : IMaterialReportItem
    {
        public long GroupId { get; set; }

        public string PlanTitle { get; set; }

        public string GroupTitle { get; set; }

        public decimal Cost { get; set; }

        public int Views { get; set; }

        public int Clicks { get; set; }

        public DateTime Time { get; set; }
    }
}
