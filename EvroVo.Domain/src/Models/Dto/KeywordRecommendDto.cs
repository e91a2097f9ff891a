/*
 * Holds recommended keywords with their bids, traffic and competition level, and turns the
 * comma-separated tag text of a keyword into recommendation types, with a short display form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NewLife;

namespace EvroVo.Domain.Models.Dto
{

    /// <summary>
    /// 关键词结果类
    /// </summary>
    public class KeywordRecommendRes
    {
        public List<KeywordRecommend> Result { get; set; }
    }


    public class WordRecommandCause : List<WordRecommandType>
    {
        /// <summary>
        /// Joins the first two characters of each type's description with "、", then drops the
        /// trailing separator; an empty list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (WordRecommandType item in this)
            {
                string s = item.GetDescription();
                if (s.Length > 2)
                    s = s.Substring(0, 2);
                sb.Append(s);
                sb.Append("、");
            }
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }
    }

    public class KeywordRecommandTag
    {
        private static Dictionary<string, WordRecommandType> RecommandTypeMap;

        /// <summary>
        /// Builds a map from each lowercased enum member name to its value; the IsEnum check skips
        /// the enum's integer backing field, which GetFields also returns.
        /// </summary>
        static KeywordRecommandTag()
        {
            RecommandTypeMap = new Dictionary<string, WordRecommandType>();
            foreach (var field in typeof(WordRecommandType).GetFields())
            {
                if (field.FieldType.IsEnum)
                {
                    RecommandTypeMap.Add(field.Name.ToLower(), (WordRecommandType)field.GetValue(null));
                }
            }
        }

        /// <summary>
        /// Lookup is case-insensitive, unknown names are dropped, and each assignment replaces Tags
        /// with a new list.
        /// </summary>
        public string Tag { set {
                string[] strs = value.Split(",");
                WordRecommandCause wordTags = new WordRecommandCause();
                WordRecommandType type;
                foreach (var item in strs)
                {
                    if (RecommandTypeMap.TryGetValue(item.ToLower(), out type))
                    {
                        wordTags.Add(type);
                    }
                }
                Tags = wordTags;
            } }

        public WordRecommandCause Tags { get; set; }
    }

    public class KeywordRecommend : KeywordRecommandTag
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
            // Text that does not parse as a number clears the bid to null, so the getter shows an
            // empty string; "3.5" reads back as "3.50".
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
            get { return PriceVal?.ToString("f2") ?? ""; }
        }

        public double? PriceVal { get; set; }

        /// <summary>
        /// 日访问量 PC
        /// </summary>
        public string Pv
        {
            // Text that does not parse leaves the previous value, and a count of 0 is shown as
            // "<10".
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
        /// 竞争度指数
        /// </summary>
        public string KwcLevel { get; set; }
    }
}
