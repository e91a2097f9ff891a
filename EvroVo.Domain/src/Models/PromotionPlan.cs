/*
 * Holds one advertising promotion plan as a bindable WPF model and converts it to and from the
 * AdPlan data entity. Most editable settings come in pairs: a working value and a Backup value.
 * UpdateLocalOperateState compares each pair to mark the plan as modified or default, and
 * RestoreToOriginal copies the backups back. Setters go through Prism's SetProperty and also raise
 * change notifications for derived display properties, which turn raw JSON and numbers into text
 * or display categories. ToEntity refreshes the local state before copying fields out, and the
 * static helpers either build a default new plan entity or recompute the state of an entity
 * directly.
 */
using AutoMapper;
using Newtonsoft.Json;
using EvroVo.Domain.Data;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using NewLife;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 推广计划模型
    /// 以[ADPLAN]为基础，服务于WPF界面的展示
    /// </summary>
    [Serializable]
    public class PromotionPlan : BindableBase, IMaterialModel
    {
        #region Ad Plan Attribute Properties

        /// <summary>
        /// [必须]ADPLAN ID 主键
        /// </summary>
        private long _ID;
        /// <summary>
        /// Copied to and from AdPlan.ID but left out of the change comparison, so changing it never
        /// marks the plan as modified.
        /// </summary>
        public long ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }
        /// <summary>
        /// [必须]AD推广计划ID
        /// </summary>
        private long _AdPlanID;
        /// <summary>
        /// Like ID and AdUserID, this has no backup pair and is not compared in
        /// UpdateLocalOperateState.
        /// </summary>
        public long AdPlanID
        {
            get { return _AdPlanID; }
            set { SetProperty(ref _AdPlanID, value); }
        }
        /// <summary>
        /// [必须]AD账户ID
        /// </summary>
        private long _AdUserID;
        public long AdUserID
        {
            get { return _AdUserID; }
            set { SetProperty(ref _AdUserID, value); }
        }
        /// <summary>
        /// 推广计划类型[必须]
        /// </summary>
        private PlanType _Type = PlanType.NormalPlan;
        /// <summary>
        /// Defaults to NormalPlan. It is stored in the entity as its int value, and the AdPlan
        /// constructor casts it back with (PlanType) without checking that the int is a defined
        /// member.
        /// </summary>
        public PlanType Type
        {
            get { return _Type; }
            set { SetProperty(ref _Type, value); }
        }
        /// <summary>
        /// 计划名称
        /// </summary>
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }
        /// <summary>
        /// 计划名称
        /// </summary>
        private string _TitleBackup;
        /// <summary>
        /// Backup counterpart of Title. UpdateLocalOperateState compares the two by ordinal string
        /// equality, and RestoreToOriginal copies this value back into Title. The other Backup
        /// properties below play the same role for their own fields.
        /// </summary>
        public string TitleBackup
        {
            get { return _TitleBackup; }
            set { SetProperty(ref _TitleBackup, value); }
        }
        /// <summary>
        /// 预消费
        /// </summary>
        private decimal? _ExpAmt;
        public decimal? ExpAmt
        {
            get { return _ExpAmt; }
            // Also raises ExpAmtDisplay, because that property has no field of its own and bound
            // views would otherwise keep showing the old text.
            set { SetProperty(ref _ExpAmt, value); RaisePropertyChanged(nameof(ExpAmtDisplay)); }
        }
        /// <summary>
        /// 取消每日预算限定时，该属性为无限
        /// </summary>
        public string ExpAmtDisplay
        {
            // Null and zero both mean no daily limit and show 不限定. Any other value goes through
            // Convert.ToString, so 150.50M shows as "150.50", keeping the decimal's stored scale
            // and using the current culture's formatting. A default entity from
            // CreateDefaultEntity has ExpAmt 0 and so shows 不限定.
            get
            {
                if(ExpAmt == null || ExpAmt == 0)
                {
                    return "不限定";
                }
                return Convert.ToString(ExpAmt);
            }
        }
        /// <summary>
        /// 预消费
        /// </summary>
        private decimal? _ExpAmtBackup;
        public decimal? ExpAmtBackup
        {
            get { return _ExpAmtBackup; }
            set { SetProperty(ref _ExpAmtBackup, value); }
        }
        /// <summary>
        /// 推广日程
        /// </summary>
        private string _Schedule;
        public string Schedule
        {
            get { return _Schedule; }
            // Also raises DisplaySchedule, which is derived from this field on every read.
            set { SetProperty(ref _Schedule, value); RaisePropertyChanged(nameof(DisplaySchedule)); }
        }
        /// <summary>
        /// 推广日程显示值
        /// </summary>
        public ReleasePlanScheduleDisplayType DisplaySchedule
        {
            get
            {
                // Compares the raw JSON text with the literal of seven week entries whose hour
                // arrays are all 1, the same text CreateDefaultEntity writes. Only an exact string
                // match gives All. Any other text gives Part, including null, or the same data
                // written with different spacing or key order.
                return _Schedule != @"[{""week"":1,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":2,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":3,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":4,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":5,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":6,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":7,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]}]" ? ReleasePlanScheduleDisplayType.Part : ReleasePlanScheduleDisplayType.All;
            }
        }
        /// <summary>
        /// 推广日程
        /// </summary>
        private string _ScheduleBackup;
        public string ScheduleBackup
        {
            get { return _ScheduleBackup; }
            set { SetProperty(ref _ScheduleBackup, value); }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime? _StartDate;
        /// <summary>
        /// Compared with StartDateBackup by calendar day only. CreateDefaultEntity sets it to the
        /// current local time.
        /// </summary>
        public DateTime? StartDate
        {
            get { return _StartDate; }
            set { SetProperty(ref _StartDate, value); }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime? _StartDateBackup;
        public DateTime? StartDateBackup
        {
            get { return _StartDateBackup; }
            set { SetProperty(ref _StartDateBackup, value); }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime? _EndDate;
        public DateTime? EndDate
        {
            get { return _EndDate; }
            set { SetProperty(ref _EndDate, value); }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime? _EndDateBackup;
        public DateTime? EndDateBackup
        {
            get { return _EndDateBackup; }
            set { SetProperty(ref _EndDateBackup, value); }
        }
        /// <summary>
        /// 推广地域
        /// </summary>
        private string _Region;
        public string Region
        {
            get { return _Region; }
            set
            {
                SetProperty(ref _Region, value);
                RaisePropertyChanged(nameof(DisplayRegion));
                // Clears the cached region names so the next DisplayRegion2 read rebuilds them
                // from the new Region. Raising the change after clearing makes bound views perform
                // that read.
                _DisplayRegion2 = null;
                RaisePropertyChanged(nameof(DisplayRegion2));
            }
        }

        /// <summary>
        /// Has no display property of its own. Its setter refreshes DisplayRegion and empties the
        /// DisplayRegion2 cache the same way Region does, although neither display property reads
        /// this value directly.
        /// </summary>
        private string _AdPlanAreaRatio;
        public string AdPlanAreaRatio
        {
            get { return _AdPlanAreaRatio; }
            set
            {
                SetProperty(ref _AdPlanAreaRatio, value);
                RaisePropertyChanged(nameof(DisplayRegion));
                _DisplayRegion2 = null;
                RaisePropertyChanged(nameof(DisplayRegion2));
            }
        }

        private string _AdPlanAreaRatioBackup;
        public string AdPlanAreaRatioBackup
        {
            get { return _AdPlanAreaRatioBackup; }
            set
            {
                SetProperty(ref _AdPlanAreaRatioBackup, value);
            }
        }

        /// <summary>
        /// Setting it raises a change for DisplaySchedule so bound views re-read that category.
        /// DisplaySchedule itself is computed from Schedule alone.
        /// </summary>
        private string _PlanServiceRatio;
        public string PlanServiceRatio
        {
            get { return _PlanServiceRatio; }
            set
            {
                SetProperty(ref _PlanServiceRatio, value);
                RaisePropertyChanged(nameof(DisplaySchedule));
            }
        }

        private string _PlanServiceRatioBackup;
        public string PlanServiceRatioBackup
        {
            get { return _PlanServiceRatioBackup; }
            set
            {
                SetProperty(ref _PlanServiceRatioBackup, value);
            }
        }

        /// <summary>
        /// 推广地域显示值
        /// </summary>
        public ReleaseRegionDisplayType DisplayRegion
        {
            get
            {
                // The JSON array "[0]" is the all-regions marker, which CreateDefaultEntity
                // writes. Any other value, null included, counts as Part.
                return Region == "[0]" ? ReleaseRegionDisplayType.All : ReleaseRegionDisplayType.Part;
            }
        }
        /// <summary>
        /// Lazy cache of the joined region names. Null or empty means not built yet. The Region and
        /// AdPlanAreaRatio setters reset it to null.
        /// </summary>
        private string _DisplayRegion2;
        public string DisplayRegion2
        {
            get
            {
                // Rebuilds only when the cache is empty and Region has text. With a null or empty
                // Region the getter just returns the cached value, which is null after a setter
                // has reset it.
                if (string.IsNullOrEmpty(_DisplayRegion2) && !string.IsNullOrEmpty(Region))
                {
                    if (Region == "[0]")
                    {
                        _DisplayRegion2 = "全部地域";
                    }
                    else
                    {
                        // Any Region other than "[0]" must be a JSON array of ints, for example
                        // "[11,12]". Text that is not such an array makes JsonConvert throw here,
                        // during a property read from the UI.
                        var regins = JsonConvert.DeserializeObject<List<int>>(Region);
                        // Looks up the area records for those ids through the area repository.
                        // This query runs on every read until a non-empty result has been cached.
                        var list = DBContext.GetRepository<IAreaRepository>().GetRegions(regins);
                        // Joins each area's AreaName with 、, so two areas named A and B give
                        // "A、B". If the repository returns null, the cache stays null and the next
                        // read queries again.
                        _DisplayRegion2 = list?.Join("、", a => a.AreaName);
                    }
                }
                return _DisplayRegion2;
            }
        }
        /// <summary>
        /// 推广地域
        /// </summary>
        private string _RegionBackup;
        public string RegionBackup
        {
            get { return _RegionBackup; }
            set { SetProperty(ref _RegionBackup, value); }
        }
        /// <summary>
        /// 推广设备
        /// </summary>
        private ReleaseDeviceType? _Device;
        /// <summary>
        /// Stored in AdPlan as int? and cast back to the enum. MPercentDisplay reads it to hide the
        /// percentage when the device is Mobile.
        /// </summary>
        public ReleaseDeviceType? Device
        {
            get { return _Device; }
            set { SetProperty(ref _Device, value); }
        }
        /// <summary>
        /// 推广设备
        /// </summary>
        private ReleaseDeviceType? _DeviceBackup;
        public ReleaseDeviceType? DeviceBackup
        {
            get { return _DeviceBackup; }
            set { SetProperty(ref _DeviceBackup, value); }
        }
        /// <summary>
        /// 地理位置定位
        /// </summary>
        private int? _IsSearchLocation;
        public int? IsSearchLocation
        {
            get { return _IsSearchLocation; }
            set { SetProperty(ref _IsSearchLocation, value); }
        }
        /// <summary>
        /// 地理位置定位
        /// </summary>
        private int? _IsSearchLocationBackup;
        public int? IsSearchLocationBackup
        {
            get { return _IsSearchLocationBackup; }
            set { SetProperty(ref _IsSearchLocationBackup, value); }
        }
        /// <summary>
        /// 推广否词
        /// </summary>
        private string _Negativewords;
        public string Negativewords
        {
            get { return _Negativewords; }
            // Also raises NegativewordsDisplay so the count text follows the edit.
            set { SetProperty(ref _Negativewords, value); RaisePropertyChanged(nameof(NegativewordsDisplay)); }
        }
        /// <summary>
        /// 推广否词
        /// </summary>
        private string _NegativewordsBackup;
        public string NegativewordsBackup
        {
            get { return _NegativewordsBackup; }
            set { SetProperty(ref _NegativewordsBackup, value); }
        }
        /// <summary>
        /// 推广精确否词，与推广否词不通用
        /// </summary>
        private string _ExactNegativewords;
        /// <summary>
        /// Counted separately from Negativewords in NegativewordsDisplay, where it supplies the
        /// second number of the "n+m" text.
        /// </summary>
        public string ExactNegativewords
        {
            get { return _ExactNegativewords; }
            set { SetProperty(ref _ExactNegativewords, value); }
        }
        /// <summary>
        /// 推广精确否词，与推广否词不通用
        /// </summary>
        private string _ExactNegativewordsBackup;
        public string ExactNegativewordsBackup
        {
            get { return _ExactNegativewordsBackup; }
            set { SetProperty(ref _ExactNegativewordsBackup, value); }
        }
        /// <summary>
        /// 否词显示值，格式为：推广否词数量+精确否词数量
        /// </summary>
        public string NegativewordsDisplay
        {
            // Counts entries split on ';' with empty pieces dropped, so "a;b;;c" counts 3 and a
            // trailing ';' adds nothing, while a piece of only spaces still counts. With
            // Negativewords "a;b;;c" and ExactNegativewords "x" the text is "3+1". When both
            // counts are 0, including null or whitespace-only strings, it shows 未设置.
            get
            {
                int cunt1 = 0;
                int cunt2 = 0;
                if (!string.IsNullOrWhiteSpace(_Negativewords))
                {
                    cunt1 = Negativewords.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Count();
                }
                if (!string.IsNullOrWhiteSpace(ExactNegativewords))
                {
                    cunt2 = ExactNegativewords.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Count();
                }
                if (cunt1 == 0 && cunt2 == 0)
                {
                    return "未设置";
                }
                return $"{cunt1}+{cunt2}";
            }
        }
        /// <summary>
        /// 移动加价百分比
        /// </summary>
        private decimal? _MPercent;
        public decimal? MPercent
        {
            get { return _MPercent; }
            // Also raises MPercentDisplay, which is derived from this field and Device.
            set { SetProperty(ref _MPercent, value); RaisePropertyChanged(nameof(MPercentDisplay)); }
        }
        /// <summary>
        /// 显示值
        /// 在设备值为移动时，该属性显示为不可用，一律设为空
        /// </summary>
        public decimal? MPercentDisplay
        {
            // A Mobile device hides the percentage by returning null. A null Device or any other
            // device type returns the stored value unchanged.
            get
            {
                if (Device != null && Device.Value == ReleaseDeviceType.Mobile)
                {
                    return null;
                }
                return _MPercent;
            }
        }
        /// <summary>
        /// 移动加价百分比
        /// </summary>
        private decimal? _MPercentBackup;
        public decimal? MPercentBackup
        {
            get { return _MPercentBackup; }
            set { SetProperty(ref _MPercentBackup, value); }
        }
        /// <summary>
        /// 移动优质流量加价开关
        /// </summary>
        private int? _MobileHighQualitySwitch;
        public int? MobileHighQualitySwitch
        {
            get { return _MobileHighQualitySwitch; }
            set { SetProperty(ref _MobileHighQualitySwitch, value); }
        }
        /// <summary>
        /// 移动优质流量加价开关
        /// </summary>
        private int? _MobileHighQualitySwitchBackup;
        public int? MobileHighQualitySwitchBackup
        {
            get { return _MobileHighQualitySwitchBackup; }
            set { SetProperty(ref _MobileHighQualitySwitchBackup, value); }
        }
        /// <summary>
        /// 移动优质流量加价比例
        /// </summary>
        private decimal? _MobileHighQualityPremium;
        public decimal? MobileHighQualityPremium
        {
            get { return _MobileHighQualityPremium; }
            set { SetProperty(ref _MobileHighQualityPremium, value); }
        }
        /// <summary>
        /// 移动优质流量加价比例
        /// </summary>
        private decimal? _MobileHighQualityPremiumBackup;
        public decimal? MobileHighQualityPremiumBackup
        {
            get { return _MobileHighQualityPremiumBackup; }
            set { SetProperty(ref _MobileHighQualityPremiumBackup, value); }
        }
        /// <summary>
        /// 计划状态（暂停，有效）
        /// </summary>
        private EnableState? _Status;
        public EnableState? Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }
        /// <summary>
        /// 计划状态（暂停，有效）
        /// </summary>
        private EnableState? _StatusBackup;
        public EnableState? StatusBackup
        {
            get { return _StatusBackup; }
            set { SetProperty(ref _StatusBackup, value); }
        }
        /// <summary>
        /// 本地操作状态(操作状态，未更新，修改中，添加中，删除中)
        /// SQLite的null并不等于0
        /// </summary>
        private LocalOperateState? _LocalStatus;
        /// <summary>
        /// Only null, Default and Modify are recalculated by UpdateLocalOperateState; any other
        /// state stays as set by other code. It is stored in AdPlan as int?, so null survives the
        /// round trip.
        /// </summary>
        public LocalOperateState? LocalStatus
        {
            get { return _LocalStatus; }
            set { SetProperty(ref _LocalStatus, value); }
        }
        /// <summary>
        /// Persisted by ToEntity and read back by the AdPlan constructor with a null column treated
        /// as false. RestoreToOriginal resets it to false and empties Errors.
        /// </summary>
        private bool _IsError = false;
        public bool IsError
        {
            get { return _IsError; }
            set { SetProperty(ref _IsError, value); }
        }
        private string _Errors;
        public string Errors
        {
            get { return _Errors; }
            set { SetProperty(ref _Errors, value); }
        }
        /// <summary>
        /// 总花费
        /// </summary>
        private decimal _TotalCost;
        /// <summary>
        /// This property and the statistics after it (Views, Clicks, Ctr, CPC) are not compared,
        /// not copied by the AdPlan constructor, and not written by ToEntity. They hold only what
        /// other code assigns on the model.
        /// </summary>
        public decimal TotalCost
        {
            get { return _TotalCost; }
            set { SetProperty(ref _TotalCost, value); }
        }
        /// <summary>
        /// 展示数
        /// </summary>
        private int _Views;
        public int Views
        {
            get { return _Views; }
            set { SetProperty(ref _Views, value); }
        }
        /// <summary>
        /// 点击数
        /// </summary>
        private int _Clicks;
        public int Clicks
        {
            get { return _Clicks; }
            set { SetProperty(ref _Clicks, value); }
        }
        /// <summary>
        /// 点击率
        /// </summary>
        private decimal _Ctr;
        public decimal Ctr
        {
            get { return _Ctr; }
            set { SetProperty(ref _Ctr, value); }
        }
        /// <summary>
        /// 平均点击价格
        /// </summary>
        private decimal _CPC;
        public decimal CPC
        {
            get { return _CPC; }
            set { SetProperty(ref _CPC, value); }
        }
        /// <summary>
        /// 本地更新时间
        /// </summary>
        private DateTime _LocalUpdateTime;
        /// <summary>
        /// Copied both ways with the entity. Nothing in this class changes it apart from
        /// CreateDefaultEntity, which sets it to the current time.
        /// </summary>
        public DateTime LocalUpdateTime
        {
            get { return _LocalUpdateTime; }
            set { SetProperty(ref _LocalUpdateTime, value); }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _IsChecked;
        /// <summary>
        /// Selection flag for the UI only. It is neither compared nor written by ToEntity.
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }
        #endregion

        /// <summary>
        /// Sets Modify if any of sixteen working/backup pairs differ, otherwise Default. Editing a
        /// value and then editing it back therefore returns the plan to Default. Comparisons on
        /// nullable values are lifted: null against null is equal, and null against a value counts
        /// as a difference.
        /// </summary>
        public void UpdateLocalOperateState()
        {
            // 只有未设置、默认和已修改状态需要重新比较，其他状态保持不变
            if (LocalStatus == null || LocalStatus == LocalOperateState.Default || LocalStatus == LocalOperateState.Modify)
            {
                // Dates compare only their Date part, so a StartDate at 09:00 and a
                // StartDateBackup at 18:00 on the same day count as unchanged. Strings compare by
                // ordinal equality, so null and an empty string differ.
                if (Title != TitleBackup ||
                    ExpAmt != ExpAmtBackup ||
                    Schedule != ScheduleBackup ||
                    StartDate?.Date != StartDateBackup?.Date ||
                    EndDate?.Date != EndDateBackup?.Date ||
                    Region != RegionBackup ||
                    Device != DeviceBackup ||
                    IsSearchLocation != IsSearchLocationBackup ||
                    Negativewords != NegativewordsBackup ||
                    ExactNegativewords != ExactNegativewordsBackup ||
                    MPercent != MPercentBackup ||
                    Status != StatusBackup ||
                    MobileHighQualitySwitch != MobileHighQualitySwitchBackup ||
                    MobileHighQualityPremium != MobileHighQualityPremiumBackup ||
                    AdPlanAreaRatio != AdPlanAreaRatioBackup ||
                    PlanServiceRatio != PlanServiceRatioBackup)
                {
                    LocalStatus = LocalOperateState.Modify;
                }
                else
                {
                    LocalStatus = LocalOperateState.Default;
                }
            }
        }

        /// <summary>
        /// Works on an entity without keeping a model. AutoMapper builds a throwaway PromotionPlan
        /// from the entity, the state is recomputed there, and only LocalStatus is written back.
        /// The static Mapper needs an AdPlan-to-PromotionPlan map configured before this call.
        /// </summary>
        public static void UpdateLocalStatus(AdPlan entity)
        {
            var model = Mapper.Map<PromotionPlan>(entity);
            model.UpdateLocalOperateState();
            entity.LocalStatus = (int?)model.LocalStatus;
        }

        /// <summary>
        /// Recomputes LocalStatus first, so the stored state matches the current edits. As a side
        /// effect this model's LocalStatus may change and raise its notification before the value
        /// is copied out. AdPlanSystemState is written to DisplayStatus, while AdPlanDisplayState
        /// is not stored and is rebuilt from it by the AdPlan constructor.
        /// </summary>
        public AdPlan ToEntity()
        {
            UpdateLocalOperateState();
            var entity = new AdPlan
            {
                ID = ID,
                AdPlanID = AdPlanID,
                AdUserID = AdUserID,
                Type = (int)Type,
                Title = Title,
                TitleBackup = TitleBackup,
                ExpAmt = ExpAmt,
                ExpAmtBackup = ExpAmtBackup,
                Schedule = Schedule,
                ScheduleBackup = ScheduleBackup,
                StartDate = StartDate,
                StartDateBackup = StartDateBackup,
                EndDate = EndDate,
                EndDateBackup = EndDateBackup,
                Region = Region,
                AdPlanAreaRatio = AdPlanAreaRatio,
                AdPlanAreaRatioBackup = AdPlanAreaRatioBackup,
                PlanServiceRatio = PlanServiceRatio,
                PlanServiceRatioBackup = PlanServiceRatioBackup,
                RegionBackup = RegionBackup,
                Device = (int?)Device,
                DeviceBackup = (int?)DeviceBackup,
                IsSearchLocation = IsSearchLocation,
                IsSearchLocationBackup = IsSearchLocationBackup,
                Negativewords = Negativewords,
                NegativewordsBackup = NegativewordsBackup,
                ExactNegativewords = ExactNegativewords,
                ExactNegativewordsBackup = ExactNegativewordsBackup,
                MPercent = MPercent,
                MPercentBackup = MPercentBackup,
                MobileHighQualitySwitch = MobileHighQualitySwitch,
                MobileHighQualitySwitchBackup = MobileHighQualitySwitchBackup,
                MobileHighQualityPremium = MobileHighQualityPremium,
                MobileHighQualityPremiumBackup = MobileHighQualityPremiumBackup,
                Status = (int?)Status,
                StatusBackup = (int?)StatusBackup,
                LocalStatus = (int?)LocalStatus,
                IsError = IsError,
                Errors = Errors,
                LocalUpdateTime = LocalUpdateTime,
                DisplayStatus = (int?)AdPlanSystemState,
            };
            return entity;
        }
        /// <summary>
        /// 默认创建一个新推广计划
        /// </summary>
        /// <returns></returns>
        public static AdPlan CreateDefaultEntity()
        {
            // Builds a raw AdPlan rather than a model, with AdUserID 0 when there is no current
            // user. The defaults start the display properties at their widest: ExpAmt 0 shows 不限定,
            // the all-ones Schedule gives DisplaySchedule All, and Region "[0]" gives
            // DisplayRegion All. No Backup field is assigned here.
            var entity = new AdPlan
            {
                AdUserID = Global.CurrentUser == null ? 0 : Global.CurrentUser.UserId,
                Type = 2, //PlanType.NormalPlan
                ExpAmt = 0.0M,
                Schedule = "[{\"week\":1,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":2,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":3,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":4,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":5,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":6,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":7,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]}]",
                StartDate = DateTime.Now,
                EndDate = new DateTime(2038, 1, 19),
                Region = "[0]",
                AdPlanAreaRatio = "[]",
                PlanServiceRatio = "[[1,0,1],[1,1,1],[1,2,1],[1,3,1],[1,4,1],[1,5,1],[1,6,1],[1,7,1],[1,8,1],[1,9,1],[1,10,1],[1,11,1],[1,12,1],[1,13,1],[1,14,1],[1,15,1],[1,16,1],[1,17,1],[1,18,1],[1,19,1],[1,20,1],[1,21,1],[1,22,1],[1,23,1],[2,0,1],[2,1,1],[2,2,1],[2,3,1],[2,4,1],[2,5,1],[2,6,1],[2,7,1],[2,8,1],[2,9,1],[2,10,1],[2,11,1],[2,12,1],[2,13,1],[2,14,1],[2,15,1],[2,16,1],[2,17,1],[2,18,1],[2,19,1],[2,20,1],[2,21,1],[2,22,1],[2,23,1],[3,0,1],[3,1,1],[3,2,1],[3,3,1],[3,4,1],[3,5,1],[3,6,1],[3,7,1],[3,8,1],[3,9,1],[3,10,1],[3,11,1],[3,12,1],[3,13,1],[3,14,1],[3,15,1],[3,16,1],[3,17,1],[3,18,1],[3,19,1],[3,20,1],[3,21,1],[3,22,1],[3,23,1],[4,0,1],[4,1,1],[4,2,1],[4,3,1],[4,4,1],[4,5,1],[4,6,1],[4,7,1],[4,8,1],[4,9,1],[4,10,1],[4,11,1],[4,12,1],[4,13,1],[4,14,1],[4,15,1],[4,16,1],[4,17,1],[4,18,1],[4,19,1],[4,20,1],[4,21,1],[4,22,1],[4,23,1],[5,0,1],[5,1,1],[5,2,1],[5,3,1],[5,4,1],[5,5,1],[5,6,1],[5,7,1],[5,8,1],[5,9,1],[5,10,1],[5,11,1],[5,12,1],[5,13,1],[5,14,1],[5,15,1],[5,16,1],[5,17,1],[5,18,1],[5,19,1],[5,20,1],[5,21,1],[5,22,1],[5,23,1],[6,0,1],[6,1,1],[6,2,1],[6,3,1],[6,4,1],[6,5,1],[6,6,1],[6,7,1],[6,8,1],[6,9,1],[6,10,1],[6,11,1],[6,12,1],[6,13,1],[6,14,1],[6,15,1],[6,16,1],[6,17,1],[6,18,1],[6,19,1],[6,20,1],[6,21,1],[6,22,1],[6,23,1],[7,0,1],[7,1,1],[7,2,1],[7,3,1],[7,4,1],[7,5,1],[7,6,1],[7,7,1],[7,8,1],[7,9,1],[7,10,1],[7,11,1],[7,12,1],[7,13,1],[7,14,1],[7,15,1],[7,16,1],[7,17,1],[7,18,1],[7,19,1],[7,20,1],[7,21,1],[7,22,1],[7,23,1]]",
                Device = 0,
                IsSearchLocation = 1,//Yes
                Negativewords = string.Empty,
                ExactNegativewords = string.Empty,
                MPercent = 100,
                MobileHighQualitySwitch = 1,//Yes
                MobileHighQualityPremium = 1,
                Status = 1,
                LocalStatus = 1,
                LocalUpdateTime = DateTime.Now,
            };
            // DisplayStatus is cleared explicitly. Device, first written as 0 in the initializer,
            // is replaced by the user-dependent default.
            entity.DisplayStatus = null;
            entity.Device = (int?)GetReleaseDeviceTypeByDefault();

            return entity;
        }

        public static ReleaseDeviceType GetReleaseDeviceTypeByDefault()
        {
            // Only a current user with PlanDeviceType 2 gets Mobile. No user, or any other value,
            // gives PCAndMobile.
            if (Global.CurrentUser != null && Global.CurrentUser.PlanDeviceType == 2)
            {
                return ReleaseDeviceType.Mobile;
            }
            return ReleaseDeviceType.PCAndMobile;
        }

        /// <summary>
        /// 将所有设置还原为备份值
        /// </summary>
        public void RestoreToOriginal()
        {
            // Assigns through the public setters so every change notification fires, and the
            // Region and AdPlanAreaRatio setters reset the DisplayRegion2 cache. ID, AdPlanID,
            // AdUserID and Type are left as they are.
            Title = TitleBackup;
            ExpAmt = ExpAmtBackup;
            Schedule = ScheduleBackup;
            StartDate = StartDateBackup;
            EndDate = EndDateBackup;
            Region = RegionBackup;
            AdPlanAreaRatio = AdPlanAreaRatioBackup;
            PlanServiceRatio = PlanServiceRatioBackup;
            Device = DeviceBackup;
            IsSearchLocation = IsSearchLocationBackup;
            Negativewords = NegativewordsBackup;
            ExactNegativewords = ExactNegativewordsBackup;
            MPercent = MPercentBackup;
            MobileHighQualitySwitch = MobileHighQualitySwitchBackup;
            MobileHighQualityPremium = MobileHighQualityPremiumBackup;
            Status = StatusBackup;
            Errors = string.Empty;
            IsError = false;
            // Set to Default directly rather than recomputed by UpdateLocalOperateState, so
            // whatever local state the plan had before is replaced.
            LocalStatus = LocalOperateState.Default;
        }

        /// <summary>
        /// Leaves fields at their initializers: Type is NormalPlan, IsError is false, and
        /// everything else is null or zero.
        /// </summary>
        public PromotionPlan()
        {
        }
        /// <summary>
        /// Copies the entity field by field through the property setters, so each assignment raises
        /// its notifications. Int columns are cast straight to the enum types. A null adplan throws
        /// NullReferenceException on the first assignment.
        /// </summary>
        public PromotionPlan(AdPlan adplan)
        {
            ID = adplan.ID;
            AdPlanID = adplan.AdPlanID;
            AdUserID = adplan.AdUserID;
            Type = (PlanType)adplan.Type;
            Title = adplan.Title;
            TitleBackup = adplan.TitleBackup;
            ExpAmt = adplan.ExpAmt;
            ExpAmtBackup = adplan.ExpAmtBackup;
            Schedule = adplan.Schedule;
            ScheduleBackup = adplan.ScheduleBackup;
            StartDate = adplan.StartDate;
            StartDateBackup = adplan.StartDateBackup;
            EndDate = adplan.EndDate;
            EndDateBackup = adplan.EndDateBackup;
            Region = adplan.Region;
            AdPlanAreaRatio = adplan.AdPlanAreaRatio;
            AdPlanAreaRatioBackup = adplan.AdPlanAreaRatioBackup;
            PlanServiceRatio = adplan.PlanServiceRatio;
            PlanServiceRatioBackup = adplan.PlanServiceRatioBackup;
            RegionBackup = adplan.RegionBackup;
            Device = (ReleaseDeviceType?)adplan.Device;
            DeviceBackup = (ReleaseDeviceType?)adplan.DeviceBackup;
            IsSearchLocation = adplan.IsSearchLocation;
            IsSearchLocationBackup = adplan.IsSearchLocationBackup;
            Negativewords = adplan.Negativewords;
            NegativewordsBackup = adplan.NegativewordsBackup;
            ExactNegativewords = adplan.ExactNegativewords;
            ExactNegativewordsBackup = adplan.ExactNegativewordsBackup;
            MPercent = adplan.MPercent;
            MPercentBackup = adplan.MPercentBackup;
            MobileHighQualitySwitch = adplan.MobileHighQualitySwitch;
            MobileHighQualitySwitchBackup = adplan.MobileHighQualitySwitchBackup;
            MobileHighQualityPremium = adplan.MobileHighQualityPremium;
            MobileHighQualityPremiumBackup = adplan.MobileHighQualityPremiumBackup;
            Status = (EnableState?)adplan.Status;
            StatusBackup = (EnableState?)adplan.StatusBackup;
            LocalStatus = (LocalOperateState?)adplan.LocalStatus;
            // A null IsError column is read as false.
            IsError = adplan.IsError == null ? false : (bool)adplan.IsError;
            Errors = adplan.Errors;
            LocalUpdateTime = adplan.LocalUpdateTime;
            AdPlanSystemState = (PlanDisplayState?)adplan.DisplayStatus;
            // AdPlanSystemState has to be assigned before its description is taken here. This text
            // is not refreshed if AdPlanSystemState changes later.
            AdPlanDisplayState = EnumHelper.GetDescription(AdPlanSystemState);

        }

        #region Adplan - Display State

        /// <summary>
        /// Nullable display state loaded from AdPlan.DisplayStatus and written back by ToEntity.
        /// CreateDefaultEntity sets that column to null.
        /// </summary>
        private PlanDisplayState? _AdPlanSystemState;
        /// <summary>
        /// 计划状态(生效中, 暂停推广, 未到推广日期, 推广日程暂停, 预算已超标, 计划已删除, 账户暂停推广,  账户余额不足,审核中,审核不通过)
        /// </summary>
        public PlanDisplayState? AdPlanSystemState
        {
            get { return _AdPlanSystemState; }
            set { SetProperty(ref _AdPlanSystemState, value); }
        }

        /// <summary>
        /// Description text for AdPlanSystemState. Only the AdPlan constructor fills it.
        /// </summary>
        private string _AdPlanDisplayState;
        public string AdPlanDisplayState
        {
            get { return _AdPlanDisplayState; }
            set { SetProperty(ref _AdPlanDisplayState, value); }
        }

        #endregion
    }
}
