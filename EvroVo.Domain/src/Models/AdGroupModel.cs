/*
 * Holds one ad group as a bindable model: its parent plan's local and cloud numbers and settings,
 * its own editable settings, review and display state, local sync state and performance figures.
 * Most editable settings are paired with a Backup property, which callers fill. Every setter goes
 * through Prism's SetProperty, and the word-package and industry-tag setters also raise notices
 * for their derived display properties. SetAdPlanInfo copies plan fields in. UpdateLocalStatus
 * compares current values with their backups to mark the record Modify or Default. ToEntity maps
 * the model to an AdGroup entity, and Clone gives a shallow copy.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Mvvm;
using System;
using Unity;
using EvroVo.Common.Extensions;
using System.ComponentModel.DataAnnotations;

namespace EvroVo.Domain.Models
{
    public class AdGroupModel : BindableBase, ICloneable, IMaterialModel
    {
        /// <summary>
        /// 本地编号
        /// </summary>
        private long _ID;

        /// <summary>
        /// 本地推广计划编号，广告组是推广计划的子节点，这里记录推广计划的本地编号
        /// </summary>
        private long _AdPlanLocalID;

        /// <summary>
        /// 推广计划编号，广告组是推广计划的子节点，这里记录推广计划的云端编号
        /// </summary>
        private long _AdPlanID;

        /// <summary>
        /// 推广计划标
        /// </summary>
        private string _AdPlanTitle;

        /// <summary>
        /// 推广计划状态
        /// </summary>
        private EnableState? _AdPlanStatus;

        /// <summary>
        /// 推广计划状态备份
        /// </summary>
        private EnableState? _AdPlanStatusBackup;

        /// <summary>
        /// 推广计划设备
        /// </summary>
        private ReleaseDeviceType? _AdPlanDevice;

        /// <summary>
        /// 推广计划日限额
        /// </summary>
        private decimal? _AdPlanExpAmt;

        /// <summary>
        /// 推广计划类型
        /// </summary>
        private PlanType? _AdPlanType;

        /// <summary>
        /// 广告组编号
        /// </summary>
        private long _AdGroupID;

        /// <summary>
        /// 用户编号
        /// </summary>
        private long _AdUserID;

        /// <summary>
        /// 标题
        /// </summary>
        private string _Title;

        /// <summary>
        /// 标题备份
        /// </summary>
        private string _TitleBackup;

        /// <summary>
        /// 出价
        /// </summary>
        private decimal? _Price;

        /// <summary>
        /// 出价备份
        /// </summary>
        private decimal? _PriceBackup;

        /// <summary>
        /// 否定词包
        /// </summary>
        private string _Negativewords;

        /// <summary>
        /// 否定词包备份
        /// </summary>
        private string _NegativewordsBackup;

        /// <summary>
        /// 否定词，展示使用，格式为 XX+XX
        /// </summary>
        private string _NegativewordsDisplay;

        /// <summary>
        /// 精确否定词包
        /// </summary>
        private string _ExactNegativewords;

        /// <summary>
        /// 精确否定词包备份
        /// </summary>
        private string _ExactNegativewordsBackup;

        /// <summary>
        /// 图片
        /// </summary>
        private string _Picture;

        /// <summary>
        /// 图片备份
        /// </summary>
        private string _PictureBackup;

        /// <summary>
        /// 创意审核
        /// </summary>
        private PictureStatus? _PictureStatus;

        /// <summary>
        /// 图片数量
        /// </summary>
        private int? _PicAmount;

        /// <summary>
        /// 图片数量备份
        /// </summary>
        private int? _PicAmountBackup;

        /// <summary>
        /// 图片审核状态
        /// </summary>
        private int? _PicStatusCode;

        /// <summary>
        /// 图片审核状态备份
        /// </summary>
        private int? _PicStatusCodeBackup;

        /// <summary>
        /// 广告组展示状态
        /// </summary>
        private AdGroupDisplayStatus? _DisplayStatus;

        /// <summary>
        /// 广告组展示状态字符串，可接受服务端返回的值并解析到状态
        /// </summary>
        private string _DisplayStatusStr;

        /// <summary>
        /// 广告组状态
        /// </summary>
        private EnableState? _Status;

        /// <summary>
        /// 广告组状态备份
        /// </summary>
        private EnableState? _StatusBackup;

        /// <summary>
        /// 本地操作状态
        /// </summary>
        private LocalOperateState? _LocalStatus;

        /// <summary>
        /// 本地存储最后更新时间
        /// </summary>
        private DateTime _LocalUpdateTime;

        /// <summary>
        /// 行业标签 [{"industryTag":3011101,"industryTagName":"休闲零食"},{"industryTag":3011201,"industryTagName":"调味品"}]
        /// </summary>
        private string _IndustryTags;

        /// <summary>
        /// 行业标签 只表示名称 休闲零食, 调味品
        /// </summary>
        private string _IndustryTagsDisplay;

        /// <summary>
        /// 行业标签备份
        /// </summary>
        private string _IndustryTagsBackup;

        /// <summary>
        /// 本地编号
        /// </summary>
        public long ID
        {
            get { return _ID; }
            // SetProperty from Prism's BindableBase assigns and raises PropertyChanged only when
            // the new value differs, so setting the same ID again notifies nobody; the same holds
            // for every plain setter below.
            set { SetProperty(ref _ID, value); }
        }

        /// <summary>
        /// 本地推广计划编号，广告组是推广计划的子节点，这里记录推广计划的本地编号
        /// </summary>
        public long AdPlanLocalID
        {
            get { return _AdPlanLocalID; }
            set { SetProperty(ref _AdPlanLocalID, value); }
        }

        /// <summary>
        /// 推广计划编号，广告组是推广计划的子节点，这里记录推广计划的云端编号
        /// </summary>
        public long AdPlanID
        {
            get { return _AdPlanID; }
            set { SetProperty(ref _AdPlanID, value); }
        }

        /// <summary>
        /// 推广计划标题
        /// </summary>
        public string AdPlanTitle
        {
            get { return _AdPlanTitle; }
            set { SetProperty(ref _AdPlanTitle, value); }
        }

        /// <summary>
        /// 推广计划状态
        /// </summary>
        public EnableState? AdPlanStatus
        {
            get { return _AdPlanStatus; }
            set { SetProperty(ref _AdPlanStatus, value); }
        }

        /// <summary>
        /// 推广计划状态备份
        /// </summary>
        public EnableState? AdPlanStatusBackup
        {
            get { return _AdPlanStatusBackup; }
            set { SetProperty(ref _AdPlanStatusBackup, value); }
        }

        /// <summary>
        /// 推广计划设备
        /// </summary>
        public ReleaseDeviceType? AdPlanDevice
        {
            get { return _AdPlanDevice; }
            set { SetProperty(ref _AdPlanDevice, value); }
        }

        /// <summary>
        /// 推广计划日限额
        /// </summary>
        public decimal? AdPlanExpAmt
        {
            get { return _AdPlanExpAmt; }
            set { SetProperty(ref _AdPlanExpAmt, value); }
        }

        /// <summary>
        /// 推广计划类型
        /// </summary>
        public PlanType? AdPlanType
        {
            get { return _AdPlanType; }
            set { SetProperty(ref _AdPlanType, value); }
        }

        /// <summary>
        /// 广告组编号
        /// </summary>
        public long AdGroupID
        {
            get { return _AdGroupID; }
            set { SetProperty(ref _AdGroupID, value); }
        }

        /// <summary>
        /// 用户编号
        /// </summary>
        public long AdUserID
        {
            get { return _AdUserID; }
            set { SetProperty(ref _AdUserID, value); }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        /// <summary>
        /// 标题备份
        /// </summary>
        public string TitleBackup
        {
            // No code in this class writes this property; UpdateLocalStatus compares Title against
            // it to decide whether the group changed.
            get { return _TitleBackup; }
            set { SetProperty(ref _TitleBackup, value); }
        }

        /// <summary>
        /// 出价
        /// </summary>
        public decimal? Price
        {
            get { return _Price; }
            set { SetProperty(ref _Price, value); }
        }

        /// <summary>
        /// 出价备份
        /// </summary>
        public decimal? PriceBackup
        {
            // Price and PriceBackup are compared with == in UpdateLocalStatus, where two nulls
            // count as equal and null against a number counts as a change.
            get { return _PriceBackup; }
            set { SetProperty(ref _PriceBackup, value); }
        }

        /// <summary>
        /// 否定词包
        /// </summary>
        public string Negativewords
        {
            get { return _Negativewords; }
            set
            {
                SetProperty(ref _Negativewords, value);
                // NegativewordsDisplay is computed in its getter from both word lists, so raising
                // its name makes bindings re-read the count after this list changes.
                RaisePropertyChanged("NegativewordsDisplay");
            }
        }

        /// <summary>
        /// 否定词包备份
        /// </summary>
        public string NegativewordsBackup
        {
            get { return _NegativewordsBackup; }
            set { SetProperty(ref _NegativewordsBackup, value); }
        }

        /// <summary>
        /// 否定词 NegativewordsDisplay
        /// </summary>
        public string NegativewordsDisplay
        {
            get
            {
                // Either list being non-blank is enough to show counts; only when both are null,
                // empty or whitespace does the text become 未设置.
                if (!string.IsNullOrWhiteSpace(this.Negativewords) || !string.IsNullOrWhiteSpace(this.ExactNegativewords))
                {
                    // When one list is null and the other is not, the ?. leaves this array null,
                    // and it is counted as 0 below.
                    var nws = this.Negativewords?.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    var ens = this.ExactNegativewords?.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                    // Counts the non-empty ';'-separated entries in each list, e.g. "a;b;;c" with
                    // a null exact list gives "3+0". The field is written directly, so computing
                    // the text raises no notice; the field only caches the last result.
                    _NegativewordsDisplay = string.Format("{0}+{1}",
                        nws != null ? nws.Length : 0,
                        ens != null ? ens.Length : 0);
                }
                else
                {
                    _NegativewordsDisplay = "未设置";
                }
                return _NegativewordsDisplay;
            }
            set
            {
                // A value set here lasts only until the getter runs again, since the getter always
                // recomputes from the two word lists.
                SetProperty(ref _NegativewordsDisplay, value);
            }
        }

        /// <summary>
        /// 精确否定词包
        /// </summary>
        public string ExactNegativewords
        {
            get { return _ExactNegativewords; }
            set
            {
                SetProperty(ref _ExactNegativewords, value);
                // Same as for Negativewords: the count shown in NegativewordsDisplay depends on
                // this list too.
                RaisePropertyChanged("NegativewordsDisplay");
            }
        }

        /// <summary>
        /// 精确否定词包备份
        /// </summary>
        public string ExactNegativewordsBackup
        {
            get { return _ExactNegativewordsBackup; }
            set { SetProperty(ref _ExactNegativewordsBackup, value); }
        }

        /// <summary>
        /// 图片
        /// </summary>
        public string Picture
        {
            get { return _Picture; }
            set { SetProperty(ref _Picture, value); }
        }

        /// <summary>
        /// 图片备份
        /// </summary>
        public string PictureBackup
        {
            get { return _PictureBackup; }
            set { SetProperty(ref _PictureBackup, value); }
        }

        /// <summary>
        /// 创意审核
        /// </summary>
        public PictureStatus? PictureStatus
        {
            get { return _PictureStatus; }
            set { SetProperty(ref _PictureStatus, value); }
        }

        /// <summary>
        /// 图片数量
        /// </summary>
        public int? PicAmount
        {
            get { return _PicAmount; }
            set { SetProperty(ref _PicAmount, value); }
        }

        /// <summary>
        /// 图片数量备份
        /// </summary>
        public int? PicAmountBackup
        {
            get { return _PicAmountBackup; }
            set { SetProperty(ref _PicAmountBackup, value); }
        }

        /// <summary>
        /// 图片审核状态
        /// </summary>
        public int? PicStatusCode
        {
            get { return _PicStatusCode; }
            set { SetProperty(ref _PicStatusCode, value); }
        }

        /// <summary>
        /// 图片审核状态备份
        /// </summary>
        public int? PicStatusCodeBackup
        {
            get { return _PicStatusCodeBackup; }
            set { SetProperty(ref _PicStatusCodeBackup, value); }
        }

        /// <summary>
        /// 广告组状态
        /// </summary>
        public AdGroupDisplayStatus? DisplayStatus
        {
            get { return _DisplayStatus; }
            set { SetProperty(ref _DisplayStatus, value); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public string DisplayStatusStr
        {
            // DisplayStatusStr and DisplayStatus are separate fields; setting one does not change
            // the other.
            get { return _DisplayStatusStr; }
            set { SetProperty(ref _DisplayStatusStr, value); }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public EnableState? Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }

        /// <summary>
        /// 状态备份
        /// </summary>
        public EnableState? StatusBackup
        {
            get { return _StatusBackup; }
            set { SetProperty(ref _StatusBackup, value); }
        }

        /// <summary>
        /// 本地操作状态
        /// </summary>
        public LocalOperateState? LocalStatus
        {
            get { return _LocalStatus; }
            set { SetProperty(ref _LocalStatus, value); }
        }

        /// <summary>
        /// 是否错误数据
        /// </summary>
        private bool? _IsError;

        /// <summary>
        /// 是否错误数据
        /// </summary>
        public bool? IsError
        {
            get { return _IsError; }
            set { SetProperty(ref _IsError, value); }
        }

        /// <summary>
        /// 错误原因
        /// </summary>
        private string _Errors;

        /// <summary>
        /// 错误原因
        /// </summary>
        public string Errors
        {
            get { return _Errors; }
            set { SetProperty(ref _Errors, value); }
        }
   

        /// <summary>
        /// 花费
        /// </summary>
        private decimal _TotalCost;

        /// <summary>
        /// 花费
        /// </summary>
        public decimal TotalCost
        {
            get { return _TotalCost; }
            set { SetProperty(ref _TotalCost, value); }
        }

        /// <summary>
        /// 展现
        /// </summary>
        private int _Views;

        /// <summary>
        /// 展现
        /// </summary>
        public int Views
        {
            get { return _Views; }
            set { SetProperty(ref _Views, value); }
        }

        /// <summary>
        /// 点击
        /// </summary>
        private int _Clicks;

        /// <summary>
        /// 点击
        /// </summary>
        public int Clicks
        {
            get { return _Clicks; }
            set { SetProperty(ref _Clicks, value); }
        }

        /// <summary>
        /// 点击率
        /// </summary>
        private decimal _Ctr;

        /// <summary>
        /// 点击率
        /// </summary>
        public decimal Ctr
        {
            // Ctr and CPC are stored as given; nothing here derives them from Clicks, Views or
            // TotalCost.
            get { return _Ctr; }
            set { SetProperty(ref _Ctr, value); }
        }

        /// <summary>
        /// 平均点击价格
        /// </summary>
        private decimal _CPC;

        /// <summary>
        /// 平均点击价格
        /// </summary>
        public decimal CPC
        {
            get { return _CPC; }
            set { SetProperty(ref _CPC, value); }
        }

        /// <summary>
        /// 本地存储最后更新时间
        /// </summary>
        public DateTime LocalUpdateTime
        {
            get { return _LocalUpdateTime; }
            set { SetProperty(ref _LocalUpdateTime, value); }
        }

        /// <summary>
        /// 行业标签
        /// </summary>
        public string IndustryTags
        {
            get { return _IndustryTags; }
            set
            {
                SetProperty(ref _IndustryTags, value);
                // IndustryTagsDisplay is derived from this JSON text in its getter, so bindings
                // must be told to re-read it.
                RaisePropertyChanged("IndustryTagsDisplay");
            }
        }

        /// <summary>
        /// 行业标签
        /// </summary>
        public string IndustryTagsDisplay
        {
            get
            {
                // Only a non-empty string is parsed; whitespace-only text reaches JObject.Parse
                // and ends in the catch below.
                if (!string.IsNullOrEmpty(this.IndustryTags))
                {
                    try
                    {
                        // The text must be a single JSON object; any other JSON shape or malformed
                        // text makes JObject.Parse throw.
                        var industryTagObj = JObject.Parse(this.IndustryTags);
                        // Reads the object's "industryTagsTitle" member, e.g.
                        // {"industryTagsTitle":"A, B"} shows "A, B"; a missing member gives 未设置.
                        _IndustryTagsDisplay = industryTagObj["industryTagsTitle"]?.ToString() ?? "未设置";
                    }
                    catch (JsonException)
                    {
                        // A JsonException from parsing is caught and turned into 未设置, so reading
                        // this property does not throw on bad tag text.
                        _IndustryTagsDisplay = "未设置";
                    }
                }
                else
                {
                    _IndustryTagsDisplay = "未设置";
                }
                return _IndustryTagsDisplay;
            }
            set
            {
                // As with NegativewordsDisplay, a set value is replaced the next time the getter
                // recomputes from IndustryTags.
                SetProperty(ref _IndustryTagsDisplay, value);
            }
        }

        /// <summary>
        /// 行业标签备份
        /// </summary>
        public string IndustryTagsBackup
        {
            get { return _IndustryTagsBackup; }
            set { SetProperty(ref _IndustryTagsBackup, value); }
        }

        /// <summary>
        /// Recomputes the word-count text with the same rule as the NegativewordsDisplay getter and
        /// writes it through the setter.
        /// </summary>
        public void SetNegativewordsDisplay()
        {
            if (!string.IsNullOrWhiteSpace(this.Negativewords) || !string.IsNullOrWhiteSpace(this.ExactNegativewords))
            {
                var nws = this.Negativewords?.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                var ens = this.ExactNegativewords?.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                NegativewordsDisplay = string.Format("{0}+{1}",
                    nws != null ? nws.Length : 0,
                    ens != null ? ens.Length : 0);
            }
            else
            {
                NegativewordsDisplay = "未设置";
            }
            // SetProperty compares against the value the getter last cached, which is usually the
            // same text, so it often raises nothing; this explicit call makes sure bindings always
            // refresh.
            RaisePropertyChanged("NegativewordsDisplay");
        }

        /// <summary>
        /// Copies the parent plan's numbers, title, device, daily limit, status and status backup
        /// onto this group; plan must not be null. AdPlanType is not copied here, though ToEntity
        /// relies on it.
        /// </summary>
        public void SetAdPlanInfo(AdPlan plan)
        {
            this.AdPlanID = plan.AdPlanID;
            this.AdPlanLocalID = plan.ID;
            this.AdPlanTitle = plan.Title;

            var tmpDevice = plan.Device;
            // Keeps a missing device as null and otherwise casts it to ReleaseDeviceType.
            this.AdPlanDevice = (tmpDevice == null ? null : (ReleaseDeviceType?)tmpDevice);

            this.AdPlanExpAmt = plan.ExpAmt;

            var tmpStatus = plan.Status;
            // Status and its backup are converted the same way, null staying null.
            this.AdPlanStatus = (tmpStatus == null ? null : (EnableState?)tmpStatus);
            var tmpStatusBackup = plan.StatusBackup;
            this.AdPlanStatusBackup = (tmpStatusBackup == null ? null : (EnableState?)tmpStatusBackup);
        }

        public void UpdateLocalStatus()
        {
            // 只保存到本地的数据，或者删除的数据，都不需要处理
            if (this.LocalStatus != null)
            {
                // Returning here keeps New and Delete from being overwritten with Modify or
                // Default below; a null LocalStatus falls through and gets a value.
                if (this.LocalStatus.Value == LocalOperateState.New || this.LocalStatus.Value == LocalOperateState.Delete)
                {
                    return;
                }
            }

            // 判断是否有修改
            var isModify = !(AdModel.CompareStr(this.Title, this.TitleBackup)
                   && this.Price == this.PriceBackup
                   && this.Status == this.StatusBackup
                   && AdModel.CompareStr(this.IndustryTags, this.IndustryTagsBackup)
                   && AdModel.CompareStr(this.Negativewords, this.NegativewordsBackup)
                   && AdModel.CompareStr(this.ExactNegativewords, this.ExactNegativewordsBackup));

            // Only six fields decide the change: Title, IndustryTags and both word lists through
            // AdModel.CompareStr, and Price and Status through ==. Picture, PicAmount and plan
            // fields play no part. For example, Price 1.5 against a null backup gives Modify, and
            // once every pair matches again the status returns to Default.
            this.LocalStatus = isModify ? LocalOperateState.Modify : LocalOperateState.Default;
        }

        /// <summary>
        /// Builds a new AdGroup from this model. Backups, display texts, plan title and settings,
        /// and performance figures are not carried over.
        /// </summary>
        public AdGroup ToEntity()
        {
            AdGroup group = new AdGroup();
            group.ID = this.ID;
            group.AdUserID = this.AdUserID;
            group.AdPlanID = this.AdPlanID;
            group.AdPlanLocalID = this.AdPlanLocalID;
            group.AdGroupID = this.AdGroupID;
            group.Title = this.Title;
            // Casting a nullable enum to int? gives its number, or null when it has no value.
            group.LocalStatus = (int?)this.LocalStatus;
            group.Status = (int?)this.Status;
            group.Price = this.Price;

            // A null AdPlanType is not equal to NormalPlan, so a group whose plan type was never
            // set gets no industry tags.
            var adPlanNormalType = this.AdPlanType;
            var iTNormalType = PlanType.NormalPlan;
            //间歇曝光和产品计划类型不添加行业标签
            if (Global.CurrentUser.IndustryTagsAccess == 1 && adPlanNormalType == iTNormalType)
            {
                // Industry tags are copied only when the current user's IndustryTagsAccess is 1
                // and the plan is a NormalPlan; otherwise the entity keeps its default
                // IndustryTags.
                group.IndustryTags = this.IndustryTags;
            }

            group.Negativewords = this.Negativewords;
            group.ExactNegativewords = this.ExactNegativewords;
            group.Picture = this.Picture;
            group.PictureStatus = (int?)this.PictureStatus;
            group.LocalUpdateTime = this.LocalUpdateTime;
            group.IsError = this.IsError;
            group.Errors = this.Errors;
            return group;
        }

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone is shallow: strings and other references are shared, and the
            // PropertyChanged delegate list is copied too, so handlers subscribed to the original
            // also receive notices raised by the copy.
            return this.MemberwiseClone();
        }

        public AdGroupModel CloneModel()
        {
            // The cast succeeds because MemberwiseClone returns an object of this instance's own
            // runtime type.
            return Clone() as AdGroupModel;
        }
        #endregion
        public override string ToString()
        {
            // Joins plan title, title, display status text and price with commas; null values
            // print as empty, e.g. "P,G,,1.5".
            return string.Format("{0},{1},{2},{3}",
                this.AdPlanTitle, this.Title, this.DisplayStatusStr, this.Price);
        }
    }
}
