/*
 * Paged keyword list for a package: a total count, plus items carrying package and keyword IDs,
 * titles, the word, and two volume counts exposed both as integers and as display strings.
 */
using EvroVo.Common;
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto.Keywords
{
    public class KeywordsByPidRes : IDto
    {
        public int Total { get; set; }

        public List<NiceKeywordsItem> List { get; set; }
    }

    public class NiceKeywordsItem : IDto
    {
        public long Pid { get; set; }

        public string PTitle { get; set; }

        public long Kid { get; set; }

        public string Word { get; set; }

        /// <summary>
        /// Zero displays as "&lt;10", so PvVal 0 reads "&lt;10" and 250 reads "250". Setting text
        /// that is not an integer, including "&lt;10" itself, leaves PvVal unchanged.
        /// </summary>
        public string Pv
        {
            get { return PvVal != 0 ? PvVal.ToString() : "<10"; }
            set
            {
                int result;
                if (int.TryParse(value, out result))
                {
                    PvVal = result;
                }
            }
        }

        public int PvVal { get; set; }

        /// <summary>
        /// Applies the same display and parse rule as Pv, but to MpvVal.
        /// </summary>
        public string Mpv
        {
            get { return MpvVal != 0 ? MpvVal.ToString() : "<10"; }
            set
            {
                int result;
                if (int.TryParse(value, out result))
                {
                    MpvVal = result;
                }
            }
        }

        public int MpvVal { get; set; }

    }
}
