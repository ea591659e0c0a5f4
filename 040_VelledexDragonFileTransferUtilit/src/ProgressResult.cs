/*
 * Carries one progress update (a percentage from 0 to MaxPercentage, a message, extra text and a
 * state) and builds exceptions for failed transfers.
 */
using System;
using System.Collections.Generic;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api
{
	public sealed class ProgressResult
	{
		public ProgressResult()
		{
			Message = string.Empty;
			AdditionalInformation = string.Empty;
		}

		public double TotalProgress { get; set; }
		public string Message { get; set; }
		public string AdditionalInformation { get; set; }
		public State State { get; set; }

		public const double MaxPercentage = 100.0;

		public const string CommonErrorDescription = "Transfer error";

		static readonly Dictionary<string, string> Errors = new Dictionary<string, string>() {
			{ "ioexception", Localization.ioexception }
		};

		const string ErrorMessageFormat = "Occurred exception \"{0}\": {1}";

		/// <summary>
		/// The error type is matched case-insensitively against Errors. An unmatched type with a
		/// message is formatted, so (TimeoutException, slow) gives Occurred exception
		/// "TimeoutException": slow. A null type, or an unmatched type with a null message, falls
		/// back to Transfer error.
		/// </summary>
		public static ApplicationException GetException(string errorType, string errorMessage)
		{
			var message = CommonErrorDescription;
			if (errorType != null) {
				if (ProgressResult.Errors.ContainsKey(errorType.ToLower()))
					message = ProgressResult.Errors[errorType.ToLower()];
				else if (errorMessage != null)
					message = string.Format(ErrorMessageFormat, errorType, errorMessage);
			}

			return new ApplicationException(message);
		}
	}
}
