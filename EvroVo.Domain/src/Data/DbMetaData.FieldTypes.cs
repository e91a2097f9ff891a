/*
 * Looks up database type rows and builds column DEFAULT clauses for the partial DbMetaData class.
 * OnFindDataType searches DataTypeSchema either by CLR type name or by database type name, and
 * GetFieldDefault turns a field's model default into SQL text.
 */
using System;
using System.Data;
using System.Linq;

namespace EvroVo.Domain.Data
{
    public partial class DbMetaData
    {
        /// <summary>
        /// 在数据类型架构中找类型：CLR类型全名（含“.”）按DataType找，最佳匹配在前；否则按TypeName找，不区分大小写
        /// </summary>
        protected virtual DataRow[] OnFindDataType(XField field, String typeName, Boolean? isLong)
        {
            var dt = DataTypeSchema;
            if (dt == null || String.IsNullOrEmpty(typeName)) return null;
            var rows = dt.Rows.Cast<DataRow>();
            if (typeName.Contains("."))
            {
                return rows.Where(dr => String.Equals(dr["DataType"] as String, typeName, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(dr => dr["IsBestMatch"] is Boolean best && best)
                    .ToArray();
            }
            // Only names without a dot reach this point, and any size suffix is cut before
            // matching, so "varchar(50)" is looked up as "varchar".
            if (typeName.Contains("(")) typeName = typeName.Substring(0, typeName.IndexOf("("));
            return rows.Where(dr => String.Equals(dr["TypeName"] as String, typeName, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        /// <summary>
        /// 字段默认值子句，模型未给默认值时为空
        /// </summary>
        protected virtual String GetFieldDefault(XField field, Boolean onlyDefine)
        {
            if (String.IsNullOrEmpty(field.Default)) return null;
            // String defaults are quoted with inner single quotes doubled, so it's becomes '
            // DEFAULT 'it''s''. Other types are inserted verbatim.
            if (field.DataType == typeof(String)) return " DEFAULT '" + field.Default.Replace("'", "''") + "'";
            return " DEFAULT " + field.Default;
        }
    }
}
