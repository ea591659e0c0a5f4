using Velledex.Dragon.Security;

namespace Velledex.Dragon.TOA.Bootstrapper
{
	/// <summary>
	/// This class mock the authorization service. It alway return true.
	/// </summary>
	public class AuthorizationMockForBootstrapper : IAuthorization
	{
		#region IAuthorization Members

		/// <summary>
		/// Both overloads grant every request without inspecting any argument, so nothing routed
		/// here is ever denied.
		/// </summary>
		public bool IsAuthorized(Resource resource, AccessType accessType)
		{
			return true;
		}

		public bool IsAuthorized(UserInfo user, Resource resource, AccessType accessType)
		{
			return true;
		}

		#endregion
	}
}
