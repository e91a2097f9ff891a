/*
 * Validates a value by running the delegates that ZenmeNiaValidator returns for the type given in
 * the constructor. The value passes only if every delegate returns a null or empty error string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace EvroVo.Domain.Validation {
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public class ZenmeNiaDelegateValidationAttribute : ValidationAttribute {

        public Type TargertType { get; set; }

        public ZenmeNiaDelegateValidationAttribute(Type targertType) {
            this.TargertType = targertType;
        }

        public override bool IsValid(object value) {
            var valdators = ZenmeNiaValidator.GetValidators(TargertType);
            if (valdators == null) {
                throw new Exception("校验逻辑不能为空");
            }
            // All stops at the first delegate that returns an error, so ErrorMessage holds that
            // delegate's text and the later delegates are not run.
            return valdators.All(validator => {
                var error = validator.Invoke(value);
                if (!string.IsNullOrEmpty(error)) {
                    ErrorMessage = error;
                }
                return string.IsNullOrEmpty(error);
            });
        }
    }
}
