/*
 * Runs the domain's validation attributes on sample strings. They are the colon rule, the tag rule
 * with excluded text, and the URL rule, which checks the address against the current user's
 * website and a length limit.
 */
using EvroVo.Domain.Models;
using EvroVo.Domain.Validation;
using Xunit;

namespace EvroVo.Tests.Domain
{
    [Collection("Global")]
    public class ValidationAttributeTests
    {
        [Fact]
        public void ColonRuleRejectsOnlyTheFullWidthColon()
        {
            var rule = new ColonValidationAttribute();
            Assert.True(rule.IsValid("品牌:春季"));
            Assert.False(rule.IsValid("品牌：春季"));
            Assert.Equal("标签名不能输入：", rule.ErrorMessage);
        }

        [Fact]
        public void TagRuleRejectsExcludedTextAndPassesBlank()
        {
            var rule = new TagValidationAttribute { Excludes = new[] { "{", "}" } };
            Assert.False(rule.IsValid("春季{关键词}"));
            Assert.True(rule.IsValid("春季促销"));
            // Text containing any excluded string fails; whitespace-only input passes.
            Assert.True(rule.IsValid(" "));
        }

        [Fact]
        public void UrlRuleChecksLengthAndTheRegisteredSite()
        {
            DomainTestContext.Ensure();
            Global.CurrentUser = new Account { UserId = 9100, Website = "shop.example", AllowWebsite = "" };
            var rule = new UrlValidationAttribute { Length = 40, Prefix = "商品链接" };

            Assert.True(rule.IsValid("http://www.shop.example/a"));
            Assert.False(rule.IsValid("http://other.example/a"));
            Assert.Equal("商品链接与注册信息网址不一致", rule.ErrorMessage);
            // The 24-character prefix plus forty more makes 64, over the Length of 40;
            // ErrorMessage is read after each failure because it changes to the latest reason.
            Assert.False(rule.IsValid("http://www.shop.example/" + new string('a', 40)));
            Assert.Equal("商品链接过长", rule.ErrorMessage);
            Global.CurrentUser = null;
        }
    }
}
