/*
 * A bindable model for one item that carries its plan and group identity, editable fields with
 * backup copies, and local sync state. Title, Data and Status each pair with a backup.
 * UpdateLocalStatus compares each pair to mark the item Modify or Default, and RestoreToOriginal
 * copies the backups back. SetAdGroupInfo fills the parent identity from an AdGroupModel, ToEntity
 * maps the model to an AdZenmeNia, and Clone returns a shallow copy. The static FormartJsonData
 * rewrites a JSON string while dropping chosen properties.
 */
using Newtonsoft.Json;
using EvroVo.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text;

namespace EvroVo.Domain.Models
{
    public class ZenmeNiaModel : Prism.Mvvm.BindableBase, IMaterialModel, ICloneable
    {
        #region
        /// <summary>
        /// Every setter in this region goes through Prism's SetProperty, which stores the value and
        /// raises PropertyChanged only when the new value differs from the current one.
        /// </summary>
        private long _ID;
        public long ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }

        /// <summary>
        /// This field, AdPlanID and AdPlanTitle are filled together by SetAdGroupInfo from the
        /// parent group model.
        /// </summary>
        private long _AdPlanLocalID;

        public long AdPlanLocalID
        {
            get { return _AdPlanLocalID; }
            set { SetProperty(ref _AdPlanLocalID, value); }
        }
        private string _AdPlanTitle;
        /// <summary>
        /// 推广计划名称
        /// </summary>
        public string AdPlanTitle
        {
            get { return _AdPlanTitle; }
            set { SetProperty(ref _AdPlanTitle, value); }
        }

        private ReleaseDeviceType? _AdPlanDevice;

        public ReleaseDeviceType? AdPlanDevice
        {
            get { return _AdPlanDevice; }
            set { SetProperty(ref _AdPlanDevice, value); }
        }

        private PlanType? _AdPlanType;

        public PlanType? AdPlanType
        {
            get { return _AdPlanType; }
            set { SetProperty(ref _AdPlanType, value); }
        }


        /// <summary>
        /// SetAdGroupInfo fills this from the group model's ID, not from its AdGroupID, which goes
        /// to AdGroupID instead.
        /// </summary>
        private long _AdGroupLocalID;
        public long AdGroupLocalID
        {
            get { return _AdGroupLocalID; }
            set { SetProperty(ref _AdGroupLocalID, value); }
        }

        private string _AdGroupTitle;
        public string AdGroupTitle
        {
            get { return _AdGroupTitle; }
            set { SetProperty(ref _AdGroupTitle, value); }
        }

        private long _AdPlanID;

        public long AdPlanID
        {
            get { return _AdPlanID; }
            set { SetProperty(ref _AdPlanID, value); }
        }

        private long _AdGroupID;

        public long AdGroupID
        {
            get { return _AdGroupID; }
            set { SetProperty(ref _AdGroupID, value); }
        }


        private long _AdZenmeNiaID;
        public long AdZenmeNiaID
        {
            get { return _AdZenmeNiaID; }
            set { SetProperty(ref _AdZenmeNiaID, value); }
        }

        private long _AdUserID;
        public long AdUserID
        {
            get { return _AdUserID; }
            set { SetProperty(ref _AdUserID, value); }
        }

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        /// <summary>
        /// Holds the baseline Title: UpdateLocalStatus compares against it, and RestoreToOriginal
        /// copies it back into Title.
        /// </summary>
        private string _TitleBackup;

        public string TitleBackup
        {
            get { return _TitleBackup; }
            set { SetProperty(ref _TitleBackup, value); }
        }


        private ZenmeNiaTypeWithoutAll _AdType;

        public ZenmeNiaTypeWithoutAll AdType
        {
            get { return _AdType; }
            set { SetProperty(ref _AdType, value); }
        }

        /// <summary>
        /// New instances start as PC until a caller assigns another device.
        /// </summary>
        private ZenmeNiaDeviceType _Device = ZenmeNiaDeviceType.PC;

        public ZenmeNiaDeviceType Device
        {
            get { return _Device; }
            set { SetProperty(ref _Device, value); }
        }


        private string _Data;

        public string Data
        {
            get { return _Data; }
            set { SetProperty(ref _Data, value); }
        }

        /// <summary>
        /// Holds the baseline Data, used the same way as TitleBackup.
        /// </summary>
        private string _DataBackup;

        public string DataBackup
        {
            get { return _DataBackup; }
            set { SetProperty(ref _DataBackup, value); }
        }


