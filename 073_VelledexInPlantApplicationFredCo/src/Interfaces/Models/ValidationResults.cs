using System.Collections.Generic;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// The outcomes of all rules run on one model, sorted by severity.
    /// </summary>
    public class ValidationResults
    {
        public bool HasError { get; set; }
        public bool HasWarning { get; set; }
        public List<ValidationResult> InvalidResults { get; set; }
        public List<ValidationResult> ValidResults { get; set; }
        public List<ValidationResult> WarningResults { get; set; }
    }
}
