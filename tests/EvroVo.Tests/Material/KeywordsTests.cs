using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Tests.Data;
using EvroVo.Tests.Domain;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The keywords tab's work on the local database. Each test runs in a DataDomain of its own,
    /// signed in as one account; the list's data provider only records what the tab hands it (its
    /// own Update raises the grid's change on WPF's dispatcher).
    /// </summary>
    public class KeywordsTests
    {
        private const long User = 41;

        private class RecordingProvider : KeywordDataSourceProvider
        {
            public readonly ManualResetEventSlim Updated = new ManualResetEventSlim();
            public List<long> Removed;

            public override void Update(IEnumerable<MaterialIdModel> insertIds = null, List<long> removeIDs = null)
            {
                Removed = removeIDs;
                Updated.Set();
            }
        }

        /// <summary>
        /// A plan and a group; keywords in it stored as the download stores them (their values
        /// backed up as in sync online), then edited locally as edit adds: the new values and
        /// local state.
        /// </summary>
        private static List<long> Store(params Tuple<AdSearchKeywords, AdSearchKeywords>[] keywords)
        {
            DomainTestContext.Ensure();
            Global.CurrentUser = new Account { UserId = User, UserName = "user" };
            var plan = new AdPlan { AdUserID = User, AdPlanID = 700, Title = "plan", TitleBackup = "plan", Status = 1, StatusBackup = 1, LocalStatus = 0 };
            DBContext.GetRepository<IAdPlanRepository>().InsertAsync(plan).Wait();
            var group = new AdGroup { AdUserID = User, AdPlanLocalID = plan.ID, AdPlanID = 700, AdGroupID = 800, Title = "group", Price = 1m, Status = 1, LocalStatus = 0 };
            DBContext.GetRepository<IAdGroupRepository>().Insert(group);
            var repository = DBContext.GetRepository<IAdSearchKeywordsRepository>();
            var ids = new List<long>();
            foreach (var keyword in keywords)
            {
                var synced = keyword.Item1;
                synced.AdUserID = User;
                synced.AdPlanID = 700;
                synced.AdPlanLocalID = plan.ID;
                synced.AdGroupID = 800;
                synced.AdGroupLocalID = group.ID;
                repository.Insert(synced);
                if (synced.AdSearchKeywordsID != 0)
                {
                    repository.UpdateBackup(new SimpleKeywordModel { ID = synced.ID, AdSearchKeywordsID = synced.AdSearchKeywordsID });
                    repository.UpdateTagBackup(new SimpleTagBindModel { ID = synced.ID, Tag = synced.Tag, TagStatus = 0 });
                }
                if (keyword.Item2 != null)
                {
                    keyword.Item2.ID = synced.ID;
                    repository.UpdatePart(keyword.Item2);
                }
                ids.Add(synced.ID);
            }
            // The maps the edits use (it starts the PV and error-code managers too).
            DomainModule.Init();
            return ids;
        }

        [Fact]
        public void RestoreTakesEditedAndDeletedKeywordsBackToTheirBackupsAndDropsLocallyAddedOnes()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    var ids = Store(
                        Tuple.Create(new AdSearchKeywords { AdSearchKeywordsID = 9001, Keyword = "edited", Price = 1m, Url = "http://a.test", Status = 1, Tag = ",1," },
                            new AdSearchKeywords { Price = 3m, Url = "http://b.test", Status = 0, Tag = ",2,", TagStatus = (int)TagStatus.Modify, LocalStatus = (int)LocalOperateState.Modify, IsError = true, Errors = "x" }),
                        Tuple.Create(new AdSearchKeywords { Keyword = "added", Price = 2m, LocalStatus = (int)LocalOperateState.New }, (AdSearchKeywords)null),
                        Tuple.Create(new AdSearchKeywords { AdSearchKeywordsID = 9003, Keyword = "deleted", Price = 4m },
                            new AdSearchKeywords { LocalStatus = (int)LocalOperateState.Delete }),
                        Tuple.Create(new AdSearchKeywords { AdSearchKeywordsID = 9004, Keyword = "tagged", Price = 5m },
                            new AdSearchKeywords { Price = 6m, Tag = ",2,", TagStatus = (int)TagStatus.Modify }));
                    var viewModel = new KeywordsManageViewModel(new EventAggregator());
                    var provider = new RecordingProvider();
                    viewModel.DataProvider = provider;
                    provider.QueryMaterialIds(User, null, null);
                    viewModel.SelectedIndexs = Enumerable.Range(0, provider.Count).ToList();

                    viewModel.RestoreCmd.Execute();

                    Assert.True(provider.Updated.Wait(TimeSpan.FromSeconds(30)));
                    var stored = DBContext.GetRepository<IAdSearchKeywordsRepository>().FindItemsByIds(ids).ToDictionary(k => k.Keyword);
                    var edited = stored["edited"];
                    return new object[]
                    {
                        string.Join(",", stored.Keys.OrderBy(k => k)),
                        $"{edited.Price}|{edited.Url}|{edited.Status}|{edited.Tag}|{edited.TagStatus}|{edited.LocalStatus}|{edited.IsError}|{edited.Errors}",
                        $"{stored["deleted"].Price}|{stored["deleted"].LocalStatus}",
                        $"{stored["tagged"].Price}|{stored["tagged"].Tag}|{stored["tagged"].TagStatus}|{stored["tagged"].LocalStatus}",
                        provider.Removed.ToArray(), ids[1]
                    };
                });

                Assert.Equal("deleted,edited,tagged", r[0]);
                Assert.Equal("1|http://a.test|Enable|,1,|Default|Default|False|", r[1]);
                Assert.Equal("4|Default", r[2]);
                // A keyword in sync keeps its values; only its pending tag edit goes back.
                Assert.Equal("6||Default|Default", r[3]);
                Assert.Equal(new[] { (long)r[5] }, (long[])r[4]);
            }
        }

        [Fact]
        public void TagsAsTheTagEditStoresThemAreBoundAndAKeywordWithNoneLeftIsUnbound()
        {
            var input = new TagBindInput(new List<object>
            {
                new AdSearchKeywords { AdSearchKeywordsID = 11, Tag = ",1,2," },
                new AdSearchKeywords { AdSearchKeywordsID = 12, Tag = "" },
                new AdSearchKeywords { AdSearchKeywordsID = 13, Tag = ",3," }
            });

            Assert.Equal("{\"11\":[\"1\",\"2\"],\"13\":[\"3\"]}", input.BindJson);
            Assert.Equal(new long[] { 11, 13 }, input.BindKIds);
            Assert.Equal("{\"12\":[]}", input.UnBindJson);
            Assert.Equal(new long[] { 12 }, input.UnBindKIds);
        }
    }
}
