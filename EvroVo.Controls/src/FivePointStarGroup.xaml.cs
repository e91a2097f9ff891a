/*
 * A star-rating strip whose fill is given in half-star units. SelectCount divided by two is the
 * rating: each star is Full, Half or Empty depending on how many half-units reach it. Reload
 * rebuilds the list and binds it to lsbGroups, but only after the control is loaded. The Loaded
 * event triggers the first build, and later changes to SelectCount rebuild it. Only SelectCount
 * has a change callback; Count is read afresh at each rebuild.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace EvroVo.Controls
{
    /// <summary>
    /// FivePointStarGroup.xaml 的交互逻辑
    /// </summary>
    public partial class FivePointStarGroup
    {
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(int), typeof(FivePointStarGroup), new PropertyMetadata(20));
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(int), typeof(FivePointStarGroup), new PropertyMetadata(5));
        /// <summary>
        /// SelectCount counts half stars, so 7 means three and a half stars.
        /// </summary>
        public static readonly DependencyProperty SelectCountProperty = DependencyProperty.Register("SelectCount", typeof(int), typeof(FivePointStarGroup), new PropertyMetadata(0, OnSelectCountChanged));
        public static readonly DependencyProperty SelectBackgroundProperty = DependencyProperty.Register("SelectBackground", typeof(Brush), typeof(FivePointStarGroup), new PropertyMetadata(Brushes.GreenYellow));
        public static readonly DependencyProperty UnSelectBackgroundProperty = DependencyProperty.Register("UnSelectBackground", typeof(Brush), typeof(FivePointStarGroup), new PropertyMetadata(Brushes.DarkGray));

        /// <summary>
        /// 每一个散点的半径
        /// </summary>
        public int Radius
        {
            get { return (int)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }
        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }
        public int SelectCount
        {
            get { return (int)GetValue(SelectCountProperty); }
            set { SetValue(SelectCountProperty, value); }
        }
        /// <summary>
        /// 选中时的样式
        /// </summary>
        public Brush SelectBackground
        {
            get { return (Brush)GetValue(SelectBackgroundProperty); }
            set { SetValue(SelectBackgroundProperty, value); }
        }
        /// <summary>
        /// 未选中时的样式
        /// </summary>
        public Brush UnSelectBackground
        {
            get { return (Brush)GetValue(UnSelectBackgroundProperty); }
            set { SetValue(UnSelectBackgroundProperty, value); }
        }
        /// <summary>
        /// Replaced with a new collection on every Reload rather than updated in place.
        /// </summary>
        public ObservableCollection<StarType> List { get; set; }

        public FivePointStarGroup()
        {
            InitializeComponent();
            Loaded += FivePointStarGroup_Loaded;
        }

        private void FivePointStarGroup_Loaded(object sender, RoutedEventArgs e)
        {
            this.Reload();
        }

        private static void OnSelectCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                ((FivePointStarGroup)d).Reload();
            }
        }

        private void Reload()
        {
            // A SelectCount set before loading, for example from XAML, returns here, and the
            // Loaded handler does the first build instead.
            if (!this.IsLoaded)
            {
                return;
            }
            this.List = new ObservableCollection<StarType>();
            for (int i = 1; i <= Count; i++)
            {
                // leftCount is the number of half-units needed to fill star i; with Count = 5 and
                // SelectCount = 7, stars 1 to 3 need 2, 4 and 6 and are Full, star 4 needs 8 and
                // is Half, and star 5 needs 10 and is Empty.
                var leftCount = i * 2;
                if (SelectCount >= leftCount)
                {
                    this.List.Add(StarType.Full);
                }
                else if (leftCount - SelectCount == 1)
                {
                    this.List.Add(StarType.Half);
                }
                else
                {
                    // SelectCount of zero or below leaves every star Empty, and 2 × Count or more
                    // fills them all.
                    this.List.Add(StarType.Empty);
                }
            }
            // ItemsSource is reassigned because a new collection instance was created above.
            lsbGroups.ItemsSource = this.List;
        }
    }
}
