/*
 * Applies IdeaBatchTextEditViewModel.ApplyTo to one creative and checks which of its caption and
 * two descriptions change. The target flags choose the fields, and the edit type chooses replace
 * or append. ApplyTo returns false when nothing matched.
 */
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The creatives' batch text edit as IdeasManageViewModel.OnBatchTextEdit applies it to each selected creative.
    /// </summary>
    public class IdeasBatchTextEditTests
    {
        [Fact]
        public void ReplaceIgnoringCaseTouchesOnlyTheChosenFields()
        {
            var idea = new AdIdeaModel { Caption = "Fresh FLOWERS today", Description1 = "flowers and flowers", Description2 = "flowers" };
            var edit = new IdeaBatchTextEditViewModel
            {
                EditTargetType = IdeaBatchEditTargetType.Caption | IdeaBatchEditTargetType.Description1,
                SelectEditType = IdeaEditType.Replace,
                TargetContent = "Flowers",
                ModifyContent = "鲜花"
            };

            // Matching ignores case unless asked otherwise, so "Flowers" replaces "FLOWERS" and
            // both "flowers" in Description1. Description2 is left alone because its flag is not
            // set.
            Assert.True(edit.ApplyTo(idea));
            Assert.Equal("Fresh 鲜花 today", idea.Caption);
            Assert.Equal("鲜花 and 鲜花", idea.Description1);
            Assert.Equal("flowers", idea.Description2);
        }

        [Fact]
        public void WholeFieldMatchMustMatchCaseWhenAskedAndAppendAddsAtTheChosenEnd()
        {
            var idea = new AdIdeaModel { Caption = "ABC", Description1 = "desc", Description2 = null };
            var wholeField = new IdeaBatchTextEditViewModel
            {
                EditTargetType = IdeaBatchEditTargetType.Caption,
                SelectEditType = IdeaEditType.Replace,
                IsFullFieldMatch = true,
                IsCaseSensitive = true,
                TargetContent = "abc",
                ModifyContent = "x"
            };
            var prefix = new IdeaBatchTextEditViewModel
            {
                EditTargetType = IdeaBatchEditTargetType.CaptionAndDescription,
                SelectEditType = IdeaEditType.Append,
                AppendType = BatchEditAppendType.Start,
                ModifyContent = "新"
            };

            // The match is whole-field and case-sensitive, so "abc" does not equal "ABC"; nothing
            // changes and the result is false.
            Assert.False(wholeField.ApplyTo(idea));
            Assert.Equal("ABC", idea.Caption);
            // CaptionAndDescription covers all three fields, and the null Description2 ends up as
            // just the prefix.
            Assert.True(prefix.ApplyTo(idea));
            Assert.Equal(new[] { "新ABC", "新desc", "新" }, new[] { idea.Caption, idea.Description1, idea.Description2 });
        }
    }
}
