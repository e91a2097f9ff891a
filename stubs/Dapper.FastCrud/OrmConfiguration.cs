// Stand-in for Dapper.FastCrud's OrmConfiguration and SqlDialect (Dapper.FastCrud 2.x is not served).
namespace Dapper.FastCrud
{
    /// <summary>
    /// SQL dialects; this stand-in renders SQLite SQL whichever is chosen.
    /// </summary>
    public enum SqlDialect
    {
        MsSql,
        MySql,
        SqLite,
        PostgreSql
    }

    /// <summary>
    /// Global settings of the stand-in.
    /// </summary>
    public static class OrmConfiguration
    {
        public static SqlDialect DefaultDialect { get; set; } = SqlDialect.MsSql;
    }
}
