using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// The SQL conditions of the column filters: a value set, a number range and a text search on
    /// one field. A filter that holds no value gives no condition (null).
    /// </summary>
    public static class SqlCondition
    {
        /// <summary>
        /// "field in (v1,v2)": numbers and enums as numbers, text quoted.
        /// </summary>
        public static string In(string field, IEnumerable<object> values)
        {
            var literals = values?.Where(v => v != null).Select(Literal).ToList();
            if (literals == null || literals.Count == 0)
            {
                return null;
            }
            return $" {field} in ({string.Join(",", literals)}) ";
        }

        /// <summary>
        /// "field&gt;=from and field&lt;=to"; none unless both bounds are given.
        /// </summary>
        public static string Range(string field, decimal? from, decimal? to)
        {
            if (!from.HasValue || !to.HasValue)
            {
                return null;
            }
            return string.Format(CultureInfo.InvariantCulture, " {0}>={1} and {0}<={2} ", field, from.Value, to.Value);
        }

        /// <summary>
        /// "field like '%text%'", the text taken literally (its quotes, % and _ escaped).
        /// </summary>
        public static string Contains(string field, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var escaped = text.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_").Replace("'", "''");
            return $" {field} like '%{escaped}%' escape '\\' ";
        }

        private static string Literal(object value)
        {
            if (value is string text)
            {
                return "'" + text.Replace("'", "''") + "'";
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            if (value is IFormattable formattable)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
    }
}
