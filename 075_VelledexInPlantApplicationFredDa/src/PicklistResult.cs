/*
 * Carries the result of a picklist request as two settable properties: the content items and the
 * registration file. It has no logic, so both stay null until a caller assigns them.
 */
using System.Collections.Generic;

using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.DataTransferObjects.Types;
using Velledex.InPlant.Services.IPS.OrchestratorManager.Interfaces;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class PicklistResult
    {
        public List<IContent> Contents { get; set; }
        public RegistrationFile RegistrationFile { get; set; }
    }    
}
