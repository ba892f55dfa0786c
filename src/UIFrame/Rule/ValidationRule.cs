/*
 * Holds one property's getter, condition and message. Must and WithMessage return the same object
 * so the calls chain, and Validate reads the current value each time it runs.
 */
using System;

namespace Common.UIFrame.Rule
{
    /// <summary>
    /// Rule on a property read through its getter. Without a condition it always passes.
    /// </summary>
    public class ValidationRule<T> : IValidationRule, IVatlidationRuleOption
    {
        private readonly Func<T> getter;

        private Func<object, bool> condition;

        public ValidationRule(string propertyName, Func<T> getter)
        {
            this.PropertyName = propertyName;
            this.getter = getter;
        }

        public string PropertyName { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool Validate()
        {
            // The getter runs at validation time, so the condition sees the value as it is then,
            // not the value it had when the rule was built.
            return this.condition == null || this.condition(this.getter());
        }

        public IVatlidationRuleOption Must(Func<object, bool> condition)
        {
            this.condition = condition;
            return this;
        }

        public IVatlidationRuleOption WithMessage(string errorMessage)
        {
            this.ErrorMessage = errorMessage;
            return this;
        }
    }
}
