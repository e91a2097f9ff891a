/*
 * Reads a table-model XML stream into XTable objects and finds an index on a table by its column
 * set. FromXml walks each Table element and fills its columns, then its indexes, through the
 * table's own CreateColumn and CreateIndex, giving defaults for missing optional attributes.
 * GetIndex compares index columns with a wanted set, ignoring case and order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 数据库模型文件（Pro360Data.xml）的读取
    /// </summary>
    public static class ModelHelper
    {
        /// <summary>
        /// 从模型文件读取表结构。
        /// &lt;Tables&gt;&lt;Table Name TableName&gt;&lt;Columns&gt;&lt;Column Name DataType [ColumnName RawType Length Precision Scale
        /// Identity PrimaryKey Nullable Default]/&gt;&lt;/Columns&gt;&lt;Indexes&gt;&lt;Index Columns="A,B" [Name Unique]/&gt;&lt;/Indexes&gt;&lt;/Table&gt;&lt;/Tables&gt;
        /// </summary>
        public static IList<XTable> FromXml(Stream stream)
        {
            var tables = new List<XTable>();
            var root = XDocument.Load(stream).Root;
            foreach (var xt in root.Elements("Table"))
            {
                var table = new XTable();
                table.Name = (string)xt.Attribute("Name");
                // A missing TableName falls back to Name; ColumnName below falls back the same
                // way.
                table.TableName = (string)xt.Attribute("TableName") ?? table.Name;
                var id = 0;
                foreach (var xc in xt.Elements("Columns").Elements("Column"))
                {
                    var field = table.CreateColumn();
                    // Column IDs are 1-based positions in document order and start again at 1 for
                    // each table.
                    field.ID = ++id;
                    field.Name = (string)xc.Attribute("Name");
                    field.ColumnName = (string)xc.Attribute("ColumnName") ?? field.Name;
                    // "System." is prefixed, so "Int32" resolves to System.Int32. An unknown name
                    // throws because throwOnError is true, and that aborts the whole load.
                    field.DataType = Type.GetType("System." + (string)xc.Attribute("DataType"), true);
                    field.RawType = (string)xc.Attribute("RawType");
                    // A missing Length, Precision or Scale becomes 0, and a missing flag becomes
                    // false. NumOfByte just copies Length.
                    field.Length = (int?)xc.Attribute("Length") ?? 0;
                    field.NumOfByte = field.Length;
                    field.Precision = (int?)xc.Attribute("Precision") ?? 0;
                    field.Scale = (int?)xc.Attribute("Scale") ?? 0;
                    field.Identity = (bool?)xc.Attribute("Identity") ?? false;
                    field.PrimaryKey = (bool?)xc.Attribute("PrimaryKey") ?? false;
                    field.Nullable = (bool?)xc.Attribute("Nullable") ?? false;
                    field.Default = (string)xc.Attribute("Default");
                    table.Columns.Add(field);
                }
                foreach (var xi in xt.Elements("Indexes").Elements("Index"))
                {
                    var index = table.CreateIndex();
                    index.Name = (string)xi.Attribute("Name");
                    // Columns are split on commas with blanks dropped and each name trimmed, so
                    // "A, ,B" gives [A, B]. An Index with no Columns attribute casts to null, and
                    // Split then throws.
                    index.Columns = ((string)xi.Attribute("Columns")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToArray();
                    index.Unique = (bool?)xi.Attribute("Unique") ?? false;
                    table.Indexes.Add(index);
                }
                tables.Add(table);
            }
            return tables;
        }

        /// <summary>
        /// 找列集合相同（不分大小写、不论顺序）的索引，找不到返回null
        /// </summary>
        public static XIndex GetIndex(XTable table, string[] columns)
        {
            if (table?.Indexes == null || columns == null) return null;
            // Duplicates collapse on both sides, so a request for ["a","A","b"] matches an index
            // declared as "B,a".
            var wanted = new HashSet<string>(columns, StringComparer.OrdinalIgnoreCase);
            // The first match in list order is returned, and indexes with null Columns are
            // skipped.
            return table.Indexes.FirstOrDefault(e => e.Columns != null && wanted.SetEquals(e.Columns));
        }
    }
}
