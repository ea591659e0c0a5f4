namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// The outcome of one validation rule.
    /// </summary>
    public class ValidationResult
    {
        public bool IsError { get; set; }
        public bool IsWarning { get; set; }
        public string PropertyName { get; set; }
        public string ValidationMessage { get; set; }
        public string SuggestionMessage { get; set; }
    }
}
