/*
 * An operation pairs a target reference with an operation type. ActivationCheckOperation presets
 * both values, a target id of "ACTIVATION" and Query.
 */
namespace Velledex.Dragon.TOA.Interface
{
    // Version 1.0.0
    public class TargetOperation
    {
        public TargetReference TargetReference;
        public OperationType OperationType;
        
        public TargetOperation(TargetReference targetReference, OperationType operationType)
        {
            this.TargetReference = targetReference;
            this.OperationType = operationType;
        }
    }

    // Version 1.0.0
    public class ActivationCheckOperation : TargetOperation
    {
        /// <summary>
        /// Every instance builds its own new TargetReference rather than sharing one.
        /// </summary>
        public ActivationCheckOperation() : base(new TargetReference("ACTIVATION"), OperationType.Query) {}
    }
}
