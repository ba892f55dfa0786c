namespace Common.UIFrame.Rule
{
    /// <summary>
    /// One rule on one property, checked by BaseViewModel under its rule set.
    /// </summary>
    public interface IValidationRule
    {
        string PropertyName { get; }

        string ErrorMessage { get; }

        bool Validate();
    }
}
