/*
 * Describes a table in memory: the table owns a list of fields and a list of indexes, and each
 * field or index holds a reference back to its table. The table's factory methods create fields
 * and indexes, and the caller then adds them to the lists. Lookups by column name ignore case, and
 * the primary key set is rebuilt from the fields' flags on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 表结构：模型文件中的表，或从数据库架构读出的表
    /// </summary>
    public class XTable
    {
        /// <summary>名称</summary>
        public string Name { get; set; }

        /// <summary>表名</summary>
        public string TableName { get; set; }

        /// <summary>字段集合</summary>
        public List<XField> Columns { get; } = new List<XField>();

        /// <summary>索引集合</summary>
        public List<XIndex> Indexes { get; } = new List<XIndex>();

        /// <summary>主键字段</summary>
        public XField[] PrimaryKeys => Columns.Where(e => e.PrimaryKey).ToArray();

        /// <summary>
        /// 创建属于本表的字段（未加入Columns）
        /// </summary>
        public XField CreateColumn()
        {
            // Only the back-reference is set; GetColumn and PrimaryKeys do not see the field until
            // the caller adds it to Columns.
            return new XField { Table = this };
        }

        /// <summary>
        /// 创建属于本表的索引（未加入Indexes）
        /// </summary>
        public XIndex CreateIndex()
        {
            // As with CreateColumn, the caller must still add the index to Indexes.
            return new XIndex { Table = this };
        }

        /// <summary>
        /// 按列名找字段，不区分大小写，找不到返回null
        /// </summary>
        public XField GetColumn(string name)
        {
            // The first match in list order wins, so of two columns whose names differ only in
            // case only the earlier is returned; a null name matches a column whose ColumnName is
            // also null.
            return Columns.FirstOrDefault(e => string.Equals(e.ColumnName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 按列名找多个字段，略过找不到的
        /// </summary>
        public IEnumerable<XField> GetColumns(string[] names)
        {
            if (names == null) return new XField[0];
            // Results follow the order of names, and a name given twice yields the same field
            // twice; ToList runs the lookups now, so later changes to Columns do not alter the
            // result.
            return names.Select(GetColumn).Where(e => e != null).ToList();
        }

        public override string ToString()
        {
            // Shows TableName rather than Name, and gives null while TableName is unset.
            return TableName;
        }
    }

    /// <summary>
    /// 字段结构
    /// </summary>
    public class XField
    {
        /// <summary>序号，建表时按它排列</summary>
        public int ID { get; set; }

        /// <summary>名称</summary>
        public string Name { get; set; }

        /// <summary>列名</summary>
        public string ColumnName { get; set; }

        /// <summary>自增</summary>
        public bool Identity { get; set; }

        /// <summary>主键</summary>
        public bool PrimaryKey { get; set; }

        /// <summary>允许空</summary>
        public bool Nullable { get; set; }

        /// <summary>原始数据类型</summary>
        public string RawType { get; set; }

        /// <summary>数据类型</summary>
        public Type DataType { get; set; }

        /// <summary>精度</summary>
        public int Precision { get; set; }

        /// <summary>小数位数</summary>
        public int Scale { get; set; }

        /// <summary>长度</summary>
        public int Length { get; set; }

        /// <summary>字节数</summary>
        public int NumOfByte { get; set; }

        /// <summary>默认值</summary>
        public string Default { get; set; }

        /// <summary>所属表</summary>
        public XTable Table { get; set; }

        public override string ToString()
        {
            return ColumnName;
        }
    }

    /// <summary>
    /// 索引结构
    /// </summary>
    public class XIndex
    {
        /// <summary>名称</summary>
        public string Name { get; set; }

        /// <summary>列名</summary>
        public string[] Columns { get; set; }

        /// <summary>唯一</summary>
        public bool Unique { get; set; }

        /// <summary>主键</summary>
        public bool PrimaryKey { get; set; }

        /// <summary>计算出来的索引</summary>
        public bool Computed { get; set; }

        /// <summary>所属表</summary>
        public XTable Table { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
