/*
 * Declares an empty public class with no members.
 */
#region Namespace

using ConfigurationManagementApp.Interfaces;
using Velledex.PlatformComm.LargeDataTransfer;

#endregion

namespace ConfigurationManagementApp.PlatComm
{
    public class LargeDataTransferWrapper
    {
    }
}
