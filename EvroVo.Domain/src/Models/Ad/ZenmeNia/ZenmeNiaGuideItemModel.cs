/*
 * Models an ad item made of a label and a list of link options, which are edited, validated and
 * serialized together. The label is stored under the JSON key "key" with a trailing full-width
 * colon, while TagName shows and validates the same text without it. Each option trims its text,
 * puts its URL through AddHttpPrefix, and registers its custom rules once, when its Device is
 * first set, which its constructor does. ValidateAll checks every option first and folds their
 * errors into one entry named SubLinkItems. It then validates the item's own properties from a
 * per-type map that the static constructor builds once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroVo.Common.Validation;
using System.ComponentModel.DataAnnotations;
using EvroVo.Common.Utils;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Microsoft.Practices.ObjectBuilder2;
using EvroVo.Domain.Validation;
using System.Reflection;

namespace EvroVo.Domain.Models.Ad.ZenmeNia
{
    /// <summary>
    /// 导航创意
    /// </summary>
    public class ZenmeNiaGuideItemModel : ZenmeNiaItemModel
    {
        #region 属性
       
        /// <summary>
        /// 组合验证属性
        /// </summary>
        [JsonIgnore]
        [ZenmeNiaDelegateValidation(typeof(ZenmeNiaGuideItemModel))]
        public override object CompositedValidateProperty
        {
            // Returns the model itself, so the validation attached to this property receives the
            // whole item as its value, not a single field.
            get { return this; }
        }
       
        private string tagName;
        /// <summary>
        /// 标签名
        /// </summary>
        [JsonProperty("key")]
        public string RealTagName
        {
            get
            {
                return tagName;
            }
            set
            {
                // Trimmed here as well as in TagName, so a value that arrives straight from JSON
                // or from Clone is trimmed before it is stored.
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref tagName, value, "RealTagName");
                
            }
        }

        /// <summary>
        /// 界面显示标签名
        /// </summary>
        [JsonIgnore]
        [ColonValidation]
        [Required(ErrorMessage="标签名不能为空")]
        [MaxByteLength(8,ErrorMessage="标签名不能超过8字节")]
        [MinByteLength(4,ErrorMessage="标签名至少4字节")]
        public string TagName
        {
            get 
            {
                // Strips one trailing full-width colon for display, so a stored "ABCD：" reads back
                // as "ABCD". A null value or one without the colon is returned unchanged.
                if (RealTagName != null && RealTagName.EndsWith("："))
                    return RealTagName.Remove(RealTagName.Length - 1);
                   
                return RealTagName; 
            }
            set 
            {
                value = CommonHelper.TrimSpace(value);
                // Goes through the RealTagName setter, which trims again and stores the plain
                // text. The colon is added by a second assignment only for non-empty input, so
                // "ABCD" ends up as "ABCD：", while null or empty input is stored without a colon.
                RealTagName = value;
                ///采用动态后缀，会导致js干扰文本展示
                if (!string.IsNullOrEmpty(value))
                    RealTagName += "：";
                // Both names are raised because the stored text and the displayed text change
                // together.
                RaisePropertyChanged("RealTagName");
                RaisePropertyChanged("TagName");
                // Validates the colon-free value, so the Required, byte-length and ColonValidation
                // checks never see the colon this setter appends.
                ValidateProperty(value, "TagName");
            }
        }

        private ObservableCollection<ZenmeNiaGuideSubLinkItem> subLinkItems;
        /// <summary>
        /// 选项值
        /// </summary>
        [JsonProperty("values")]
        public ObservableCollection<ZenmeNiaGuideSubLinkItem> SubLinkItems
        {
            get { return subLinkItems; }
            // Only swaps the reference, with no validation and no change notification, so
            // replacing the collection does not by itself update its errors.
            set { subLinkItems = value; }
        }
        #endregion
        /// <summary>
        /// 复制自身
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Copies RealTagName rather than TagName, so the colon is carried over as stored and
            // the TagName setter's validation is not run on the copy.
            var other = new ZenmeNiaGuideItemModel()
            {
                Device = Device,
                RealTagName = RealTagName,
                SubLinkItems = new ObservableCollection<ZenmeNiaGuideSubLinkItem>()
            };
            // When the source has no options, the copy still gets an empty collection rather than
            // null.
            if (SubLinkItems != null)
            {
                // Each option is cloned into a new instance, so edits to the copy's options do not
                // reach the source's options.
                SubLinkItems.ForEach(subItem => other.subLinkItems.Add(subItem.Clone() as ZenmeNiaGuideSubLinkItem));
            }
            return other;
        }
        /// <summary>
        /// 需要验证的属性
        /// </summary>
        private static Dictionary<PropertyInfo, System.Collections.Generic.IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap =
            new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
        static ZenmeNiaGuideItemModel()
        {
            // Runs once for the type before first use and fills the shared map that ValidateAll
            // and Validate walk. All instances read this same dictionary.
            ConfigValidateProperties<ZenmeNiaGuideItemModel>(NeedvalidatePropertyMap);
        }
        /// <summary>
        /// 打开对话框的时候先触发
        /// </summary>
        public override void ValidateAll()
        {
            // With no collection, any earlier SubLinkItems error entry is left as it was.
            if (SubLinkItems != null)
            {
                List<ValidationResult> errorLst = new List<ValidationResult>();
                // Each option validates itself first, and its Errors are wrapped as
                // ValidationResults, so a single failing option marks the whole collection under
                // the one key SubLinkItems.
                SubLinkItems.ForEach(item =>
                {
                    item.ValidateAll();
                    if (item.HasErrors)
                        errorLst.AddRange(item.Errors.Select(b => new ValidationResult(b)));
                });
                // An empty list clears the entry, so once every option is fixed the collection
                // error goes away.
                if (errorLst.Count == 0)
                    ErrorsContainer.ClearErrors("SubLinkItems");
                else
                    ErrorsContainer.SetErrors("SubLinkItems", errorLst);
            }
            // Reads each mapped property from this instance by reflection and checks it against
            // the attributes cached for it.
            foreach (var pair in NeedvalidatePropertyMap)
                ValidateProperty(pair.Key.GetValue(this), pair.Value, pair.Key.Name);
            // Raised last, so listeners re-read HasCompositedError after both the options and the
            // item's own fields have been checked.
            RaisePropertyChanged("HasCompositedError");
        }
        /// <summary>
        /// Checks only the mapped properties. Unlike ValidateAll, it skips the options and raises
        /// no HasCompositedError change.
        /// </summary>
        public void Validate()
        {
            foreach (var pair in NeedvalidatePropertyMap)
                ValidateProperty(pair.Key.GetValue(this), pair.Value, pair.Key.Name);
        }
    }

    /// <summary>
    /// 选项
    /// </summary>
    public class ZenmeNiaGuideSubLinkItem: ValidatableBindableBase, ICloneable
    {
        /// <summary>
        /// 是否添加验证
        /// </summary>
        [JsonIgnore]
        protected bool IsAddRule { get; set; }
            
        private string _Title;
        /// <summary>
        /// 超链代码
        /// </summary>
        private string _Url;

        /// <summary>
        /// 需校验的属性
        /// </summary>
        private static Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap =
            new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
        static ZenmeNiaGuideSubLinkItem()
        {
            ZenmeNiaItemModel.ConfigValidateProperties<ZenmeNiaGuideSubLinkItem>(NeedvalidatePropertyMap);
        }
        private ZenmeNiaDeviceType _Device;
        /// <summary>
        /// Setting Device here runs AddRules, so every instance has its custom rules from
        /// construction on.
        /// </summary>
        public ZenmeNiaGuideSubLinkItem(ZenmeNiaDeviceType device)
        {
            Device = device;
        }
        public void AddRules()
        {
            // IsAddRule stops later Device changes from registering the same rules again.
            if (IsAddRule) return;
            IsAddRule = true;

            // A blank title passes and is left to Required. The number in the message is formatted
            // once, from the Device held at the first assignment, while the check itself reads Min
            // each time it runs.
            AddRule("Title",
               () => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) >= Min)
               .WithMessage(string.Format("链接文字至少{0}字节", Min));
            // Like the title rule, the three URL rules pass blank input and leave emptiness to
            // Required.
            AddRule("Url",
                () => string.IsNullOrWhiteSpace(Url) || CommonHelper.IsAllowUrlType(Url))
                .WithMessage("链接网址文件类型不支持");
            // Counts characters with Length, not the byte measure used for titles, so 1024 passes
            // and 1025 fails.
            AddRule("Url",
               () => string.IsNullOrWhiteSpace(Url) || Url.Length <= 1024)
               .WithMessage("链接网址过长");
            // The mobile allow list is passed only for Mobile; any other device passes null in its
            // place.
            AddRule("Url",
                () => string.IsNullOrWhiteSpace(Url) || CommonHelper.IsAllowDomain(Url, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite, Device== ZenmeNiaDeviceType.Mobile?Global.CurrentUser.MobileAllowWebsite:null))
                .WithMessage("链接网址与注册信息网址不一致");

        }
        /// <summary>
        /// 设备类型
        /// </summary>
        [JsonIgnore]
        public ZenmeNiaDeviceType Device
        {
            get
            {
                return _Device;

            }
            set
            {
                SetProperty(ref _Device, value, "Device");
                // AddRules is called on every set, but only the first call registers rules.
                AddRules();
            }
        }

        /// <summary>
        /// 最小长度
        /// </summary>
        [JsonIgnore]
        public int Min
        {
            get
            {
                // PC titles must measure at least 3 by GetUnicodeLength, and every other device at
                // least 4. A title measuring 3 passes on PC and fails on Mobile.
                return Device==ZenmeNiaDeviceType.PC?3:4;

            }
        }
        /// <summary>
        /// 超链文本
        /// </summary>
        [JsonProperty("dece")]
        [Required(ErrorMessage = "链接文字不能为空")]
        [MaxByteLength(16, ErrorMessage = "链接文字不能超过16字节")]
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                // Trimmed before storing, so the value validated and serialized under "dece" has
                // no outer spaces.
                value = Common.Utils.CommonHelper.TrimSpace(value);
                SetProperty(ref _Title, value, "Title");
                ValidateProperty(value, "Title");
            }
        }
        /// <summary>
        /// 超链代码
        /// </summary>
        [JsonProperty("url")]
        [Required(ErrorMessage = "链接网址不能为空")]
        public string Url
        {
            get
            {
                return _Url;
            }
            set
            {
                // Trimming runs before AddHttpPrefix, so the prefix step sees the URL without
                // leading spaces.
                value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));
                SetProperty(ref _Url, value, "Url");
                ValidateProperty(value, "Url");
            }
        }

        /// <summary>
        /// 复制自身
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // Built through the constructor and the setters, so the copy registers its own rules
            // and re-validates Title and Url.
            return new ZenmeNiaGuideSubLinkItem(Device)
            {
                 Title=Title,
                 Url=Url,
            };
        }

        /// <summary>
        /// 打开对话框的时候先触发
        /// </summary>
        public override void ValidateAll()
        {
            // Walks the type's shared map and validates each recorded property, read by reflection
            // from this instance.
            foreach (var pair in NeedvalidatePropertyMap)
                ValidateProperty(pair.Key.GetValue(this), pair.Value, pair.Key.Name);
        }

       
    }
}
