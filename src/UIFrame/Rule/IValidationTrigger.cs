using System.Collections.Generic;

namespace Common.UIFrame.Rule
{
    /// <summary>
    /// Runs the rules of a rule set.
    /// </summary>
    public interface IValidationTrigger
    {
        bool Validate(string ruleSetName);

        bool Validate(string ruleSetName, ref Dictionary<string, string> errorsDict);
    }
}
