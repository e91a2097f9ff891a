using System;

namespace EvroVo.Common.Interfaces
{
    public interface IValidator
    {
        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        string PropertyName { get; set; }
        /// <summary>
        /// Gets or sets the validate process.
        /// </summary>
        /// <value>The validate process.</value>
        Func<bool> ValidateProcess { get; set; }
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        string ErrorMessage { get; set; }
        /// <summary>
        /// This sets the message reported when ValidateProcess fails.
        /// </summary>
        void WithMessage(string msg);
    }
}
