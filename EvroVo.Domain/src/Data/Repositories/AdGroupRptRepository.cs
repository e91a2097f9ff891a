/*
 * Writes per-ad-group report figures into the SQLite table AdGroupRpt over the inherited
 * dbConnection. Clear removes all rows. GetBulkInsert sets up one parameterised INSERT and hands
 * it to DBBulkProcessor, with a callback that maps each AdGroupRpt onto the six parameters by
 * position.
 */
using EvroVo.Domain.Models;
using System.Data;
using System.Data.SQLite;

namespace EvroVo.Domain.Data.Repositories
{
    public class AdGroupRptRepository : RepositoryBase<AdGroupRpt>, IAdGroupRptRepository
    {
        /// <summary>
        /// Name of the table that the SQL strings in this class target.
        /// </summary>
        public const string TableName = "AdGroupRpt";

        public AdGroupRptRepository(IDbConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Removes all rows with an unfiltered delete, using a single command created from the
        /// shared connection and run once.
        /// </summary>
        public void Clear()
        {
            var sql = "delete from AdGroupRpt";
            IDbCommand cmd = dbConnection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        public IBulkInsert<AdGroupRpt> GetBulkInsert()
        {
            var sql = @"INSERT INTO AdGroupRpt
                        (AdGroupID, TotalCost, Views, Clicks, Ctr, CPC)
                        VALUES(@AdGroupID, @TotalCost, @Views, @Clicks, @Ctr, @CPC)";

            // Same statement shape as the advert report insert, with AdGroupID as the key column.
            // The command is passed on to the inserter rather than disposed.
            var command = dbConnection.CreateCommand() as SQLiteCommand;
            command.CommandText = sql;
            command.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            command.Parameters.Add(new SQLiteParameter("@TotalCost"));
            command.Parameters.Add(new SQLiteParameter("@Views"));
            command.Parameters.Add(new SQLiteParameter("@Clicks"));
            command.Parameters.Add(new SQLiteParameter("@Ctr"));
            command.Parameters.Add(new SQLiteParameter("@CPC"));

            // Each index matches its parameter's position in the Add calls above; for example,
            // parameters[1] is @TotalCost. When adding a column, keep both lists in the same
            // order.
            return DBBulkProcessor<AdGroupRpt>.BuildBulkInserter(command, (parameters, adAdvertRpt) =>
                                                                                {
                                                                                    parameters[0].Value = adAdvertRpt.AdGroupID;
                                                                                    parameters[1].Value = adAdvertRpt.TotalCost;
                                                                                    parameters[2].Value = adAdvertRpt.Views;
                                                                                    parameters[3].Value = adAdvertRpt.Clicks;
                                                                                    parameters[4].Value = adAdvertRpt.Ctr;
                                                                                    parameters[5].Value = adAdvertRpt.CPC;
                                                                                }, false);
        }
    }
}
