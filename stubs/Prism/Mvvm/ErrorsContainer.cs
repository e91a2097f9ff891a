// Stand-in for Prism.Mvvm.ErrorsContainer<T> (Prism.Core 6), not served: only the members EvroVo calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Mvvm
{
    /// <summary>
    /// Keeps the validation errors of each property and reports every change of them through the
    /// callback given to the constructor (an INotifyDataErrorInfo's ErrorsChanged).
    /// </summary>
    public class ErrorsContainer<T>
    {
        private static readonly T[] NoErrors = new T[0];
        private readonly Action<string> raiseErrorsChanged;
        private readonly Dictionary<string, List<T>> validationResults = new Dictionary<string, List<T>>();

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            if (raiseErrorsChanged == null)
            {
                throw new ArgumentNullException(nameof(raiseErrorsChanged));
            }
            this.raiseErrorsChanged = raiseErrorsChanged;
        }

        public bool HasErrors
        {
            get { return validationResults.Count != 0; }
        }

        public IEnumerable<T> GetErrors(string propertyName)
        {
            List<T> errors;
            if (validationResults.TryGetValue(propertyName ?? string.Empty, out errors))
            {
                return errors;
            }
            return NoErrors;
        }

        public void ClearErrors(string propertyName)
        {
            SetErrors(propertyName, null);
        }

        /// <summary>
        /// Replaces the property's errors; null or empty clears them. The callback runs when the
        /// property had errors before or has some now.
        /// </summary>
        public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
        {
            var key = propertyName ?? string.Empty;
            var hadErrors = validationResults.ContainsKey(key);
            var results = newValidationResults == null ? new List<T>() : newValidationResults.ToList();
            if (results.Count == 0)
            {
                validationResults.Remove(key);
            }
            else
            {
                validationResults[key] = results;
            }
            if (hadErrors || results.Count != 0)
            {
                raiseErrorsChanged(propertyName);
            }
        }
    }
}
