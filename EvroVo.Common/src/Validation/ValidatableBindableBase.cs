/*
 * Reports validation errors through INotifyDataErrorInfo by combining data-annotation attributes
 * with rules added in code. AddRule stores Func<bool> checks per property name in validatorMap.
 * ValidateProperty, usually called from a setter, runs the attributes and then those rules, and
 * writes the results into the Prism ErrorsContainer, whose callback raises ErrorsChanged. It then
 * raises PropertyChanged for HasErrors and Errors. ValidateAll repeats this for each public
 * property that has a rule or a validation attribute.
 */
using EvroVo.Common.Interfaces;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace EvroVo.Common.Validation
{
    public class ValidatableBindableBase : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Created in the constructor; its callback forwards error changes for a property to
        /// ErrorsChanged.
        /// </summary>
        private ErrorsContainer<ValidationResult> errorsContainer;
        [Newtonsoft.Json.JsonIgnore]
        public ErrorsContainer<ValidationResult> ErrorsContainer
        {
            get { return errorsContainer; }
        }

        //在UI绑定是错误信息只绑定Error,无法获取ErrosContainer中的值
        //故绑定一个只读属性

        private Dictionary<string, List<IValidator>> validatorMap = new Dictionary<string, List<IValidator>>();
        public ValidatableBindableBase()
        {
            InitErrorsContainer();
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Set from outside the class. HasErrors is true when this flag or the container reports
        /// errors, so the object can be marked invalid without any per-property error.
        /// </summary>
        private bool _HasErrors;
        [Newtonsoft.Json.JsonIgnore]
        public bool HasErrors
        {
            get
            {
                return errorsContainer.HasErrors || _HasErrors;
            }
            set
            {
                SetProperty(ref _HasErrors, value);
            }
        }

        /// <summary>
        /// Can be called again. Doing so replaces the container and drops all stored errors without
        /// raising ErrorsChanged or a HasErrors change for them.
        /// </summary>
        public void InitErrorsContainer()
        {
            errorsContainer = new ErrorsContainer<ValidationResult>(pn =>
            {
                RaiseErrorsChanged(pn);
            });
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return errorsContainer.GetErrors(propertyName);
        }

        public void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public virtual void ValidateAll()
        {
            // A property is read through its getter only if it has a rule or a
            // ValidationAttribute; inherited attributes are included in that check.
            var properties = this.GetType().GetProperties();
            foreach (var property in properties)
            {
                bool needValidate = false;
                if (validatorMap.ContainsKey(property.Name))
                {
                    needValidate = true; //存在自定义验证规则时强制验证
                }
                if (needValidate == false)
                {
                    var attrs = property.GetCustomAttributes(true);
                    foreach (var attr in attrs)
                    {
                        if (attr is ValidationAttribute)
                        {
                            needValidate = true;//存在验证特性
                            break;
                        }

                    }
                }


                if (needValidate)
                {
                    var value = property.GetValue(this);
                    ValidateProperty(value, property.Name);
                }
            }
        }

        /// <summary>
        /// Rebuilt on each read from all properties in GetProperties order. PropertyChanged for it
        /// is raised after each ValidateProperty so bound views refresh.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IEnumerable<string> Errors
        {
            get
            {
                var props = this.GetType().GetProperties();
                List<string> errList = new List<string>();
                foreach (var prop in props)
                {
                    var propErrs = errorsContainer.GetErrors(prop.Name);
                    foreach (var err in propErrs)
                    {
                        errList.Add(err.ErrorMessage);
                    }
                }
                return errList;
            }
        }

        /// <summary>
        /// propertyName defaults to the calling member, so a setter can call
        /// ValidateProperty(value) for its own property. Example: a [Required] property with two
        /// rules that both fail, validated with null, gets the Required message plus the first
        /// rule's message, and HasErrors goes from false to true.
        /// </summary>
        protected void ValidateProperty(object value, [CallerMemberName]string propertyName = null)
        {
            if (errorsContainer == null)
                return;

            // Lets PropertyChanged for HasErrors be raised only when the combined value flips.
            var oldHasError = HasErrors;

            var vc = new ValidationContext(this)
            {
                MemberName = propertyName
            };
            var results = new List<ValidationResult>();
            if (!Validator.TryValidateProperty(value, vc, results))
            {
                errorsContainer.SetErrors(propertyName, results);
            }
            // Rules run even after attribute failures. The loop stops at the first rule returning
            // false, so rule order decides which single message is added.
            if (validatorMap.ContainsKey(propertyName))
            {

                if (validatorMap[propertyName] != null)
                {
                    foreach (var validator in validatorMap[propertyName])
                    {
                        var validateRes = validator.ValidateProcess();
                        if (validateRes == false)
                        {
                            results.Add(new ValidationResult(validator.ErrorMessage));
                            break;
                        }
                    }
                }


            }

            // An empty list clears the property's errors, so a value that now passes removes its
            // earlier messages.
            if (results != null && results.Count > 0)
            {
                errorsContainer.SetErrors(propertyName, results);
            }
            else
            {
                errorsContainer.ClearErrors(propertyName);
            }
            if (oldHasError != HasErrors)
            {
                RaisePropertyChanged(nameof(HasErrors));
            }
            RaisePropertyChanged(nameof(Errors));
        }
        /// <summary>
        /// Same flow, but checks the value against the given attributes with TryValidateValue
        /// instead of those declared on the property, so ValidateAll never applies these
        /// attributes.
        /// </summary>
        protected void ValidateProperty(object value, IEnumerable<ValidationAttribute> validatiors, [CallerMemberName]string propertyName = null)
        {
            if (errorsContainer == null)
                return;

            var oldHasError = HasErrors;

            var vc = new ValidationContext(this)
            {
                MemberName = propertyName
            };
            var results = new List<ValidationResult>();
            if (!Validator.TryValidateValue(value, vc, results, validatiors))
            {
                errorsContainer.SetErrors(propertyName, results);
            }
            if (validatorMap.ContainsKey(propertyName))
            {

                if (validatorMap[propertyName] != null)
                {
                    foreach (var validator in validatorMap[propertyName])
                    {
                        var validateRes = validator.ValidateProcess();
                        if (validateRes == false)
                        {
                            results.Add(new ValidationResult(validator.ErrorMessage));
                            break;
                        }
                    }
                }


            }

            if (results != null && results.Count > 0)
            {
                errorsContainer.SetErrors(propertyName, results);
            }
            else
            {
                errorsContainer.ClearErrors(propertyName);
            }
            if (oldHasError != HasErrors)
            {
                RaisePropertyChanged(nameof(HasErrors));
            }
            RaisePropertyChanged(nameof(Errors));
        }


        /// <summary>
        /// Appends to any rules already stored for the name, creating the list when it is missing
        /// or null; rules run in the order added. The returned object is the stored validator, so
        /// setting its message afterwards changes what a failure reports.
        /// </summary>
        protected IValidator AddRule(string propertyName, Func<bool> validateProcess)
        {
            var validator = new DataValidator { PropertyName = propertyName, ValidateProcess = validateProcess };
            if (!validatorMap.ContainsKey(propertyName) || validatorMap[propertyName] == null)
            {
                validatorMap[propertyName] = new List<IValidator>();
            }

            validatorMap[propertyName].Add(validator);
            return validator;
        }
        /// <summary>
        /// Drops the rules of every property but leaves current errors in place until those
        /// properties are validated again; returns this for chaining.
        /// </summary>
        public ValidatableBindableBase ClearRule()
        {
            validatorMap.Clear();
            return this;
        }
    }
}
