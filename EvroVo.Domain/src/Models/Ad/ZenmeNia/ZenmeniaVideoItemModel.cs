/*
 * Holds one item of a video style as three required strings, serialized to JSON as video, iurl and
 * url in that order; the link is also checked by UrlValidation. Each setter stores and validates
 * its value at once, while ValidateAll rechecks every annotated property through a map of
 * reflected attributes that the static constructor builds once per class.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using EvroVo.Common.Utils;
using EvroVo.Domain.Validation;
using Newtonsoft.Json;

namespace EvroVo.Domain.Models.Ad.ZenmeNia
{
    /// <summary>
    /// 凤舞微视: the video, its cover picture and the link it opens.
    /// </summary>
    public class ZenmeniaVideoItemModel : ZenmeNiaItemModel
    {
        private string _VideoUrl;
        private string _CoverIurl;
        private string _Url;

        [JsonProperty("video", Order = 1)]
        [Required(ErrorMessage = "视频不能为空")]
        public string VideoUrl
        {
            get { return _VideoUrl; }
            set
            {
                SetProperty(ref _VideoUrl, value);
                ValidateProperty(value);
            }
        }

        [JsonProperty("iurl", Order = 2)]
        [Required(ErrorMessage = "封面图片不能为空")]
        public string CoverIurl
        {
            get { return _CoverIurl; }
            set
            {
                SetProperty(ref _CoverIurl, value);
                ValidateProperty(value);
            }
        }

        [JsonProperty("url", Order = 3)]
        [Required(ErrorMessage = "链接网址不能为空")]
        [UrlValidation]
        public string Url
        {
            get { return _Url; }
            set
            {
                // The link is trimmed and given an http prefix before it is stored, so validation
                // and serialization see the normalized text rather than what was typed.
                value = CommonHelper.AddHttpPrefix(CommonHelper.TrimSpace(value));
                SetProperty(ref _Url, value);
                ValidateProperty(value);
            }
        }

        /// <summary>
        /// Static, so every instance of this class shares the map and it is filled only once.
        /// </summary>
        static Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>> NeedvalidatePropertyMap = new Dictionary<PropertyInfo, IEnumerable<ValidationAttribute>>();
        static ZenmeniaVideoItemModel()
        {
            ConfigValidateProperties<ZenmeniaVideoItemModel>(NeedvalidatePropertyMap);
        }

        public override void ValidateAll()
        {
            foreach (var item in NeedvalidatePropertyMap)
            {
                ValidateProperty(item.Key.GetValue(this), item.Value, item.Key.Name);
            }
            // Raised after the loop so bindings reread HasCompositedError once every property has
            // been checked.
            RaisePropertyChanged(nameof(HasCompositedError));
        }

        public override object Clone()
        {
            // Assigning through the setters reruns trimming, prefixing and validation on the copy.
            return new ZenmeniaVideoItemModel { VideoUrl = VideoUrl, CoverIurl = CoverIurl, Url = Url };
        }
    }
}
