/*
 * Validation rule that fails an activation key containing any of ten listed punctuation
 * characters, and names those characters in the localized message.
 */
using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using ValidationResult = Velledex.InPlant.Application.Fred.Common.Interfaces.Models.ValidationResult;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.ValidationRules
{
    public class ActivationKeyNoSpecialCharValidationRule : IValidationRule<IKey>
    {
        /// <summary>
        /// Static, so every instance shares it. Each constructor call assigns a fresh array holding
        /// the same ten characters.
        /// </summary>
        static char[] SpecialChars = new char[0];

        public ActivationKeyNoSpecialCharValidationRule()
        {
            SpecialChars = "!@#$%^&*()".ToCharArray();
        }

        public ValidationResult Validate(IKey args)
        {
            var result = new ValidationResult();
            // Built before the try so the message can list the characters, e.g. "!@#$%^&*()",
            // through the resource's format placeholder.
            var specialChars = new string(SpecialChars);
            try
            {
                const string key = "Key";
                // Finds the first listed character anywhere in the key. For "AB#CD" it returns 2,
                // so the key fails. Only -1 means that none was found.
                var index = args.Key.IndexOfAny(SpecialChars);

                if (index != -1)
                {
                    result.IsError = true;
                    result.PropertyName = key;
                    result.ValidationMessage =
                        string.Format(
                            LanguageResources.MainResources.ValidateKeyInvalidCharacter,
                            specialChars);
                    result.SuggestionMessage =
                        LanguageResources.MainResources.ValidateKeyEnterValidkey;
                }
            }
            catch (Exception ex)
            {
                // A null Key ends up here, as does any error raised while formatting the resource
                // text.
                result.IsError = true;
                result.PropertyName = "Validation Exception";
                result.ValidationMessage = ex.Message;
            }

            return result;
        }
    }
}
