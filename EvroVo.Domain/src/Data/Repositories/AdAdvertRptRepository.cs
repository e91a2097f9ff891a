/*
 * Writes per-advert report figures (cost, views, clicks, CTR, CPC) into the SQLite table
 * AdAdvertRpt through the dbConnection held by RepositoryBase. Clear empties the table.
 * GetBulkInsert prepares one parameterised INSERT and hands it to DBBulkProcessor, with a callback
 * that copies a record's fields into the command's parameters.
 */
using EvroVo.Domain.Models;
using System.Data;
using System.Data.SQLite;

namespace EvroVo.Domain.Data.Repositories
{
    public class AdAdvertRptRepository : RepositoryBase<AdAdvertRpt>, IAdAdvertRptRepository
    {
        public AdAdvertRptRepository(IDbConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Deletes every row of AdAdvertRpt, since the statement has no WHERE clause; the table
        /// itself stays.
        /// </summary>
        public void Clear()
        {
            var sql = "delete from AdAdvertRpt";
            // The using block disposes the command once the delete has run.
            using (var cmd = dbConnection.CreateCommand() as SQLiteCommand)
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        public IBulkInsert<AdAdvertRpt> GetBulkInsert()
        {
            var sql = @"INSERT INTO AdAdvertRpt
                        (AdAdvertID, TotalCost, Views, Clicks, Ctr, CPC)
                        VALUES(@AdAdvertID, @TotalCost, @Views, @Clicks, @Ctr, @CPC)";

            // The command is built once and passed to the inserter instead of being disposed here;
            // the callback below only swaps the parameter values.
            var command = dbConnection.CreateCommand() as SQLiteCommand;
            command.CommandText = sql;
            command.Parameters.Add(new SQLiteParameter("@AdAdvertID"));
            command.Parameters.Add(new SQLiteParameter("@TotalCost"));
            command.Parameters.Add(new SQLiteParameter("@Views"));
            command.Parameters.Add(new SQLiteParameter("@Clicks"));
            command.Parameters.Add(new SQLiteParameter("@Ctr"));
            command.Parameters.Add(new SQLiteParameter("@CPC"));

            // Indexes 0 to 5 follow the Add order above, so parameters[0] is @AdAdvertID and
            // parameters[5] is @CPC. Reordering one list without the other would put values in the
            // wrong columns.
            return DBBulkProcessor<AdAdvertRpt>.BuildBulkInserter(command, (parameters, adAdvertRpt) =>
                                                                                {
                                                                                    parameters[0].Value = adAdvertRpt.AdAdvertID;
                                                                                    parameters[1].Value = adAdvertRpt.TotalCost;
                                                                                    parameters[2].Value = adAdvertRpt.Views;
                                                                                    parameters[3].Value = adAdvertRpt.Clicks;
                                                                                    parameters[4].Value = adAdvertRpt.Ctr;
                                                                                    parameters[5].Value = adAdvertRpt.CPC;
                                                                                }, false);
        }        
    }
}
