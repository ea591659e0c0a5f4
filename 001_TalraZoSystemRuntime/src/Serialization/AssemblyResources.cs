namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// The library's messages.
    /// </summary>
    internal static class AssemblyResources
    {
        internal const string InvOp_EnumOpCantHappen = "Enumeration has either not started or has already finished.";
        internal const string Lic_InvalidOrExpired = "The serialization library's license is missing, invalid or expired.";
        internal const string Ser_Default = "Serialization error.";
        internal const string Ser_FormServ_NoDefaultConstruct = "Type '{0}' has no default constructor and no handler of ResolveObjectConstruction created it.";
        internal const string Ser_MemberIsNotField = "Member at position {0} was not a field.";
        internal const string Ser_MemberIsNullRef = "Member at position {0} was null.";
        internal const string Ser_MemberLenDoesntMatchData = "Members and data arrays must have the same length.";
        internal const string Ser_NonSerializableType = "Type '{0}' in assembly '{1}' is not marked as serializable.";
        internal const string Ser_NotFound = "Member '{0}' was not found.";
        internal const string Ser_SameNameTwice = "Cannot add the same member '{0}' twice to a SerializationInfo object.";
    }
}
