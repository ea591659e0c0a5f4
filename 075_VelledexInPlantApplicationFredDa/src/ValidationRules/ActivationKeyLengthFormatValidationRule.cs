/*
 * Validation rule that fails an activation key shorter than 16 characters and reports the property
 * name "Key" with localized messages. Keys of 16 or more characters pass.
 */
using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using ValidationResult = Velledex.InPlant.Application.Fred.Common.Interfaces.Models.ValidationResult;


namespace Velledex.InPlant.Application.Fred.DataAccessServices.ValidationRules
{
    public class ActivationKeyLengthFormatValidationRule : IValidationRule<IKey>
    {
        /// <summary>
        /// This is a minimum only. A 16-character key passes, a 15-character key fails, and an
        /// empty key also fails here.
        /// </summary>
        const int keyLength = 16;

        public ValidationResult Validate(IKey args)
        {
            var result = new ValidationResult();
            try
            {
                const string key = "Key";

                // A null Key throws. The catch below turns that into an error result instead of
                // letting it escape.
                if (args.Key.Length < keyLength)
                {

                    result.IsError = true;
                    result.PropertyName = key;
                    result.ValidationMessage =
                        LanguageResources.MainResources.ValidateKeyInvalidLength;
                    result.SuggestionMessage =
                        LanguageResources.MainResources.ValidateKeyEnterValidkey;

                }

            }
            catch (Exception ex)
            {
                // Any exception becomes an error result with no suggestion message, so the caller
                // still gets a result object.
                result.IsError = true;
                result.PropertyName = "Validation Exception";
                result.ValidationMessage = ex.Message;
            }

            return result;

        }
    
        
    }
}
