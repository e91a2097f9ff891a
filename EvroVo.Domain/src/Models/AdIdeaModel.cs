/*
 * Holds one ad creative as a bindable view model. Each editable text, status and attribute field
 * has a Backup twin holding the copy last fetched from the remote side. UpdateLocalOperateState
 * compares the twins to mark the creative unchanged or modified, and RestoreToOriginal copies the
 * twins back. ToEntity and the AdAdvert constructor convert to and from the persisted entity, and
 * the static overloads apply the same state and restore rules directly to an AdAdvert. The
 * attached picture list feeds two computed display properties, which refresh when the list raises
 * its PictureBindingChanged event.
 */
using EvroVo.Domain.Models;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text;

namespace EvroVo.Domain.Models
{
    public class AdIdeaModel : BindableBase, IMaterialModel
    {
        /// <summary>
        /// IsChecked, GroupTitle, PlanTitle, DisplayStatusStr, the reject causes, the statistics
        /// fields and Device are not copied by ToEntity or by the AdAdvert constructor, so they
        /// live only in memory.
        /// </summary>
        private bool _IsChecked;
        private long _ID;
        private long _AdPlanLocalID;
        private string _GroupTitle;
        private string _PlanTitle;
        private long _AdGroupLocalID;
        private long _AdPlanID;
        private long _AdGroupID;
        private long _AdAdvertID;
        private long _AdUserID;
        private string _Caption;
        /// <summary>
        /// Each field paired with a Backup field is compared to it in UpdateLocalOperateState and
        /// overwritten by it in RestoreToOriginal, so adding a new editable field means updating
        /// those methods and their static twins.
        /// </summary>
        private string _CaptionBackup;
        private string _Description1;
        private string _Description1Backup;
        private string _Description2;
        private string _Description2Backup;
        private string _TargetUrl;
        private string _TargetUrlBackup;
        private string _DisplayUrl;
        private string _DisplayUrlBackup;
        private string _MTargetUrl;
        private string _MTargetUrlBackup;
        private string _MDisplayUrl;
        private string _MDisplayUrlBackup;
        private string _DeepLinkUrl;
        private string _DeepLinkUrlBackup;
        private int? _Repeat;
        private int? _RepeatBackup;
        private EnableState? _Status;
        private string _DisplayStatusStr;
        private EnableState? _StatusBackup;
        private IdeaDisplayStatus? _DisplayStatus;
        private IdeaMobileDisplayStatus? _MDisplayStatus;
        private LocalOperateState? _LocalStatus;
        private string _RejectCause;
        private string _MRejectCause;
        private bool? _IsError;
        private string _Errors;
        private decimal _TotalCost;
        private int _Views;
        private int _Clicks;
        private decimal _Ctr;
        private decimal _CPC;
        private ReleaseDeviceType _Device;
        private IdeaPreferenceType? _Attribute;
        private IdeaPreferenceType? _AttributeBackup;
        private DateTime _LocalUpdateTime;

        #region 附加属性
        /// <summary>
        /// 选中与否的状态(仅用于界面显示，操作)
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            // Prism's SetProperty stores the value and raises PropertyChanged only when it differs
            // from the current one, so assigning the same value raises no notification.
            set { SetProperty(ref _IsChecked, value); }
        }
        #endregion

