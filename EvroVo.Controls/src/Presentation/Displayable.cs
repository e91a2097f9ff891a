/*
 * Gives view-model items a bindable display name that notifies PropertyChanged through the shared
 * base only when the value differs.
 */
namespace EvroVo.Controls.Presentation
{
    /// <summary>
    /// Something shown by its display name.
    /// </summary>
    public abstract class Displayable : NotifyPropertyChanged
    {
        private string displayName;

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                // String != compares content, so reassigning an equal name stays silent.
                if (displayName != value)
                {
                    displayName = value;
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }
    }
}
