/*
 * Holds the grouped keyword result: each plan group with its default bid and its keywords, each
 * carrying bid, daily traffic, competition and recommendation tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Domain.Models.Dto
{
    public class KeyWordByOneKeyRes
    {
        public int Total { get; set; }
        public IEnumerable<KeyWordByOneKeyGroupItem> Result { get; set; }
    }

    public class KeyWordByOneKeyGroupItem
    {
        /// <summary>
        /// 计划ID
        /// </summary>
        public long PlanId { get; set; }

        /// <summary>
        /// 计划名称
        /// </summary>
        public string PlanTitle { get; set; }

        /// <summary>
        /// 组ID
        /// </summary>
        public long GroupId { get; set; }

        /// <summary>
        /// 组名称
        /// </summary>
        public string GroupTitle { get; set; }
        /// <summary>
        /// 默认出价
        /// </summary>
        public double GroupPrice { get; set; }

        public IEnumerable<KeyWordByOneKeyGroupWord> Keywords { get; set; }

        /// <summary>
        /// Joins the keyword words with "、", so a, b and c give "a、b、c"; returns an empty string
        /// when there are no keywords.
        /// </summary>
        public string KeywordsOverview
        {
            get
            {
                if(this.Keywords == null || this.Keywords.Count() == 0)
                    return "";
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < Keywords.Count(); i++)
                {
                    sb.Append(this.Keywords.ElementAt(i).Word);
                    if(i != this.Keywords.Count() - 1)
                    {
                        sb.Append("、");
                    }
                }
                return sb.ToString();
            }
        }
    }

    public class KeyWordByOneKeyGroupWord : KeywordRecommandTag
    {
        /// <summary>
        /// 关键词
        /// </summary>
        public string Word { get; set; }

        /// <summary>
        /// 出价
        /// </summary>
        public string Price
        {
            // Text that does not parse as a number clears the bid to null, which the getter shows
            // as an empty string.
            set
            {
                double result;
                if (double.TryParse(value, out result))
                {
                    PriceVal = result;
                }
                else
                {
                    PriceVal = null;
                }
            }
            // Shows the bid with two decimals, so "3.5" reads back as "3.50".
            get { return PriceVal?.ToString("f2") ?? ""; }
        }

        public double? PriceVal { get; set; }

        /// <summary>
        /// 日访问量 PC
        /// </summary>
        public string Pv
        {
            // Text that does not parse as an integer leaves the previous value in place.
            set
            {
                var r = 0;
                if (int.TryParse(value, out r))
                {
                    PvVal = r;
                }
            }
            get
            {
                // A count of 0 is shown as "<10".
                return PvVal == 0 ? "<10" : PvVal.ToString();
            }
        }

        public int PvVal { get; set; }

        /// <summary>
        /// 日访问量 移动
        /// </summary>
        public string PvMobile
        {
            set
            {
                var r = 0;
                if (int.TryParse(value, out r))
                {
                    PvMobileVal = r;
                }
            }
            get
            {
                return PvMobileVal == 0 ? "<10" : PvMobileVal.ToString();
            }
        }

        public int PvMobileVal { get; set; }

        /// <summary>
        /// 竞争度
        /// </summary>
        public int Kwc { get; set; }

        /// <summary>
        /// 竞争度指数
        /// </summary>
        public int KwcLevel { get; set; }

        /// <summary>
        /// Lets a single word point back to its plan and group.
        /// </summary>
        public long PlanId { get; set; }

        public long GroupId { get; set; }

    }

    /// <summary>
    /// The same word data kept as raw strings, with tags left as unparsed text.
    /// </summary>
    public class KeyWordByOneKeyWordInfo
    {
        public string Word { get; set; }

        public string Price { get; set; }

        public string PvMobile { get; set; }

        public string Pv { get; set; }

        public int Kwc { get; set; }

        public int KwcLevel { get; set; }

        public string Tag { get; set; }
    }
}
