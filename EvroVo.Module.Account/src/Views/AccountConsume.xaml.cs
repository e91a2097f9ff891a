/*
 * When the window's data context becomes an AccountConsumeViewModel, ShowChart builds one OxyPlot
 * model from a date axis, a linear axis starting at zero and a single line series. A local Refresh
 * then keeps the y-axis maximum, the label format and the line title in step with the view model.
 */
using EvroVo.Controls;
using EvroVo.Module.Account.ViewModels;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace EvroVo.Module.Account.Views
{
    /// <summary>
    /// The account's consumption chart: the view model's line over its seven days, redrawn
    /// whenever the shown type, its points or its axis change.
    /// </summary>
    public partial class AccountConsume : DialogWindow
    {
        public AccountConsume()
        {
            InitializeComponent();
            // A new data context that is not an AccountConsumeViewModel, including null, leaves
            // the chart as it was.
            DataContextChanged += (s, e) => ShowChart(e.NewValue as AccountConsumeViewModel);
        }

        private void ShowChart(AccountConsumeViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }
            // The x-axis range is read only here, so later changes of MinDateTime or MaxDateTime
            // do not move it; only the y-axis and the title follow the view model.
            var xAxis = new DateTimeAxis { Position = AxisPosition.Bottom, StringFormat = "MM-dd", Minimum = viewModel.MinDateTime, Maximum = viewModel.MaxDateTime };
            var yAxis = new LinearAxis { Position = AxisPosition.Left, Minimum = 0 };
            var series = new LineSeries { ItemsSource = viewModel.LineSeriesSource };
            var model = new PlotModel();
            model.Axes.Add(xAxis);
            model.Axes.Add(yAxis);
            model.Series.Add(series);

            void Refresh()
            {
                yAxis.Maximum = viewModel.YAxisMaximum;
                yAxis.StringFormat = viewModel.YAxisStringFormat;
                series.Title = viewModel.LineTitle;
                model.InvalidatePlot(true);
            }
            viewModel.PropertyChanged += (s, e) => Refresh();
            viewModel.LineSeriesSource.CollectionChanged += (s, e) => Refresh();
            // Refresh runs once before the model is assigned, so the first drawing already has its
            // maximum, format and title.
            Refresh();
            ConsumePlot.Model = model;
        }
    }
}
