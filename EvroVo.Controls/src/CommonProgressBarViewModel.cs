/*
 * Holds the progress window's value, maximum, message and display flag. Each setter raises a
 * change notification so the bound view updates. The constructor goes through the setters, so
 * every initial value is announced too.
 */
using EvroVo.Controls.Presentation;

namespace EvroVo.Controls
{
    public class CommonProgressBarViewModel : NotifyPropertyChanged
    {
        private double _Value;
        public double Value
        {
            get { return _Value; }
            set { _Value = value; OnPropertyChanged("Value"); }
        }

        private double _Maximum;
        public double Maximum
        {
            get { return _Maximum; }
            set { _Maximum = value; OnPropertyChanged("Maximum"); }
        }

        private string _Msg;
        public string Msg
        {
            get { return _Msg; }
            set { _Msg = value; OnPropertyChanged("Msg"); }
        }

        private bool _IsShowValue;
        public bool IsShowValue
        {
            get { return _IsShowValue; }
            set { _IsShowValue = value; OnPropertyChanged("IsShowValue"); }
        }

        /// <summary>
        /// The int maximum and value are widened to double; a null message stays null.
        /// </summary>
        public CommonProgressBarViewModel(int maximum, bool isShowValue, string msg, int value)
        {
            Maximum = maximum;
            IsShowValue = isShowValue;
            Msg = msg;
            Value = value;
        }
    }
}
