/*
 * Tests the local SQLite data layer end to end: database creation from the model, repository
 * resolution, inserts, updates, bulk writes and cascading deletes, units of work, schema upgrade,
 * backup and restore, and query cancellation. Each test except the migration-count one hands a
 * delegate to DataDomain.Run, does all database work inside it, and returns the observations
 * packed into an array or single value. The assertions then run outside the delegate on that
 * returned object. All per-user calls use one fixed user ID.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Dapper;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using Xunit;

namespace EvroVo.Tests.Data
{
    /// <summary>
    /// The local SQLite store as the program joins it: DBContext, the schema model, the
    /// repositories, units of work, upgrade, backup and cancellation. Each test runs in a
    /// DataDomain of its own, on a temporary folder.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// Every per-user repository and the user database path DB/7/Pro360_7.db are keyed by this
        /// value, so changing it also changes the expected file path in two tests.
        /// </summary>
        private const long User = 7;

        /// <summary>
        /// Only the owner and title are set; ID is read from the plan after insert, so the insert
        /// is expected to write the new local ID back onto the object.
        /// </summary>
        private static AdPlan NewPlan(string title) => new AdPlan { AdUserID = User, Title = title };

        /// <summary>
        /// The plan must already be inserted, because its ID becomes the group's AdPlanLocalID
        /// link.
        /// </summary>
        private static AdGroup NewGroup(AdPlan plan, string title) => new AdGroup { AdUserID = User, AdPlanLocalID = plan.ID, Title = title };

        [Fact]
        public void UserDatabaseIsBuiltFromTheModelAndKeepsPlansGroupsKeywordsAndCreatives()
        {
            using (var world = new DataDomain())
            {
                // Run returns object, so results come back as an object[] of mixed types:
                // file-exists flag, update flag, titles before delete, deleted-IDs check and row
                // count after delete.
                var r = (object[])world.Run(() =>
                {
                    var plans = DBContext.GetRepository<IAdPlanRepository>(User);
                    var groups = DBContext.GetRepository<IAdGroupRepository>(User);
                    var keywords = DBContext.GetRepository<IAdSearchKeywordsRepository>(User);
                    var adverts = DBContext.GetRepository<IAdAdvertRepository>(User);
                    var plan = NewPlan("plan");
                    plans.InsertAsync(plan).Wait();
                    var group = NewGroup(plan, "group");
                    groups.Insert(group);
                    var keyword = new AdSearchKeywords { AdUserID = User, AdPlanLocalID = plan.ID, AdGroupLocalID = group.ID, Keyword = "word", MatchType = 1 };
                    keywords.Insert(keyword);
                    adverts.Insert(new AdAdvert { AdUserID = User, AdPlanLocalID = plan.ID, AdGroupLocalID = group.ID, Caption = "idea" });

                    // Only ID is set on the probe, so the lookup is expected to go by key alone.
                    var stored = plans.GetItemByKey(new AdPlan { ID = plan.ID });
                    stored.Title = "plan 2";
                    var updated = plans.Update(stored);
                    group.Title = "group 2";
                    // The bulk updater is limited to the Title column, so only the renamed title
                    // is expected to be written back.
                    groups.GetBulkUpdater(new[] { nameof(AdGroup.Title) }).Update(new[] { group });
                    // Reads each table back before the delete, so the later zero count shows the
                    // delete removed rows that were really there.
                    var before = new[] { plans.FindItemsAsync(User).Result.Single().Title, groups.FindItemsByAdPlanLocalID(plan.ID).Single().Title,
                        keywords.FindItems(User).Single().Keyword, adverts.FindItems(User).Single().Caption };

                    // Delete returns a pair: the IDs of the removed groups and of the removed
                    // keywords.
                    var deleted = plans.Delete(plan.ID);
                    // Sums rows left in all four tables. A total of 0 shows that deleting the plan
                    // also removed its group, keyword and advert, although the returned pair lists
                    // only groups and keywords.
                    var after = plans.FindItemsAsync(User).Result.Count() + groups.FindItems(User).Count() + keywords.FindItems(User).Count() + adverts.FindItems(User).Count();
                    // The database file is expected to exist under the base directory once any
                    // repository for the user has been used.
                    return new object[] { File.Exists(AppDomain.CurrentDomain.BaseDirectory + "DB/7/Pro360_7.db"), updated, before,
                        deleted.Item1.SequenceEqual(new[] { group.ID }) && deleted.Item2.SequenceEqual(new[] { keyword.ID }), after };
                });

                Assert.True((bool)r[0]);
                Assert.True((bool)r[1]);
                Assert.Equal(new[] { "plan 2", "group 2", "word", "idea" }, (string[])r[2]);
                Assert.True((bool)r[3]);
                Assert.Equal(0, (int)r[4]);
            }
        }

        [Fact]
        public void EveryRegisteredRepositoryResolvesOnItsDatabase()
        {
            using (var world = new DataDomain())
            {
                // Only the runtime class names leave the delegate, as a string array in the same
                // order as the requests.
                var names = (string[])world.Run(() => new IRepository[]
                {
                    DBContext.GetRepository<IUserRepository>(), DBContext.GetRepository<IBookReportRepository>(), DBContext.GetRepository<ISettingRepository>(),
                    DBContext.GetRepository<IAreaRepository>(), DBContext.GetRepository<ICreativeIndustryRepository>(), DBContext.GetRepository<IAdPlanRepository>(User),
                    DBContext.GetRepository<IAdGroupRepository>(User), DBContext.GetRepository<IAdGroupRptRepository>(User), DBContext.GetRepository<IAdAdvertRepository>(User),
                    DBContext.GetRepository<IAdAdvertRptRepository>(User), DBContext.GetRepository<IAdSearchKeywordsRepository>(User),
                    DBContext.GetRepository<IAdSearchKeywordsRptRepository>(User), DBContext.GetRepository<IPictureRepository>(User),
                    DBContext.GetRepository<IPictureBindRepository>(User), DBContext.GetRepository<IAdZenmeNiaRepository>(User), DBContext.GetRepository<ITagRepository>(User)
                }.Select(r => r.GetType().Name).ToArray());

                // IPictureRepository and IPictureBindRepository are both expected to resolve to
                // PictureRepository, so the name appears twice.
                Assert.Equal(new[] { "UserRepository", "BookReportRepository", "SettingRepository", "AreaRepository", "CreativeIndustryRepository", "AdPlanRepository",
                    "AdGroupRepository", "AdGroupRptRepository", "AdAdvertRepository", "AdAdvertRptRepository", "AdSearchKeywordsRepository",
                    "AdSearchKeywordsRptRepository", "PictureRepository", "PictureRepository", "AdZenmeNiaRepository", "TagRepository" }, names);
            }
        }

        [Fact]
        public void UnitOfWorkKeepsNothingUnlessCommitted()
        {
            using (var world = new DataDomain())
            {
                var counts = (int[])world.Run(() =>
                {
                    // Both runs insert one plan and two groups through the same unit of work.
                    // Counts are read afterwards through plain repositories, after the unit is
                    // disposed.
                    Func<bool, int[]> work = commit =>
                    {
                        using (var uow = DBContext.CreateUnitOfWork())
                        {
                            var plan = NewPlan("plan");
                            uow.GetRepository<IAdPlanRepository>(User).InsertAsync(plan).Wait();
                            uow.GetRepository<IAdGroupRepository>(User).GetBulkInsertByOnline().Insert(new[] { NewGroup(plan, "a"), NewGroup(plan, "b") });
                            if (commit) uow.Commit();
                        }
                        return new[] { DBContext.GetRepository<IAdPlanRepository>(User).FindItemsAsync(User).Result.Count(), DBContext.GetRepository<IAdGroupRepository>(User).FindItems(User).Count() };
                    };
                    // The uncommitted run goes first. If it came second, rows from the committed
                    // run would already be there and its counts could not show the rollback.
                    // Expected: 0,0, then 1 plan and 2 groups.
                    return work(false).Concat(work(true)).ToArray();
                });

                Assert.Equal(new[] { 0, 0, 1, 2 }, counts);
            }
        }

        [Fact]
        public void DBUpgradeAddsTheColumnsAnOlderUserDatabaseLacks()
        {
            using (var world = new DataDomain())
            {
                var r = (string[])world.Run(() =>
                {
                    // The file is written before any repository opens it. This gives an AdPlan
                    // table with only ID, AdUserID and Title, plus one row titled 'old'.
                    var file = AppDomain.CurrentDomain.BaseDirectory + "DB/7/Pro360_7.db";
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    using (var old = new SQLiteConnection("Data Source=" + file))
                    {
                        old.Execute("Create Table AdPlan(ID integer Primary Key AUTOINCREMENT, AdUserID integer NULL, Title varchar(200) NULL COLLATE NOCASE); Insert Into AdPlan(AdUserID, Title) Values (7, 'old')");
                    }
                    DBContext.GetRepository<IUserRepository>().Insert(new AdUser { ID = User, UserName = "user" });
                    // The stored version 2.0.8 is what DBUpgrade starts from; the test expects
                    // 2.0.9 afterwards.
                    DBContext.GetRepository<ISettingRepository>().Insert(new Setting { DBVersion = "2.0.8" });

                    DbMetaData.DBUpgrade();

                    var plans = DBContext.GetRepository<IAdPlanRepository>(User);
                    // The row created in the reduced table must still read back after the upgrade.
                    var columns = plans.FindItemsAsync(User).Result.Single().Title;
                    // Setting AdPlanAreaRatio only works if the upgrade added that column.
                    plans.InsertAsync(new AdPlan { AdUserID = User, Title = "new", AdPlanAreaRatio = "1" }).Wait();
                    // Each plan is joined as Title:AdPlanAreaRatio:Type. The expected
                    // "new:1:2,old::2" lists the new plan first, with an empty ratio on the old
                    // row and Type 2 on both.
                    return new[] { columns, string.Join(",", plans.FindItemsAsync(User).Result.Select(p => p.Title + ":" + p.AdPlanAreaRatio + ":" + p.Type)), SettingModel.Current.DBVersion };
                });

                Assert.Equal(new[] { "old", "new:1:2,old::2", "2.0.9" }, r);
            }
        }

        [Fact]
        public void MigrationTotalIsAnnouncedWithTheNewCount()
        {
            // No database is needed; only the PropertyChanged events for Total are recorded.
            var counts = new MigrationCountModel();
            var totals = new List<int>();
            counts.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(MigrationCountModel.Total)) totals.Add(counts.Total); };
            // Each count change is expected to raise Total with the updated sum: 3, then 3 + 4 =
            // 7.
            counts.PlanCount = 3;
            counts.KeywordsCount = 4;

            Assert.Equal(new[] { 3, 7 }, totals);
        }

        [Fact]
        public void TagsOfLocallyAddedKeywordsAreFoundEachUnderItsOwnID()
        {
            using (var world = new DataDomain())
            {
                var found = (bool)world.Run(() =>
                {
                    var plan = NewPlan("plan");
                    DBContext.GetRepository<IAdPlanRepository>(User).InsertAsync(plan).Wait();
                    var group = NewGroup(plan, "group");
                    DBContext.GetRepository<IAdGroupRepository>(User).Insert(group);
                    var keywords = DBContext.GetRepository<IAdSearchKeywordsRepository>(User);
                    // Both keywords share the plan, the group and the same Tag value, so only
                    // their IDs tell them apart in the result.
                    var added = new[] { "one", "two" }.Select(w => new AdSearchKeywords { AdUserID = User, AdPlanLocalID = plan.ID, AdGroupLocalID = group.ID, Keyword = w, MatchType = 1, Tag = ",1," }).ToList();
                    added.ForEach(k => keywords.Insert(k));
                    // FindTags is expected to return one entry per requested keyword, keyed by
                    // that keyword's ID, in insertion order.
                    return keywords.FindTags(added.Select(k => k.ID)).Keys.SequenceEqual(added.Select(k => k.ID));
                });

                Assert.True(found);
            }
        }

        [Fact]
        public void RestoreBringsBackTheBackedUpUserDatabase()
        {
            using (var world = new DataDomain())
            {
                var titles = (string[])world.Run(() =>
                {
                    // The backup is taken with only "kept" present. "dropped" is added after it,
                    // so after restore only the backed-up row should remain.
                    DBContext.GetRepository<IAdPlanRepository>(User).InsertAsync(NewPlan("kept")).Wait();
                    DBContext.BackupUserMaterialDb(User);
                    DBContext.GetRepository<IAdPlanRepository>(User).InsertAsync(NewPlan("dropped")).Wait();
                    DBContext.RestoreUserMaterialDb(User);
                    return DBContext.GetRepository<IAdPlanRepository>(User).FindItemsAsync(User).Result.Select(p => p.Title).ToArray();
                });

                Assert.Equal(new[] { "kept" }, titles);
            }
        }

        [Fact]
        public void CancelledKeywordQueryIsInterrupted()
        {
            using (var world = new DataDomain())
            {
                var r = (string)world.Run(() =>
                {
                    using (var uow = DBContext.CreateUnitOfWork())
                    {
                        var plan = NewPlan("plan");
                        uow.GetRepository<IAdPlanRepository>(User).InsertAsync(plan).Wait();
                        var group = NewGroup(plan, "group");
                        uow.GetRepository<IAdGroupRepository>(User).Insert(group);
                        // The keywords are inserted in one committed unit of work, so the later
                        // query runs over 3000 rows.
                        uow.GetRepository<IAdSearchKeywordsRepository>(User).GetBulkInsertByOnline()
                            .Insert(Enumerable.Range(0, 3000).Select(i => new AdSearchKeywords { AdUserID = User, AdPlanLocalID = plan.ID, AdGroupLocalID = group.ID, Keyword = "w" + i }));
                        uow.Commit();
                    }
                    var cancel = new CancellationTokenSource();
                    long steps = 0;
                    try
                    {
                        // The callback records the step number and cancels on its first call. The
                        // query is then expected to fail with SQLiteException rather than return
                        // rows.
                        var rows = DBContext.GetRepository<IAdSearchKeywordsRepository>(User).FindItems(3000, new AdModel { AdUserID = User }, cancel.Token, step => { steps = step; cancel.Cancel(); });
                        return "rows " + rows.Count();
                    }
                    catch (SQLiteException e)
                    {
                        // Expected "Interrupt after 1": SQLite's interrupt result code, raised
                        // after the first progress step. A completed query would return "rows …"
                        // and fail the assertion.
                        return e.ResultCode + " after " + steps;
                    }
                });

                Assert.Equal("Interrupt after 1", r);
            }
        }
    }
}
