/*
 * Holds one item of a window style (picture, name, optional description and link), serialized as
 * iurl, title, desc and url in that order. Setters trim text, add an http prefix to the link and
 * validate the required fields as they are set. ValidateAll rechecks them from a static map of
 * reflected validation attributes built once per class, and Clone copies the item through its
 * setters.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using EvroVo.Common.Utils;
using EvroVo.Domain.Validation;
using Newtonsoft.Json;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 凤舞橱窗 item: one product with its picture, name, optional description and link.
    /// </summary>
    public class ZenmeNiaWindowItemModel : ZenmeNiaItemModel
    {
        private string _Picture;
        private string _Title;
        private string _ProductDesc;
        private string _Url;

        [JsonProperty("iurl", Order = 1)]
        [Required(ErrorMessage = "商品图片不能为空")]
        public string Picture
        {
            get { return _Picture; }
            set
            {
                SetProperty(ref _Picture, value);
                ValidateProperty(value);
                // HasSetPicture has no setter of its own, so the Picture setter announces its
                // change.
                RaisePropertyChanged(nameof(HasSetPicture));
            }
        }

        /// <summary>
        /// Not serialized; it only tells views whether a picture has been chosen.
        /// </summary>
        [JsonIgnore]
        public bool HasSetPicture
        {
            get { return !string.IsNullOrEmpty(Picture); }
        }

        [JsonProperty("title", Order = 2)]
        [Required(ErrorMessage = "商品名称不能为空")]
        public string Title
        {
            get { return _Title; }
            set
            {
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref _Title, value);
                ValidateProperty(value);
            }
        }

        /// <summary>
        /// It has no Required attribute and no validation call, so the description is optional; a
        /// null value leaves the desc key out of the JSON.
        /// </summary>
        [JsonProperty("desc", Order = 3, NullValueHandling = NullValueHandling.Ignore)]
        public string ProductDesc
        {
            get { return _ProductDesc; }
            set
            {
                value = CommonHelper.TrimSpace(value);
                SetProperty(ref _ProductDesc, value);
            }
        }

        [JsonProperty("url", Order = 4)]
        [Required(ErrorMessage = "商品链接网址不能为空")]
        [UrlValidation]
        public string Url
        {
            get { return _Url; }
            set
            {
                // Trimmed and prefixed before storing, so the UrlValidation check receives the
                // normalized link.
                value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));
                SetProperty(ref _Url, value);
                ValidateProperty(value);
            }
        }

        static Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap = new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
        static ZenmeNiaWindowItemModel()
        {
            ConfigValidateProperties<ZenmeNiaWindowItemModel>(NeedvalidatePropertyMap);
        }

        public override void ValidateAll()
        {
            foreach (var item in NeedvalidatePropertyMap)
            {
                ValidateProperty(item.Key.GetValue(this), item.Value, item.Key.Name);
            }
            // Raised once, after every annotated property has been checked.
            RaisePropertyChanged(nameof(HasCompositedError));
        }

        public override object Clone()
        {
            // Device is copied along with the four item properties, and each assignment reruns the
            // setters' trimming and validation.
            return new ZenmeNiaWindowItemModel { Device = Device, Picture = Picture, Title = Title, ProductDesc = ProductDesc, Url = Url };
        }
    }
}
