using Common.UIFrame.Rule;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The UI frame's rules without WPF: BaseViewModel itself holds a Window and cannot load under
    /// Mono, so its rules are checked as RuleFor hands them out.
    /// </summary>
    public class UIFrameTests
    {
        [Fact]
        public void RuleFailsWithItsMessageUntilTheValueMeetsItsCondition()
        {
            string name = null;
            ValidationRule<string> rule = new ValidationRule<string>("Name", () => name);
            IValidationRule checkedRule = rule;
            // Without a condition the rule passes.
            Assert.True(checkedRule.Validate());

            IVatlidationRuleOption option = rule;
            Assert.Same(rule, option.Must(v => v != null).WithMessage("Name is required"));
            Assert.False(checkedRule.Validate());
            Assert.Equal("Name", checkedRule.PropertyName);
            Assert.Equal("Name is required", checkedRule.ErrorMessage);

            // The getter is read at each check, so the rule sees the current value.
            name = "a";
            Assert.True(checkedRule.Validate());
        }
    }
}
