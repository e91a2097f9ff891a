/*
 * Runs AdModel.ValidatePlan and ValidateKeywords on plans and keywords built in memory, then
 * checks IsError and the Errors text. Errors joins the message of each failed rule, each ending in
 * a semicolon, in a fixed order. ValidatePlan's second argument marks a new plan. ValidateKeywords
 * takes the plan budget, the device type and, optionally, whether the keyword is new.
 */
using System;
using EvroVo.Domain.Models;
using Xunit;

namespace EvroVo.Tests.Domain
{
    public class AdModelValidationTests
    {
        [Fact]
        public void PlanWithinTheRulesPasses()
        {
            var plan = new AdPlan { Title = "春季推广", ExpAmt = 100, StartDate = DateTime.Today, Negativewords = "免费;二手", ExactNegativewords = "维修" };
            AdModel.ValidatePlan(plan, true);
            Assert.False(plan.IsError);
            Assert.Equal("", plan.Errors);
        }

        [Fact]
        public void PlanBreakingTheRulesIsMarkedWithEachError()
        {
            // A blank title counts as empty, a budget of 10 is under the minimum of 30, and one
            // word appears in both negative lists, so three messages are joined in that order.
            var plan = new AdPlan { Title = " ", ExpAmt = 10, Negativewords = "免费", ExactNegativewords = "免费" };
            AdModel.ValidatePlan(plan, true);
            Assert.True(plan.IsError);
            Assert.Equal("推广计划名称不能为空;预算不能少于30;否定关键词不能和精确否定关键词重复;", plan.Errors);
        }

        [Fact]
        public void PastStartDateFailsANewPlanButNotAnUnchangedOne()
        {
            var start = DateTime.Today.AddDays(-3);
            // StartDateBackup equals StartDate here, so a past start passes for a plan that is not
            // new.
            var existing = new AdPlan { Title = "老计划", StartDate = start, StartDateBackup = start };
            AdModel.ValidatePlan(existing, false);
            Assert.False(existing.IsError);

            var added = new AdPlan { Title = "新计划", StartDate = start };
            AdModel.ValidatePlan(added, true);
            Assert.Equal("开始时间不能小于当天;", added.Errors);
        }

        [Fact]
        public void KeywordPriceMustLieInRangeAndUnderThePlanBudget()
        {
            var low = new AdSearchKeywords { Keyword = "鲜花", Price = 0.1M };
            // A price of 0.1 is under the floor named in the message; a price of 50 against a
            // budget of 30 fails the budget rule instead.
            AdModel.ValidateKeywords(low, 100, 0);
            Assert.Equal("出价不能低于最低价0.3元;", low.Errors);

            var overBudget = new AdSearchKeywords { Keyword = "鲜花", Price = 50 };
            AdModel.ValidateKeywords(overBudget, 30, 0);
            Assert.Equal("关键词出价须低于计划预算;", overBudget.Errors);

            var good = new AdSearchKeywords { Keyword = "鲜花", Price = 2.5M };
            AdModel.ValidateKeywords(good, 30, 0);
            Assert.False(good.IsError);
        }

        [Fact]
        public void KeywordPriceZeroTakesTheGroupPriceAndPasses()
        {
            var keyword = new AdSearchKeywords { Keyword = "鲜花", Price = 0 };
            AdModel.ValidateKeywords(keyword, 30, 0);
            Assert.False(keyword.IsError);
        }

        [Fact]
        public void NewKeywordOfAMobileOnlyPlanNeedsItsMobileLink()
        {
            var keyword = new AdSearchKeywords { Keyword = "鲜花速递", Url = "http://a.example" };
            // The fourth argument marks the keyword as new; with the mobile-only device, its
            // mobile link is required.
            AdModel.ValidateKeywords(keyword, null, (int)ReleaseDeviceType.Mobile, true);
            Assert.Equal("移动链接网址不能为空;", keyword.Errors);

            keyword.MUrl = "http://m.a.example";
            AdModel.ValidateKeywords(keyword, null, (int)ReleaseDeviceType.Mobile, true);
            Assert.False(keyword.IsError);
        }

        [Fact]
        public void OverlongKeywordIsRejected()
        {
            // Twenty-one characters exceed the twenty-character limit.
            var keyword = new AdSearchKeywords { Keyword = new string('词', 21) };
            AdModel.ValidateKeywords(keyword, null, null);
            Assert.Equal("关键词最长为20个汉字或40个英文;", keyword.Errors);
        }
    }
}
