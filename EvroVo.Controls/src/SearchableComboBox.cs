/*
 * Adds text filtering to a ComboBox. Typing in the template's SearchTextBox, or clicking
 * SearchBtn, installs a filter on the item view and refreshes it, so only items whose display text
 * contains the typed text remain. Both template parts are optional and are hooked up only when
 * found.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls
{
    public class SearchableComboBox : ComboBox
    {
        private TextBox SearchTextBox;

        private readonly string SearchTextBoxName = "SearchTextBox";

        private readonly string SearchBtnName = "SearchBtn";


        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(nameof(SearchText), typeof(string), typeof(SearchableComboBox), new PropertyMetadata(null));

        static SearchableComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchableComboBox), new FrameworkPropertyMetadata(typeof(SearchableComboBox)));
        }

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.SearchTextBox = this.Template.FindName(SearchTextBoxName, this) as TextBox;
            if (this.SearchTextBox != null)
            {
                this.SearchTextBox.TextChanged += this.OnSearchTextBoxTextChanged;
            }

            Button searchBtn = this.Template.FindName(SearchBtnName, this) as Button;
            if (searchBtn != null)
            {
                searchBtn.Click += this.OnSearchBtnClick;
            }

        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
        }

        private void OnSearchBtnClick(object sender, RoutedEventArgs e)
        {
            // Reuses the text-changed handler, passing null event args because that handler never
            // reads them.
            this.OnSearchTextBoxTextChanged(SearchTextBox,null);
        }

        private void OnSearchTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // The filter reads SearchTextBox.Text each time it tests an item, so assigning the
            // same delegate again and refreshing is enough to apply new text.
            this.Items.Filter = this.Filt;
            this.Items.Refresh();
            this.UpdateLayout();
        }

        private bool Filt(object item)
        {
            if (string.IsNullOrEmpty(SearchTextBox.Text))
            {
                return true;
            }

            string tempStr;
            if (string.IsNullOrEmpty(this.DisplayMemberPath))
            {
                tempStr = item.ToString();
            }
            else
            {
                // DisplayMemberPath is used as a single public property name on the item's runtime
                // type; if that property's value is not a string, the result is null and the item
                // is filtered out.
                tempStr = item.GetType().GetProperty(this.DisplayMemberPath).GetValue(item,null) as string;
            }

            // Contains is case-sensitive: searching "ap" keeps "grape" but drops "Apple".
            return tempStr != null && tempStr.Contains(SearchTextBox.Text);
        }
    }
}
