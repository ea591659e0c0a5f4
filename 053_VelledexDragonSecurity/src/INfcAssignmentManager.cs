/*
 * Contract for linking NFC tags to user accounts: list links, look one up by user or by tag
 * number, add one with a short PIN, remove one, and check a user, tag and PIN together.
 */
namespace Velledex.Dragon.Security
{
    using System.Collections.Generic;

    public interface INfcAssignmentManager
    {
        IEnumerable<NfcAssignmentInfo> GetAllAssignments();

        NfcAssignmentInfo GetAssignment(UserInfo user);

        NfcAssignmentInfo GetAssignment(long nfcTag);

        void AddAssignment(NfcAssignmentInfo assignment, short pin);

        void RemoveAssignment(NfcAssignmentInfo assignment);
        
        CheckCredentialsResult CheckNfcAssignmentCredentials(UserInfo user, long nfcTag, short pin);
    }
}
