// Stand-in for Dapper.FastCrud's statement options (Dapper.FastCrud 2.x is not served): collects what the
// builders are given and renders the interpolated clauses against the entity's mapping.
using System;
using Dapper.FastCrud.Configuration.StatementOptions.Builders;

namespace Dapper.FastCrud
{
    internal class StatementOptions<TEntity> :
        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>,
        IConditionalSqlStatementOptionsBuilder<TEntity>,
        IConditionalBulkSqlStatementOptionsBuilder<TEntity>,
        IStandardSqlStatementOptionsBuilder<TEntity>,
        ISelectSqlSqlStatementOptionsBuilder<TEntity>
    {
        public FormattableString WhereClause { get; private set; }

        public FormattableString OrderClause { get; private set; }

        public long? SkipRows { get; private set; }

        public object Parameters { get; private set; }

        public static StatementOptions<TEntity> From<TBuilder>(Action<TBuilder> statementOptions)
            where TBuilder : class
        {
            var options = new StatementOptions<TEntity>();
            statementOptions?.Invoke(options as TBuilder);
            return options;
        }

        /// <summary>
        /// " WHERE ..." rendered with the mapping, or an empty string.
        /// </summary>
        public string RenderWhere(EntityMapping mapping)
        {
            return WhereClause == null ? string.Empty : " WHERE " + WhereClause.ToString(new SqlFormatter(mapping));
        }

        public string RenderOrderBy(EntityMapping mapping)
        {
            return OrderClause == null ? string.Empty : " ORDER BY " + OrderClause.ToString(new SqlFormatter(mapping));
        }

        private StatementOptions<TEntity> SetWhere(FormattableString whereClause)
        {
            WhereClause = whereClause;
            return this;
        }

        private StatementOptions<TEntity> SetParameters(object parameters)
        {
            Parameters = parameters;
            return this;
        }

        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity> IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>.Where(FormattableString whereClause)
            => SetWhere(whereClause);

        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity> IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>.WithParameters(object parameters)
            => SetParameters(parameters);

        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity> IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>.OrderBy(FormattableString orderByClause)
        {
            OrderClause = orderByClause;
            return this;
        }

        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity> IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>.Skip(long? skipRowsCount)
        {
            SkipRows = skipRowsCount;
            return this;
        }

        IConditionalSqlStatementOptionsBuilder<TEntity> IConditionalSqlStatementOptionsBuilder<TEntity>.Where(FormattableString whereClause)
            => SetWhere(whereClause);

        IConditionalSqlStatementOptionsBuilder<TEntity> IConditionalSqlStatementOptionsBuilder<TEntity>.WithParameters(object parameters)
            => SetParameters(parameters);

        IConditionalBulkSqlStatementOptionsBuilder<TEntity> IConditionalBulkSqlStatementOptionsBuilder<TEntity>.Where(FormattableString whereClause)
            => SetWhere(whereClause);

        IConditionalBulkSqlStatementOptionsBuilder<TEntity> IConditionalBulkSqlStatementOptionsBuilder<TEntity>.WithParameters(object parameters)
            => SetParameters(parameters);
    }

    /// <summary>
    /// Renders the holes of a clause: "{nameof(X.Y):C}" becomes the delimited column, any other
    /// string is copied as it is, other values are formatted.
    /// </summary>
    internal class SqlFormatter : IFormatProvider, ICustomFormatter
    {
        private readonly EntityMapping mapping;

        public SqlFormatter(EntityMapping mapping)
        {
            this.mapping = mapping;
        }

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg is string text)
            {
                // Only the C format is resolved, and it resolves to the property name.
                // Dapper.FastCrud also resolves T and TC and uses the mapped column name, whereas
                // here a string hole with any other format is pasted into the SQL as it stands.
                if (format == "C")
                {
                    return EntityMapping.Delimit(mapping.GetProperty(text).Name);
                }
                return text;
            }
            if (arg is IFormattable formattable)
            {
                return formattable.ToString(format, null);
            }
            return arg?.ToString() ?? string.Empty;
        }
    }
}
