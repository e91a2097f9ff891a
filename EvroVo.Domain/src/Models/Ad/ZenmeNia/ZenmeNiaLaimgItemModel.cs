/*
 * Defines two picture ad items and the sub-link entries the second one carries. Both picture items
 * store an image address under "iurl", validate it when it is set, and raise HasSetPicture so
 * bound views see the picture appear or disappear. The sub-link variant's ValidateAll folds every
 * entry's errors into one SubLinkItems entry before running the base validation. Each sub-link
 * trims its text and prefixes its URL. From construction on, it also carries rules on title,
 * description and URL whose bounds depend on whether Device is PC.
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

namespace EvroVo.Domain.Models.Ad.ZenmeNia
{
    /// <summary>
    /// 图片创意
    /// </summary>
    public class ZenmeNiaLaimgItemModel: ZenmeNiaItemModel
    {
        private string picture;
     
        /// <summary>
        /// 图片地址
        /// </summary>

        [JsonProperty("iurl", Order = 1)]
        [Required(ErrorMessage = "商品图片不能为空")]
        public string Picture
        {
            get { return picture; }
            set
            {
                SetProperty(ref picture, value, "Picture");
                ValidateProperty(value, "Picture");
                // HasSetPicture is computed from Picture and has no setter of its own, so its
                // change is raised by hand after every set.
                RaisePropertyChanged("HasSetPicture");
            }
        }
       
        [JsonIgnore]
        public bool HasSetPicture
        {
            // True for any non-empty address, including one made only of spaces, since Picture is
            // not trimmed.
            get { return !string.IsNullOrEmpty(Picture); }
        }

        /// <summary>
        /// 复制自身
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Copies only Device and Picture. Going through the setter re-validates the copy's
            // Picture.
            return new ZenmeNiaLaimgItemModel()
            {
                Device=Device,
                Picture = Picture
            };
        }
    }//end class

    /// <summary>
    /// 图片子链创意
    /// </summary>
    public class ZenmeNiaLaimgSublinksItemModel : ZenmeNiaItemModel
    {
        private string picture;

        /// <summary>
        /// 图片地址
        /// </summary>

        [JsonProperty("iurl", Order = 1)]
        [Required(ErrorMessage = "商品图片不能为空")]
        public string Picture
        {
            get { return picture; }
            set
            {
                SetProperty(ref picture, value, "Picture");
                ValidateProperty(value, "Picture");
                // Raised by hand for the same reason as in the single-picture item.
                RaisePropertyChanged("HasSetPicture");
            }
        }

        [JsonIgnore]
        public bool HasSetPicture
        {
            get { return !string.IsNullOrEmpty(Picture); }
        }

        private ObservableCollection<LaimgSublinkItem> subLinkItems;
        /// <summary>
        /// 链接集合,最多三位
        /// </summary>
        [JsonProperty("sublinks", Order =2)]
        public ObservableCollection<LaimgSublinkItem> SubLinkItems
        {
            get { return subLinkItems; }
            // Only swaps the reference, so replacing the collection neither validates it nor
            // refreshes its error entry.
            set { subLinkItems = value; }
        }

        /// <summary>
        /// 复制自身
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy always gets its own collection, which is empty when the source has none.
            var other = new ZenmeNiaLaimgSublinksItemModel()
            {
                Device = Device,
                Picture = Picture,
                SubLinkItems = new ObservableCollection<LaimgSublinkItem>()
            };
            if (SubLinkItems!=null)
            {
                // Each sub-link is cloned individually, so the copy shares no entries with the
                // source.
                SubLinkItems.ForEach(subItem => other.subLinkItems.Add(subItem.Clone() as LaimgSublinkItem));
            }
            return other;
        }
        public override void ValidateAll()
        {
            // A null collection leaves any earlier SubLinkItems entry untouched.
            if (SubLinkItems != null)
            {
                List<ValidationResult> errorLst = new List<ValidationResult>();
                // Every entry validates itself, and all of their messages are gathered under the
                // single key SubLinkItems.
                SubLinkItems.ForEach(item =>
                {
                    item.ValidateAll();
                    if (item.HasErrors)
                        errorLst.AddRange(item.Errors.Select(b => { return new ValidationResult(b); }));
                });
                if (errorLst.Count == 0)
                    ErrorsContainer.ClearErrors("SubLinkItems");
                else
                    ErrorsContainer.SetErrors("SubLinkItems", errorLst);
            }
            // Base validation runs last, after the collection entry has been refreshed.
            base.ValidateAll();
        }
    }
    /// <summary>
    /// A single sub-link of a picture item. JSON Order writes desc first, then title, then url.
    /// </summary>
    public class LaimgSublinkItem : ValidatableBindableBase, ICloneable
    {
       
        private string title;
        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title",Order=2)]
        [Required(ErrorMessage="子链文字不能为空")]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref title, value, "Title");
                ValidateProperty(value, "Title");
            }
        }
        private string url;
        /// <summary>
        /// 链接地址
        /// </summary>
        [JsonProperty("url",Order=3)]
        [Required(ErrorMessage = "链接网址不能为空")]
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                // Trimming comes before AddHttpPrefix, so leading spaces do not affect the
                // prefixing.
                value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));
                SetProperty(ref url, value, "Url");
                ValidateProperty(value, "Url");
            }
        }

        private string desc;
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("desc",Order=1)]
        public string Desc
        {
            get
            {
                return desc;
            }
            set
            {
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref desc, value, "Desc");
                // Desc carries no validation attributes; its limits are the rules registered in
                // AddRules.
                ValidateProperty(value, "Desc");
            }
        }
       
        /// <summary>
        /// 是否添加验证
        /// </summary>
        [JsonIgnore]
        protected bool IsAddRule { get; set; }

        private ZenmeNiaDeviceType device;
        /// <summary>
        /// 设备类型
        /// </summary>
        [JsonIgnore]
        public ZenmeNiaDeviceType Device
        {
            get
            {
                return device;

            }
            set
            {
                SetProperty(ref device, value, "Device");
                AddRules();
            }
        }

        public LaimgSublinkItem(ZenmeNiaDeviceType device)
        {
            // Assigning Device here registers the rules, so a new entry is never without them.
            Device = device;
        }
        public void AddRules()
        {
            // Guards against a second registration when Device changes later.
            if (IsAddRule) return;
            IsAddRule = true;

            // Blank titles pass and are left to Required. Otherwise a PC title must measure 4 to
            // 12 by GetUnicodeLength, and any other device 8 to 10. A PC title measuring 13 fails
            // the next rule; a Mobile title measuring 6 fails this one. Both messages take their
            // number from the Device at first assignment.
            AddRule("Title",
               () => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) >=
              (Device == ZenmeNiaDeviceType.PC ? 4 : 8))
               .WithMessage(string.Format("子链文字至少{0}字节", Device == ZenmeNiaDeviceType.PC ? 4 : 8));

            AddRule("Title",
            () => string.IsNullOrWhiteSpace(Title) || CommonHelper.GetUnicodeLength(Title) <=
           (Device == ZenmeNiaDeviceType.PC ? 12 : 10))
            .WithMessage(string.Format("子链文字不能超过{0}字节", Device == ZenmeNiaDeviceType.PC ? 12 : 10));

            // Because && binds before ||, a Mobile entry passes when Desc is blank. Otherwise the
            // length must reach 8 on PC and int.MaxValue anywhere else, which no real description
            // reaches, so a non-PC entry passes only with a blank Desc.
            AddRule("Desc",
               () => Device == ZenmeNiaDeviceType.Mobile && string.IsNullOrWhiteSpace(Desc) ||
               CommonHelper.GetUnicodeLength(Desc) >= (Device == ZenmeNiaDeviceType.PC ? 8 : int.MaxValue))
               .WithMessage("子链描述至少8字节");

            // The upper bound is 20 on PC and int.MinValue elsewhere, so on PC Desc must measure 8
            // to 20. A blank Desc on PC is not excused by the first clause and goes to the length
            // checks.
            AddRule("Desc",
            () => Device == ZenmeNiaDeviceType.Mobile && string.IsNullOrWhiteSpace(Desc) ||
            CommonHelper.GetUnicodeLength(Desc) <=
           (Device == ZenmeNiaDeviceType.PC ? 20 : int.MinValue))
            .WithMessage("子链描述不能超过20字节");

            // The URL rules pass blank input, leaving emptiness to Required. They then check the
            // file type, a limit of 1024 characters and the registered domains.
            AddRule("Url",
                () => string.IsNullOrWhiteSpace(Url) || CommonHelper.IsAllowUrlType(Url))
                .WithMessage("链接网址文件类型不支持");
            AddRule("Url",
               () => string.IsNullOrWhiteSpace(Url) || Url.Length <= 1024)
               .WithMessage("链接网址过长");
            AddRule("Url",
                () => string.IsNullOrWhiteSpace(Url) ||
                CommonHelper.IsAllowDomain(Url, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite,
                Device == ZenmeNiaDeviceType.Mobile ? Global.CurrentUser.MobileAllowWebsite : null))
                .WithMessage("链接网址与注册信息网址不一致");
            
        }

        /// <summary>
        /// 复制自身
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Device is set first, through the constructor, so the copy's rules match. Title, Url
            // and Desc then go through their setters, which trim and validate again.
            var other = new LaimgSublinkItem(Device)
            {
                Title = Title,
                Url = Url,
                Desc = Desc
            };
            return other;
        }
    }
}
