/*
 * Validation attribute that accepts null, empty or whitespace strings and non-string values. Any
 * other string passes only when CommonHelper.GetUnicodeLength of it is at most the given length.
 */
using EvroVo.Common.Utils;
using System;
using System.ComponentModel.DataAnnotations;

namespace EvroVo.Common.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class MaxByteLengthAttribute : MaxLengthAttribute
    {
        public MaxByteLengthAttribute(int length) : base(length) { }

        public override bool IsValid(object value)
        {
            var length = value as string;
            if (string.IsNullOrWhiteSpace(length))
            {
                return true;
            }
            else
            {
                return CommonHelper.GetUnicodeLength(length) <= this.Length;
            }

        }
    }
}
