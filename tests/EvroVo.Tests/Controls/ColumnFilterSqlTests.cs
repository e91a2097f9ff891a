/*
 * Checks the SQL text the column filters produce through SqlCondition and how FilterPresenter
 * hands it to an IDataSourceProvider. Each condition is padded with spaces, and a filter with
 * nothing usable yields null instead of a condition. RecordingProvider keeps the list from its
 * last Filter call, so the test can see exactly which conditions the presenter passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroVo.Controls.Filters;
using EvroVo.Controls.Virtualize;
using Xunit;

namespace EvroVo.Tests.Controls
{
    /// <summary>
    /// The SQL conditions the column filters hand to a data source provider. The filter views are
    /// WPF controls (not loadable under Mono), so their conditions are checked where they are built
    /// (SqlCondition) and where they are gathered for the provider (FilterPresenter).
    /// </summary>
    public class ColumnFilterSqlTests
    {
        private enum MatchType { Phrase = 0, Exact = 1, Wide = 2 }

        [Fact]
        public void EnumSetFilterKeepsTheCheckedValues()
        {
            // Enum values are written as their numbers, so Exact and Wide give 1 and 2. A quote
            // inside a string is doubled, and an empty set gives null.
            Assert.Equal(" k.MatchType in (1,2) ", SqlCondition.In("k.MatchType", new object[] { MatchType.Exact, MatchType.Wide }));
            Assert.Equal(" g.Tag in ('a''b') ", SqlCondition.In("g.Tag", new object[] { "a'b" }));
            Assert.Null(SqlCondition.In("k.MatchType", new object[0]));
        }

        [Fact]
        public void NumberRangeFilterNeedsBothBounds()
        {
            // Both bounds become inclusive comparisons; with the upper bound null, no condition is
            // made.
            Assert.Equal(" k.Price>=2.5 and k.Price<=10 ", SqlCondition.Range("k.Price", 2.5m, 10m));
            Assert.Null(SqlCondition.Range("k.Price", 2.5m, null));
        }

        [Fact]
        public void TextFilterSearchesTheTextLiterally()
        {
            // Percent and underscore get a backslash and the quote is doubled; with escape '\' the
            // pattern matches them as plain characters.
            Assert.Equal(@" k.Keyword like '%50\%\_o''k%' escape '\' ", SqlCondition.Contains("k.Keyword", "50%_o'k"));
            Assert.Null(SqlCondition.Contains("k.Keyword", ""));
        }

        [Fact]
        public void ProviderGetsTheConditionsOfActiveFiltersOnly()
        {
            var provider = new RecordingProvider();
            // TryGet hands back the same presenter for a provider, as checked below, so filters
            // applied through it add up.
            var presenter = FilterPresenter.TryGet(provider);
            var price = new FakeSqlFilter { IsActive = true, SqlFilter = " k.Price>=1 and k.Price<=2 " };
            var emptyText = new FakeSqlFilter { IsActive = true, SqlFilter = null };
            var inactive = new FakeSqlFilter { IsActive = false, SqlFilter = " k.MatchType in (1) " };

            presenter.ApplyFilter(price);
            presenter.ApplyFilter(emptyText);
            presenter.ApplyFilter(inactive);
            // Only the active filter that has a condition reaches the provider; the filter with
            // null SQL and the inactive one are left out.
            Assert.Equal(new[] { " k.Price>=1 and k.Price<=2 " }, provider.LastFilters);
            Assert.Same(presenter, FilterPresenter.TryGet(provider));

            price.IsActive = false;
            presenter.ApplyFilter(price);
            Assert.Empty(provider.LastFilters);
        }

        public class FakeSqlFilter : ISqlFilter
        {
            public bool IsActive { get; set; }

            public string SqlFilter { get; set; }
        }

        private class RecordingProvider : IDataSourceProvider
        {
            public List<string> LastFilters { get; private set; }

            public int Count => 0;

            public IEnumerable<long> IDs => new long[0];

            public event EventHandler<DataSourceChangedEventArgs> DataSourceChanged { add { } remove { } }

            public void Filter(IEnumerable<string> sqlFilters) => LastFilters = sqlFilters.ToList();

            public Task<IEnumerable> LoadDataByPiece(int offset, int count, CancellationToken cancelToken) => Task.FromResult<IEnumerable>(new object[0]);
        }
    }
}
