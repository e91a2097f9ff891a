/*
 * Holds a bindable, validated bottom button of a product promotion ad: a label and a link. Each
 * setter normalizes its input, stores it through SetProperty and revalidates that property.
 * Validation combines the attribute rules on the properties with the link rules that the
 * constructor registers once through AddRules. Clone copies both values through the setters, so
 * the copy is normalized and validated the same way.
 */
using Newtonsoft.Json;
using EvroVo.Common.Utils;
using EvroVo.Common.Validation;
using System.ComponentModel.DataAnnotations;

namespace EvroVo.Domain.Models.Ad.ZenmeNia
{
    /// <summary>
    /// 产品推广底部链接
    /// </summary>
    public class ProductBottomUrl : ValidatableBindableBase, System.ICloneable
    {
        /// <summary>
        /// button文字
        /// </summary>
        private string bottomName;
        /// <summary>
        /// button链接
        /// </summary>
        private string bottomUrl;
        private bool isSelected;

        /// <summary>
        /// 是否选中
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        public ProductBottomUrl()
        {
            AddRules();
        }

        /// <summary>
        /// 是否已添加验证规则，避免重复添加
        /// </summary>
        [JsonIgnore]
        protected bool IsAddRule { get; set; }

        /// <summary>
        /// Serialized as "name"; the label must be present and between 6 and 12 bytes as measured
        /// by the byte-length attributes.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name", Order = 1)]
        [RequiredAttribute(ErrorMessage = "button文字不能为空")]
        [MaxByteLength(12, ErrorMessage = "button文字不能超过12字节")]
        [MinByteLength(6, ErrorMessage = "button文字至少6字节")]
        public string BottomName
        {
            get { return bottomName; }
            set
            {
                value = CommonHelper.TrimSpace(value);
                SetProperty<string>(ref bottomName, value);
                this.ValidateProperty(value);
            }
        }

        [Newtonsoft.Json.JsonProperty("url", Order = 2)]
        [Required(ErrorMessage = "button链接不能为空")]
        public string BottomUrl
        {
            get { return bottomUrl; }
            set
            {
                // The link passes through TrimSpace and AddHttpPrefix before it is stored, so
                // validation and serialization see the normalized string, not the raw input.
                value = value.TrimSpace().AddHttpPrefix();
                SetProperty<string>(ref bottomUrl, value);
                this.ValidateProperty(value);
            }
        }

        public void AddRules()
        {
            // IsAddRule keeps a second call from registering the same three link rules again after
            // the constructor's call.
            if (IsAddRule)
            {
                return;
            }

            IsAddRule = true;

            // Each link rule passes on a blank link and leaves emptiness to the Required
            // attribute. The rules check file type, a 1024-character limit, and the domain against
            // the current user's Website and AllowWebsite.
            AddRule("BottomUrl", () => string.IsNullOrWhiteSpace(BottomUrl) || CommonHelper.IsAllowUrlType(BottomUrl))
            .WithMessage($"button链接文件类型不支持");

            AddRule(nameof(BottomUrl), () => string.IsNullOrWhiteSpace(BottomUrl) || BottomUrl.Length <= 1024)
                .WithMessage($"button链接过长");

            AddRule("BottomUrl", () => string.IsNullOrWhiteSpace(BottomUrl) || BottomUrl.IsAllowDomain(Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite))
            .WithMessage($"button链接与注册信息网址不一致");
        }

        /// <summary>
        /// IsSelected is not copied, so a clone starts unselected.
        /// </summary>
        public object Clone()
        {
            return new ProductBottomUrl()
            {
                BottomName = this.BottomName,
                BottomUrl = this.BottomUrl
            };
        }
    }
}
