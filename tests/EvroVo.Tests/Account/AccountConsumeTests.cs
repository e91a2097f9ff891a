using System;
using System.Linq;
using EvroVo.Domain.Models;
using EvroVo.Module.Account.ViewModels;
using OxyPlot.Axes;
using Xunit;

namespace EvroVo.Tests.Accounts
{
    /// <summary>
    /// The seven-day consumption chart: a point a day with zero for days without data, totals
    /// over all entries, the value axis padded and rounded, click rate on a fixed 0-100% axis.
    /// </summary>
    public class AccountConsumeTests
    {
        [Fact]
        public void WeekIsFilledDayByDayAndTheAxisFollowsTheShownValue()
        {
            var viewModel = new AccountConsumeViewModel();
            var twoDaysAgo = DateTimeAxis.ToDouble(DateTime.Today.AddDays(-2));
            viewModel.ConsumeSource.Add(twoDaysAgo, new Consume { Views = 470, Clicks = 47, Cost = 94 });
            viewModel.ConsumeSource.Add(DateTimeAxis.ToDouble(DateTime.Today.AddDays(-30)), new Consume { Views = 30, Clicks = 3, Cost = 6 });

            viewModel.CalculateSummary();

            Assert.Equal(new[] { 500L, 50L }, new[] { viewModel.ConsumeSummary.Views, viewModel.ConsumeSummary.Clicks });
            Assert.Equal(100, viewModel.ConsumeSummary.Cost);
            Assert.Equal(7, viewModel.LineSeriesSource.Count);
            Assert.Equal(470, viewModel.LineSeriesSource.Single(b => b.X == twoDaysAgo).Y);
            Assert.Equal(470, viewModel.LineSeriesSource.Sum(b => b.Y));
            Assert.Equal(520, viewModel.YAxisMaximum);

            viewModel.SelectedType = AccountConsumeShowType.ClickRate;

            Assert.Equal(1, viewModel.YAxisMaximum);
            Assert.Equal("0%", viewModel.YAxisStringFormat);
            Assert.Equal(0.1, viewModel.LineSeriesSource.Single(b => b.X == twoDaysAgo).Y, 6);
        }
    }
}
