/*
 * Backs a seven-day chart of an account's ad consumption, with one point per day for the chosen
 * metric, plus the period totals. ConsumeSource maps OxyPlot day values to daily Consume records.
 * ShowData turns that map into LineSeriesSource and sets the Y-axis bounds and format. It runs
 * when the view model is built, when SelectedType changes and after CalculateSummary, so the data
 * should be put in ConsumeSource before CalculateSummary is called.
 */
using EvroVo.Common.Extensions;
using NewLife;
using EvroVo.Domain.Models;
using OxyPlot;
using OxyPlot.Axes;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvroVo.Module.Account.ViewModels
{
    public class AccountConsumeViewModel : BindableBase
    {
        /// <summary>
        /// Last metric drawn, so CalculateSummary can redraw the same metric.
        /// </summary>
        private AccountConsumeShowType consumeShowType;

        public long AccountId { get; set; }

        private Consume consumeSummary = new Consume();
        public Consume ConsumeSummary
        {
            get { return consumeSummary; }
            set { consumeSummary = value; RaisePropertyChanged(); }
        }

        private ObservableCollection<OxyPlot.DataPoint> lineSeriesSource = new ObservableCollection<DataPoint>();

        public ObservableCollection<OxyPlot.DataPoint> LineSeriesSource
        {
            get { return lineSeriesSource; }
            set { lineSeriesSource = value; }
        }

        private double yAxisMaximum = 10;

        private AccountConsumeShowType selectedType;
        public AccountConsumeShowType SelectedType
        {
            get { return selectedType; }
            set { SetProperty(ref selectedType, value); ShowData(value); }
        }

        /// <summary>
        /// Keys are DateTimeAxis day values; only keys equal to a whole day in the range are found
        /// by ShowData's lookup.
        /// </summary>
        private Dictionary<double, Consume> consumeSource;

        public Dictionary<double, Consume> ConsumeSource
        {
            get { return consumeSource; }
            set { consumeSource = value; }
        }

        private double minDateTime;
        public double MinDateTime
        {
            get { return minDateTime; }
            set { SetProperty(ref minDateTime, value); }
        }

        public double YAxisMaximum
        {
            get { return yAxisMaximum; }
            set { SetProperty(ref yAxisMaximum, value); }
        }

        private string yAxisStringFormat;

        public string YAxisStringFormat
        {
            get { return yAxisStringFormat; }
            set { SetProperty(ref yAxisStringFormat, value); }
        }

        private double maxDateTime;
        public double MaxDateTime
        {
            get { return maxDateTime; }
            set { SetProperty(ref maxDateTime, value); }
        }

        private DelegateCommand<object> showDataCmd;


        public DelegateCommand<object> ShowDataCmd
        {
            get { return showDataCmd; }
            set { showDataCmd = value; }
        }


        public AccountConsumeViewModel()
        {
            // The window runs from seven days ago to yesterday, which gives seven points one day
            // apart.
            MinDateTime = DateTimeAxis.ToDouble(DateTime.Today.AddDays(-7));
            MaxDateTime = DateTimeAxis.ToDouble(DateTime.Today.AddDays(-1));
            ConsumeSource = new Dictionary<double, Consume>();

            // No data exists yet, so this draws seven zero points and sets YAxisMaximum to 0.
            ShowData(AccountConsumeShowType.Views);
        }

        /// <summary>
        /// The totals cover every entry in ConsumeSource, even days outside the plotted window.
        /// </summary>
        public void CalculateSummary()
        {
            ConsumeSummary.Views = ConsumeSource.Sum(b => b.Value.Views);
            ConsumeSummary.Clicks = ConsumeSource.Sum(b => b.Value.Clicks);
            ConsumeSummary.Cost = ConsumeSource.Sum(b => b.Value.Cost);

            ShowData(consumeShowType);
        }

        private void ShowData(AccountConsumeShowType type)
        {
            consumeShowType = type;
            LineTitle = consumeShowType.GetDescription();
            LineSeriesSource.Clear();
            // Stepping by 1 moves one day on a DateTimeAxis value.
            for (double i = MinDateTime; i <= MaxDateTime; i++)
            {
                if (ConsumeSource.ContainsKey(i))
                {
                    double value = 0;
                    switch (consumeShowType)
                    {
                        case AccountConsumeShowType.Views:
                            value = ConsumeSource[i].Views;
                            break;
                        case AccountConsumeShowType.Clicks:
                            value = ConsumeSource[i].Clicks;
                            break;
                        case AccountConsumeShowType.Cost:
                            value = ConsumeSource[i].Cost;
                            break;
                        case AccountConsumeShowType.PricePerClick:
                            value = ConsumeSource[i].PricePerClick;
                            break;
                        case AccountConsumeShowType.ClickRate:
                            value = ConsumeSource[i].ClickRate;
                            break;
                    }
                    LineSeriesSource.Add(new DataPoint(i, value));
                }
                else
                {
                    // Days with no record plot as zero, so the line keeps one point per day.
                    LineSeriesSource.Add(new DataPoint(i, 0));
                }
            }

            if(type == AccountConsumeShowType.ClickRate)
            {
                // Click rate is a fraction, so the axis is fixed at 0 to 1 and shown as a
                // percentage.
                YAxisMaximum = 1;
                YAxisStringFormat = "0%";
            }
            else
            {
                YAxisStringFormat = string.Empty;
                double MaxY = LineSeriesSource.Max(b => b.Y);
                // Adds 10% headroom and rounds up to a multiple of 10, for example a peak of 45
                // gives 49.5, then 4.95, ceiling 5, so 50.
                YAxisMaximum = Math.Ceiling(MaxY * 1.1 / 10) * 10;
            }
        }

        private string lineTitle;

        public string LineTitle
        {
            get { return lineTitle; }
            set { lineTitle = value; RaisePropertyChanged(); }
        }

    }
}
