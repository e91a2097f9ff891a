/*
 * Turns the untyped recommendation result into typed ad recommendations plus a keyword list sorted
 * by length.
 */
using System.Collections.Generic;
using System.Linq;
using EvroVo.Domain.Models.Dto.Advert;
using EvroVo.Domain.Services;

namespace EvroVo.Domain.Models.Dto
{
    public class AdvertRecommandResultData : ResultData
    {
        /// <summary>
        /// 关键词
        /// </summary>
        public IEnumerable<string> Keyword { get; set; }

        /// <summary>
        /// Hides the base Data, which keeps the raw payload until Parse builds this typed list from
        /// it.
        /// </summary>
        public new List<AdvertRecommand> Data { get; set; }

        /// <summary>
        /// Must run after the result is filled; with no raw data it returns and leaves the typed
        /// list unset.
        /// </summary>
        public void Parse()
        {
            if (base.Data == null)
                return;
            Data = new List<AdvertRecommand>();
            // Each raw item is a dictionary, and the title, desc1, desc2, ctr and pv keys are
            // converted to the recommendation's fields.
            foreach (IDictionary<string, object> item in base.Data as IEnumerable<object>)
            {
                var n = new AdvertRecommand()
                {
                    Title = System.Convert.ToString(item["title"]),
                    Desc1 = System.Convert.ToString(item["desc1"]),
                    Desc2 = System.Convert.ToString(item["desc2"]),
                    Ctr = System.Convert.ToDecimal(item["ctr"]),
                    Pv = System.Convert.ToInt32(item["pv"])
                };
                Data.Add(n);
            }

            if (Keyword != null)
            {
                // Sorts the keywords longest first, so "abc" comes before "ab".
                Keyword = Keyword.OrderByDescending(b => b.Length).ToList();
            }

        }
    }
}
