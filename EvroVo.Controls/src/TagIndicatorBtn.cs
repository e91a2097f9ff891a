/*
 * A button that counts semicolon-separated tags, shows them as a tooltip and picks a content mode
 * from the count for its template to use. Changes to either Tags or IsBatch run the same callback.
 * That callback rereads Tags from the button, so both triggers give the same result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace EvroVo.Controls
{
    public class TagIndicatorBtn : Button
    {

        /// <summary>
        /// Starts as OnlyIcon. A callback runs only on a change, so a button whose Tags is never
        /// set keeps OnlyIcon even though it has no tags.
        /// </summary>
        public static readonly DependencyProperty TagIndicatorBtnContentProperty = DependencyProperty.Register("TagIndicatorBtnContent", typeof(TagIndicatorBtnContent), typeof(TagIndicatorBtn), new PropertyMetadata(TagIndicatorBtnContent.OnlyIcon));
        public static readonly DependencyPropertyKey CountPropertyKey = DependencyProperty.RegisterReadOnly("Count", typeof(int), typeof(TagIndicatorBtn), new PropertyMetadata(0));
        public static DependencyProperty CountProperty = CountPropertyKey.DependencyProperty;
        public static readonly DependencyProperty TagsProperty = DependencyProperty.Register("Tags", typeof(string), typeof(TagIndicatorBtn), new PropertyMetadata(string.Empty, TagsChangedCallback));
        /// <summary>
        /// IsBatch reuses TagsChangedCallback, so toggling it recomputes Count, the tooltip and the
        /// content mode from the current Tags.
        /// </summary>
        public static readonly DependencyProperty IsBatchProperty = DependencyProperty.Register("IsBatch", typeof(bool), typeof(TagIndicatorBtn), new PropertyMetadata(false, TagsChangedCallback));

        static TagIndicatorBtn()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TagIndicatorBtn), new FrameworkPropertyMetadata(typeof(TagIndicatorBtn)));
        }

        public TagIndicatorBtnContent TagIndicatorBtnContent
        {
            get { return (TagIndicatorBtnContent)this.GetValue(TagIndicatorBtnContentProperty); }
            set { this.SetValue(TagIndicatorBtnContentProperty, value); }
        }

        public int Count
        {
            get { return (int)this.GetValue(CountProperty); }
        }

        public string Tags
        {
            get { return (string)this.GetValue(TagsProperty); }
            set { this.SetValue(TagsProperty, value); }
        }

        public bool IsBatch
        {
            get { return (bool)this.GetValue(IsBatchProperty); }
            set { this.SetValue(IsBatchProperty, value); }
        }


        public static void TagsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var btn = (d as TagIndicatorBtn);
            var tags = btn.Tags;
            // As in TagIndicator, empty entries count, so "a;" yields 2.
            int tagsCount = string.IsNullOrEmpty(tags)? 0: tags.Split(';').Length;
            btn.SetValue(CountPropertyKey, tagsCount);
            btn.ToolTip = string.IsNullOrEmpty(tags) ? null : tags;

            // Content mode follows the count: 0 tags gives Text, exactly 1 gives OnlyIcon, and 2
            // or more, as with "a;b", give Icon.
            if (tagsCount == 0)
            {
                btn.TagIndicatorBtnContent = TagIndicatorBtnContent.Text;
                return;
            }

            if (tagsCount == 1)
            {
                btn.TagIndicatorBtnContent = TagIndicatorBtnContent.OnlyIcon;
                return;
            }

            btn.TagIndicatorBtnContent = TagIndicatorBtnContent.Icon;
        }
    }
}
