/*
 * Outcome of an uninstall: platform identifier, registration file, success flag, and exception
 * type and message as text for failures.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using System.Linq.Expressions;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService
{
	public class UninstallServiceResult
	{
		public string PlatformId { get; set; }
		public RegistrationFile RegistrationFile { get; set; }

		public string ExceptionType { get; set; }
		public string ExceptionMessage { get; set; }

		public bool IsSuccessful { get; set; }
	}
}
