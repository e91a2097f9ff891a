/*
 * Data-annotation check that fails a value whose text contains any string listed in Excludes.
 * Null, empty and whitespace-only values pass, as does every value when Excludes is null or empty.
 */
namespace EvroVo.Domain.Validation
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 推广标题和描述标签检查
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter |
                    AttributeTargets.Property, AllowMultiple = false)]
    public class TagValidationAttribute : ValidationAttribute
    {
        public string[] Excludes { get; set; }

        public override bool IsValid(object value)
        {
            string content = value?.ToString() ?? "";
            if (string.IsNullOrWhiteSpace(content))
            {
                return true;
            }

            if (Excludes != null && Excludes.Length > 0)
            {
                foreach (string ex in Excludes)
                {
                    // Contains here is an ordinal, case-sensitive substring search: with Excludes
                    // {"best"}, the text "the best" fails while "Best" passes.
                    if (content.Contains(ex))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
