/*
 * Turns server codes and application error codes into localized text from the main resource set,
 * and picks a support description from an application id. Each public method first sets the
 * calling thread's culture from the DefaultLanguage setting, then reads a resource property. The
 * two message methods share one contract. They return the localized text with matched left true,
 * or they return their input unchanged with matched false, so callers can tell a known code from a
 * raw message.
 */
using Velledex.InPlant.Common.Configurations;
using System;
using System.Threading;
namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public static class ResourceMessageMapper
    {
        #region Fields

        /// <summary>
        /// Created once, when the static class is first touched, and shared by all methods through
        /// SetCulture.
        /// </summary>
        private static ISettings _settings = new AppConfigSettings(Configuration.Application);
        #endregion Fields

        #region Methods

        /// <summary>
        /// Overwrites CurrentCulture on whichever thread calls a public method. The change stays in
        /// effect for that thread's later culture-sensitive formatting and parsing, not only for
        /// this lookup.
        /// </summary>
        private static void SetCulture()
        {
            string dflt = _settings.GetValue("DefaultLanguage");
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(dflt);
        }
        /// <summary>
        /// Returns the localized text for a recognized DORDANOR code, or the original message unchanged
        /// with matched set to false.
        /// </summary>
        public static string GetDORDANORMessage(string dordanorMessage, out bool matched)
        {
            SetCulture();

            // Only the first occurrence of the prefix is used. Example: "Login failed
            // IPS-DORDANOR:20504 retry" yields "IPS-DORDANOR:20504", which reaches the OTP-expired
            // case. With no prefix the code is empty and falls to default.
            string dordanorCode = GetDordanorCode(dordanorMessage);

            // Default to true in case resource is not available
            matched = true;

            // The case labels are compared exactly and case-sensitively, while the prefix search
            // ignores case. A code found as "ips-dordanor:20504" keeps its lower-case letters and
            // so ends in default.
            switch (dordanorCode)
            {
                // Authorization
                case "IPS-DORDANOR:20317":
                case "IPS-DORDANOR:20318":
                    {
                        return LanguageResources.MainResources.DordanorLoginInvalidCredential;
                    }

                case "IPS-DORDANOR:20401":
                case "IPS-DORDANOR:20402":
                case "IPS-DORDANOR:20403":
                case "IPS-DORDANOR:20404":
                    {
                        return LanguageResources.MainResources.DordanorLoginCannotConnectToServer;
                    }

                // OTP
                case "IPS-DORDANOR:20501":
                    {
                        return LanguageResources.MainResources.DordanorLoginOTPSentToEmailAndMobile;
                    }

                case "IPS-DORDANOR:20502":
                    {
                        return LanguageResources.MainResources.DordanorLoginOTPSentToMobile;
                    }

                case "IPS-DORDANOR:20503":
                    {
                        return LanguageResources.MainResources.DordanorLoginOTPSentToEmail;
                    }

                case "IPS-DORDANOR:20504":
                    {
                        return LanguageResources.MainResources.DordanorLoginOTPExpired;
                    }

                case "IPS-DORDANOR:20505":
                    {
                        return LanguageResources.MainResources.DordanorLoginOTPNotRequired;
                    }

                case "IPS-DORDANOR:20506":
                    {
                        return LanguageResources.MainResources.DordanorLoginOTPFailedToSend;
                    }

                // Registration
                case "IPS-DORDANOR:20322":
                    {
                        return LanguageResources.MainResources.RegisrationFailed;
                    }

                // Service Contract
                case "IPS-DORDANOR:20327":
                    {
                        return LanguageResources.MainResources.ServiceContractFailed;
                    }

                case "IPS-DORDANOR:20328":
                    {
                        return LanguageResources.MainResources.ServiceContractNotFound;
                    }

                // Returns the whole original message, not the extracted code, so callers can still
                // show the server's text.
                default:
                    matched = false;
                    return dordanorMessage;
            }
        }

        /// <summary>
        /// Extracts an 18-character code such as "IPS-DORDANOR:20317" (13-character prefix plus 5 digits)
        /// from anywhere in the message.
        /// </summary>
        private static string GetDordanorCode(string dordanorMessage)
        {
            string dordanorCode = string.Empty;
            // A null message throws here, before any default handling is reached.
            int position = dordanorMessage.IndexOf("IPS-DORDANOR:", 0, System.StringComparison.InvariantCultureIgnoreCase);
            if (position >= 0)
            {
                // The code is the prefix and its five digits ("IPS-DORDANOR:20317"); throws if
                // fewer than five characters follow the prefix, and the exception propagates to
                // the caller.
                dordanorCode = dordanorMessage.Substring(position, 18);
            }
            // TrimStart and TrimEnd with an empty array strip white space. The empty string from a
            // miss passes through unchanged.
            return dordanorCode.TrimStart(new char[0]).TrimEnd(new char[0]);
        }

        /// <summary>
        /// Same contract as GetDORDANORMessage but matches the whole code string exactly, with no
        /// extraction.
        /// </summary>
        public static string GetErrorMessage(string code, out bool matched)
        {
            SetCulture();

            // Default to true in case resource is not available
            matched = true;

            // The labels are constants, so the code must equal one of them exactly, including
            // case. No substring extraction happens here.
            switch (code)
            {
                case Common.Helpers.ApplicationConstants.PlatformServiceGeneralErrorCode:
                    return LanguageResources.MainResources.StartUpConnectionErrorMessage;
                case Common.Helpers.ApplicationConstants.DdImportInvalidFiles:
                    return LanguageResources.MainResources.DdImportInvalidSelectedFiles;
                case Common.Helpers.ApplicationConstants.DdImportUnsupportedFdi:
                    return LanguageResources.MainResources.DdImportUnsupportedFdi;
                default:
                    matched = false;
                    return code;
            }
        }

        /// <summary>
        /// Chooses a description by searching the application id for a marker. Returns an empty
        /// string when the id is null, empty or contains neither marker.
        /// </summary>
        public static string GetSupportDescription(string appId)
        {
            SetCulture();

            string message = string.Empty;

            if (!string.IsNullOrEmpty(appId))
            {
                // Checked first, so an id containing both "SUST" and "SUPR" gets the SUST text.
                // Contains(string) is ordinal and case-sensitive, so "sust" does not match.
                if (appId.Contains("SUST"))
                {
                    message = LanguageResources.MainResources.ServiceContractTREXSUST;
                }
                else if (appId.Contains("SUPR"))
                {
                    message = LanguageResources.MainResources.ServiceContractTREXSUPR;
                }
                else
                {
                    message = string.Empty;
                }
            }

            return message;
        }

        #endregion Methods
    }
}
