/*
 * Data-annotation check for a URL, run as ordered tests: allowed type, length up to Length
 * characters, then domain against the current user's Website and AllowWebsite, plus
 * MobileAllowWebsite when IsMobile is set. Each failure sets ErrorMessage to Prefix plus its own
 * reason before returning false. Empty or whitespace values pass without any test.
 */
namespace EvroVo.Domain.Validation
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using EvroVo.Common.Utils;
    using EvroVo.Domain.Models;

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter |
                    AttributeTargets.Property, AllowMultiple = false)]
    public class UrlValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// 是否为移动
        /// </summary>
        public bool IsMobile { get; set; }

        /// <summary>
        /// 长度
        /// </summary>
        public int Length { get; set; } = 1024;

        /// <summary>
        /// 前缀
        /// </summary>
        public string Prefix { get; set; } = "链接网址";

        /// <summary>
        /// 检查网址
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool IsValid(object value)
        {
            string url = value?.ToString() ?? "";
            if (string.IsNullOrWhiteSpace(url))
            {
                return true;
            }

            //检查类型
            if (!CommonHelper.IsAllowUrlType(url))
            {
                ErrorMessage = string.Format("{0}文件类型不支持", this.Prefix);
                return false;
            }

            //检查长度
            if (url.Length > this.Length)
            {
                ErrorMessage = string.Format("{0}过长", this.Prefix);
                return false;
            }

            //检查白名单
            string mobileAllowWebsite = IsMobile ? Global.CurrentUser.MobileAllowWebsite : null;
            if (!CommonHelper.IsAllowDomain(url, Global.CurrentUser.Website, Global.CurrentUser.AllowWebsite, mobileAllowWebsite))
            {
                ErrorMessage = string.Format("{0}与注册信息网址不一致", this.Prefix);
                return false;
            }

            return true;
        }
    }
}