        private EnableState? _Status;
        public EnableState? Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }

        /// <summary>
        /// Compared with Status using nullable equality, so two nulls count as unchanged.
        /// </summary>
        private EnableState? _StatusBackup;
        public EnableState? StatusBackup
        {
            get { return _StatusBackup; }
            set { SetProperty(ref _StatusBackup, value); }
        }

        private ZenmeniaDisplayStatus? _DisplayStatus;

        public ZenmeniaDisplayStatus? DisplayStatus
        {
            get { return _DisplayStatus; }
            set { SetProperty(ref _DisplayStatus, value); }
        }

        private string _RejectCause;

        public string RejectCause
        {
            get { return _RejectCause; }
            set { SetProperty(ref _RejectCause, value); }
        }


        /// <summary>
        /// Set to Default or Modify by UpdateLocalStatus and reset to Default by RestoreToOriginal;
        /// New and Delete are assigned elsewhere.
        /// </summary>
        private LocalOperateState? _LocalStatus;
        public LocalOperateState? LocalStatus
        {
            get { return _LocalStatus; }
            set { SetProperty(ref _LocalStatus, value); }
        }

        private bool? _IsError;
        public bool? IsError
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

        private DateTime _LocalUpdateTime;
        public DateTime LocalUpdateTime
        {
            get { return _LocalUpdateTime; }
            set { SetProperty(ref _LocalUpdateTime, value); }
        }

        #endregion

        /// <summary>
        /// Derives LocalStatus from whether the editable fields still match their backups, so it
        /// must run after the backups have been set and after each edit.
        /// </summary>
        public void UpdateLocalStatus()
        {
            // A New or Delete state is kept as it is, so a pending insert or removal is not turned
            // into Modify or Default by a later comparison.
            if (LocalStatus != null && (LocalStatus == LocalOperateState.New || LocalStatus == LocalOperateState.Delete))
            {
                return;
            }
            // All three pairs must match for Default. For example, Title "a" with TitleBackup "b"
            // gives Modify even when Data and Status are unchanged.
            if (((Status == StatusBackup)
                && AdModel.CompareStr(this.Title, this.TitleBackup)
                && AdModel.CompareStr(this.Data, this.DataBackup)
                ))
            {
                this.LocalStatus = LocalOperateState.Default;
            }
            else
            {
                this.LocalStatus = LocalOperateState.Modify;
            }

        }

        /// <summary>
        /// Undoes local edits by copying the backups over the editable fields, then clears the
        /// error text and flag. It sets Default unconditionally, even when the item was New.
        /// </summary>
        public virtual void RestoreToOriginal()
        {
            this.Title = this.TitleBackup;
            this.Data = this.DataBackup;
            this.Status = this.StatusBackup;

            Errors = string.Empty;
            IsError = false;

            LocalStatus = LocalOperateState.Default;
        }

        /// <summary>
        /// Relies on an AutoMapper map from this model to AdZenmeNia being configured before the
        /// call.
        /// </summary>
        public AdZenmeNia ToEntity()
        {
            return AutoMapper.Mapper.Map<AdZenmeNia>(this);
        }


        /// <summary>
        /// MemberwiseClone copies each field as is, so the clone shares any reference-typed values
        /// with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Copies the plan's ids and title, plus the group's local ID, remote AdGroupID and Title,
        /// so the item points to that group and its plan.
        /// </summary>
        public void SetAdGroupInfo(AdGroupModel model)
        {
            AdPlanLocalID = model.AdPlanLocalID;
            AdPlanID = model.AdPlanID;
            AdPlanTitle = model.AdPlanTitle;

            AdGroupLocalID = model.ID;
            AdGroupID = model.AdGroupID;
            AdGroupTitle = model.Title;
        }

        /// <summary>
        /// 格式化json
        /// </summary>
        public static string FormartJsonData(ZenmeNiaType zenmeNiaType, string data)
        {
            // Null, empty or whitespace-only input returns null, not an empty string.
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }
            var sb = new StringBuilder();
            var sr = new StringWriter(sb);

            // Remembers the last property name so the value token that follows it can be skipped
            // along with the name.
            string item = null;
            var w = new JsonTextWriter(sr);
            var r = new JsonTextReader(new StringReader(data));
            // Copies the input token by token into a fresh writer, which emits compact JSON by
            // default.
            while (r.Read())
            {
                if (r.TokenType == JsonToken.StartArray)
                {
                    w.WriteStartArray();
                }
                else if (r.TokenType == JsonToken.StartObject)
                {
                    w.WriteStartObject();
                }
                else if (r.TokenType == JsonToken.EndObject)
                {
                    w.WriteEndObject();
                }
                else if (r.TokenType == JsonToken.EndArray)
                {
                    w.WriteEndArray();
                }
                else if (r.TokenType == JsonToken.PropertyName)
                {

                    item = r.Value.ToString();
                    // A "posid" property is dropped for every type. For example,
                    // {"posid":1,"a":"x"} becomes {"a":"x"}.
                    if (item == "posid")
                    {
                        continue;
                    }
                    if (zenmeNiaType == ZenmeNiaType.Window && item == "dece")
                    {
                        continue;
                    }
                    w.WritePropertyName(item);
                }
                else
                {
                    // The same name checks apply to the value, because item still holds the name
                    // of the property the value belongs to.
                    if (item == "posid")
                    {
                        continue;
                    }
                    if (zenmeNiaType == ZenmeNiaType.Window && item == "dece")
                    {
                        continue;
                    }
                    w.WriteValue(r.Value);
                }
            }
            // The writer wrote into sb through the StringWriter, so sb holds the rewritten JSON.
            return sb.ToString();
        }
    }
}
