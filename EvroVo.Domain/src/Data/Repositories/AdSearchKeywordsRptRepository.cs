/*
 * Writes per-keyword report figures into the SQLite table AdSearchKeywordsRpt. Clear empties the
 * table. GetBulkInsert builds one parameterised INSERT for DBBulkProcessor, with a callback
 * copying each record's six fields into the parameters by position.
 */
using EvroVo.Domain.Models;
using System.Data;
using System.Data.SQLite;

namespace EvroVo.Domain.Data.Repositories
{
    public class AdSearchKeywordsRptRepository : RepositoryBase<AdSearchKeywordsRpt>, IAdSearchKeywordsRptRepository
    {
        public AdSearchKeywordsRptRepository(IDbConnection connection) : base(connection)
        {
        }

        public void Clear()
        {
            var sql = "delete from AdSearchKeywordsRpt";
            // Uses the plain IDbCommand, since a delete needs no SQLite-specific members; the
            // using block disposes it afterwards.
            using (var cmd = dbConnection.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        public IBulkInsert<AdSearchKeywordsRpt> GetBulkInsert()
        {
            var sql = @"INSERT INTO AdSearchKeywordsRpt
                        (AdSearchKeywordsID, TotalCost, Views, Clicks, Ctr, CPC)
                        VALUES(@AdSearchKeywordsID, @TotalCost, @Views, @Clicks, @Ctr, @CPC)";

            // Left undisposed here because the inserter returned below receives it.
            var command = dbConnection.CreateCommand() as SQLiteCommand;
            command.CommandText = sql;
            command.Parameters.Add(new SQLiteParameter("@AdSearchKeywordsID"));
            command.Parameters.Add(new SQLiteParameter("@TotalCost"));
            command.Parameters.Add(new SQLiteParameter("@Views"));
            command.Parameters.Add(new SQLiteParameter("@Clicks"));
            command.Parameters.Add(new SQLiteParameter("@Ctr"));
            command.Parameters.Add(new SQLiteParameter("@CPC"));

            // parameters[0] binds @AdSearchKeywordsID and parameters[5] binds @CPC, matching the
            // Add order above.
            return DBBulkProcessor<AdSearchKeywordsRpt>.BuildBulkInserter(command, (parameters, adAdvertRpt) =>
            {
                parameters[0].Value = adAdvertRpt.AdSearchKeywordsID;
                parameters[1].Value = adAdvertRpt.TotalCost;
                parameters[2].Value = adAdvertRpt.Views;
                parameters[3].Value = adAdvertRpt.Clicks;
                parameters[4].Value = adAdvertRpt.Ctr;
                parameters[5].Value = adAdvertRpt.CPC;
            }, false);
        }
    }
}
