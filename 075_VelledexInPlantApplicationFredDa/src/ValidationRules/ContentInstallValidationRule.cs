/*
 * Content rule that accepts every IContent with a result that is neither an error nor a warning,
 * so ValidationService files it under ValidResults each time it runs.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using ValidationResult = Velledex.InPlant.Application.Fred.Common.Interfaces.Models.ValidationResult;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.ValidationRules
{
    public class ContentInstallValidationRule : IValidationRule<IContent>
    {
        public ValidationResult Validate(IContent args)
        {
            return new ValidationResult() {IsError = false};
        }
    }
}
