/*
 * Declares the user repository contract over AdUser, tagged with DBRepositoryType.Common; on top
 * of the inherited IRepository members it adds a common flag, backup update, table upgrade checks,
 * sync time and migration queries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data.Repositories {
	[DBRepository(RepositoryType = DBRepositoryType.Common)]
	public interface IUserRepository : IRepository<AdUser> {

		bool SetCommon(long userId, bool isCommon);
		Task<int> UpdateBackupAsync(AdUser entity);
		void CheckTableUserUpgrade();
		void CheckTableCreativeIndustryUpgrade();


		//更新上次物料同步的时间
		void UpdateLastMaterialSyncTime(long userId);
		bool IsExistAnyUser();
		List<AdUser> GetMigrations();
		Dictionary<long, MigrationCountModel> GetMigrationCount(List<long> ids);

	}

}
