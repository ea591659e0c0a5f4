/*
 * Holds a user's id, email, name, password, password validity period, integer account status and
 * identity provider, all as settable properties.
 */
using System;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    public class UserContext
    {
        public string UserId { get; set; }
        public string UserEmail { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string PasswordValidityPeriod { get; set; }
        public Int32 AccountStatus { get; set; }
        public string IdentityProvider { get; set; }
    }
}
