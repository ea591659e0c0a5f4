using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces
{
    /// <summary>
    /// One validation rule for models of type T; the validation service runs every registered rule.
    /// </summary>
    public interface IValidationRule<in T>
    {
        ValidationResult Validate(T args);
    }
}
