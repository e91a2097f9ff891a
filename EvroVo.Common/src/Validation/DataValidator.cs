/*
 * Holds one custom rule: a bool check for a named property, and the message reported when that
 * check returns false; WithMessage sets the message.
 */
using EvroVo.Common.Interfaces;
using System;

namespace EvroVo.Common.Validation
{
    public class DataValidator : IValidator
    {
        public string ErrorMessage { get; set; }
        public string PropertyName { get; set; }
        public Func<bool> ValidateProcess { get; set; }
        public void WithMessage(string msg)
        {
            this.ErrorMessage = msg;
        }


    }
}
