/*
 * Filters ad groups by picture audit state using four check boxes taken from the control template.
 * SQL filtering tests bit flags in AdGroup.PicStatusCode, while in-memory matching compares the
 * item's status text against fixed labels. Every member except the properties reads the check
 * boxes. OnApplyTemplate must therefore run before FilterDescription, Filter, IsMatch or
 * OnIsActiveChaned are used.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// 图片审核状态过滤器
    ///
    /// 图片代码	状态             备注
    /// 0           默认             表示创意尚未绑定图片
    /// 1           审核通过
    /// 2           待审核           待系统审核
    /// 4           审核拒绝         重新上传，再提交
    /// 8           未审核           新创意尚未提交
    /// 16          待上传
    ///
    /// </summary>
    [TemplatePart(Name = "EffectiveChb", Type = typeof(CheckBox))]
    [TemplatePart(Name = "ReadyAuditChb", Type = typeof(CheckBox))]
    [TemplatePart(Name = "AuditRejectChb", Type = typeof(CheckBox))]
    [TemplatePart(Name = "WaitToUploadChb", Type = typeof(CheckBox))]
    public class PictureBindAuditStatusFilterView : FilterViewBase, ISqlFilter
    {
        /// <summary>
        /// Check boxes map to bits 1, 2, 4 and 16 of the status code; bit 8 has no check box here.
        /// </summary>
        private CheckBox effectiveChb; // 有效
        private CheckBox readyAuditChb; // 待审核
        private CheckBox auditRejectChb; // 审核拒绝
        private CheckBox waitToUploadChb; // 待上传

        private Func<object, object> getter;

        protected Func<object, object> Getter
        {
            get
            {
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    getter = ((PropertyDescriptor)propertyInfo.Descriptor).GetValue;
                }
                return getter;
            }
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
                var sb = new StringBuilder();
                sb.Append(Convert.ToString(Header));
                sb.Append(" 包含：");

                // Labels come from each check box's Content, so the description follows whatever
                // text the template shows.
                if (effectiveChb.IsChecked.Value)
                {
                    sb.Append(effectiveChb.Content);
                    sb.Append(',');
                }
                if (readyAuditChb.IsChecked.Value)
                {
                    sb.Append(readyAuditChb.Content);
                    sb.Append(',');
                }

                if (auditRejectChb.IsChecked.Value)
                {
                    sb.Append(auditRejectChb.Content);
                    sb.Append(',');
                }

                if (waitToUploadChb.IsChecked.Value)
                {
                    sb.Append(waitToUploadChb.Content);
                    sb.Append(',');
                }

                sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as casts leave a field null if the template lacks that part or it is not a
            // CheckBox.
            effectiveChb = Template.FindName("EffectiveChb", this) as CheckBox;
            readyAuditChb = Template.FindName("ReadyAuditChb", this) as CheckBox;
            auditRejectChb = Template.FindName("AuditRejectChb", this) as CheckBox;
            waitToUploadChb = Template.FindName("WaitToUploadChb", this) as CheckBox;
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);

            if (!isActive)
            {
                effectiveChb.IsChecked = false;
                readyAuditChb.IsChecked = false;
                auditRejectChb.IsChecked = false;
                waitToUploadChb.IsChecked = false;
            }
        }

        protected override void Filter()
        {
            // The SQL string is rebuilt on every call, before IsActive is decided, so it always
            // reflects the current check boxes.
            UpdateSqlFilter();
            if (effectiveChb.IsChecked.Value || readyAuditChb.IsChecked.Value || auditRejectChb.IsChecked.Value || waitToUploadChb.IsChecked.Value)
            {
                IsActive = true;
            }
            else
                IsActive = false;
        }

        public void UpdateSqlFilter()
        {
            // Each checked box adds a bit test ending in " or", and the trailing "or" is trimmed.
            // E.g. effective and rejected give " (  AdGroup.PicStatusCode&1=1 or
            // AdGroup.PicStatusCode&4=4 )". With nothing checked the result is " ( )".
            var sql = " ( ";
            if (effectiveChb.IsChecked.Value)
                sql += " AdGroup.PicStatusCode&1=1 or";
            if (readyAuditChb.IsChecked.Value)
                sql += " AdGroup.PicStatusCode&2=2 or";
            if (auditRejectChb.IsChecked.Value)
                sql += " AdGroup.PicStatusCode&4=4 or";
            if (waitToUploadChb.IsChecked.Value)
                sql += " AdGroup.PicStatusCode&16=16 or";

            if (sql.EndsWith(" or"))
                sql = sql.Remove(sql.Length - 2);
            sql += ")";
            SqlFilter = sql;
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            if (e.Accepted)
            {
                // Checks run in order and stop at the first match. Each checked box overwrites
                // Accepted, so the last checked box tested decides a non-matching row. With no box
                // checked, Accepted is left true.
                bool isMatch = false;
                var picStatus = Getter(e.Item) as string;
                if (effectiveChb.IsChecked.Value)
                    isMatch = e.Accepted = (picStatus == "有效");
                if (!isMatch)
                    if (readyAuditChb.IsChecked.Value)
                        isMatch = e.Accepted = (picStatus.Contains("待审核"));
                if (!isMatch)
                    if (auditRejectChb.IsChecked.Value)
                        isMatch = e.Accepted = (picStatus.Contains("审核拒绝"));
                if (!isMatch)
                    if (waitToUploadChb.IsChecked.Value)
                        e.Accepted = (picStatus.Contains("待上传"));
            }
        }
    }
}
