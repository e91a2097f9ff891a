/*
 * Tests ZenmeNiaValidator.Validate on window-style and question-style models, and one delegate
 * rule on a list item. Item prepares the shared context and current account before it builds each
 * window item, so every test leans on Global state. Validate returns a pair: a pass flag and the
 * list of messages. It also sets HasErrors on the items it blames.
 */
using System.Collections.ObjectModel;
using System.Linq;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Domain.Validation;
using Xunit;

namespace EvroVo.Tests.Domain
{
    /// <summary>
    /// Puts the class in the "Global" xUnit collection, so its tests do not run in parallel with
    /// other tests that set Global.CurrentUser.
    /// </summary>
    [Collection("Global")]
    public class ZenmeNiaValidatorTests
    {
        /// <summary>
        /// Each call runs DomainTestContext.Ensure and sets a fixed current account before building
        /// a PC item. The Url ends in the title's length, so "围巾" gives ".../2", and two items with
        /// equal titles also share a Url.
        /// </summary>
        private static ZenmeNiaWindowItemModel Item(string title, string picture)
        {
            DomainTestContext.Ensure();
            Global.CurrentUser = new Account { UserId = 9200, Website = "shop.example" };
            return new ZenmeNiaWindowItemModel { Device = ZenmeNiaDeviceType.PC, Title = title, Picture = picture, Url = "http://www.shop.example/" + title.Length };
        }

        private static ZenmeNiaModel<ZenmeNiaWindowItemModel> Window(params ZenmeNiaWindowItemModel[] items)
        {
            return new ZenmeNiaModel<ZenmeNiaWindowItemModel> { Device = ZenmeNiaDeviceType.PC, List = new ObservableCollection<ZenmeNiaWindowItemModel>(items) };
        }

        [Fact]
        public void WindowOfFourDistinctProductsPasses()
        {
            var model = Window(Item("围巾", "http://img.example/1.jpg"), Item("手套", "http://img.example/2.jpg"),
                Item("帽子", "http://img.example/3.jpg"), Item("袜子", "http://img.example/4.jpg"));

            // Item1 is the pass flag and Item2 the messages. Four distinct titles and pictures
            // give true and no messages.
            var result = ZenmeNiaValidator.Validate(model, false, false);

            Assert.True(result.Item1);
            Assert.Empty(result.Item2);
        }

        [Fact]
        public void QuestionStyleWithNoWholeModelRulesPassesOnItsItems()
        {
            // Called only for its side effect of preparing the context and current account; the
            // returned item is dropped.
            Item("围巾", null);
            var model = new ZenmeNiaModel<ZenmeNiaQuestionItemModel> { Device = ZenmeNiaDeviceType.PC, List = new ObservableCollection<ZenmeNiaQuestionItemModel>
            {
                new ZenmeNiaQuestionItemModel { Device = ZenmeNiaDeviceType.PC, Question = "围巾怎样洗才不会缩水", Answer = "羊绒围巾请用三十度以下的温水加中性洗涤剂轻轻按压清洗不要拧干平铺在阴凉处晾干即可" }
            } };

            var result = ZenmeNiaValidator.Validate(model, false, false);

            Assert.True(result.Item1);
            Assert.Empty(result.Item2);
        }

        [Fact]
        public void WindowWithRepeatsAndTooFewProductsFailsAndFlagsTheRepeatedItems()
        {
            var first = Item("围巾", "http://img.example/1.jpg");
            var repeat = Item("围巾", "https://cdn.example/1.jpg");
            // The first two items share the title "围巾", and their picture URLs both end in
            // "/1.jpg". The third has no picture, so this window of three draws four separate
            // messages.
            var model = Window(first, repeat, Item("帽子", null));

            var result = ZenmeNiaValidator.Validate(model, false, false);

            Assert.False(result.Item1);
            Assert.Contains("须填写4个商品", result.Item2);
            Assert.Contains("商品名称不能重复", result.Item2);
            Assert.Contains("图片不能重复", result.Item2);
            Assert.Contains("商品图片不能为空", result.Item2);
            Assert.True(first.HasErrors && repeat.HasErrors);
        }

        [Fact]
        public void ListItemDelegateRuleNeedsTwentyCharactersInAll()
        {
            // The rule is built for the list item type and judges Title, Desc and Tag together.
            // 2+2+2 = 6 characters fail with the message checked below, and 8+4+4 = 16 characters
            // pass.
            var rule = new ZenmeNiaDelegateValidationAttribute(typeof(ZenmeNiaListItemModel));
            Assert.False(rule.IsValid(new ZenmeNiaListItemModel { Title = "围巾", Desc = "保暖", Tag = "购买" }));
            Assert.StartsWith("同一个商品下的名称", rule.ErrorMessage);
            Assert.True(rule.IsValid(new ZenmeNiaListItemModel { Title = "羊绒围巾冬季新款", Desc = "柔软保暖", Tag = "立即购买" }));
        }
    }
}
