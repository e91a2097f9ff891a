namespace EvroVo.Controls.Presentation
{
    /// <summary>
    /// One column of a grid the user can show or hide: its title, the member it shows, whether it
    /// is checked (shown) and whether it is offered at all.
    /// </summary>
    public class ColumnSelectModel : NotifyPropertyChanged
    {
        private bool isChecked;
        private bool isShow = true;

        public string ColumnDisplayTitle { get; set; }

        public string ColumnMemberPath { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        public bool IsShow
        {
            get { return isShow; }
            set
            {
                if (isShow != value)
                {
                    isShow = value;
                    OnPropertyChanged(nameof(IsShow));
                }
            }
        }
    }
}
