using System.Linq;
using System.Threading;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Tests.Service;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The ranking page's calls over the stand-in, on the material the account holds: the watched
    /// list that ManageKeywordsViewModel changes and RankingManageViewModel lists. Runs in a
    /// DataDomain, signed in as 1002, whose seed watches four keywords.
    /// </summary>
    [Collection("Global")]
    public class RankingTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// The account the sync tests seed, so SyncTests.SignIn and Download fill this account's
        /// database.
        /// </summary>
        private const long User = SyncTests.User;

        /// <summary>
        /// Each watched entry is rendered as keyword, plan name and group name, separated by
        /// spaces.
        /// </summary>
        private static string[] Listed(IDianjingService service) => service.GetRanking(101, 1).Data.Select(d => $"{d.keyword} {d.pname} {d.gname}").ToArray();

        [Fact]
        public void AKeywordUploadedAndDownloadedIsWatchedWithItsPlanAndGroupThenRemoved()
        {
            var r = SyncTests.Run(() =>
            {
                SyncTests.SignIn();
                var first = SyncTests.Download();
                // The first downloaded plan by local ID becomes the parent of the new group.
                var plan = DBContext.GetRepository<IAdPlanRepository>(User).FindItemsAsync(User).Result.OrderBy(p => p.ID).First();
                // The group has no AdGroupID yet; LocalStatus Add marks it for the upload to
                // create.
                var group = new AdGroup { AdUserID = User, AdPlanLocalID = plan.ID, AdPlanID = plan.AdPlanID, Title = "围巾组", Price = 1m, Status = 1, LocalStatus = (int)LocalStatus.Add };
                DBContext.GetRepository<IAdGroupRepository>(User).Insert(group);
                DBContext.GetRepository<IAdSearchKeywordsRepository>(User).Insert(new AdSearchKeywords
                {
                    AdUserID = User, AdPlanLocalID = plan.ID, AdPlanID = plan.AdPlanID, AdGroupLocalID = group.ID, Keyword = "羊毛围巾", MatchType = (int)MatchType.Exact, Price = 1.2m, Status = 1,
                    LocalStatus = (int)LocalStatus.Add
                });
                // Only the group and keyword layers are uploaded.
                new UploadViewModel(new EventAggregator(), OptLayer.Group | OptLayer.Keywords).Upload(new CancellationTokenSource());
                // The second download brings back the online ids the upload created, which the
                // ranking entries are built from.
                SyncTests.Download();

                var keywords = DBContext.GetRepository<IAdSearchKeywordsRepository>(User);
                // The keyword is found by its text, and its online id is turned into ranking
                // entries.
                var watched = keywords.FindRankingsByIds(keywords.FindItems(User).Where(k => k.Keyword == "羊毛围巾").Select(k => k.AdSearchKeywordsID)).ToList();
                var service = ServiceFactory.GetService<IDianjingService>();
                var before = Listed(service);
                var added = service.BatchAddRanking(watched).Errno;
                var listed = Listed(service);
                var removed = service.BatchDeleteRanking(watched).Errno;
                // Returns the first download's summary, then the counts and error numbers, then
                // only the entries that were not listed before.
                return new[] { first, $"{before.Length} {watched.Count} {added} {removed} {Listed(service).SequenceEqual(before)}" }.Concat(listed.Except(before)).ToArray();
            });

            Assert.StartsWith("Complete:计划：2，推广组：2，关键词：6", r[0]);
            // Four seeded entries, one new keyword, both calls returning 0, and the list back as
            // it started; the one new entry names the keyword with its seeded plan and the new
            // group.
            Assert.Equal(new[] { "4 1 0 0 True", "羊毛围巾 推广计划1 围巾组" }, r.Skip(1));
        }
    }
}
