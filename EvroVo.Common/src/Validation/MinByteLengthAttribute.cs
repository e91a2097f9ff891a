/*
 * Validation attribute that passes when CommonHelper.GetUnicodeLength of the string is at least
 * the given length. With IgnoreEmpty, which is on by default, null, whitespace and non-string
 * values pass without that check.
 */
using EvroVo.Common.Utils;
using System;
using System.ComponentModel.DataAnnotations;

namespace EvroVo.Common.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class MinByteLengthAttribute : MinLengthAttribute
    {
        public bool IgnoreEmpty { get; set; } = true;
        public MinByteLengthAttribute(int length) : base(length) { }

        public override bool IsValid(object value)
        {
            var item = value as string;
            if (string.IsNullOrWhiteSpace(item) && IgnoreEmpty)
            {
                return true;
            }
            else
            {
                return CommonHelper.GetUnicodeLength(item) >= this.Length;
            }

        }
    }
}
