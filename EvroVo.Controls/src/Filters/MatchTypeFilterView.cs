/*
 * A multi-option filter on an integer match-type column, where each checkbox flag maps to a code
 * listed in Filter. Filter collects the codes of the set flags into an SQL "in(...)" condition and
 * turns IsActive on or off, while IsMatch applies the same flags to each item in memory.
 * IsParentPhrase acts as a group checkbox over the phrase-type flags. The two change callbacks
 * keep the group and its children in step, and canCallback stops a child-to-group update from
 * echoing back. IsRefine switches which children belong to the group and resets the selection.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// 匹配方式Filter
    /// 单选filter,多个filter应用，当一个列中存在多种匹配方式，根据sql取匹配方式 in(1,2,3) 
    /// 使用方式：fv:MatchTypeFilterView IsRefine="False"
    /// </summary>
    public class MatchTypeFilterView : FilterViewBase, ISqlFilter
    {
        private Func<object, object> getter;

        #region Prop

        /// <summary>
        /// Changing IsRefine changes which flags make up the phrase group, so the earlier selection
        /// is dropped: an active filter is switched off, and an inactive one has its flags cleared
        /// directly.
        /// </summary>
        public static readonly DependencyProperty IsRefineProperty = DependencyProperty.Register(
            "IsRefine", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false, (s, e) =>
            {
                var currentFilter = s as MatchTypeFilterView;
                // The caption of the group checkbox depends on the mode.
                currentFilter.CbPhraseContent = currentFilter.IsRefine ? "智能短语" : "智能短语匹配";

                if (currentFilter.IsActive)
                {
                    currentFilter.IsActive = false;
                }
                else
                {
                    currentFilter.IsExact = currentFilter.IsPhrase = currentFilter.IsAI = currentFilter.IsPhrase = currentFilter.IsWide = currentFilter.IsCoreContain = currentFilter.IsExactContain = currentFilter.IsSynonymyContain =false;
                }

                // Refine mode gets a minimum height of 230 instead of 110; MaxHeight is capped at
                // 215 only when IsRefine becomes false.
                currentFilter.MinHeight = (bool)e.NewValue ? 230 : 110;
                if (!((bool)e.NewValue)) {
                    currentFilter.MaxHeight = 215;
                }
            }));

        public static readonly DependencyProperty CbPhraseContentProperty = DependencyProperty.Register(
           "CbPhraseContent", typeof(string), typeof(MatchTypeFilterView), new PropertyMetadata("智能短语匹配"));

        public static readonly DependencyProperty IsExactProperty = DependencyProperty.Register(
            "IsExact", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false));

        /// <summary>
        /// Group flag; its callback pushes its value down to the child flags.
        /// </summary>
        public static readonly DependencyProperty IsParentPhraseProperty = DependencyProperty.Register(
            "IsParentPhrase", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false, IsParentPhraseChangedCallback));

        /// <summary>
        /// The child flags share one callback that recomputes IsParentPhrase from them.
        /// </summary>
        public static readonly DependencyProperty IsPhraseProperty = DependencyProperty.Register(
            "IsPhrase", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false, IsContainsPropertyChangedCallback));

        public static readonly DependencyProperty IsAIProperty = DependencyProperty.Register(
            "IsAI", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false, IsContainsPropertyChangedCallback));

        /// <summary>
        /// IsWide, like IsExact, has no callback and stays outside the phrase group.
        /// </summary>
        public static readonly DependencyProperty IsWideProperty = DependencyProperty.Register(
            "IsWide", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsCoreContainProperty = DependencyProperty.Register(
           "IsCoreContain", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false, IsContainsPropertyChangedCallback));

        public static readonly DependencyProperty IsSynonymyContainProperty = DependencyProperty.Register(
           "IsSynonymyContain", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false, IsContainsPropertyChangedCallback));

        public static readonly DependencyProperty IsExactContainProperty = DependencyProperty.Register(
           "IsExactContain", typeof(bool), typeof(MatchTypeFilterView), new PropertyMetadata(false, IsContainsPropertyChangedCallback));

        /// <summary>
        /// Cleared while a child callback sets IsParentPhrase, so that assignment does not push
        /// values back into the children.
        /// </summary>
        private bool canCallback = true;

        /// <summary>
        /// 目标Filed
        /// </summary>
        public string TargertFiled { get; set; }

        /// <summary>
        /// SqlFilter  【Sql Where 1 and   MatchType in(1,2,3) 】
        /// </summary>
        public string SqlFilter { get; set; }

        /// <summary>
        /// Lists the label of each set flag in a fixed order, each followed by a comma, and removes
        /// the last comma before returning.
        /// </summary>
        public override string FilterDescription
        {
            get
            {
                System.Text.StringBuilder b = new System.Text.StringBuilder();
                b.Append(Convert.ToString(this.Header));
                b.Append(" 包含：");
                if (this.IsExact)
                {
                    b.Append("精确匹配,");
                }

                if (this.IsParentPhrase)
                {
                    b.Append("短语匹配,");
                }

                if (this.IsCoreContain)
                {
                    b.Append("核心包含,");
                }

                if (this.IsSynonymyContain)
                {
                    b.Append("同义包含,");
                }

                if (this.IsExactContain)
                {
                    b.Append("精确包含,");
                }

                if (this.IsAI)
                {
                    b.Append("智能短语匹配,");
                }

                if (this.IsPhrase)
                {
                    b.Append("普通短语匹配,");
                }

                if (this.IsWide)
                {
                    b.Append("广泛匹配,");
                }

                b.Remove(b.Length - 1, 1);
                return b.ToString();
            }
        }
        /// <summary>
        /// 是否弹出的窗体精炼Filter
        /// </summary>
        public bool IsRefine
        {
            get { return (bool)GetValue(IsRefineProperty); }
            set { SetValue(IsRefineProperty, value); }
        }

        public string CbPhraseContent
        {
            get { return (string)GetValue(CbPhraseContentProperty); }
            set { SetValue(CbPhraseContentProperty, value); }
        }

        public bool IsExact
        {
            get { return (bool)GetValue(IsExactProperty); }
            set { SetValue(IsExactProperty, value); }
        }

        public bool IsParentPhrase
        {
            get { return (bool)GetValue(IsParentPhraseProperty); }
            set { SetValue(IsParentPhraseProperty, value); }
        }

        private static void IsParentPhraseChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                var view = (MatchTypeFilterView)d;
                // Returns early while a child is updating the group, so a child that unchecks
                // itself turns the group off without unchecking its siblings.
                if (!view.canCallback)
                {
                    return;
                }

                // Checking the group always sets IsAI. Outside refine mode it also sets IsPhrase;
                // inside refine mode it sets the three Contain flags instead. Unchecking the group
                // clears all five.
                if (view.IsParentPhrase)
                {
                    view.IsPhrase = !view.IsRefine;
                    view.IsCoreContain = view.IsRefine;
                    view.IsExactContain = view.IsRefine;
                    view.IsSynonymyContain = view.IsRefine;
                    view.IsAI = true;
                }
                else
                {
                    view.IsPhrase = false;
                    view.IsCoreContain = false;
                    view.IsExactContain = false;
                    view.IsSynonymyContain = false;
                    view.IsAI = false;
                }
            }
        }

        public bool IsPhrase
        {
            get { return (bool)GetValue(IsPhraseProperty); }
            set { SetValue(IsPhraseProperty, value); }
        }

        public bool IsAI
        {
            get { return (bool)GetValue(IsAIProperty); }
            set { SetValue(IsAIProperty, value); }
        }

        public bool IsWide
        {
            get { return (bool)GetValue(IsWideProperty); }
            set { SetValue(IsWideProperty, value); }
        }

        public bool IsCoreContain
        {
            get { return (bool)GetValue(IsCoreContainProperty); }
            set { SetValue(IsCoreContainProperty, value); }
        }

        public bool IsSynonymyContain
        {
            get { return (bool)GetValue(IsSynonymyContainProperty); }
            set { SetValue(IsSynonymyContainProperty, value); }
        }

        public bool IsExactContain
        {
            get { return (bool)GetValue(IsExactContainProperty); }
            set { SetValue(IsExactContainProperty, value); }
        }

        private static void IsContainsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                var view = (MatchTypeFilterView)d;
                // Blocks the group callback for the length of this update; it is restored below.
                view.canCallback = false;
                if (view.IsRefine)
                {
                    // In refine mode the group counts as checked only when all four refine
                    // children are set; otherwise only IsPhrase and IsAI count. Outside refine
                    // mode, with IsPhrase and IsAI set, clearing IsAI makes IsParentPhrase false
                    // while IsPhrase stays set.
                    view.IsParentPhrase = view.IsCoreContain && view.IsExactContain && view.IsSynonymyContain && view.IsAI;
                }
                else
                {
                    view.IsParentPhrase = view.IsPhrase && view.IsAI;
                }

                view.canCallback = true;
            }
        }

        #endregion

        protected Func<object, object> Getter
        {
            get
            {
                // Built from Key on first use and then reused.
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(this.Key);
                    Func<object, object> getterItem = propertyInfo.Descriptor.GetValue;
                    getter = getterItem;
                }
                return getter;
            }
        }

        static MatchTypeFilterView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
              typeof(MatchTypeFilterView),
              new FrameworkPropertyMetadata(typeof(MatchTypeFilterView)));
        }

        protected override void Filter()
        {
            //匹配类型-精确;1
            //核心匹配-短语；0
            //匹配类型-智能短句；40
            //匹配类型-广泛;2
            //核心包含-0
            //精确包含-50
            //同义包含-60
            if (IsExact || this.IsParentPhrase || IsAI || IsPhrase || IsWide || IsCoreContain || IsExactContain || IsSynonymyContain)
            {
                // IsParentPhrase adds no code of its own; its codes come from the child flags it
                // sets.
                List<int> list = new List<int>();
                if (IsExact)
                {
                    list.Add(1);
                }

                if (IsAI)
                {
                    list.Add(40);
                }

                if (IsPhrase)
                {
                    list.Add(0);
                }

                if (IsWide)
                {
                    list.Add(2);
                }

                if (IsCoreContain)
                {
                    list.Add(0);
                }

                if (IsExactContain)
                {
                    list.Add(50);
                }

                if (IsSynonymyContain)
                {
                    list.Add(60);
                }

                // With IsExact and IsAI set, this gives "<TargertFiled> in(1,40)". IsPhrase and
                // IsCoreContain both add 0, so that code can appear twice.
                SqlFilter = $"{TargertFiled} in({string.Join(",", list)})";
                // IsActive follows whether any flag is set.
                IsActive = true;
            }
            else
            {
                IsActive = false;
            }
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            if (e.Accepted)
            {
                // Starts as rejected, so a null value, or a code that no set flag covers, leaves
                // the item out.
                e.Accepted = false;
                object valueObj = Getter(e.Item);
                if (valueObj == null)
                {
                    return;
                }

                // The property value must be a boxed int; any other type fails this cast.
                int match = (int)valueObj;
                // Accepts when any set flag covers the code. The group flag covers 0 and 40, and
                // in refine mode also 50 and 60. With only the group checked outside refine mode,
                // codes 0 and 40 pass and 50 does not.
                e.Accepted = IsExact && match == 1 ? true :
                            (this.IsParentPhrase && ((!IsRefine && (match == 0 || match == 40)) || (IsRefine && (match == 0 || match == 40 || match == 50 || match == 60)))) ? true :
                            (IsAI && match == 40) ? true : (IsPhrase && match == 0) ? true : (IsWide && match == 2) ? true :
                            (IsCoreContain && match == 0) ? true : (IsExactContain && match == 50) ? true : (IsSynonymyContain && match == 60) ? true : false;
            }
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);
            if (!isActive)
            {
                // Turning the filter off clears the child flags; each child that was set then runs
                // its callback, which recomputes IsParentPhrase as false.
                IsExact = IsPhrase = IsAI = IsPhrase = IsWide = IsCoreContain = IsExactContain = IsSynonymyContain=false;
            }
        }
    }
}
