/*
 * Defines picture models that travel as JSON with snake_case keys and back WPF views.
 * AdPictureModel carries the core fields, converts itself to a Picture entity, writes a reduced
 * JSON array for group binding, and reads a JSON array token by token into a list. The derived
 * models add size and original-image data, a pick flag with identity by id and URL, and, for
 * AdCorpPictureModel, a crop, newline-separated tag editing whose validation errors reach the view
 * through INotifyDataErrorInfo, and change detection against tags captured by CopyFrom.
 */
using Newtonsoft.Json;
using EvroVo.Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using NewLife;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 通用的图片模型
    /// </summary>
    public class AdPictureModel : IAdPictureGroupBindModel
    {
        #region Public Properties

        /// <summary>
        /// 素材库图片id
        /// </summary>
        [JsonProperty("picid")]
        public long PicID { get; set; }

        /// <summary>
        /// 图片url
        /// </summary>
        [JsonProperty("pic_url")]
        public string PicUrl { get; set; }

        /// <summary>
        /// 图片状态
        /// </summary>
        [JsonProperty("status")]
        public PicState Status { get; set; }

        /// <summary>
        /// 图片类型
        /// </summary>
        [JsonProperty("type")]
        public PicType Type { get; set; }

        [JsonProperty("audit_status")]
        public PicAuditStatus AuditStatus { get; set; }

        /// <summary>
        /// 图片标签
        /// </summary>
        [JsonProperty("tags")]
        public IEnumerable<string> Tags { get; set; }

        /// <summary>
        /// 图片MD5
        /// </summary>
        [JsonProperty("md5_key")]
        public string Md5Key { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Copies id, URL and MD5 into a Picture; AdUserID is 0 when no user is signed in, and Tags
        /// becomes a JSON array string such as ["a","b"], or null when Tags is null.
        /// </summary>
        public virtual Picture ToPictrueEntity()
        {
            return new Picture() { ID = PicID, AdUserID = Global.CurrentUser == null ? 0 : Global.CurrentUser.UserId, Tags = Tags == null ? null : JsonConvert.SerializeObject(Tags), Url = PicUrl, Md5Key = Md5Key };
        }

        /// <summary>
        /// Writes only picid, status, type and audit_status for each item, so URL, tags and MD5 are
        /// left out; null or empty input gives an empty string rather than "[]".
        /// </summary>
        public static string SerializeToGroupBindJson(IEnumerable<AdPictureModel> datas)
        {
            if (datas == null || datas.Count() == 0)
            {
                return string.Empty;
            }
            StringBuilder strBuilder = new StringBuilder();
            // The StringWriter writes into strBuilder, and leaving the using block disposes the
            // writer so all output is flushed before the builder is read.
            using (JsonWriter jsonWriter = new JsonTextWriter(new StringWriter(strBuilder)))
            {
                jsonWriter.WriteStartArray();
                foreach (var item in datas)
                {
                    jsonWriter.WriteStartObject();
                    jsonWriter.WritePropertyName("picid"); jsonWriter.WriteValue(item.PicID);
                    jsonWriter.WritePropertyName("status"); jsonWriter.WriteValue(item.Status);
                    jsonWriter.WritePropertyName("type"); jsonWriter.WriteValue(item.Type);
                    jsonWriter.WritePropertyName("audit_status"); jsonWriter.WriteValue(item.AuditStatus);
                    jsonWriter.WriteEndObject();
                }
                jsonWriter.WriteEndArray();
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Expects a top-level array of objects and treats each object at depth 1 as one item; keys
        /// are matched through lastValue, unknown keys are ignored, JSON nulls leave defaults in
        /// place, and an empty array yields an empty list.
        /// </summary>
        public static List<AdPictureModel> DeserializeFromJson(string jsonStr)
        {
            List<AdPictureModel> datas = new List<AdPictureModel>();
            JsonReader jsonReader = new JsonTextReader(new StringReader(jsonStr));
            string lastValue = string.Empty;
            // Placeholder only; the first item's opening brace replaces it.
            AdPictureModel curValue = new AdPictureModel();
            while (jsonReader.Read())
            {
                //当进入一个item的阶段
                if (jsonReader.TokenType == JsonToken.StartObject && jsonReader.Depth == 1)
                {
                    curValue = new AdPictureModel();
                }
                //当item的阶段结束后，把item加入到数组
                if (jsonReader.TokenType == JsonToken.EndObject && jsonReader.Depth == 1)
                {
                    // An item is added only on its closing brace, after all its values have been
                    // read.
                    datas.Add(curValue);
                }
                //当val属性时候，depth是2，但是其他属性是1，所以这里直接判断2了
                if (jsonReader.TokenType == JsonToken.StartArray && jsonReader.Depth == 2)
                {
                    // A fresh list per item gives the tag values a target to be added to; a tags
                    // value of null never reaches here, so Tags stays null for that item.
                    curValue.Tags = new List<string>();
                    continue;
                }
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // The key stays set until the next property name, so every element of the tags
                    // array is still matched under "tags".
                    lastValue = jsonReader.Value.ToString();
                    continue;
                }
                // Structural tokens and JSON nulls carry no Value and fall through without
                // changing the item.
                if (jsonReader.Value != null)
                {
                    if (lastValue == "picid")
                    {
                        // long.Parse matches the model's long type, and throws a FormatException
                        // for non-integer text.
                        curValue.PicID = long.Parse(jsonReader.Value.ToString());
                        continue;
                    }
                    if (lastValue == "pic_url")
                    {
                        curValue.PicUrl = jsonReader.Value.ToString();
                        continue;
                    }
                    if (lastValue == "status")
                    {
                        // Enum fields are read as integer text and cast, so a number with no named
                        // member becomes an unnamed enum value and non-numeric text throws
                        // FormatException.
                        curValue.Status = (PicState)int.Parse(jsonReader.Value.ToString());
                        continue;
                    }
                    if (lastValue == "type")
                    {
                        curValue.Type = (PicType)int.Parse(jsonReader.Value.ToString());
                        continue;
                    }
                    if (lastValue == "audit_status")
                    {
                        curValue.AuditStatus = (PicAuditStatus)int.Parse(jsonReader.Value.ToString());
                        continue;
                    }
                    // Empty tag strings are dropped, so ["a",""] yields a Tags list of just "a".
                    if (lastValue == "tags" && !string.IsNullOrEmpty(jsonReader.Value.ToString()))
                    {
                        (curValue.Tags as List<string>).Add(jsonReader.Value.ToString());
                        continue;
                    }
                    if (lastValue == "md5_key")
                    {
                        curValue.Md5Key = jsonReader.Value.ToString();
                        continue;
                    }
                }
            }
            return datas;
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Width, Height, IsLoadComplete and Size have no JsonProperty and so use their C# names under
    /// Newtonsoft's default naming.
    /// </summary>
    public class AdPictureInfoModel : AdPictureModel
    {
        #region Public Properties

        public long Width { get; set; }
        public long Height { get; set; }
        public bool IsLoadComplete { get; set; }
        public long Size { get; set; }

        [JsonProperty("original_url")]
        public string OriginPicUrl { get; set; }

        [JsonProperty("original_md5_key")]
        public string OriginPicMd5 { get; set; }

        /// <summary>
        /// Stays -1 when the JSON has no inner_source key.
        /// </summary>
        [JsonProperty("inner_source")]
        public int InnerSource { get; set; } = -1;

        #endregion Public Properties
    }

    /// <summary>
    /// Identity rests on PicID plus PicUrl, and only IsPicked raises change notification.
    /// </summary>
    public class AdPictureChooseInfoModel : AdPictureInfoModel, INotifyPropertyChanged
    {
        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Private Fields

        private bool isPicked;

        #endregion Private Fields

        #region Public Properties

        public string Thumbnail { get; set; }

        public bool IsPicked
        {
            get { return isPicked; }
            set
            {
                // Notification is raised on every set, even when the value does not change.
                isPicked = value;
                this.OnPropertyChanged("IsPicked");
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
                return;
            }
        }

        #endregion Protected Methods

        #region Public Methods

        public override bool Equals(object obj)
        {
            AdPictureChooseInfoModel pic = obj as AdPictureChooseInfoModel;
            if (pic == null)
            {
                return false;
            }
            if (this.PicID == pic.PicID && this.PicUrl == pic.PicUrl)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Equal objects share PicID and PicUrl, so summing their hashes keeps GetHashCode
            // consistent with Equals; a null URL adds nothing.
            int hash = this.PicID.GetHashCode();
            if (this.PicUrl != null)
            {
                hash += this.PicUrl.GetHashCode();
            }
            return hash;
        }

        #endregion Public Methods
    }

    /// <summary>
    /// 企业号上传图片VM绑定
    /// </summary>
    public class AdCorpPictureModel : AdPictureInfoModel, INotifyPropertyChanged, IAdPictureUploadModel, INotifyDataErrorInfo
    {
        #region Private Fields

        /// <summary>
        /// Maps a property name to its current messages; an absent key means no errors, and
        /// HasErrors is true while any key is present.
        /// </summary>
        private Dictionary<string, List<string>> _InnerPropErrors = new Dictionary<string, List<string>>();

        #endregion Private Fields

        #region Public Properties

        [JsonProperty("fid")]
        public long? Fid { get; set; }

        public CroppedBitmap CroppedImageSource { get; set; }

        /// <summary>
        /// Presents Tags as text with one tag per CRLF-separated line. The setter splits first and
        /// trims afterwards, so "a\r\n\r\n b " gives "a" and "b", while a line of spaces survives
        /// as an empty tag. The result is a lazy query, re-run on each enumeration. Every set
        /// notifies the view and revalidates.
        /// </summary>
        public string TagsInfo
        {
            get
            {
                if (this.Tags != null)
                {
                    // Joins with CRLF, the same separator the setter splits on.
                    return this.Tags.Join("\r\n");
                }
                return null;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    this.Tags = value?.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)?.Select(p => p.Trim());
                }
                else
                {
                    this.Tags = null;
                }
                this.OnPropertyChanged(nameof(TagsInfo));
                this.ValidateTag();
            }
        }

        /// <summary>
        /// Baseline for IsTagChanged; CopyFrom stores a list copy, so later edits to Tags leave it
        /// unchanged.
        /// </summary>
        public IEnumerable<string> OriginTag { get; set; }

        /// <summary>
        /// 数据是否有改动
        /// </summary>
        public bool IsTagChanged
        {
            // Null and empty count as the same, so null against [] is unchanged; otherwise the
            // comparison is order-sensitive, so ["a","b"] against ["b","a"] reports a change.
            get
            {
                if (this.OriginTag == this.Tags)
                {
                    return false;
                }
                if (this.Tags == null || this.Tags.Count() == 0)
                {
                    if (this.OriginTag != null && this.OriginTag.Count() != 0)
                    {
                        return true;
                    }
                }
                if (this.Tags != null && this.Tags.Count() != 0)
                {
                    if (this.OriginTag == null || this.OriginTag.Count() == 0)
                    {
                        return true;
                    }
                }
                if (this.Tags == null || this.OriginTag == null)
                {
                    return false;
                }
                if (this.Tags.Count() != this.OriginTag.Count())
                {
                    return true;
                }
                // Count and ElementAt re-enumerate the lazy Tags query on each step.
                for (int i = 0; i < this.Tags.Count(); i++)
                {
                    if (this.Tags.ElementAt(i) != this.OriginTag.ElementAt(i))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion Public Properties

        #region 图片复制

        /// <summary>
        /// Rules are checked in order and stop at the first failure, so at most one message is
        /// stored; six tags with duplicates report only the count rule. Tag length is measured by
        /// CommonHelper.GetUnicodeLength against a limit of 40.
        /// </summary>
        public void ValidateTag()
        {
            var propName = nameof(TagsInfo);
            var tmpList = new List<string>();
            if (this.Tags == null || this.Tags.Count() == 0)
            {
                tmpList.Add("请填写图片主题！");
            }
            else if (this.Tags.Count() > 5)
            {
                tmpList.Add("主题最多为5个！");
            }
            else if (this.Tags.GroupBy(n => n).Any(c => c.Count() > 1))
            {
                tmpList.Add("主题不能重复！");
            }
            else if (this.Tags.Any(c => CommonHelper.GetUnicodeLength(c) > 40))
            {
                tmpList.Add("每个主题不能超过40字节！");
            }
            if (tmpList.Count == 0)
            {
                this._InnerPropErrors.Remove(propName);
            }
            else
            {
                this._InnerPropErrors[propName] = tmpList;
            }
            // Raised on every call, so the binding re-reads GetErrors for TagsInfo even when
            // nothing changed.
            this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propName));
        }

        /// <summary>
        /// A null source leaves this object unchanged. Width, Height, Size, IsLoadComplete, Fid and
        /// the crop are not copied, and no notification or validation runs.
        /// </summary>
        public void CopyFrom(AdPictureInfoModel adPictureModel)
        {
            if (adPictureModel != null)
            {
                this.PicID = adPictureModel.PicID;
                this.PicUrl = adPictureModel.PicUrl;
                this.Status = adPictureModel.Status;
                this.Tags = adPictureModel.Tags;
                // Tags shares the source's sequence while OriginTag holds its own list copy, so
                // right after copying IsTagChanged compares equal elements and returns false.
                this.OriginTag = adPictureModel.Tags?.ToList();
                this.Type = adPictureModel.Type;
                this.Md5Key = adPictureModel.Md5Key;
                this.AuditStatus = adPictureModel.AuditStatus;
                this.InnerSource = adPictureModel.InnerSource;
                this.OriginPicUrl = adPictureModel.OriginPicUrl;
                this.OriginPicMd5 = adPictureModel.OriginPicMd5;
            }
        }

        #endregion 图片复制

        #region INotifyPropertyChanged 属性更改通知

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged 属性更改通知

        #region 图片重复Pic对象化

        /// <summary>
        /// Two models without crops compare equal through the reference check. Otherwise both need
        /// a crop, a matching source string or a shared non-empty Md5Key, and an identical
        /// SourceRect.
        /// </summary>
        public override bool Equals(object obj)
        {
            AdCorpPictureModel pic = obj as AdCorpPictureModel;
            if (pic == null)
            {
                return false;
            }
            if (this.CroppedImageSource == pic.CroppedImageSource)
            {
                return true;
            }
            if (this.CroppedImageSource == null || pic.CroppedImageSource == null)
            {
                return false;
            }
            if (pic.CroppedImageSource.Source.ToString() == this.CroppedImageSource.Source.ToString() || (!string.IsNullOrEmpty(pic.Md5Key) && pic.Md5Key == this.Md5Key))
            {
                return pic.CroppedImageSource.SourceRect == this.CroppedImageSource.SourceRect;
            }
            return false;
        }

        /// <summary>
        /// Builds a key from the source and the crop rectangle, then hashes that string. For an
        /// http source ending in "/a.jpg", cropped at 0,0 with size 100 by 50, the key is
        /// "a.jpg#0#0#100#50". A source ending in "/" keeps its full text, and a missing crop
        /// hashes the empty string.
        /// </summary>
        public override int GetHashCode()
        {
            StringBuilder strBuilder = new StringBuilder();
            var imageSource = this.CroppedImageSource?.Source?.ToString();
            if (!string.IsNullOrEmpty(imageSource))
            {
                if (imageSource.StartsWith("http"))
                {
                    var lastIndex = imageSource.LastIndexOf("/");
                    if (lastIndex + 1 < imageSource.Length)
                    {
                        imageSource = imageSource.Substring(lastIndex + 1);
                    }
                }
                strBuilder.Append(imageSource);
            }
            var sourceRect = this.CroppedImageSource?.SourceRect;
            if (sourceRect != null)
            {
                strBuilder.Append("#");
                strBuilder.Append(sourceRect.Value.X);
                strBuilder.Append("#");
                strBuilder.Append(sourceRect.Value.Y);
                strBuilder.Append("#");
                strBuilder.Append(sourceRect.Value.Width);
                strBuilder.Append("#");
                strBuilder.Append(sourceRect.Value.Height);
            }
            return strBuilder.ToString().GetHashCode();
        }

        #endregion 图片重复Pic对象化

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// A null property name returns null; a name with no stored errors also returns null,
        /// because TryGetValue sets result to null when the key is missing.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            List<string> result = new List<string>();
            if (propertyName != null)
            {
                _InnerPropErrors.TryGetValue(propertyName, out result);
                return result;
            }
            else
            {
                return null;
            }
        }

        public bool HasErrors
        {
            get
            {
                return _InnerPropErrors.Count > 0;
            }
        }

        #endregion INotifyDataErrorInfo
    }
}
