// Stand-in for Dapper.FastCrud's statement option builders (Dapper.FastCrud 2.x is not served):
// only the builder methods EvroVo calls.
using System;

namespace Dapper.FastCrud.Configuration.StatementOptions.Builders
{
    /// <summary>Options of Find: condition, parameters, order and rows skipped.</summary>
    public interface IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>
    {
        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity> Where(FormattableString whereClause);
        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity> WithParameters(object parameters);
        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity> OrderBy(FormattableString orderByClause);
        IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity> Skip(long? skipRowsCount);
    }

    /// <summary>Options of Count: condition and parameters.</summary>
    public interface IConditionalSqlStatementOptionsBuilder<TEntity>
    {
        IConditionalSqlStatementOptionsBuilder<TEntity> Where(FormattableString whereClause);
        IConditionalSqlStatementOptionsBuilder<TEntity> WithParameters(object parameters);
    }

    /// <summary>Options of BulkDelete and BulkUpdate: condition and parameters.</summary>
    public interface IConditionalBulkSqlStatementOptionsBuilder<TEntity>
    {
        IConditionalBulkSqlStatementOptionsBuilder<TEntity> Where(FormattableString whereClause);
        IConditionalBulkSqlStatementOptionsBuilder<TEntity> WithParameters(object parameters);
    }

    /// <summary>Options of Insert, Update and Delete of one entity.</summary>
    public interface IStandardSqlStatementOptionsBuilder<TEntity>
    {
    }

    /// <summary>Options of Get.</summary>
    public interface ISelectSqlSqlStatementOptionsBuilder<TEntity>
    {
    }
}
