/*
 * Validation rule that fails an activation key of zero length, using the property name "Key" and
 * localized empty-key messages.
 */
using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using ValidationResult = Velledex.InPlant.Application.Fred.Common.Interfaces.Models.ValidationResult;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.ValidationRules
{
    public class ActivationKeyRequiredValidationRule : IValidationRule<IKey>
    {
        public ValidationResult Validate(IKey args)
        {
            var result = new ValidationResult();

            try
            {
                const string key = "Key";

                // Only an empty string fails. A key made only of spaces has a length above zero
                // and passes. A null Key throws instead.
                if (args.Key.Length == 0)
                {

                    result.IsError = true;
                    result.PropertyName = key;
                    result.ValidationMessage =
                        LanguageResources.MainResources.ValidateKeyEmpty;
                    result.SuggestionMessage =
                        LanguageResources.MainResources.ValidateKeyEmptyMessage;

                }

            }
            catch (Exception ex)
            {
                // The exception path reports a pseudo-property name instead of "Key", so callers
                // grouping results by PropertyName see it separately.
                result.IsError = true;
                result.PropertyName = "Validation Exception";
                result.ValidationMessage = ex.Message;
            }

            return result;
        }
    }
}
