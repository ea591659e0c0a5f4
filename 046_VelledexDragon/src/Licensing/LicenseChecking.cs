/*
 * Answers whether an application id is licensed in two steps. It first checks the id's shape
 * against a fixed pattern, then scans every license the injected reader reports as active.
 * Malformed input throws instead of returning false. A well-formed id with no matching license
 * returns false.
 */
namespace Velledex.Dragon.Licensing
{
    using System;
    using System.Text.RegularExpressions;

    using Velledex.Dragon.Utility;
    using Velledex.Dragon.Licensing.Interface;

    public class LicenseChecking : ILicenseChecking
    {
        private const string LicenseIdPatternFour = @"(^?\bTREX(\w){4}\b)|(^?\bTREX(\w){6}\b)|(^?\bACTIVATION\b)";

        private readonly ILicenseReader _licenseReader;

        public LicenseChecking(ILicenseReader licenseReader)
        {
            if (licenseReader == null)
            {
                throw new ArgumentNullException("licenseReader");
            }

            _licenseReader = licenseReader;
        }

        /// <summary>
        /// Check if application/feature has a valid license.
        /// </summary>
        /// <param name="appId">application license Id</param>
        /// <returns>
        /// TRUE -> License exists, and is valid
        /// FALSE -> License is not found, or has invalid format
        /// </returns>
        public bool Check(string appId)
        {
            // Null, empty and all-space ids are rejected. The trimmed value serves only this test,
            // so later steps see the id exactly as given.
            if (string.IsNullOrEmpty(appId != null ? appId.Trim(' ') : null))
            {
                throw new ArgumentNullException("appId");
            }

            // IsMatch succeeds if TREX followed by four or six word characters appears as a whole
            // word, or the word ACTIVATION appears. For example, TREXab12 and TREXabc123 pass and
            // TREXabc fails.
            var newRegex = new Regex(LicenseIdPatternFour);
            if (!newRegex.IsMatch(appId))
            {
                var message =
                    String.Format(
                        "The application unique identifier have invalid format: {0}. Valid format - 'TREXaaaa or TREXaaaaaa', TREX - identifies  the part as being in the TREX product line,aaaa or aaaaaa - is the application / feature identifier",
                        appId);
                throw new ArgumentException(message);
            }

            // Every active license is compared through Cmp and the loop never stops early, so the
            // result is true if any comparison succeeds.
            var found = false;
            foreach (var lic in _licenseReader.GetAllActiveLicenses())
            {
                if (appId.Cmp(lic.AppId))
                {
                    found = true;
                }
            }

            return found;
        }
    }
}
