/*
 * Models a short link-list ad item: a label stored with a trailing full-width colon, plus a list
 * of link entries. TagName drops the colon and carries the required, colon and 4 to 8 byte checks,
 * while RealTagName is what is written to JSON under "key". The link entries are a nested type
 * whose title is capped at 14 bytes and whose custom minimum is 4 for every device. ValidateAll
 * checks every link first and folds their errors into one SubLinkItems entry. It then validates
 * the item's mapped properties and raises HasCompositedError.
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
    public class ZenmeNiaShortGuideItemModel : ZenmeNiaItemModel
    {
        #region 属性
       
        /// <summary>
        /// 组合验证属性
        /// </summary>
        [JsonIgnore]
        [ZenmeNiaDelegateValidation(typeof(ZenmeNiaShortGuideItemModel))]
        public override object CompositedValidateProperty
        {
            // Hands the whole item to the delegate validation attribute, rather than a single
            // field value.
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
                // Trimmed on every path in, including JSON deserialization and Clone.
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
        [MinByteLength(4, ErrorMessage = "标签名至少4字节")]
        [MaxByteLength(8, ErrorMessage = "标签名不能超过8字节")]
        public string TagName
        {
            get 
            {
                // Drops one trailing full-width colon, so "ABCD：" displays as "ABCD". Null and
                // colon-free values pass through unchanged.
                if (RealTagName != null && RealTagName.EndsWith("："))
                    return RealTagName.Remove(RealTagName.Length - 1);
                   
                return RealTagName; 
            }
            set 
            {
                value = CommonHelper.TrimSpace(value);
                // Stores the trimmed text first, then appends the colon only when the text is
                // non-empty, so clearing the label leaves no stray colon.
                RealTagName = value;
                ///采用动态后缀，会导致js干扰文本展示
                if (!string.IsNullOrEmpty(value))
                    RealTagName += "：";
                // Stored and displayed text change together, so both notifications are needed.
                RaisePropertyChanged("RealTagName");
                RaisePropertyChanged("TagName");
                // Validation sees the text without the colon, which keeps the colon out of the
                // byte count.
                ValidateProperty(value, "TagName");
            }
        }

        private ObservableCollection<ZenmeNiaShortGuideSubLinkItem> subLinkItems;
        /// <summary>
        /// 选项值
        /// </summary>
        [JsonProperty("values")]
        public ObservableCollection<ZenmeNiaShortGuideSubLinkItem> SubLinkItems
        {
            get { return subLinkItems; }
            // A plain reference swap with no notification or validation of the new collection.
            set { subLinkItems = value; }
        }
        #endregion

        /// <summary>
        /// 复制自身
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Copies the stored label with its colon through RealTagName, which avoids running
            // TagName's validation on the copy.
            var other = new ZenmeNiaShortGuideItemModel()
            {
                Device = Device,
                RealTagName = RealTagName,
                SubLinkItems = new ObservableCollection<ZenmeNiaShortGuideSubLinkItem>()
            };
            // A source without links still produces a copy with an empty, non-null collection.
            if (SubLinkItems != null)
            {
                // Each link is cloned separately, so the copy and the source share no entries.
                SubLinkItems.ForEach(subItem => other.subLinkItems.Add(subItem.Clone() as ZenmeNiaShortGuideSubLinkItem));
            }
            return other;
        }
        /// <summary>
        /// 需要验证的属性
        /// </summary>
        private static Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap =
            new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
        static ZenmeNiaShortGuideItemModel()
        {
            // Fills this type's shared map once, before the first instance is used.
            ConfigValidateProperties<ZenmeNiaShortGuideItemModel>(NeedvalidatePropertyMap);
        }
        /// <summary>
        /// 打开对话框的时候先触发
        /// </summary>
        public override void ValidateAll()
        {
            // If the collection is null, the previous SubLinkItems error state is kept.
            if (SubLinkItems != null)
            {
                List<ValidationResult> errorLst = new List<ValidationResult>();
                // Each link validates itself, and any messages it has are wrapped and added to one
                // combined list.
                SubLinkItems.ForEach(item =>
                {
                    item.ValidateAll();
                    if (item.HasErrors)
                        errorLst.AddRange(item.Errors.Select(b => new ValidationResult(b)));
                });
                // The entry is cleared only when no link reports an error.
                if (errorLst.Count == 0)
                    ErrorsContainer.ClearErrors("SubLinkItems");
                else
                    ErrorsContainer.SetErrors("SubLinkItems", errorLst);
            }
            // The item's own mapped properties are validated after the links.
            foreach (var pair in NeedvalidatePropertyMap)
                ValidateProperty(pair.Key.GetValue(this), pair.Value, pair.Key.Name);
            // Raised at the end, so HasCompositedError is re-read once all checks are done.
            RaisePropertyChanged("HasCompositedError");
        }
        /// <summary>
        /// Validates only the mapped properties, without the links and without the
        /// HasCompositedError notification.
        /// </summary>
        public void Validate()
        {
            foreach (var pair in NeedvalidatePropertyMap)
                ValidateProperty(pair.Key.GetValue(this), pair.Value, pair.Key.Name);
        }

        /// <summary>
        /// 超链接
        /// </summary>
        public class ZenmeNiaShortGuideSubLinkItem : ValidatableBindableBase, ICloneable
        {
          

            private string _Title;
            /// <summary>
            /// 超链名称
            /// </summary>
            [JsonProperty("dece")]
            [Required(ErrorMessage = "链接文字不能为空")]
            [MaxByteLength(14, ErrorMessage = "链接文字不能超过14字节")]
            public string Title
            {
                get
                {
                    return _Title;
                }
                set
                {
                    // Trimmed before storing, so validation and the "dece" JSON value see the text
                    // without outer spaces.
                    value = CommonHelper.TrimSpace(value);
                    SetProperty(ref _Title, value, "Title");
                    ValidateProperty(value, "Title");
                }
            }
            /// <summary>
            /// 超链代码
            /// </summary>
            private string _Url;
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
                    // Trims first, then adds the HTTP prefix, before storing and validating.
                    value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));
                    SetProperty(ref _Url, value, "Url");
                    ValidateProperty(value, "Url");
                }
            }

            /// <summary>
            /// 需校验的属性
            /// </summary>
            private static Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap =
                new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
            static ZenmeNiaShortGuideSubLinkItem()
            {
                // Uses the helper on ZenmeNiaItemModel to fill this nested type's own map once.
                ZenmeNiaItemModel.ConfigValidateProperties<ZenmeNiaShortGuideSubLinkItem>(NeedvalidatePropertyMap);
            }
            private ZenmeNiaDeviceType _Device;
            public ZenmeNiaShortGuideSubLinkItem(ZenmeNiaDeviceType device)
            {
                // Setting Device here triggers AddRules, so rules exist from construction on.
                Device = device;
            }
           
            public void AddRules()
            {
                // Only the first call registers rules; later Device changes return at once.
                if (IsAddRule) return;
                IsAddRule = true;

                // A blank title passes here and is left to Required. Otherwise it must measure at
                // least 4 by GetUnicodeLength, so together with the 14-byte cap the accepted range
                // is 4 to 14.
                AddRule("Title",
                   () => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) >= Min)
                   .WithMessage(string.Format("链接文字至少{0}字节", Min));
                // The URL rules each pass blank input, leaving that case to Required.
                AddRule("Url",
                    () => string.IsNullOrWhiteSpace(Url) || CommonHelper.IsAllowUrlType(Url))
                    .WithMessage("链接网址文件类型不支持");
                // Measured in characters with Length: 1024 passes and 1025 fails.
                AddRule("Url",
                   () => string.IsNullOrWhiteSpace(Url) || Url.Length <= 1024)
                   .WithMessage("链接网址过长");
                // The mobile allow list takes part in the domain check only for Mobile; other
                // devices pass null.
                AddRule("Url",
                    () => string.IsNullOrWhiteSpace(Url) || CommonHelper.IsAllowDomain(Url, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite, Device== ZenmeNiaDeviceType.Mobile?Global.CurrentUser.MobileAllowWebsite:null))
                    .WithMessage("链接网址与注册信息网址不一致");

            }
            public virtual object Clone()
            {
                // The constructor sets Device and its rules before Title and Url go through their
                // trimming and validating setters.
                return new ZenmeNiaShortGuideSubLinkItem(Device)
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
                // Validates each property in the shared map, read by reflection from this
                // instance.
                foreach (var pair in NeedvalidatePropertyMap)
                    ValidateProperty(pair.Key.GetValue(this), pair.Value, pair.Key.Name);
            }
            /// <summary>
            /// 最小长度
            /// </summary>
            [JsonIgnore]
            public int Min
            {
                get
                {
                    // Fixed at 4 whatever the Device, unlike the PC minimum of 3 in the longer
                    // guide's link entry.
                    return 4;

                }
            }
            /// <summary>
            /// 是否添加验证
            /// </summary>
            [JsonIgnore]
            protected bool IsAddRule { get; set; }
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
                    // Called on every set, but the IsAddRule guard lets only the first call
                    // register rules.
                    AddRules();
                }
            }

          
        }
    }
}
