/*
 * Per-group summary row holding the group's ID, title, enabled state, and counts of valid keywords
 * and valid ideas; it has no logic.
 */
using EvroVo.Common;

namespace EvroVo.Domain.Models.Dto
{
    public class GroupStatistics
    {
        public long ID { get; set; }
        public string Title { get; set; }
        public EnableState Status { get; set; }
        public long ValidKeywordAmount { get; set; }
        public long ValidIdeaAmount { get; set; }
    }
}
