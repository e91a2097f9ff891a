/*
 * Reads and writes the application settings row. Each Update method stamps UpdateTime on the
 * passed entity and builds an UPDATE for one setting column (two for DBVersion) plus UpdateTime.
 * Dapper binds the parameters from the entity's same-named properties, and the method returns the
 * affected row count. Find returns the first row of the table or null.
 */
using Dapper;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace EvroVo.Domain.Models
{
    public class SettingRepository : Data.Repositories.RepositoryBase<Setting>, ISettingRepository
    {
        public const string TableName = "Setting";

        public SettingRepository(IDbConnection connection)
            : base(connection)
        { }

        /// <summary>
        /// Hides rather than overrides the base Insert, so CreateTime and UpdateTime are set here
        /// only when the call goes through a SettingRepository reference. A call through a
        /// RepositoryBase&lt;Setting&gt; reference reaches the base method directly.
        /// </summary>
        public new void Insert(Setting entity)
        {
            entity.CreateTime = entity.UpdateTime = DateTime.Now;
            // Calls the base two-argument overload, not this method, so it does not recurse.
            this.Insert(entity, null);
        }

        public int UpdateReportPath(Setting entity)
        {
            // The entity is modified in place, so the caller sees the new UpdateTime after the
            // call.
            entity.UpdateTime = DateTime.Now;
            Func<StringBuilder> funcBuilder = () =>
            {
                var sbder = new StringBuilder();
                sbder.Append("ReportPath=@ReportPath,");
                sbder.Append("UpdateTime=@UpdateTime");
                return sbder;
            };
            var updateBuilder = funcBuilder().ToString();
            // Produces UPDATE Setting SET ReportPath=@ReportPath,UpdateTime=@UpdateTime Where
            // ID=@ID. The entity's ID must match an existing row, otherwise the result is 0.
            var updatesql = String.Format("UPDATE {0} SET {1} Where ID=@ID", TableName, updateBuilder);
            return this.dbConnection.Execute(updatesql, entity);
        }

        public int UpdateIsRequireClosed(Setting entity)
        {
            entity.UpdateTime = DateTime.Now;
            Func<StringBuilder> funcBuilder = () =>
            {
                var sbder = new StringBuilder();
                sbder.Append("IsRequireClosed=@IsRequireClosed,");
                sbder.Append("UpdateTime=@UpdateTime");
                return sbder;
            };
            var updateBuilder = funcBuilder().ToString();
            var updatesql = String.Format("UPDATE {0} SET {1} Where ID=@ID", TableName, updateBuilder);
            return this.dbConnection.Execute(updatesql, entity);
        }

        public int UpdateIsCloseZenmeNiaTip(Setting entity)
        {
            entity.UpdateTime = DateTime.Now;
            Func<StringBuilder> funcBuilder = () =>
            {
                var sbder = new StringBuilder();
                sbder.Append("IsCloseZenmeNiaTip=@IsCloseZenmeNiaTip,");
                sbder.Append("UpdateTime=@UpdateTime");
                return sbder;
            };
            var updateBuilder = funcBuilder().ToString();
            var updatesql = String.Format("UPDATE {0} SET {1} Where ID=@ID", TableName, updateBuilder);
            return this.dbConnection.Execute(updatesql, entity);
        }

        public int UpdateIsClosePCSetting(Setting entity)
        {
            entity.UpdateTime = DateTime.Now;
            Func<StringBuilder> funcBuilder = () =>
            {
                var sbder = new StringBuilder();
                sbder.Append("IsClosePCSetting=@IsClosePCSetting,");
                sbder.Append("UpdateTime=@UpdateTime");
                return sbder;
            };
            var updateBuilder = funcBuilder().ToString();
            var updatesql = String.Format("UPDATE {0} SET {1} Where ID=@ID", TableName, updateBuilder);
            return this.dbConnection.Execute(updatesql, entity);
        }

        public int UpdateDBVersion(Setting entity)
        {
            entity.UpdateTime = DateTime.Now;
            Func<StringBuilder> funcBuilder = () =>
            {
                var sbder = new StringBuilder();
                // DBVersion and DBUpgradeProgress are written together, so both must be set on the
                // entity before calling.
                sbder.Append("DBVersion=@DBVersion,DBUpgradeProgress=@DBUpgradeProgress,");
                sbder.Append("UpdateTime=@UpdateTime");
                return sbder;
            };
            var updateBuilder = funcBuilder().ToString();
            var updatesql = String.Format("UPDATE {0} SET {1} Where ID=@ID", TableName, updateBuilder);
            return this.dbConnection.Execute(updatesql, entity);
        }

        public Setting Find()
        {
            var sql = string.Format("Select * From {0}", TableName);
            var settings = this.dbConnection.Query<Setting>(sql);
            // Count() enumerates the query result, and FirstOrDefault then picks the first row.
            // With several rows, which one comes back depends on the database's unsorted order.
            if (settings == null || settings.Count() == 0)
            {
                return null;
            }
            return settings.FirstOrDefault();
        }
    }
}
