/*
 * Builds an SQL price condition from the numeric range, choosing between the k.Price and g.Price
 * columns in a CASE expression.
 */
namespace EvroVo.Controls.Filters
{
    public class MinPriceFilterView : NumericalFilterView
    {
        public override void UpdateSqlFilter(bool isActive)
        {
            // Swaps a reversed range so From is never greater than To; e.g. From 50, To 10 becomes
            // 10 to 50.
            if (From > To)
            {
                var tmp = From;
                From = To;
                To = tmp;
            }
            if (isActive)
            {
                // Rewrites the "g." prefix of TargertFiled to "k.", so "g.MinPrice" becomes
                // "k.MinPrice" in the generated expression.
                var k = TargertFiled.Replace("g.", "k.");
                SqlFilter = string.Format(" Case When k.Price=0 Then g.Price<{0} And {0}>={1} and {0}<={2} Else k.Price<{0} And {0}>={1} and {0}<={2} end ", k, From, To);
            }
            else
                SqlFilter = null;
        }
    }
}
