using System.ComponentModel;

namespace EvroVo.Controls.Presentation
{
    /// <summary>
    /// Base for the controls' small view models: raises PropertyChanged for a named property.
    /// </summary>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
