/*
 * Shows a Left value and, when it differs from Right, a red "/Right" suffix through FormatRight.
 * When the two match, the text is black and the suffix is cleared. Changes to Left or Right and
 * the Loaded event all funnel into one instance method, which picks between ShowLeft and ShowAll.
 * That method acts only once the control is loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls
{
    public class DoubleTextBlock : Control
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(object), typeof(DoubleTextBlock),new PropertyMetadata(null, OnPropertyChange));

        public static readonly DependencyProperty RightProperty = DependencyProperty.Register("Right", typeof(object), typeof(DoubleTextBlock), new PropertyMetadata(null, OnPropertyChange));

        public static readonly DependencyProperty FormatRightProperty = DependencyProperty.Register("FormatRight", typeof(string), typeof(DoubleTextBlock), new PropertyMetadata(null));


        public static readonly DependencyProperty IsPriceProperty = DependencyProperty.Register("IsPrice", typeof(bool), typeof(DoubleTextBlock), new PropertyMetadata(false));

        static DoubleTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleTextBlock), new FrameworkPropertyMetadata(typeof(DoubleTextBlock)));
        }

        public DoubleTextBlock()
        {
            // Changes made before loading are skipped by OnPropertyChange, so this re-runs it once
            // with the final values.
            this.Loaded += DoubleTextBlock_Loaded;
        }

        public object Left
        {
            get { return this.GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        public object Right
        {
            get { return this.GetValue(RightProperty); }
            set { SetValue(RightProperty, value); }
        }

        public string FormatRight
        {
            get { return (string)this.GetValue(FormatRightProperty); }
            set { SetValue(FormatRightProperty, value); }
        }

        /// <summary>
        /// 价格处理
        /// left == right时显示left的值，否则显示备注格式
        /// </summary>
        public bool IsPrice
        {
            get { return (bool)GetValue(IsPriceProperty); }
            set { SetValue(IsPriceProperty, value); }
        }

        private void DoubleTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            OnPropertyChange();
        }

        private static void OnPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Values are compared here as object references. IsPrice and FormatRight have no
            // callback, so changing only those does not recompute the display.
            if(e.OldValue != e.NewValue)
            {
                ((DoubleTextBlock)d).OnPropertyChange();
            }
        }

        private void OnPropertyChange()
        {
            if (this.IsLoaded)
            {
                // If either side is null, the code falls through to ShowAll; with Right null the
                // suffix is just "/".
                if(Left != null && Right != null)
                {
                    // Values match on their string form, so the number 5 and the text "5" count as
                    // equal.
                    if (Left.ToString() == Right.ToString())
                    {
                        ShowLeft();
                        return;
                    }
                    else
                    {
                        //价格处理
                        if (IsPrice && Left.ToString().Contains("<"))
                        {
                            // With IsPrice, Left loses its angle brackets and both sides are
                            // parsed as decimals. For example, "<12.50>" becomes 12.50, which
                            // equals a Right of 12.5, so only Left is shown.
                            decimal left = decimal.Parse(Left.ToString().Replace("<", "").Replace(">", ""));
                            decimal right = decimal.Parse(Right.ToString());
                            if (left == right)
                            {
                                ShowLeft();
                                return;
                            }
                        }
                    }
                }
                ShowAll();
            }
        }

        private void ShowLeft()
        {
            this.Foreground = System.Windows.Media.Brushes.Black;
            FormatRight = null;
        }

        private void ShowAll()
        {
            this.Foreground = System.Windows.Media.Brushes.Red;
            // For Left 10 and Right 12, this sets FormatRight to "/12".
            FormatRight = string.Format("/{0}", Right);
        }
    }
}
