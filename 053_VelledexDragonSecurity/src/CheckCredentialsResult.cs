namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Failed means the check could not be carried out, which is distinct from InvalidCredentials
    /// where the check ran and rejected the input.
    /// </summary>
    public enum CheckCredentialsResult
    {
        /// <summary>Unable to check.</summary>
        Failed,
        
        /// <summary>Login succeed.</summary>
        Succeed,
        
        /// <summary>Credentials was invalid.</summary>
        InvalidCredentials
    }
}