        #region 创意实体属性
        /// <summary>
        /// 本地推广创意Id
        /// </summary>
        public long ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }
        /// <summary>
        /// 关联本地计划Id
        /// </summary>
        public long AdPlanLocalID
        {
            get { return _AdPlanLocalID; }
            set { SetProperty(ref _AdPlanLocalID, value); }
        }
        /// <summary>
        /// 所属推广组名称
        /// </summary>
        public string GroupTitle
        {
            get { return _GroupTitle; }
            set { SetProperty(ref _GroupTitle, value); }
        }
        /// <summary>
        /// 所属推广计划名称
        /// </summary>
        public string PlanTitle
        {
            get { return _PlanTitle; }
            set { SetProperty(ref _PlanTitle, value); }
        }
        /// <summary>
        /// 所属本地推广组Id
        /// </summary>
        public long AdGroupLocalID
        {
            get { return _AdGroupLocalID; }
            set { SetProperty(ref _AdGroupLocalID, value); }
        }
        /// <summary>
        /// 远程推广计划Id
        /// </summary>
        public long AdPlanID
        {
            get { return _AdPlanID; }
            set { SetProperty(ref _AdPlanID, value); }
        }
        /// <summary>
        /// 远程推广组Id
        /// </summary>
        public long AdGroupID
        {
            get { return _AdGroupID; }
            set { SetProperty(ref _AdGroupID, value); }
        }
        /// <summary>
        /// 远程创意Id(推广条目Id)
        /// </summary>
        public long AdAdvertID
        {
            get { return _AdAdvertID; }
            set { SetProperty(ref _AdAdvertID, value); }
        }
        /// <summary>
        /// 广告账户Id
        /// </summary>
        public long AdUserID
        {
            get { return _AdUserID; }
            set { SetProperty(ref _AdUserID, value); }
        }
        /// <summary>
        /// 本地推广创意标题
        /// </summary>
        public string Caption
        {
            get { return _Caption; }
            set { SetProperty(ref _Caption, value); }
        }
        /// <summary>
        /// 本地推广创意标题备份(从远程获取的数据)
        /// </summary>
        public string CaptionBackup
        {
            get { return _CaptionBackup; }
            set { SetProperty(ref _CaptionBackup, value); }
        }
        /// <summary>
        /// 本地推广描述1
        /// </summary>
        public string Description1
        {
            get { return _Description1; }
            set { SetProperty(ref _Description1, value); }
        }
        /// <summary>
        /// 本远程推广描述1备份(从远程获取的数据)
        /// </summary>
        public string Description1Backup
        {
            get { return _Description1Backup; }
            set { SetProperty(ref _Description1Backup, value); }
        }
        /// <summary>
        /// 推广描述2
        /// </summary>
        public string Description2
        {
            get { return _Description2; }
            set { SetProperty(ref _Description2, value); }
        }
        /// <summary>
        /// 远程推广描述2备份(从远程获取的数据)
        /// </summary>
        public string Description2Backup
        {
            get { return _Description2Backup; }
            set { SetProperty(ref _Description2Backup, value); }
        }
        /// <summary>
        /// 推广创意着陆页
        /// </summary>
        public string TargetUrl
        {
            get { return _TargetUrl; }
            set { SetProperty(ref _TargetUrl, value); }
        }
        /// <summary>
        /// 着陆页备份(从远程获取的数据)
        /// </summary>
        public string TargetUrlBackup
        {
            get { return _TargetUrlBackup; }
            set { SetProperty(ref _TargetUrlBackup, value); }
        }
        /// <summary>
        /// 创意展示网址
        /// </summary>
        public string DisplayUrl
        {
            get { return _DisplayUrl; }
            set { SetProperty(ref _DisplayUrl, value); }
        }
        /// <summary>
        /// 创意展示网址备份(从远程获取的数据)
        /// </summary>
        public string DisplayUrlBackup
        {
            get { return _DisplayUrlBackup; }
            set { SetProperty(ref _DisplayUrlBackup, value); }
        }
        /// <summary>
        /// 移动着陆页
        /// </summary>
        public string MTargetUrl
        {
            get { return _MTargetUrl; }
            set { SetProperty(ref _MTargetUrl, value); }
        }
        /// <summary>
        /// 移动着陆页备份(从远程获取的数据)
        /// </summary>
        public string MTargetUrlBackup
        {
            get { return _MTargetUrlBackup; }
            set { SetProperty(ref _MTargetUrlBackup, value); }
        }
        /// <summary>
        /// 移动创意展示网址
        /// </summary>
        public string MDisplayUrl
        {
            get { return _MDisplayUrl; }
            set { SetProperty(ref _MDisplayUrl, value); }
        }
        /// <summary>
        /// 移动创意展示网址备份(从远程获取的数据)
        /// </summary>
        public string MDisplayUrlBackup
        {
            get { return _MDisplayUrlBackup; }
            set { SetProperty(ref _MDisplayUrlBackup, value); }
        }
        /// <summary>
        /// 移动推广创意DeepLink地址
        /// </summary>
        public string DeepLinkUrl
        {
            get { return _DeepLinkUrl; }
            set { SetProperty(ref _DeepLinkUrl, value); }
        }
        /// <summary>
        /// 移动推广创意DeepLink地址备份
        /// </summary>
        public string DeepLinkUrlBackup
        {
            get { return _DeepLinkUrlBackup; }
            set { SetProperty(ref _DeepLinkUrlBackup, value); }
        }
        /// <summary>
        /// 百度同一个解决方案, 创意的个数
        /// </summary>
        public int? Repeat
        {
            get { return _Repeat; }
            set { SetProperty(ref _Repeat, value); }
        }
        /// <summary>
        /// 备份, 百度同一个解决方案的创意个数
        /// </summary>
        public int? RepeatBackup
        {
            get { return _RepeatBackup; }
            set { SetProperty(ref _RepeatBackup, value); }
        }
        /// <summary>
        /// 推广创意状态
        /// </summary>
        public EnableState? Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }

        /// <summary>
        /// The setter assigns the field directly instead of calling SetProperty, so changes to this
        /// value raise no PropertyChanged notification.
        /// </summary>
        public string DisplayStatusStr
        {
            get
            {
                return _DisplayStatusStr;
            }

            set
            {
                _DisplayStatusStr = value;
            }
        }

        /// <summary>
        /// 推广创意状态(备份 从远程获取)
        /// </summary>
        public EnableState? StatusBackup
        {
            get { return _StatusBackup; }
            set { SetProperty(ref _StatusBackup, value); }
        }
        /// <summary>
        ///创意的审核状态
        /// </summary>
        public IdeaDisplayStatus? DisplayStatus
        {
            get { return _DisplayStatus; }
            set { SetProperty(ref _DisplayStatus, value); }
        }
        /// <summary>
        /// 移动端审核状态
        /// </summary>
        public IdeaMobileDisplayStatus? MDisplayStatus
        {
            get { return _MDisplayStatus; }
            set { SetProperty(ref _MDisplayStatus, value); }
        }
        /// <summary>
        /// 创意的本地状态
        /// </summary>
        public LocalOperateState? LocalStatus
        {
            get { return _LocalStatus; }
            set { SetProperty(ref _LocalStatus, value); }
        }
        /// <summary>
        /// PC驳回理由
        /// </summary>
        public string RejectCause
        {
            get { return _RejectCause; }
            set { SetProperty(ref _RejectCause, value); }
        }
        /// <summary>
        /// 移动驳回理由
        /// </summary>
        public string MRejectCause
        {
            get { return _MRejectCause; }
            set { SetProperty(ref _MRejectCause, value); }
        }
        public bool? IsError
        {
            get { return _IsError; }
            set { SetProperty(ref _IsError, value); }
        }
        /// <summary>
        /// 推广创意问题描述(一般为驳回原因)
        /// </summary>
        public string Errors
        {
            get { return _Errors; }
            set { SetProperty(ref _Errors, value); }
        }
        /// <summary>
        /// 推广创意花费
        /// </summary>
        public decimal TotalCost
        {
            get { return _TotalCost; }
            set { SetProperty(ref _TotalCost, value); }
        }
        /// <summary>
        /// 推广创意展现
        /// </summary>
        public int Views
        {
            get { return _Views; }
            set { SetProperty(ref _Views, value); }
        }
        /// <summary>
        /// 推广创意点击量
        /// </summary>
        public int Clicks
        {
            get { return _Clicks; }
            set { SetProperty(ref _Clicks, value); }
        }
        /// <summary>
        /// 推广创意点击率
        /// </summary>
        public decimal Ctr
        {
            get { return _Ctr; }
            set { SetProperty(ref _Ctr, value); }
        }
        /// <summary>
        /// 推广创意平均点击成本
        /// </summary>
        public decimal CPC
        {
            get { return _CPC; }
            set { SetProperty(ref _CPC, value); }
        }
        /// <summary>
        /// 投放平台
        /// </summary>
        public ReleaseDeviceType Device
        {
            get { return _Device; }
            set { SetProperty(ref _Device, value); }
        }
        /// <summary>
        /// 图片个数显示字符串
        /// </summary>
        public PictrueAmountDisplay PictureAmount
        {
            get
            {
                // With no picture list attached, the null-conditional operators pass null for both
                // counts. Pictures marked Delete are excluded. The first argument counts Mobile
                // pictures and the second counts PC pictures.
                return new PictrueAmountDisplay(AdPictureGroupBindModel?.Where(b => b.Type == PicType.Mobile && b.Status != PicState.Delete).Count(),
                    AdPictureGroupBindModel?.Where(b => b.Type == PicType.PC && b.Status != PicState.Delete).Count());
            }
        }

        /// <summary>
        /// 图片审核字符串显示
        /// </summary>
        public string PictureAuditStatus
        {
            get
            {

                // The short-circuit order matters: the null test must come first, or the Count
                // calls would throw. A list whose pictures are all deleted is treated like an
                // empty one.
                if (AdPictureGroupBindModel == null || AdPictureGroupBindModel.Count() == 0 ||
                    AdPictureGroupBindModel.Count(b => b.Status == PicState.Delete) == AdPictureGroupBindModel.Count())
                    return "--";
                // Only non-deleted pictures are counted. Both ReadyAudit and ModifyWaitToAudit
                // count as pending review. Pictures in Effective or any other status add to none
                // of the three counts.
                var auditCount = AdPictureGroupBindModel.Count(b => b.Status != PicState.Delete && (b.AuditStatus == PicAuditStatus.ReadyAudit || b.AuditStatus == PicAuditStatus.ModifyWaitToAudit));
                var rejectCount = AdPictureGroupBindModel.Count(b => b.Status != PicState.Delete && b.AuditStatus == PicAuditStatus.AuditReject);
                var uploadCount = AdPictureGroupBindModel.Count(b => b.Status != PicState.Delete && b.AuditStatus == PicAuditStatus.WaitToUplaod);
                //所有图片都有效的情况
                if (auditCount == 0 && rejectCount == 0 && uploadCount == 0)
                {
                    return "有效";
                }
                // For example, 2 pending and 1 rejected picture with none awaiting upload produce
                // "2张单图待审核,1张单图审核拒绝". A zero count adds no segment, so the list is never empty
                // here.
                var sb = new List<string>();
                if (auditCount != 0)
                {
                    sb.Add($"{auditCount}张单图待审核");
                }
                if (rejectCount != 0)
                {
                    sb.Add($"{rejectCount}张单图审核拒绝");
                }
                if (uploadCount != 0)
                {
                    sb.Add($"{uploadCount}张单图待上传");
                }
                return string.Join(",", sb);
            }
        }

        /// <summary>
        /// Adding or removing items in this List raises nothing by itself. Code that changes its
        /// contents must call RaisePictureBindingChanged for PictureAmount and PictureAuditStatus
        /// to refresh.
        /// </summary>
        private AdPictureGroupBindDataSourceModel adPictureGroupBindModel;

        /// <summary>
        /// 创意绑定的图片组
        /// </summary>
        public AdPictureGroupBindDataSourceModel AdPictureGroupBindModel
        {
            get { return adPictureGroupBindModel; }
            set
            {
                // Detaching from the previous list stops its later events from refreshing this
                // creative and stops that list from holding a reference to it through the handler.
                if (adPictureGroupBindModel != null)
                {
                    adPictureGroupBindModel.PictureBindingChanged -= OnPictureBindingChanged;
                }
                adPictureGroupBindModel = value;
                if (adPictureGroupBindModel != null)
                {
                    adPictureGroupBindModel.PictureBindingChanged += OnPictureBindingChanged;
                }
                // The two computed properties are refreshed even when the new value is null, so
                // the display switches to "--" and null counts at once. The setter raises no
                // notification for AdPictureGroupBindModel itself.
                OnPictureBindingChanged(null, null);
            }
        }

        /// <summary>
        /// 创意绑定的图片变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPictureBindingChanged(object sender, EventArgs e)
        {
            // Both computed properties are rebuilt from the list on each get, so raising their
            // names is enough for bound views to re-read them.
            RaisePropertyChanged(nameof(PictureAmount));
            RaisePropertyChanged(nameof(PictureAuditStatus));
        }

        /// <summary>
        /// 创意属性
        /// </summary>
        public IdeaPreferenceType? Attribute
        {
            get { return _Attribute; }
            set { SetProperty(ref _Attribute, value); }
        }

        /// <summary>
        /// 创意属性(备份 从远程获取)
        /// </summary>
        public IdeaPreferenceType? AttributeBackup
        {
            get { return _AttributeBackup; }
            set { SetProperty(ref _AttributeBackup, value); }
        }

        /// <summary>
        /// 本地更新时间
        /// </summary>
        public DateTime LocalUpdateTime
        {
            get { return _LocalUpdateTime; }
            set { SetProperty(ref _LocalUpdateTime, value); }
        }
        #endregion
        public AdIdeaModel()
        { }
        /// <summary>
        /// With true, the eight editable text fields become empty strings while their backups stay
        /// null. A later UpdateLocalOperateState on a Default or Modify creative then sees ""
        /// versus null as a difference and sets Modify.
        /// </summary>
        public AdIdeaModel(bool isSetFildsToEmpty)
        {
            if (isSetFildsToEmpty)
            {
                Caption = string.Empty;
                Description1 = string.Empty;
                Description2 = string.Empty;
                TargetUrl = string.Empty;
                DisplayUrl = string.Empty;
                MTargetUrl = string.Empty;
                MDisplayUrl = string.Empty;
                DeepLinkUrl = string.Empty;
            }
        }
        /// <summary>
        /// 更新创意状态(根据创意Id判断)
        /// </summary>
        public void UpdateLocalOperateState()
        {
            // Only Default and Modify are re-evaluated. A null LocalStatus, New, and any other
            // state are left untouched, so a copied creative stays New.
            if (LocalStatus == LocalOperateState.Default || LocalStatus == LocalOperateState.Modify)
            {
                // All ten pairs must be equal for Default, and one differing pair gives Modify.
                // Strings compare by value, but null and empty string count as different. Repeat
                // is not compared, so a change to Repeat alone does not change the state.
                if (Caption == CaptionBackup &&
                Description1 == Description1Backup &&
                Description2 == Description2Backup &&
                DisplayUrl == DisplayUrlBackup &&
                MDisplayUrl == MDisplayUrlBackup &&
                MTargetUrl == MTargetUrlBackup &&
                Attribute == AttributeBackup &&
                Status == StatusBackup &&
                TargetUrl == TargetUrlBackup &&
                DeepLinkUrl == DeepLinkUrlBackup)
                {
                    LocalStatus = LocalOperateState.Default;
                }
                else
                {
                    LocalStatus = LocalOperateState.Modify;
                }
            }
        }
        /// <summary>
        /// 更新创意状态(根据创意Id判断)
        /// </summary>
        public static void UpdateLocalOperateState(AdAdvert advert)
        {
            if (advert != null)
            {
                // This version works on the entity's integer codes. Only 0 and 2 are re-evaluated:
                // 0 is set when all ten pairs match and 2 otherwise. A null advert is ignored.
                if (advert.LocalStatus == 0 || advert.LocalStatus == 2)
                {
                    if (advert.Caption == advert.CaptionBackup &&
                    advert.Description1 == advert.Description1Backup &&
                    advert.Description2 == advert.Description2Backup &&
                    advert.DisplayUrl == advert.DisplayUrlBackup &&
                    advert.MDisplayUrl == advert.MDisplayUrlBackup &&
                    advert.MTargetUrl == advert.MTargetUrlBackup &&
                    advert.Attribute == advert.AttributeBackup &&
                    advert.Status == advert.StatusBackup &&
                    advert.TargetUrl == advert.TargetUrlBackup &&
                    advert.DeepLinkUrl == advert.DeepLinkUrlBackup)
                    {
                        advert.LocalStatus = 0;
                    }
                    else
                    {
                        advert.LocalStatus = 2;
                    }
                }
            }
        }
        #region 对象扩展方法
        /// <summary>
        /// 接口模型转换成实体类
        /// </summary>
        /// <returns></returns>
        public AdAdvert ToEntity()
        {
            // The state is recomputed first, so the LocalStatus written to the entity matches the
            // edits made since the last check.
            UpdateLocalOperateState();
            // Enum values are stored as nullable ints, and a null enum becomes a null int.
            return new AdAdvert()
            {
                AdAdvertID = AdAdvertID,
                AdGroupID = AdGroupID,
                AdGroupLocalID = AdGroupLocalID,
                AdPlanID = AdPlanID,
                AdPlanLocalID = AdPlanLocalID,
                AdUserID = AdUserID,
                Caption = Caption,
                CaptionBackup = CaptionBackup,
                Description1 = Description1,
                Description1Backup = Description1Backup,
                Description2 = Description2,
                Description2Backup = Description2Backup,
                DisplayUrl = DisplayUrl,
                DisplayUrlBackup = DisplayUrlBackup,
                Errors = Errors,
                ID = ID,
                IsError = IsError,
                LocalStatus = (int?)LocalStatus,
                LocalUpdateTime = LocalUpdateTime,
                MDisplayUrl = MDisplayUrl,
                MDisplayUrlBackup = MDisplayUrlBackup,
                MTargetUrl = MTargetUrl,
                MTargetUrlBackup = MTargetUrlBackup,
                DeepLinkUrl = DeepLinkUrl,
                DeepLinkUrlBackup = DeepLinkUrlBackup,
                Status = (int?)Status,
                StatusBackup = (int?)StatusBackup,
                TargetUrl = TargetUrl,
                TargetUrlBackup = TargetUrlBackup,
                DisplayStatus = (int?)DisplayStatus,
                MDisplayStatus = (int?)MDisplayStatus,
                Attribute = (int?)Attribute,
                AttributeBackup = (int?)AttributeBackup,
                Repeat = Repeat,
                RepeatBackup = RepeatBackup
            };
        }
        /// <summary>
        /// 实体类转换接口模型
        /// </summary>
        /// <param name="advert"></param>
        public AdIdeaModel(AdAdvert advert)
        {
            // A null entity yields a model with all default values instead of throwing.
            if (advert != null)
            {
                this.AdAdvertID = advert.AdAdvertID;
                this.AdGroupID = advert.AdGroupID;
                this.AdGroupLocalID = advert.AdGroupLocalID;
                this.AdPlanID = advert.AdPlanID;
                this.AdPlanLocalID = advert.AdPlanLocalID;
                this.AdUserID = advert.AdUserID;
                this.Caption = advert.Caption;
                this.CaptionBackup = advert.CaptionBackup;
                this.Description1 = advert.Description1;
                this.Description1Backup = advert.Description1Backup;
                this.Description2 = advert.Description2;
                this.Description2Backup = advert.Description2Backup;
                this.DisplayUrl = advert.DisplayUrl;
                this.DisplayUrlBackup = advert.DisplayUrlBackup;
                this.Errors = advert.Errors;
                this.ID = advert.ID;
                this.IsError = advert.IsError;
                // LocalStatus, DisplayStatus, MDisplayStatus and the attributes are cast straight
                // from their stored ints, with no check that the number matches a defined enum
                // member.
                this.LocalStatus = (LocalOperateState?)advert.LocalStatus;
                this.LocalUpdateTime = advert.LocalUpdateTime;
                this.MDisplayUrl = advert.MDisplayUrl;
                this.MDisplayUrlBackup = advert.MDisplayUrlBackup;
                this.MTargetUrl = advert.MTargetUrl;
                this.MTargetUrlBackup = advert.MTargetUrlBackup;
                this.DeepLinkUrl = advert.DeepLinkUrl;
                this.DeepLinkUrlBackup = advert.DeepLinkUrlBackup;
                // Status and StatusBackup are normalised: a stored 1 maps to 1, and any other
                // value, including null, maps to 0. After loading, both are therefore never null.
                this.Status = (EnableState?)(advert.Status == 1 ? 1 : 0);
                this.StatusBackup = (EnableState?)(advert.StatusBackup == 1 ? 1 : 0);
                this.TargetUrl = advert.TargetUrl;
                this.DisplayStatus = (IdeaDisplayStatus?)advert.DisplayStatus;
                this.MDisplayStatus = (IdeaMobileDisplayStatus?)advert.MDisplayStatus;
                this.TargetUrlBackup = advert.TargetUrlBackup;
                this.Attribute = (IdeaPreferenceType?)advert.Attribute;
                this.AttributeBackup = (IdeaPreferenceType?)advert.AttributeBackup;
                this.Repeat = advert.Repeat;
                this.RepeatBackup = advert.RepeatBackup;
            }
        }
        /// <summary>
        /// 复制推广创意
        /// </summary>
        public AdIdeaModel Copy()
        {
            // The copy is a new local creative. Its LocalStatus is New, and the local ID and
            // remote AdAdvertID keep their default of 0. DeepLinkUrl, the backups other than
            // RepeatBackup, the error fields and the picture list are not carried over.
            return new AdIdeaModel()
            {
                AdUserID = AdUserID,
                AdPlanID = AdPlanID,
                AdPlanLocalID = AdPlanLocalID,
                AdGroupID = AdGroupID,
                AdGroupLocalID = AdGroupLocalID,
                PlanTitle = PlanTitle,
                GroupTitle = GroupTitle,
                Caption = Caption,
                Description1 = Description1,
                Description2 = Description2,
                TargetUrl = TargetUrl,
                DisplayUrl = DisplayUrl,
                MTargetUrl = MTargetUrl,
                MDisplayUrl = MDisplayUrl,
                Device = Device,
                Status = Status,
                Attribute = Attribute,
                LocalStatus = LocalOperateState.New,
                Repeat = Repeat,
                RepeatBackup = RepeatBackup
            };
        }
        /// <summary>
        /// 还原数据
        /// </summary>
        public void RestoreToOriginal()
        {
            // Every pair compared by UpdateLocalOperateState is made equal here, so a later state
            // check keeps the creative at Default. Each assignment goes through SetProperty and
            // notifies bound views.
            Caption = CaptionBackup;
            Description1 = Description1Backup;
            Description2 = Description2Backup;
            TargetUrl = TargetUrlBackup;
            DisplayUrl = DisplayUrlBackup;
            MTargetUrl = MTargetUrlBackup;
            MDisplayUrl = MDisplayUrlBackup;
            DeepLinkUrl = DeepLinkUrlBackup;
            Status = StatusBackup;
            // Error text and the error flag are cleared because the restored content is the remote
            // version.
            Errors = string.Empty;
            IsError = false;
            Attribute = AttributeBackup;
            Repeat = RepeatBackup;
            // This is set last, after all fields are restored, so the final state is Default
            // regardless of the earlier assignments.
            LocalStatus = LocalOperateState.Default;
        }
        /// <summary>
        /// 实体类还原数据
        /// </summary>
        /// <param name="entity"></param>
        public static void RestoreToOriginal(AdAdvert entity)
        {
            // This mirrors the instance RestoreToOriginal on the persisted entity, writing 0 as
            // the local state code. A null entity is ignored.
            if (entity != null)
            {
                entity.Caption = entity.CaptionBackup;
                entity.Description1 = entity.Description1Backup;
                entity.Description2 = entity.Description2Backup;
                entity.TargetUrl = entity.TargetUrlBackup;
                entity.DisplayUrl = entity.DisplayUrlBackup;
                entity.MTargetUrl = entity.MTargetUrlBackup;
                entity.MDisplayUrl = entity.MDisplayUrlBackup;
                entity.DeepLinkUrl = entity.DeepLinkUrlBackup;
                entity.Status = entity.StatusBackup;
                entity.Errors = string.Empty;
                entity.IsError = false;
                entity.Attribute = entity.AttributeBackup;
                entity.Repeat = entity.RepeatBackup;
                entity.LocalStatus = 0;
            }
        }
        /// <summary>
        /// 获取创意修改检测码(主要用于判断修改前是否与修改后一样)
        /// </summary>
        /// <param name="advert"></param>
        /// <returns></returns>

        public static int GetRepeatCode(AdAdvert advert)
        {
            // A null advert gives 0, which a real advert's hash could also produce.
            if (advert == null) return 0;
            // Status, Attribute and Repeat are not part of the code, so changes to them alone
            // leave it unchanged.
            var hash = new StringBuilder();
            hash.Append(advert.Caption);
            // The separators keep field boundaries distinct. For example, Caption "ab" with
            // Description1 "c" gives "ab#D1#c", while "a" with "bc" gives "a#D1#bc". A null field
            // appends nothing, so null and empty text give the same code.
            hash.Append("#D1#");
            hash.Append(advert.Description1);
            hash.Append("#D2#");
            hash.Append(advert.Description2);
            hash.Append("#T#");
            hash.Append(advert.TargetUrl);
            hash.Append("#D#");
            hash.Append(advert.DisplayUrl);
            hash.Append("#MT#");
            hash.Append(advert.MTargetUrl);
            hash.Append("#MD#");
            hash.Append(advert.MDisplayUrl);
            hash.Append("#MLU#");
            hash.Append(advert.DeepLinkUrl);
            // Equal strings always give equal codes, but different strings can collide. The string
            // hash is not guaranteed to be the same across processes on every .NET runtime, so the
            // code is reliable only for comparisons within one run.
            return hash.ToString().GetHashCode();
        }
        #endregion
    }
}
