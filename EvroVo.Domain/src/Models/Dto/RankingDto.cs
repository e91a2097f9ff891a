/*
 * Flat row for one keyword ranking record. It holds keyword, group and plan IDs and names with
 * their prices, the mobile percent, an area, left and mobile ranking values, yesterday's clicks
 * and costs, a status and timestamps. With default settings the properties serialize under these
 * snake_case names.
 */
using System;

namespace EvroVo.Domain.Models.Dto
{
    public class RankingDto : IDto
    {
        public long id { get; set; }

        public long ad_user_id { get; set; }

        public long kid { get; set; }

        public string keyword { get; set; }

        public decimal kw_price { get; set; }

        public int? kw_status { get; set; }

        public int? sys_status { get; set; }

        public long gid { get; set; }

        public string gname { get; set; }

        public decimal? group_price { get; set; }

        public long pid { get; set; }

        public string pname { get; set; }

        public decimal? mobile_percent { get; set; }

        public int? area_id { get; set; }

        public decimal? left_ranking { get; set; }

        public decimal? mobile_ranking { get; set; }

        public int yesterday_clicks { get; set; }

        public decimal yesterday_costs { get; set; }

        public int status { get; set; }

        public DateTime create_time { get; set; }

        public DateTime update_time { get; set; }
    }
}
