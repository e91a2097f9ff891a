/*
 * Maps an ad plan and a search keyword to their models with AutoMapper and back again. The test
 * checks the converted enum fields and that every copied field comes back unchanged. A Lazy value
 * runs the shared setup once, even when tests run in parallel. The Global collection keeps these
 * tests from running at the same time as other classes in that collection.
 */
using System;
using System.Runtime.Serialization;
using AutoMapper;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Weldetro;
using Lannemex.Weldetro;
using Xunit;

namespace EvroVo.Tests.Domain
{
    [Collection("Global")]
    public class DomainModuleMapTests
    {
        /// <summary>
        /// The test context and the replaced StatAgent are set before DomainModule.Init, and each
        /// test maps only after this has run.
        /// </summary>
        private static readonly Lazy<bool> Initialized = new Lazy<bool>(() =>
        {
            DomainTestContext.Ensure();
            // The statistics agent cannot be built here (it needs the maker's native machine-id
            // library); an empty one lets PVManager's upload timer run: its upload fails inside a
            // logged task.
            typeof(WeldeTro).GetProperty(nameof(WeldeTro.StatAgent)).SetValue(null, FormatterServices.GetUninitializedObject(typeof(QHStatAgent)));
            DomainModule.Init();
            return true;
        });

        private static void Init()
        {
            Assert.True(Initialized.Value);
        }

        [Fact]
        public void PlanRoundTripsThroughItsModel()
        {
            Init();
            var plan = new AdPlan { ID = 7, AdPlanID = 70, AdUserID = 9300, Title = "春季推广", ExpAmt = 120, Device = 1, Region = "[1,2]", Status = 1, IsError = true, Errors = "预算不能少于30;" };

            var model = Mapper.Map<PromotionPlan>(plan);
            var back = Mapper.Map<AdPlan>(model);

            // Device 1 becomes ReleaseDeviceType.Mobile and Status 1 becomes EnableState.Enable;
            // the reverse map turns them back into the same numbers.
            Assert.Equal(ReleaseDeviceType.Mobile, model.Device);
            Assert.Equal(EnableState.Enable, model.Status);
            // Comparing boxed values also checks their types, so ID must come back as a long and
            // ExpAmt as a decimal.
            Assert.Equal(new object[] { 7L, 70L, 9300L, "春季推广", 120M, 1, "[1,2]", 1, true, "预算不能少于30;" },
                new object[] { back.ID, back.AdPlanID, back.AdUserID, back.Title, back.ExpAmt, back.Device, back.Region, back.Status, back.IsError, back.Errors });
        }

        [Fact]
        public void KeywordRoundTripsThroughItsModel()
        {
            Init();
            var keyword = new AdSearchKeywords { ID = 3, AdGroupLocalID = 30, Keyword = "羊绒围巾", MatchType = 1, Price = 1.5M, Url = "http://shop.example/a", Status = 0 };

            var model = Mapper.Map<AdSearchKeywordsModel>(keyword);
            var back = Mapper.Map<AdSearchKeywords>(model);

            // MatchType 1 maps to MatchType.Exact.
            Assert.Equal(MatchType.Exact, model.MatchType);
            Assert.Equal(new object[] { 3L, 30L, "羊绒围巾", 1, 1.5M, "http://shop.example/a", 0 },
                new object[] { back.ID, back.AdGroupLocalID, back.Keyword, back.MatchType, back.Price, back.Url, back.Status });
        }
    }
}
