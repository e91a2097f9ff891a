/*
 * Filters grid items by a group status code and a picture-update flag, offering both an in-memory
 * check (IsMatch) and an SQL condition string (SqlFilter). Five bool dependency properties hold
 * the user's choices. Filter() turns them into SqlFilter and sets IsActive. IsMatch re-tests rows
 * against the same choices. When the filter is deactivated, OnIsActiveChaned clears all five
 * choices so the next activation starts empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;

namespace EvroVo.Controls.Filters
{
    public class GroupStatusFilterView : FilterViewBase, ISqlFilter
    {
        public static readonly System.Windows.DependencyProperty IsDefaultProperty =
            System.Windows.DependencyProperty.Register("IsDefault", typeof(bool), typeof(GroupStatusFilterView), new PropertyMetadata(false));
        public static readonly System.Windows.DependencyProperty IsAddProperty =
            System.Windows.DependencyProperty.Register("IsAdd", typeof(bool), typeof(GroupStatusFilterView), new PropertyMetadata(false));
        public static readonly System.Windows.DependencyProperty IsUpdateProperty =
            System.Windows.DependencyProperty.Register("IsUpdate", typeof(bool), typeof(GroupStatusFilterView), new PropertyMetadata(false));
        public static readonly System.Windows.DependencyProperty IsDeleteProperty =
            System.Windows.DependencyProperty.Register("IsDelete", typeof(bool), typeof(GroupStatusFilterView), new PropertyMetadata(false));
        public static readonly System.Windows.DependencyProperty IsPicUpdateProperty =
            System.Windows.DependencyProperty.Register("IsPicUpdate", typeof(bool), typeof(GroupStatusFilterView), new PropertyMetadata(false));

        private Func<object, object> getter;

        /// <summary>
        /// Overrides the default style key so WPF looks up the theme style defined for this type
        /// rather than the base class style.
        /// </summary>
        static GroupStatusFilterView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupStatusFilterView), new FrameworkPropertyMetadata(typeof(GroupStatusFilterView)));
        }

        public string TargertFiled
        {
            get;
            set;
        }

        public string SqlFilter
        {
            get;
            set;
        }

        public override string FilterDescription
        {
            get
            {
                // Each selected choice appends a label and a comma, and the final Remove drops the
                // last character; e.g. IsDefault and IsUpdate give "Header 包含：默认,修改".
                var sb = new StringBuilder();
                sb.Append(Convert.ToString(Header));
                sb.Append(" 包含：");
                if (IsDefault)
                    sb.Append("默认,");
                if (IsAdd)
                    sb.Append("新增,");
                if (IsUpdate)
                    sb.Append("修改,");
                if (IsDelete)
                    sb.Append("删除,");
                if (IsPicUpdate)
                    sb.Append("配图修改,");
                sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }
        }

        protected Func<object, object> Getter
        {
            get
            {
                // Resolves the descriptor for Key once, on first use, and caches its GetValue
                // delegate; it also stores the lookup in the inherited propertyInfo field.
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    getter = ((PropertyDescriptor)propertyInfo.Descriptor).GetValue;
                }

                return getter;
            }
        }

        public bool IsDefault
        {
            get
            {
                return (bool)GetValue(IsDefaultProperty);
            }
            set
            {
                SetValue(IsDefaultProperty, value);
            }
        }

        public bool IsAdd
        {
            get
            {
                return (bool)GetValue(IsAddProperty);
            }
            set
            {
                SetValue(IsAddProperty, value);
            }
        }

        public bool IsUpdate
        {
            get
            {
                return (bool)GetValue(IsUpdateProperty);
            }
            set
            {
                SetValue(IsUpdateProperty, value);
            }
        }

        public bool IsDelete
        {
            get
            {
                return (bool)GetValue(IsDeleteProperty);
            }
            set
            {
                SetValue(IsDeleteProperty, value);
            }
        }

        public bool IsPicUpdate
        {
            get
            {
                return (bool)GetValue(IsPicUpdateProperty);
            }
            set
            {
                SetValue(IsPicUpdateProperty, value);
            }
        }

        protected override void Filter()
        {
            // Status codes map as Default 0, Add 1, Update 2, Delete -1. Picture update is not a
            // status code but a separate column test, so it is OR-ed in afterwards.
            if (IsDefault || IsAdd || IsDelete || IsUpdate || IsPicUpdate)
            {
                List<int> status = new List<int>();
                if (IsDefault)
                    status.Add(0);
                if (IsAdd)
                    status.Add(1);
                if (IsUpdate)
                    status.Add(2);
                if (IsDelete)
                    status.Add(-1);

                if (status.Count > 0)
                {
                    // E.g. TargertFiled "g.Status" with IsAdd and IsDelete gives "g.Status
                    // in(1,-1)", and with IsPicUpdate as well it becomes "g.Status in(1,-1) or
                    // g.PictureStatus=1".
                    SqlFilter = string.Format("{0} in({1})", TargertFiled, string.Join(",", status));
                    if (IsPicUpdate)
                        SqlFilter += " or g.PictureStatus=1";
                }
                else
                {
                    // Reached only when IsPicUpdate is the sole selection, so no in() list is
                    // emitted.
                    SqlFilter = "g.PictureStatus=1";
                }

                IsActive = true;
                return;
            }

            // With nothing selected the SQL condition is cleared and the filter reports itself
            // inactive.
            SqlFilter = null;
            IsActive = false;
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            // Only rows still accepted by earlier filters are re-examined; a rejected row stays
            // rejected.
            if (e.Accepted)
            {
                e.Accepted = false;
                var value = Getter(e.Item);
                // The picture status is read from a fixed "PictureStatus" property, independent of
                // Key.
                var pctStatusV = ((PropertyDescriptor)innerFilterPresenter.GetItemPropertyInfo("PictureStatus").Descriptor).GetValue(e.Item);
                // Null values become -100, which matches none of the status codes or the picture
                // value 1, so such a row fails that part of the test.
                int val = -100;
                int pctStatus = -100;
                if (value != null)
                    val = (int)value;
                if (pctStatusV != null)
                    pctStatus = (int)pctStatusV;

                e.Accepted = ((IsDefault && val == 0) ||
                    (IsAdd && val == 1) ||
                    (IsUpdate && val == 2) ||
                    (IsDelete && val == -1) ||
                    (IsPicUpdate && pctStatus == 1));
            }
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);

            if (!isActive)
            {
                // Clears every choice when deactivated, so a later Filter() call yields no SQL and
                // an inactive state.
                IsDefault = IsAdd = IsUpdate = IsDelete = IsPicUpdate = false;
            }
        }
    }
}
