/*
 * A TextBox that takes only non-negative-style decimal input. OnPreviewKeyDown filters keys,
 * OnTextChanged parses the text in invariant culture, rounds it to DecimalPlaces, caps it at
 * Maximum and writes it back. Minimum is applied only when focus is lost, and then LostFocusCmd
 * runs. The key handler and the text handler share state: _isSkip lets one text change through as
 * typed, and _isReentry stops the handler's own Text writes from normalising again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Controls
{
    public class NumericTextBox : TextBox
    {
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty DecimalPlacesProperty;

        /// <summary>
        /// The caret position saved when the value is capped at Maximum, and restored by the
        /// re-entrant text change.
        /// </summary>
        private int _index;
        /// <summary>
        /// True while OnTextChanged assigns Text, so the nested call only moves the caret.
        /// </summary>
        private bool _isReentry;
        /// <summary>
        /// Set by the key handler so the next text change is left as typed. Example: typing "."
        /// after "12" keeps "12." instead of parsing it back to "12".
        /// </summary>
        private bool _isSkip;
        /// <summary>
        /// The last parsed value, which OnLostFocus compares with Minimum.
        /// </summary>
        private decimal _temp;

        static NumericTextBox()
        {
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(decimal.Zero));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumericTextBox), new PropertyMetadata(decimal.MaxValue));
            DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(NumericTextBox), new PropertyMetadata(0));
            LostFocusCmdProperty = DependencyProperty.Register("LostFocusCmd", typeof(ICommand), typeof(NumericTextBox), new PropertyMetadata(null));
            CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(NumericTextBox), new PropertyMetadata(null));

            // The coerce callback always returns false, so the input method stays off and text
            // comes only through filtered keys or paste.
            InputMethod.IsInputMethodEnabledProperty.OverrideMetadata(typeof(NumericTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, null, (DependencyObject d, object v) => { return false; }));
        }

        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int DecimalPlaces
        {
            get { return (int)GetValue(DecimalPlacesProperty); }
            set { SetValue(DecimalPlacesProperty, value); }
        }

        public static readonly DependencyProperty LostFocusCmdProperty;

        public static readonly DependencyProperty CommandParameterProperty;

        public ICommand LostFocusCmd
        {
            get
            {
                return (ICommand)GetValue(LostFocusCmdProperty);
            }

            set
            {
                SetValue(LostFocusCmdProperty, value);
            }
        }

        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }

            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Allowed keys are digits without Shift (top row or numpad), Back, Tab, Delete, Left,
            // Right, the period keys, and Ctrl with A, C, V, X, Z or D. Ctrl+D matches the Delete
            // gesture set in ControlModule.Init. Every other key is marked handled and dropped.
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift ||
                e.Key >= Key.D0 && e.Key <= Key.D9 && e.KeyboardDevice.Modifiers != ModifierKeys.Shift ||
                e.Key == Key.Back ||
                e.Key == Key.Tab ||
                e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right ||
                e.Key == Key.Decimal || e.Key == Key.OemPeriod ||
                ((e.Key == Key.A || e.Key == Key.C || e.Key == Key.V || e.Key == Key.X || e.Key == Key.Z || e.Key == Key.D) && e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
                {
                    // A decimal point is refused when no decimals are allowed, when one is already
                    // present, or when the text is empty.
                    if (DecimalPlaces <= 0 || Text.Contains(".") || Text.Length == 0)
                    {
                        e.Handled = true;
                        return;
                    }
                    _isSkip = true;
                }
                else if ((e.Key == Key.Back || e.Key == Key.Delete) && Text.Length >= 2 && Text[Text.Length - 2] == '.'){
                    _isSkip = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (Text.StartsWith("<"))
                return;
            if (_isSkip)
            {
                _isSkip = false;
                return;
            }
            if (_isReentry)
            {
                SelectionStart = _index;
                return;
            }
            // Emptying the box, or leaving only whitespace, sets Text to null.
            if (string.IsNullOrWhiteSpace(Text))
            {
                Text = null;
                return;
            }
            _isReentry = true;

            if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.InvariantCulture, out _temp))
            {
                // Rounding uses AwayFromZero. Example: with DecimalPlaces 2, a pasted "1.005"
                // becomes 1.01.
                if (DecimalPlaces > 0 && _temp != 0)
                {
                    _temp = Math.Round(_temp, DecimalPlaces, MidpointRounding.AwayFromZero);
                }
                // Example: with Maximum 100, typing "150" turns the text into "100".
                if (_temp > Maximum)
                {
                    _temp = Maximum;
                    _index = SelectionStart;
                }
                var temp = SelectionStart;
                // This assignment re-enters OnTextChanged, where _isReentry limits the nested call
                // to moving the caret. The write also normalises text, for example "007" becomes
                // "7".
                Text = _temp.ToString(CultureInfo.InvariantCulture);
                SelectionStart = temp;
            }
            else
            {
                // Text that cannot be parsed, such as pasted letters, is cleared.
                Text = null;
            }

            _isReentry = false;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Example: with Minimum 5 and a last parsed value of 2, the text becomes "5" when
            // focus leaves.
            if (_temp < Minimum)
            {
                _temp = Minimum;
                Text = _temp.ToString(CultureInfo.InvariantCulture);
            }
            // The command runs after the Minimum clamp, and only while the box is enabled.
            if (IsEnabled && LostFocusCmd != null)
            {
                LostFocusCmd.Execute(CommandParameter);
            }
        }
    }
}
