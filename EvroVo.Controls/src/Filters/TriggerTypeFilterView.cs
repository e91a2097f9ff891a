/*
 * Filters rows by an integer code read from one item property, chosen through a set of checkboxes
 * in the template. Each checkbox click records the box's code and checked state in
 * itemSelectedMap. Filter makes the view active when any code is selected, and IsMatch accepts an
 * item only if its code maps to true. A parent checkbox, IsParentPhrase, is kept in step with a
 * group of child boxes in both directions, and IsRefine decides which boxes form that group. The
 * checkboxes are only looked up in OnApplyTemplate, so it must run before any other member touches
 * them.
 */
using EvroVo.Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls.Filters
{
    [TemplatePart(Name = "IsExact", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsAdvancedExact", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsParentPhrase", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsAI", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsPhrase", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsWide", Type = typeof(CheckBox))]

    [TemplatePart(Name = "IsCoreContain", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsSynonymyContain", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsExactContain", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsOCPCTrigger", Type = typeof(CheckBox))]
    [TemplatePart(Name = "IsCrowdsetExtension", Type = typeof(CheckBox))]
    public class TriggerTypeFilterView : FilterViewBase
    {
        /// <summary>
        /// When true, the parent checkbox governs the core-contain, synonymy-contain, exact-contain
        /// and AI boxes; when false, it governs only the AI and phrase boxes.
        /// </summary>
        public static readonly DependencyProperty IsRefineProperty = DependencyProperty.Register(
            "IsRefine", typeof(bool), typeof(TriggerTypeFilterView), new PropertyMetadata(false));
        public static readonly DependencyProperty IsOCPCProperty = DependencyProperty.Register(
            "IsOCPC", typeof(bool), typeof(TriggerTypeFilterView), new PropertyMetadata(false));

        CheckBox isExactChb;
        CheckBox isAdvancedExactChb;
        CheckBox isParentPhraseChb;
        CheckBox isAIChb;
        CheckBox isCoreContain;
        CheckBox isSynonymyContain;
        CheckBox isExactContain;
        CheckBox isPhraseChb;
        CheckBox isWideChb;
        CheckBox isOCPCChb;
        CheckBox isCrowdsetChb;
        /// <summary>
        /// Maps each trigger code to whether its checkbox is checked. A code whose box was never
        /// clicked has no entry, which IsMatch treats the same as false.
        /// </summary>
        Dictionary<int, bool> itemSelectedMap = new Dictionary<int, bool>();

        Func<object, object> getter = null;
        /// <summary>
        /// Resolves the item property accessor on first use from the presenter's property info for
        /// Key, then reuses it. innerFilterPresenter must already be set, which ColumnFilter does
        /// when a parent source is assigned.
        /// </summary>
        protected Func<object, object> Getter {
            get {
                if (getter == null) {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    getter = ((PropertyDescriptor)propertyInfo.Descriptor).GetValue;
                }

                return getter;
            }
        }

        public bool IsRefine {
            get { return (bool)GetValue(IsRefineProperty); }
            set { SetValue(IsRefineProperty, value); }
        }

        public bool IsOCPC {
            get { return (bool)GetValue(IsOCPCProperty); }
            set { SetValue(IsOCPCProperty, value); }
        }

        /// <summary>
        /// Builds the Header, a fixed label, then the Content of each checked box followed by a
        /// comma; the final Remove drops the trailing comma. With boxes whose Content is A and B
        /// checked, the result is Header, label, then A,B. The parent checkbox contributes nothing
        /// here.
        /// </summary>
        public override string FilterDescription {
            get {
                StringBuilder sb = new StringBuilder();
                sb.Append(Convert.ToString(Header));
                sb.Append(" 包含：");

                if (isExactChb.IsChecked.Value) {
                    sb.Append(isExactChb.Content);
                    sb.Append(',');
                }
                if (isAdvancedExactChb.IsChecked.Value) {
                    sb.Append(isAdvancedExactChb.Content);
                    sb.Append(',');
                }

                if (isCoreContain.IsChecked.Value) {
                    sb.Append(isCoreContain.Content);
                    sb.Append(',');
                }

                if (isExactContain.IsChecked.Value) {
                    sb.Append(isExactContain.Content);
                    sb.Append(',');
                }

                if (isSynonymyContain.IsChecked.Value) {
                    sb.Append(isSynonymyContain.Content);
                    sb.Append(',');
                }

                if (isAIChb.IsChecked.Value) {
                    sb.Append(isAIChb.Content);
                    sb.Append(',');
                }

                if (isPhraseChb.IsChecked.Value) {
                    sb.Append(isPhraseChb.Content);
                    sb.Append(',');
                }

                if (isWideChb.IsChecked.Value) {
                    sb.Append(isWideChb.Content);
                    sb.Append(',');
                }

                if (isOCPCChb.IsChecked.Value) {
                    sb.Append(isOCPCChb.Content);
                    sb.Append(',');
                }

                if (isCrowdsetChb.IsChecked.Value) {
                    sb.Append(isCrowdsetChb.Content);
                    sb.Append(',');
                }

                sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // Each part is cast with as and then used below without a null check, so the template
            // has to supply all eleven named checkboxes.
            isExactChb = Template.FindName("IsExact", this) as CheckBox;
            isAdvancedExactChb = Template.FindName("IsAdvancedExact", this) as CheckBox;
            isParentPhraseChb = Template.FindName("IsParentPhrase", this) as CheckBox;
            isAIChb = Template.FindName("IsAI", this) as CheckBox;
            isPhraseChb = Template.FindName("IsPhrase", this) as CheckBox;
            isWideChb = Template.FindName("IsWide", this) as CheckBox;
            isCoreContain = Template.FindName("IsCoreContain", this) as CheckBox;
            isSynonymyContain = Template.FindName("IsSynonymyContain", this) as CheckBox;
            isExactContain = Template.FindName("IsExactContain", this) as CheckBox;
            isOCPCChb = Template.FindName("IsOCPCTrigger", this) as CheckBox;
            isCrowdsetChb = Template.FindName("IsCrowdsetExtension", this) as CheckBox;

            isExactChb.Click += IsFilterChbChecked;
            isAdvancedExactChb.Click += IsFilterChbChecked;
            // The parent box gets its own handler and no map entry. Boxes that belong to a parent
            // group also refresh the parent after clicks.
            isParentPhraseChb.Click += IsParentPhraseChbChecked;
            isAIChb.Click += IsFilterChbChecked;
            isAIChb.Click += UpdateParentPhraseChbState;
            isPhraseChb.Click += IsFilterChbChecked;
            isPhraseChb.Click += UpdateParentPhraseChbState;
            isWideChb.Click += IsFilterChbChecked;
            isCoreContain.Click += IsFilterChbChecked;
            isCoreContain.Click += UpdateParentPhraseChbState;
            isSynonymyContain.Click += IsFilterChbChecked;
            isSynonymyContain.Click += UpdateParentPhraseChbState;
            isExactContain.Click += IsFilterChbChecked;
            isExactContain.Click += UpdateParentPhraseChbState;
            isOCPCChb.Click += IsFilterChbChecked;
            isCrowdsetChb.Click += IsFilterChbChecked;
        }

        /// <summary>
        /// Deactivation unchecks every box and empties the map, so the next activation starts with
        /// nothing selected. Setting IsChecked in code raises no Click, so the click handlers do
        /// not run here.
        /// </summary>
        protected override void OnIsActiveChaned(bool isActive) {
            base.OnIsActiveChaned(isActive);
            if (!isActive) {
                isExactChb.IsChecked = false;
                isAdvancedExactChb.IsChecked = false;
                isParentPhraseChb.IsChecked = false;
                isAIChb.IsChecked = false;
                isPhraseChb.IsChecked = false;
                isWideChb.IsChecked = false;
                isCoreContain.IsChecked = false;
                isExactContain.IsChecked = false;
                isSynonymyContain.IsChecked = false;
                isParentPhraseChb.IsChecked = false;
                isOCPCChb.IsChecked = false;
                isCrowdsetChb.IsChecked = false;
                itemSelectedMap.Clear();
            }
        }

        /// <summary>
        /// The view is active only if some recorded code is true. For example, the map {4: false,
        /// 6: true} activates it, while {4: false} or an empty map deactivates it.
        /// </summary>
        protected override void Filter() {
            if (itemSelectedMap.Count > 0) {
                if (itemSelectedMap.Values.Count(b => b) > 0) {
                    IsActive = true;
                    return;
                }
            }

            IsActive = false;
        }

        /// <summary>
        /// Pushes the parent state down to its children. Assigning IsChecked does not raise Click,
        /// so each changed child is passed to IsFilterChbChecked directly to keep the map in step.
        /// In refine mode the phrase box, which is outside that group, is unchecked and recorded as
        /// false.
        /// </summary>
        void IsParentPhraseChbChecked(object sender, RoutedEventArgs e) {
            if (isAIChb.IsChecked != isParentPhraseChb.IsChecked) {
                isAIChb.IsChecked = isParentPhraseChb.IsChecked;
                IsFilterChbChecked(isAIChb, null);
            }

            if (IsRefine) {
                isPhraseChb.IsChecked = false;
                IsFilterChbChecked(isPhraseChb, null);
                if (isCoreContain.IsChecked != isParentPhraseChb.IsChecked) {
                    isCoreContain.IsChecked = isParentPhraseChb.IsChecked;
                    IsFilterChbChecked(isCoreContain, null);
                }
                if (isSynonymyContain.IsChecked != isParentPhraseChb.IsChecked) {
                    isSynonymyContain.IsChecked = isParentPhraseChb.IsChecked;
                    IsFilterChbChecked(isSynonymyContain, null);
                }
                if (isExactContain.IsChecked != isParentPhraseChb.IsChecked) {
                    isExactContain.IsChecked = isParentPhraseChb.IsChecked;
                    IsFilterChbChecked(isExactContain, null);
                }
            }
            else {
                if (isPhraseChb.IsChecked != isParentPhraseChb.IsChecked) {
                    isPhraseChb.IsChecked = isParentPhraseChb.IsChecked;
                    IsFilterChbChecked(isPhraseChb, null);
                }
            }
        }

        /// <summary>
        /// Pulls the parent state up from the children: the parent is checked only when every box
        /// in the current group is checked. For example, with IsRefine false, AI checked and phrase
        /// unchecked, the parent is left unchecked. Setting the parent in code raises no Click, so
        /// the children are not changed back.
        /// </summary>
        void UpdateParentPhraseChbState(object sender, RoutedEventArgs e) {
            if (IsRefine) {
                if (isCoreContain.IsChecked.Value && isExactContain.IsChecked.Value && isSynonymyContain.IsChecked.Value && isAIChb.IsChecked.Value) {
                    isParentPhraseChb.IsChecked = true;
                }
                else {
                    isParentPhraseChb.IsChecked = false;
                }
            }
            else {
                if (isAIChb.IsChecked.Value && isPhraseChb.IsChecked.Value) {
                    isParentPhraseChb.IsChecked = true;
                }
                else {
                    isParentPhraseChb.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Maps the sender to its fixed code and stores its checked state, storing an indeterminate
        /// box as false. A sender that matches no box, such as the parent checkbox, keeps -1 and is
        /// ignored. For example, checking the wide box sets itemSelectedMap[6] to true.
        /// </summary>
        void IsFilterChbChecked(object sender, RoutedEventArgs e) {
            int key = -1;
            if (sender == isPhraseChb) {
                key = 4;
            }
            if (sender == isExactChb) {
                key = 3;
            }
            if (sender == isAdvancedExactChb) {
                key = 2;
            }
            if (sender == isAIChb) {
                key = 5;
            }
            if (sender == isWideChb) {
                key = 6;
            }

            if (sender == isCoreContain) {
                key = 40;
            }
            if (sender == isExactContain) {
                key = 7;
            }
            if (sender == isSynonymyContain) {
                key = 8;
            }

            if (sender == isOCPCChb) {
                key = 10;
            }

            if (sender == isCrowdsetChb) {
                key = 12;
            }

            if (key != -1) {
                var chb = sender as CheckBox;
                itemSelectedMap[key] = chb.IsChecked.HasValue ? chb.IsChecked.Value : false; ;
            }
        }

        /// <summary>
        /// Only narrows items that are still accepted; rejected items are left as they are. The
        /// property value is unboxed as int, so Key must name an int property. A null value or a
        /// code with no map entry rejects the item. For example, with only itemSelectedMap[6] true,
        /// an item with value 6 stays accepted and one with value 4 is dropped.
        /// </summary>
        public override void IsMatch(FilterPresenter sender, FilterEventArgs e) {
            if (e.Accepted) {
                var triggerType = Getter(e.Item);
                if (triggerType == null) {
                    e.Accepted = false;
                    return;
                }

                e.Accepted = itemSelectedMap.ContainsKey((int)triggerType) ? itemSelectedMap[(int)triggerType] : false;
            }
        }
    }
}
