/*
 * Registers the repository implementations in the Unity container and hands out repositories bound
 * to connections from DBConnectionHander. It also manages each user's material database files on
 * disk. Repositories for the current user are cached by user ID and by interface type. Backup,
 * delete and restore first close that user's connection and dispose and drop the cached
 * repositories, which frees the database files to be moved or removed. Configuration runs once
 * from the static constructor, so every registration is in place before any repository is
 * resolved.
 */
using Dapper.FastCrud;
using Unity;
using Unity.Resolution;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 数据库工作单元 手动解决连接释放工作
    /// </summary>
    public class DBContext
    {
        #region 仓储对象
        /// <summary>
        /// Cache keyed first by user ID, then by the repository interface type requested, with one
        /// instance per interface. The outer dictionary object is also the lock used when entries
        /// are added or removed.
        /// </summary>
        private static Dictionary<long, Dictionary<Type, IRepository>> _globalRepositoryMap = new Dictionary<long, Dictionary<Type, IRepository>>();
        /// <summary>
        /// Each access goes through the per-user cache. Repeated reads for the same logged-in user
        /// return the same instance until ClearGlobalRepository drops it.
        /// </summary>
        public static IAdPlanRepository PlanRepository => GetCurrentUserGlobalRepository<IAdPlanRepository>();
        public static IAdGroupRepository GroupRepository => GetCurrentUserGlobalRepository<IAdGroupRepository>();
        public static IAdSearchKeywordsRepository KeywordsRepository => GetCurrentUserGlobalRepository<IAdSearchKeywordsRepository>();
        #endregion



        /// <summary>
        /// Runs before the first use of any DBContext member, so the dialect and the container
        /// registrations exist before GetRepository resolves anything.
        /// </summary>
        static DBContext()
        {
            Config();
        }

        #region 配置数据库环境
        private static void Config()
        {
            // Dapper.FastCrud uses this dialect process-wide when it generates SQL for every
            // connection.
            OrmConfiguration.DefaultDialect = SqlDialect.SqLite;
            // These registrations carry no lifetime manager, so each Resolve builds a new
            // instance; only the per-user cache makes repositories shared.
            Global.Container.RegisterType<IUserRepository, UserRepository>();
            Global.Container.RegisterType<IAdPlanRepository, AdPlanRepository>();
            Global.Container.RegisterType<IAdGroupRepository, AdGroupRepository>();
            Global.Container.RegisterType<IAdGroupRptRepository, AdGroupRptRepository>();
            Global.Container.RegisterType<IAdAdvertRepository, AdAdvertRepository>();
            Global.Container.RegisterType<IAdAdvertRptRepository, AdAdvertRptRepository>();
            Global.Container.RegisterType<IAdSearchKeywordsRepository, AdSearchKeywordsRepository>();
            Global.Container.RegisterType<IAdSearchKeywordsRptRepository, AdSearchKeywordsRptRepository>();
            Global.Container.RegisterType<IBookReportRepository, BookReportRepository>();
            Global.Container.RegisterType<ISettingRepository, SettingRepository>();
            Global.Container.RegisterType<IAreaRepository, AreaRepository>();
            Global.Container.RegisterType<IPictureRepository, PictureRepository>();
            // PictureRepository serves both the picture and the picture-bind interface, yet the
            // two interfaces resolve to separate instances and get separate cache entries.
            Global.Container.RegisterType<IPictureBindRepository, PictureRepository>();
            Global.Container.RegisterType<IAdZenmeNiaRepository, AdZenmeNiaRepository>();
            Global.Container.RegisterType<ITagRepository, TagRepository>();
            Global.Container.RegisterType<ICreativeIndustryRepository, CreativeIndustryRepository>();
        }
        #endregion

        #region 全局仓储管理
        /// <summary>
        /// Creating the inner dictionary and creating the repository both happen under the lock, so
        /// two threads asking for the same user and type end up sharing one cached instance. The
        /// new repository gets its connection through GetRepository with no explicit user, which
        /// falls back to the current user's ID, the same key used here.
        /// </summary>
        private static TRepository GetCurrentUserGlobalRepository<TRepository>() where TRepository : class, IRepository
        {
            lock (_globalRepositoryMap)
            {
                if (!_globalRepositoryMap.ContainsKey(Global.CurrentUser.UserId))
                {
                    _globalRepositoryMap.Add(Global.CurrentUser.UserId, new Dictionary<Type, IRepository>());
                }

                if (!_globalRepositoryMap[Global.CurrentUser.UserId].ContainsKey(typeof(TRepository)))
                {
                    _globalRepositoryMap[Global.CurrentUser.UserId].Add(typeof(TRepository),GetRepository<TRepository>());
                }
            }
            return _globalRepositoryMap[Global.CurrentUser.UserId][typeof(TRepository)] as TRepository;
        }

        /// <summary>
        /// 清理指定用户的全局仓储对象
        /// </summary>
        /// <param name="userID"></param>
        private static void ClearGlobalRepository(long userID)
        {
            lock (_globalRepositoryMap)
            {
                if (_globalRepositoryMap.ContainsKey(userID))
                {
                    // Each cached repository is disposed before the user's entry is removed, so
                    // later calls for that user build fresh repositories through GetRepository.
                    foreach (var rep in _globalRepositoryMap[userID]?.Values)
                    {
                        rep.Dispose();
                    }
                    _globalRepositoryMap.Remove(userID);
                }
            }
        }
        #endregion

        #region 数据库草蛋工作
        public static IDbConnection CreatDbConnection()
        {
            // This method only throws; the message directs callers to
            // DBConnectionHander.CreateConnection.
            throw new Exception("DBContext.CreatDbConnection即将废弃,请使用DBConnectionHander.CreateConnection代替");
        }
        #region 备份及恢复用户物料数据库
        /// <summary>
        /// 获取用户物料对应的db文件的文件名
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        private static string[] GetUserMaterialDbFiles(long userID)
        {
            // Paths of the SQLite database and its shared-memory and write-ahead-log companions
            // under DB\<userID> in the application directory, handled together so the log stays
            // paired with its database. For example, user 42 gives DB\42\Pro360_42.db,
            // Pro360_42.db-shm and Pro360_42.db-wal.
            return new string[] {
                $"{AppDomain.CurrentDomain.BaseDirectory}\\DB\\{userID}\\Pro360_{userID}.db",
                $"{AppDomain.CurrentDomain.BaseDirectory}\\DB\\{userID}\\Pro360_{userID}.db-shm",
                $"{AppDomain.CurrentDomain.BaseDirectory}\\DB\\{userID}\\Pro360_{userID}.db-wal",
             };
        }
        /// <summary>
        /// 备份用户的物料数据库
        /// </summary>
        /// <param name="userID"></param>
        public static void BackupUserMaterialDb(long userID)
        {
            // The connection is closed and the cached repositories are disposed first, so nothing
            // still holds the files open while they are renamed.
            DBConnectionHander.Instance.CloseConnection(userID);
            ClearGlobalRepository(userID);
            foreach (var dbFile in GetUserMaterialDbFiles(userID))
            {
                // An earlier backup is removed first because File.Move fails when the target file
                // already exists; only the latest backup is kept.
                if (System.IO.File.Exists(dbFile + ".bk"))
                {
                    System.IO.File.Delete(dbFile + ".bk");
                }
                // Missing files are skipped, so a database with no -wal file yields only the
                // backups for the files that exist.
                if (System.IO.File.Exists(dbFile))
                {
                    System.IO.File.Move(dbFile, dbFile + ".bk");
                }
            }
        }
        /// <summary>
        /// 删除用户数据库
        /// </summary>
        /// <param name="userID"></param>
        public static void DeleteUserMaterialDb(long userID)
        {
            DBConnectionHander.Instance.CloseConnection(userID);
            ClearGlobalRepository(userID);
            // Deleting the directory recursively also removes any .bk backups stored beside the
            // database files.
            var directory = new System.IO.DirectoryInfo($"{AppDomain.CurrentDomain.BaseDirectory}\\DB\\{userID}");
            if (directory.Exists)
            {
                directory.Delete(true);
            }
        }
        /// <summary>
        /// 删除指定用户的备份的物料数据库
        /// </summary>
        /// <param name="userID"></param>
        public static void DeleteBackupedUserMaterialDb(long userID)
        {
            // The live database and its connection are left untouched; only the .bk copies are
            // removed.
            foreach (var dbFile in GetUserMaterialDbFiles(userID))
            {
                if (System.IO.File.Exists(dbFile + ".bk"))
                {
                    System.IO.File.Delete(dbFile + ".bk");
                }
            }
        }
        /// <summary>
        /// 恢复用户物料数据库
        /// </summary>
        /// <param name="userID"></param>
        public static void RestoreUserMaterialDb(long userID)
        {
            // With no backup file at all, nothing is closed or deleted and the live database stays
            // as it is.
            if (GetUserMaterialDbFiles(userID).All(bkFile => !System.IO.File.Exists(bkFile + ".bk")))
            {
                return;
            }

            DBConnectionHander.Instance.CloseConnection(userID);
            ClearGlobalRepository(userID);
            // Each live file is deleted before its backup is moved back, and a live file without a
            // backup is deleted and not replaced. For example, if only Pro360_<id>.db.bk exists,
            // the current -shm and -wal files are dropped and the restored .db stands alone.
            foreach (var dbFile in GetUserMaterialDbFiles(userID))
            {
                if (System.IO.File.Exists(dbFile))
                {
                    System.IO.File.Delete(dbFile);
                }
                if (System.IO.File.Exists(dbFile + ".bk"))
                {
                    System.IO.File.Move(dbFile + ".bk", dbFile);
                }
            }

        }
        #endregion

        #endregion

        #region 工作单元
        /// <summary>
        /// 建立工作单元,使用这个方法创建的工作单元将会在已有数据库连接的基础上做事务
        /// </summary>
        /// <returns></returns>
        public static IUnitOfWork CreateUnitOfWork(bool createNewConnect = false)
        {
            // The flag is passed straight to UnitOfWork; per the summary, false works on the
            // existing connection.
            return new UnitOfWork(createNewConnect);
        }
        #endregion

        #region 获取仓储对象
        /// <summary>
        /// 获取适合传入repository类型对应的仓储对象（物料类型必须传入用户ID）
        /// </summary>
        /// <typeparam name="TRepository"></typeparam>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static TRepository GetRepository<TRepository>(long? userID = null) where TRepository : IRepository
        {
            // Without an ID the current user's ID is used. With no current user it stays null,
            // which is accepted only for repositories that are not MaterialData.
            if (!userID.HasValue)
            {
                userID = Global.CurrentUser?.UserId;
            }
            //获取仓储对象对应的数据库连接类型
            var repAttribute = typeof(TRepository).GetCustomAttributes(typeof(DBRepositoryAttribute), false).FirstOrDefault() as DBRepositoryAttribute;
            // The attribute is read from TRepository itself without inheritance, so it must be
            // declared directly on the interface passed as the type argument.
            if (repAttribute == null)
            {
                throw new Exception($"{typeof(TRepository)}尚未配置仓储类型");
            }
            var repType = repAttribute.RepositoryType;
            //如果是物料数据库 必须指定用户
            if (repType == DBRepositoryType.MaterialData && !userID.HasValue)
            {
                throw new Exception("获取用户物料仓储必须指定用户ID");
            }
            // The connection is DBConnectionHander's shared connection for this repository type
            // and user.
            var connection = DBConnectionHander.Instance.GetGlobalConenction(repType, userID);
            // The override matches a constructor parameter by name, so each registered
            // implementation needs a constructor parameter named connection.
            return Global.Container.Resolve<TRepository>(new ParameterOverride("connection", connection));
        }
        /// <summary>
        /// Skips the attribute lookup and the user check and binds the repository to the connection
        /// the caller supplies.
        /// </summary>
        internal static TRepository GetRepository<TRepository>(IDbConnection connection) where TRepository : IRepository
        {
            return Global.Container.Resolve<TRepository>(new ParameterOverride("connection", connection));
        }
        #endregion
    }
}
