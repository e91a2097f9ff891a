/*
 * Holds a mobile and a PC image count, treating null as 0, and orders and labels them by their
 * total.
 */
using System;

namespace EvroVo.Domain.Models
{
    public class PictrueAmountDisplay: Tuple<int, int>, IComparable
    {
        public PictrueAmountDisplay(int? mobileAmount, int? pcAmount)
            : base(
                  mobileAmount == null ? 0 : mobileAmount.Value,
                  pcAmount == null ? 0 : pcAmount.Value)
        {
        }

        /// <summary>
        /// Compares by the sum of both counts. For example, (2,3) against (4,0) gives 5 &gt; 4 and
        /// returns 1. When o is not this type, an empty pair returns 0 and any other pair returns
        /// 1.
        /// </summary>
        public int CompareTo(object o)
        {
            var picStr = o as PictrueAmountDisplay;
            if (picStr == null)
            {
                //默认没有图片时返回0
                if (this.Item1 == 0 && this.Item2 == 0)
                {
                    return 0;
                }
                return 1;
            }
            else
            {
                if (this.Item1 + this.Item2 > (picStr.Item1 + picStr.Item2))
                {
                    return 1;
                }
                else if (this.Item1 + this.Item2 == (picStr.Item1 + picStr.Item2))
                {
                    return 0;
                }
                return -1;
            }
        }

        public override string ToString()
        {
            if (this.Item1 == 0 && this.Item2 == 0)
            {
                return "未配单图";
            }
            // For (2,3) the label reports 5 images.
            return $"已配{this.Item1 + this.Item2}张单图";
        }
    }
}
