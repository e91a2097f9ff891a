/*
 * Extends the WPF ProgressBar with a whole-number Percent that is recomputed from Value and
 * Maximum when either changes. It also adds IndicatorMargin and IsShowValue settings for the
 * default style to read. Changes to Value and to Maximum both go through UpdatePercent, which
 * writes Percent as a dependency property so the template can bind to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls
{
    public class ProgressBarIndicator : ProgressBar
    {
        public static readonly DependencyProperty PercentProperty;

        public static readonly DependencyProperty IndicatorMarginProperty;

        public static readonly DependencyProperty IsShowValueProperty;

        static ProgressBarIndicator()
        {
            // Percent starts at 0 and only UpdatePercent writes it in this class, so a value set
            // from outside holds until the next Value or Maximum change overwrites it.
            PercentProperty = DependencyProperty.Register(nameof(Percent), typeof(double), typeof(ProgressBarIndicator), new PropertyMetadata(0.0));
            IndicatorMarginProperty = DependencyProperty.Register(nameof(IndicatorMargin), typeof(Thickness), typeof(ProgressBarIndicator), new PropertyMetadata(new Thickness(0)));
            IsShowValueProperty = DependencyProperty.Register(nameof(IsShowValue), typeof(bool), typeof(ProgressBarIndicator), new PropertyMetadata(true));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressBarIndicator), new FrameworkPropertyMetadata(typeof(ProgressBarIndicator)));
        }

        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        public Thickness IndicatorMargin
        {
            get { return (Thickness)GetValue(IndicatorMarginProperty); }
            set { SetValue(IndicatorMarginProperty, value); }
        }

        public bool IsShowValue
        {
            get { return (bool)GetValue(IsShowValueProperty); }
            set { SetValue(IsShowValueProperty, value); }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // On value changes, Percent is recomputed only when the value actually changed.
            if (oldValue != newValue)
            {
                UpdatePercent();
            }
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            // With Value 0 the percentage stays 0, so an empty run with Maximum 0 shows no NaN.
            if (Value != 0)
            {
                UpdatePercent();
            }
        }

        private void UpdatePercent()
        {
            // Truncation drops the fraction rather than rounding: Value 33 with Maximum 200 gives
            // 16.5, shown as 16, and Value 199 of 200 shows 99 until Value reaches 200.
            Percent = System.Math.Truncate((Value / Maximum) * 100);
        }
    }
}
