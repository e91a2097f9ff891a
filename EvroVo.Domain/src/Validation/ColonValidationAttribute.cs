/*
 * Validates that a string contains no full-width colon. Null and non-string values always pass.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace EvroVo.Domain.Validation {
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public class ColonValidationAttribute : ValidationAttribute {
        public override bool IsValid(object value) {
            var str = value as string;
            if (str != null)
            {
                ErrorMessage = "标签名不能输入：";
                // For example, "a：b" fails, while "a:b" with an ASCII colon passes.
                return !str.Contains("：");
            }
            return true;
        }
    }
}
