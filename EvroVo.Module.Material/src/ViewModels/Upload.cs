/*
 * Holds the bookkeeping objects for an upload run: error rows, per-stage timing and thread-safe
 * result counters. UploadErrorModel turns a category label into a numeric AdType for each failure
 * row. UploadPV wraps each upload stage in Do, which times the work and records its item count. It
 * also sums the stages into totals that ToJson serializes together with machine details.
 * UploadResultItemModel keeps success and error tallies that several workers may add to while the
 * UI is bound to them.
 */
using EvroVo.Common;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using Prism.Mvvm;
using System;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// One failure row: Type is the category label, Name the operation and Remark the message.
    /// </summary>
    public class UploadErrorModel
    {
        public string Type { get; set; }
        public int AdType { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public UploadErrorModel()
        {
        }
        /// <summary>
        /// Maps the six known category labels, in the order listed, to AdType 1 to 6; any other
        /// label leaves AdType at 0. The plan upload passes the second label, so its rows get
        /// AdType 2.
        /// </summary>
        public UploadErrorModel(string type, string name, string remark)
        {
            this.Type = type;
            this.Name = name;
            this.Remark = remark;
            switch (type)
            {
                case "账户":
                    this.AdType = 1;
                    break;
                case "推广计划":
                    this.AdType = 2;
                    break;
                case "推广组":
                    this.AdType = 3;
                    break;
                case "关键词":
                    this.AdType = 4;
                    break;
                case "创意":
                    this.AdType = 5;
                    break;
                case "凤舞":
                    this.AdType = 6;
                    break;
            }
        }
    }
    public class UploadPV
    {
        /// <summary>
        /// Captured once at construction from Environment.ProcessorCount.
        /// </summary>
        public int CpuCount { get; set; }
        /// <summary>
        /// Reads the machine's memory on each access. Shifting the byte count right by 20 gives
        /// megabytes; dividing by 1024 and rounding gives whole gigabytes. Example: 8192 MB rounds
        /// to 8 and shows "8.00GB". For 1434 MB, 1.4 rounds to 1, which is not above 1, so it shows
        /// "1434.00MB".
        /// </summary>
        public string PhysicalMemory
        {
            get
            {
                double gb = Math.Round((NewLife.MachineInfo.GetCurrent().Memory >> 20) / 1024.0);
                return gb > 1 ? $"{gb:f2}GB" : $"{(NewLife.MachineInfo.GetCurrent().Memory >> 20):f2}MB";
            }
        }
        /// <summary>
        /// Same conversion as PhysicalMemory, applied to the memory free at the moment of reading.
        /// </summary>
        public string AvailableMemory
        {
            get
            {
                double gb = Math.Round((NewLife.MachineInfo.GetCurrent().AvailableMemory >> 20) / 1024.0);
                return gb > 1 ? $"{gb:f2}GB" : $"{(NewLife.MachineInfo.GetCurrent().AvailableMemory >> 20):f2}MB";
            }
        }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Sums only the five add/update/delete families; PicTotal and TagBindTotal are not part of
        /// this count.
        /// </summary>
        public int Total { get { return PlanTotal + GroupTotal + KeywordTotal + AdvertTotal + ZenmeNiaTotal; } }
        /// <summary>
        /// Includes the message-publishing time on top of the five family totals.
        /// </summary>
        public TimeSpan TotalElapse { get { return PublishMsgElapse + PlanTotalElapse + GroupTotalElapse + KeywordTotalElapse + AdvertTotalElapse + ZenmeNiaTotalElapse; } }
        public TimeSpan PublishMsgElapse { get; set; }
        public int PlanTotal { get { return PlanAddCount + PlanUpdateCount + PlanDeleteCount; } }
        public TimeSpan PlanTotalElapse { get { return PlanAddElapse + PlanUpdateElapse + PlanDeleteElapse; } }
        public int PlanAddCount { get; set; }
        public TimeSpan PlanAddElapse { get; set; }
        public int PlanUpdateCount { get; set; }
        public TimeSpan PlanUpdateElapse { get; set; }
        public int PlanDeleteCount { get; set; }
        public TimeSpan PlanDeleteElapse { get; set; }
        public int GroupTotal { get { return GroupAddCount + GroupUpdateCount + GroupDeleteCount; } }
        /// <summary>
        /// Unlike the group count, the group elapsed time includes the image-update time.
        /// </summary>
        public TimeSpan GroupTotalElapse { get { return GroupAddElapse + GroupUpdateElapse + GroupDeleteElapse + PicTotalElapse; } }
        public int GroupAddCount { get; set; }
        public TimeSpan GroupAddElapse { get; set; }
        public int GroupUpdateCount { get; set; }
        public TimeSpan GroupUpdateElapse { get; set; }
        public int GroupDeleteCount { get; set; }
        public TimeSpan GroupDeleteElapse { get; set; }
        public int PicTotal { get; set; }
        public TimeSpan PicTotalElapse { get; set; }
        public int TagBindTotal { get; set; }
        public TimeSpan TagBindTotalElapse { get; set; }
        public int KeywordTotal { get { return KeywordAddCount + KeywordUpdateCount + KeywordDeleteCount; } }
        /// <summary>
        /// Keyword elapsed time likewise includes tag-binding time, although TagBindTotal stays out
        /// of KeywordTotal.
        /// </summary>
        public TimeSpan KeywordTotalElapse { get { return KeywordAddElapse + KeywordUpdateElapse + KeywordDeleteElapse + TagBindTotalElapse; } }
        public int KeywordAddCount { get; set; }
        public TimeSpan KeywordAddElapse { get; set; }
        public int KeywordUpdateCount { get; set; }
        public TimeSpan KeywordUpdateElapse { get; set; }
        public int KeywordDeleteCount { get; set; }
        public TimeSpan KeywordDeleteElapse { get; set; }
        public int AdvertTotal { get { return AdvertAddCount + AdvertUpdateCount + AdvertDeleteCount; } }
        public TimeSpan AdvertTotalElapse { get { return AdvertAddElapse + AdvertUpdateElapse + AdvertDeleteElapse; } }
        public int AdvertAddCount { get; set; }
        public TimeSpan AdvertAddElapse { get; set; }
        public int AdvertUpdateCount { get; set; }
        public TimeSpan AdvertUpdateElapse { get; set; }
        public int AdvertDeleteCount { get; set; }
        public TimeSpan AdvertDeleteElapse { get; set; }
        public int ZenmeNiaTotal { get { return ZenmeNiaAddCount + ZenmeNiaUpdateCount + ZenmeNiaDeleteCount; } }
        public TimeSpan ZenmeNiaTotalElapse { get { return ZenmeNiaAddElapse + ZenmeNiaUpdateElapse + ZenmeNiaDeleteElapse; } }
        public int ZenmeNiaAddCount { get; set; }
        public TimeSpan ZenmeNiaAddElapse { get; set; }
        public int ZenmeNiaUpdateCount { get; set; }
        public TimeSpan ZenmeNiaUpdateElapse { get; set; }
        public int ZenmeNiaDeleteCount { get; set; }
        public TimeSpan ZenmeNiaDeleteElapse { get; set; }
        public UploadPV()
        {
            this.CpuCount = Environment.ProcessorCount;
        }
        /// <summary>
        /// Runs callback synchronously on the calling thread, then stores the count and elapsed
        /// time for the given stage. Each call overwrites that stage's values, so repeating a stage
        /// keeps only the last run. PublishMsg records the time only. If callback throws, the
        /// exception propagates and nothing is stored.
        /// </summary>
        public void Do(Uploadlayout layout, int count, Action callback)
        {
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            callback.Invoke();
            stopwatch.Stop();
            switch (layout)
            {
                case Uploadlayout.PublishMsg:
                    PublishMsgElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.PlanAdd:
                    PlanAddCount = count;
                    PlanAddElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.PlanUpdate:
                    PlanUpdateCount = count;
                    PlanUpdateElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.PlanDelete:
                    PlanDeleteCount = count;
                    PlanDeleteElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.GroupAdd:
                    GroupAddCount = count;
                    GroupAddElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.GroupUpdate:
                    GroupUpdateCount = count;
                    GroupUpdateElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.GroupDelete:
                    GroupDeleteCount = count;
                    GroupDeleteElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.PicUpdate:
                    PicTotal = count;
                    PicTotalElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.KeywordAdd:
                    KeywordAddCount = count;
                    KeywordAddElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.KeywordUpdate:
                    KeywordUpdateCount = count;
                    KeywordUpdateElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.KeywordDelete:
                    KeywordDeleteCount = count;
                    KeywordDeleteElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.TagBindUpdate:
                    TagBindTotal = count;
                    TagBindTotalElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.AdvertAdd:
                    AdvertAddCount = count;
                    AdvertAddElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.AdvertUpdate:
                    AdvertUpdateCount = count;
                    AdvertUpdateElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.AdvertDelete:
                    AdvertDeleteCount = count;
                    AdvertDeleteElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.ZenmeNiaAdd:
                    ZenmeNiaAddCount = count;
                    ZenmeNiaAddElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.ZenmeNiaUpdate:
                    ZenmeNiaUpdateCount = count;
                    ZenmeNiaUpdateElapse = stopwatch.Elapsed;
                    break;
                case Uploadlayout.ZenmeNiaDelete:
                    ZenmeNiaDeleteCount = count;
                    ZenmeNiaDeleteElapse = stopwatch.Elapsed;
                    break;
            }
        }
        /// <summary>
        /// Serializes every public property, including the computed totals and the memory strings,
        /// which query the machine at the moment of serialization.
        /// </summary>
        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }       
        public void WriteLog()
        {
        }
        /// <summary>
        /// Selects which pair of properties Do writes. PicUpdate and TagBindUpdate feed the group
        /// and keyword elapsed totals rather than their counts.
        /// </summary>
        public enum Uploadlayout
        {
            PublishMsg,
            PlanAdd,	//推广计划新增								
            PlanUpdate,	//推广计划更新
            PlanDelete,	//推广计划删除
            GroupAdd,	//推广组新增								
            GroupUpdate,//推广组更新
            GroupDelete,//推广组删除
            PicUpdate,  //推广图更新
            KeywordAdd,	//关键词新增
            KeywordUpdate,	//关键词更新
            KeywordDelete,	//关键词删除
            AdvertAdd,	//创意新增
            AdvertUpdate,	//创意更新
            AdvertDelete,	//创意删除
            ZenmeNiaAdd,//凤舞新增
            ZenmeNiaUpdate,	//凤舞更新
            ZenmeNiaDelete,	//凤舞删除
            TagBindUpdate	//标签绑定更新
        }
    }
    /// <summary>
    /// Observable tally for one upload category, which the UI can bind to.
    /// </summary>
    public class UploadResultItemModel : BindableBase
    {
        private String _Name;
        private int _Total = 0;
        /// <summary>
        /// Changed only through the Add methods, which use Interlocked so concurrent stages can add
        /// without losing increments.
        /// </summary>
        private int _SuccessCount = 0;
        private int _ErrorCount = 0;
        private bool _IsObject = false;
        public string Name { get { return _Name; } set { SetProperty(ref _Name, value); } }
        /// <summary>
        /// Set independently; it is not derived from the success and error counts.
        /// </summary>
        public int Total { get { return _Total; } set { SetProperty(ref _Total, value); } }
        public int SuccessCount { get { return _SuccessCount; } }
        public int ErrorCount { get { return _ErrorCount; } }
        public bool IsObject { get { return _IsObject; } set { SetProperty(ref _IsObject, value); } }
        public UploadResultItemModel()
        {
        }
        public UploadResultItemModel(string name, int total = 0, bool isObject = false) : this()
        {
            this.Name = name;
            this.Total = total;
            this.IsObject = isObject;
        }
        /// <summary>
        /// Adds count atomically, then raises a change notification for ErrorCount on the calling
        /// thread.
        /// </summary>
        public void AddErrorCount(int count)
        {
            System.Threading.Interlocked.Add(ref _ErrorCount, count);
            RaisePropertyChanged(nameof(ErrorCount));
        }
        /// <summary>
        /// Same pattern as AddErrorCount, for the success tally.
        /// </summary>
        public void AddSuccessCount(int count)
        {
            System.Threading.Interlocked.Add(ref _SuccessCount, count);
            RaisePropertyChanged(nameof(SuccessCount));
        }
    }
}
