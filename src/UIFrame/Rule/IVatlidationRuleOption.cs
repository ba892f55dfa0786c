using System;

namespace Common.UIFrame.Rule
{
    /// <summary>
    /// Returned by RuleFor, so the caller gives the rule its condition and message:
    /// RuleFor(() => Name).Must(v => v != null).WithMessage("...").
    /// </summary>
    public interface IVatlidationRuleOption
    {
        /// <summary>
        /// The condition receives the property's current value; false fails the rule.
        /// </summary>
        IVatlidationRuleOption Must(Func<object, bool> condition);

        IVatlidationRuleOption WithMessage(string errorMessage);
    }
}
