/*
 * Checks ValidatableBindableBase through a small model. Attribute rules on Name and a rule added
 * with AddRule on Count are evaluated in each setter. Errors are reported through GetErrors,
 * Errors, HasErrors and ErrorsChanged, and they go away once a valid value is set or ValidateAll
 * runs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using EvroVo.Common.Validation;
using Xunit;

namespace EvroVo.Tests.Common
{
    public class ValidatableBindableBaseTests
    {
        private class Model : ValidatableBindableBase
        {
            private string name;
            private int count;

            public Model()
            {
                AddRule(nameof(Count), () => Count <= 10).WithMessage("too many");
            }

            [Required(ErrorMessage = "name required")]
            [MaxByteLength(4, ErrorMessage = "name too long")]
            public string Name
            {
                get { return name; }
                // Validation runs after SetProperty, so it checks the value just stored.
                set { SetProperty(ref name, value); ValidateProperty(value); }
            }

            public int Count
            {
                get { return count; }
                set { SetProperty(ref count, value); ValidateProperty(value); }
            }
        }

        [Fact]
        public void AttributeErrorsAreReportedAndClearedWhenTheValueIsFixed()
        {
            var model = new Model();
            var changed = new List<string>();
            model.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

            // Four characters pass Required but take more than four bytes, so only the byte-length
            // rule fails.
            model.Name = "中文名字";

            Assert.True(model.HasErrors);
            Assert.Equal(new[] { "name too long" }, model.GetErrors(nameof(Model.Name)).Cast<ValidationResult>().Select(r => r.ErrorMessage));
            Assert.Contains(nameof(Model.Name), changed);

            model.Name = "ab";

            Assert.False(model.HasErrors);
            Assert.Empty(model.GetErrors(nameof(Model.Name)));
        }

        [Fact]
        public void CustomRuleErrorIsReportedAndClearedByValidateAll()
        {
            // Name gets a valid value so that Required adds no error of its own to Errors.
            var model = new Model { Name = "ok" };

            model.Count = 11;
            Assert.Equal(new[] { "too many" }, model.Errors);

            model.Count = 1;
            model.ValidateAll();
            Assert.Empty(model.Errors);
            Assert.False(model.HasErrors);
        }
    }
}
