/*
 * Writes tags to a SQLite database in bulk with INSERT OR REPLACE. An existing row that conflicts
 * with a new one on a unique or primary key is replaced instead of raising an error.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace EvroVo.Domain.Models
{
    public class TagRepository : Data.Repositories.RepositoryBase<Tag>, Data.Repositories.ITagRepository
    {
        public const string TableName = "Tag";

        public TagRepository(IDbConnection connection)
            : base(connection)
        { }

        public int BulkInsertOrUpdate(IEnumerable<Tag> entities)
        {
            if (entities == null) return 0;

            var sql = @" INSERT OR REPLACE INTO Tag(ID,Title,IsImportant) VALUES(@ID,@Title,@IsImportant)";

            // One command with three prepared parameters is reused for every entity, and only
            // their values change per row. The cast expects the connection to produce a
            // SQLiteCommand.
            using (var comm = (this.dbConnection.CreateCommand() as SQLiteCommand))
            {
                comm.CommandText = sql;
                comm.Parameters.Add(new SQLiteParameter("@ID"));
                comm.Parameters.Add(new SQLiteParameter("@Title"));
                comm.Parameters.Add(new SQLiteParameter("@IsImportant"));
                int rows = 0;
                foreach (var entity in entities)
                {
                    comm.Parameters[0].Value = entity.ID;
                    comm.Parameters[1].Value = entity.Title;
                    comm.Parameters[2].Value = entity.IsImportant;
                    // The summed row counts are returned; a null or empty sequence gives 0.
                    rows += comm.ExecuteNonQuery();
                }
                return rows;
            }
        }
    }
}
