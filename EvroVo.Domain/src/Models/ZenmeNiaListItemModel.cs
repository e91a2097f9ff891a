/*
 * Describes one list item of a ZenmeNia entry, whose five text properties are written to JSON
 * under fixed keys and checked by data-annotation rules. Most setters trim spaces, and Url is also
 * passed through AddHttpPrefix; each setter then stores the value and validates it straight away.
 * The static constructor fills a shared map of properties and their validation attributes through
 * ConfigValidateProperties. ValidateAll runs every entry of that map against the current instance.
 * Clone builds a new item through the same setters, so trimming and validation run again on the
 * copy.
 */
using Newtonsoft.Json;
using EvroVo.Common.Validation;
using EvroVo.Domain.Validation;
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace EvroVo.Domain.Models
{
    public class ZenmeNiaListItemModel : ZenmeNiaItemModel
    {
        /// <summary>
        /// Limits are counted in bytes, not characters: the title must be 2 to 28 bytes. The value
        /// is trimmed before SetProperty, so validation sees the trimmed text.
        /// </summary>
        [JsonProperty("title", Order = 1)]
        [Required(ErrorMessage = "商品名称不能为空")]
        [MinByteLength(2, ErrorMessage = "商品名称至少{1}字节")]
        [MaxByteLength(28, ErrorMessage = "商品名称不能超过{1}字节")]
        public string Title
        {
            get { return _Title; }
            set
            {
                value = Common.Utils.CommonHelper.TrimSpace(value);
                SetProperty(ref _Title, value);
                ValidateProperty(value);
            }
        }

        /// <summary>
        /// Has no Required attribute and uses NullValueHandling.Ignore, so a null value is left out
        /// of the JSON. Its byte limits are 2 to 12.
        /// </summary>
        [JsonProperty("dece1", NullValueHandling = NullValueHandling.Ignore)]
        [MinByteLength(2, ErrorMessage = "商品描述至少{1}字节")]
        [MaxByteLength(12, ErrorMessage = "商品描述不能超过{1}字节")]
        public string ProductDesc
        {
            get { return _ProductDesc; }
            set
            {
                value = Common.Utils.CommonHelper.TrimSpace(value);
                SetProperty(ref _ProductDesc, value);
                ValidateProperty(value);
            }
        }
        /// <summary>
        /// Required, unlike ProductDesc, and written to the JSON even when it is null.
        /// </summary>
        [JsonProperty("dece2")]
        [Required(ErrorMessage = "描述不能为空")]
        [MinByteLength(2, ErrorMessage = "描述至少{1}字节")]
        [MaxByteLength(12, ErrorMessage = "描述不能超过{1}字节")]
        public string Desc
        {
            get { return _Desc; }
            set
            {
                value = Common.Utils.CommonHelper.TrimSpace(value);
                SetProperty(ref _Desc, value);
                ValidateProperty(value);
            }
        }

        /// <summary>
        /// Only Required applies here, and unlike the other text properties the value is not
        /// trimmed.
        /// </summary>
        [JsonProperty("dece3")]
        [Required(ErrorMessage = "点击标签不能为空")]
        public string Tag
        {
            get { return _Tag; }
            set
            {
                SetProperty(ref _Tag, value);
                ValidateProperty(value);
            }
        }


        /// <summary>
        /// Trimmed first and then passed to AddHttpPrefix. The resulting string is what gets stored
        /// and checked by Required and UrlValidation.
        /// </summary>
        [JsonProperty("url", Order = 1)]
        [Required(ErrorMessage = "商品链接网址不能为空")]
        [UrlValidation]
        public string Url
        {
            get { return _Url; }
            set
            {
                value = Common.Utils.CommonHelper.AddHttpPrefix(Common.Utils.CommonHelper.TrimSpace(value));
                SetProperty(ref _Url, value);
                ValidateProperty(value);

            }
        }
        /// <summary>
        /// Returns the instance itself, so the ZenmeNiaDelegateValidation attribute receives the
        /// whole item rather than a single value. JsonIgnore keeps it out of the JSON.
        /// </summary>
        [JsonIgnore]
        [ZenmeNiaDelegateValidation(typeof(ZenmeNiaListItemModel))]
        public override object CompositedValidateProperty
        {
            get { return this; }
        }

        private string _Title;
        private string _ProductDesc;
        private string _Desc;
        private string _Tag;
        private string _Url;

        /// <summary>
        /// Filled once for this type by the static constructor and shared by all instances;
        /// ValidateAll reads it.
        /// </summary>
        static Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap = new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
        static ZenmeNiaListItemModel()
        {
            ZenmeNiaItemModel.ConfigValidateProperties<ZenmeNiaListItemModel>(NeedvalidatePropertyMap);
        }

        /// <summary>
        /// Reads each mapped property by reflection and validates it with its attribute list under
        /// its own name. Properties that were never assigned are therefore checked as well.
        /// </summary>
        public override void ValidateAll()
        {
            foreach (var item in NeedvalidatePropertyMap)
            {
                ValidateProperty(item.Key.GetValue(this), item.Value, item.Key.Name);
            }
        }

        public override object Clone()
        {
            return new ZenmeNiaListItemModel
            {
                Title = Title,
                ProductDesc = ProductDesc,
                Desc = Desc,
                Tag = Tag,
                Url = Url                
            };
        }
    }


}
