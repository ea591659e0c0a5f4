namespace Velledex.Dragon.TOA.Interface
{
    // Temporary class until indexers and factory are worked out.
    // Version 1.0.0
    public class TargetOperationFactory
    {
        /// <summary>
        /// Always builds a plain TargetOperation, never a subclass, whatever reference type is
        /// passed.
        /// </summary>
        public static TargetOperation CreateTargetOperation(TargetReference targetReference, OperationType operationType)
        {
            return new TargetOperation(targetReference, operationType);
        }
    }
}
