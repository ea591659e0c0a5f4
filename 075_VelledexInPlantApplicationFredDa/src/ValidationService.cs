/*
 * Runs every registered validation rule that fits a model's type and sorts the outcomes into
 * error, warning and valid lists. The rule lists are resolved from the Unity container once, in
 * the constructor, so this instance does not pick up rules registered later. RunValidations tests
 * the model against four interfaces independently. A model implementing several of them gets all
 * the matching rule sets, in the order content, platform, user account, key.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using IValidationService = Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces.IValidationService;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using ValidationResult = Velledex.InPlant.Application.Fred.Common.Interfaces.Models.ValidationResult;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class ValidationService : IValidationService 
    {
        #region fields
        /// <summary>
        /// One list per model interface. None of them is changed after construction.
        /// </summary>
        List<IValidationRule<IContent>> _contentRulesRepository;
        List<IValidationRule<IPlatform>> _trexRulesRepository;
        List<IValidationRule<IUserAccount>> _fredUserRulesRepository;
        List<IValidationRule<IKey>> _activationKeyRulesRepository;
        #endregion
        #region constructors
        /// <summary>
        /// ResolveAll creates the rule instances here, once per service instance, and ToList keeps
        /// them for every later call.
        /// </summary>
        public ValidationService(UnityContainer container)
        {
            _contentRulesRepository = container.ResolveAll<IValidationRule<IContent>>().ToList();
            _trexRulesRepository = container.ResolveAll<IValidationRule<IPlatform>>().ToList();
            _fredUserRulesRepository = container.ResolveAll<IValidationRule<IUserAccount>>().ToList();
            _activationKeyRulesRepository = container.ResolveAll<IValidationRule<IKey>>().ToList();
        }
        #endregion
        #region methods
        public ValidationResults RunValidations(object model)
        {
            // All lists start empty and both flags start false. A model matching no interface, or
            // one with no registered rules, gets an empty result with no error.
            var results = new ValidationResults()
            {
                HasError = false,
                HasWarning = false,
                InvalidResults = new List<ValidationResult>(),
                ValidResults = new List<ValidationResult>(),
                WarningResults = new List<ValidationResult>()
            };

            try
            {
                ValidationResult result;

                if (model is IContent)
                {
                    foreach (var rule in _contentRulesRepository)
                    {
                        result = rule.Validate(model as IContent);
                        // Error wins over warning: a result with both flags set is filed only as
                        // invalid. HasError and HasWarning stay true once any rule sets them.
                        if (result.IsError)
                        {
                            results.InvalidResults.Add(result);
                            results.HasError = true;
                        }
                        else if (result.IsWarning)
                        {
                            results.WarningResults.Add(result);
                            results.HasWarning = true;
                        }
                        else
                        {
                            results.ValidResults.Add(result);
                        }
                    }
                }

                // These are separate checks, not else-if. A model that is both IContent and
                // IPlatform runs both rule lists into the same results.
                if (model is IPlatform)
                {
                    foreach (var rule in _trexRulesRepository)
                    {
                        result = rule.Validate(model as IPlatform);
                        if (result.IsError)
                        {
                            results.InvalidResults.Add(result);
                            results.HasError = true;
                        }
                        else if (result.IsWarning)
                        {
                            results.WarningResults.Add(result);
                            results.HasWarning = true;
                        }
                        else
                        {
                            results.ValidResults.Add(result);
                        }
                    }
                }

                if (model is IUserAccount)
                {
                    foreach (var rule in _fredUserRulesRepository)
                    {
                        result = rule.Validate(model as IUserAccount);
                        if (result.IsError)
                        {
                            results.InvalidResults.Add(result);
                            results.HasError = true;
                        }
                        else if (result.IsWarning)
                        {
                            results.WarningResults.Add(result);
                            results.HasWarning = true;
                        }
                        else
                        {
                            results.ValidResults.Add(result);
                        }
                    }
                }

                if (model is IKey)
                {
                    foreach (var rule in _activationKeyRulesRepository)
                    {
                        result = rule.Validate(model as IKey);
                        if (result.IsError)
                        {
                            results.InvalidResults.Add(result);
                            results.HasError = true;
                        }
                        else if (result.IsWarning)
                        {
                            results.WarningResults.Add(result);
                            results.HasWarning = true;
                        }
                        else
                        {
                            results.ValidResults.Add(result);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from a rule leaves this method, and the partly filled results are
                // dropped.
                throw ex;
            }

            return results;
        }
        #endregion
    }
}
