using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.InPlant.Common.Crypthography.Interfaces;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.Crypthography.RijndaelCrypthograpy;

namespace Velledex.Dragon.FileTransferUtility.App.Api.Plugins
{
    internal static class ProfilesLoader
    {
        /// <summary>
        /// Load all profiles from profiles directory
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Profile> LoadProfiles()
        {
            // A missing directory yields an empty list here, while QueryProfiles creates it.
            List<Profile> result = new List<Profile>();
            if (!Directory.Exists(_profilesDirectory))
            {
                return result;
            }
            var profilesFiles = Directory.GetFiles(_profilesDirectory, string.Format("*.{0}", Constants.FtuProfileFileExtenstion));
            foreach (var profileFile in profilesFiles)
            {
                // Profiles that cannot be read or decrypted are skipped silently.
                try
                {
                    var profile = LoadProfileInternal(profileFile);
                    result.Add(profile);
                }
                catch (SystemException)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Get all profiles names
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> QueryProfiles()
        {
            if (!Directory.Exists(_profilesDirectory))
            {
                Directory.CreateDirectory(_profilesDirectory);
            }

            // Returns base names without the extension, which is the form LoadProfile and
            // UpdateProfile expect.
            return Directory.GetFiles(_profilesDirectory, string.Format("*.{0}", Constants.FtuProfileFileExtenstion)).Select(Path.GetFileNameWithoutExtension);
        }

        /// <summary>
        /// Get a profile by its (user friendly) name
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public static Profile LoadProfile(string profileName)
        {
            return LoadProfileInternal(GetFullProfilePath(profileName));
        }

        /// <summary>
        /// Update a profile by its (user friendly) name
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public static void UpdateProfile(string profileName, Profile targetProfile)
        {
            // Blocking on the async result; calling this on a thread with a synchronization
            // context that the continuation needs could deadlock.
            var encrypProfileText = EncryptProfile(targetProfile).Result;
            // The read-only flag is cleared first so that WriteAllText does not fail on a
            // protected file.
            FileHelper.RemoveReadOnly(GetFullProfilePath(profileName));
            File.WriteAllText(GetFullProfilePath(profileName), encrypProfileText);
        }

        private static string GetFullProfilePath(string profileName)
        {
            return Path.Combine(_profilesDirectory, string.Format("{0}.{1}", profileName, Constants.FtuProfileFileExtenstion));
        }

        private static Profile LoadProfileInternal(string profilePath)
        {
            // A missing file decrypts to null, so the XML conversion below receives null rather
            // than a file-not-found error. A file that fails to decrypt throws its own (system)
            // exception, not one wrapped in an AggregateException, so the callers can skip it.
            var decryptString = DecryptProfile(profilePath).GetAwaiter().GetResult();
            var profile = XmlToolkit.ConvertXmlToObject<Profile>(decryptString);
            // Destinations are stored relative in the file and made absolute on load, so a profile
            // written back holds absolute paths.
            profile.Files.ForEach(f => { f.Destination = profile.GetAbsoluteDestination(f.Destination); });
            profile.Patterns.ForEach(p => { p.Destination = profile.GetAbsoluteDestination(p.Destination);});
            return profile;
        }
 
        private async static Task<string> EncryptProfile(Profile profile)
        {
            return await _cryptographer.EncryptStringWithSalt(XmlToolkit.ConvertObjectToXml(profile), _FtuKey);
        }

        private async static Task<string> DecryptProfile(string profilePath)
        {
            if (File.Exists(profilePath))
            {
                var profileText = File.ReadAllText(profilePath);
                return await _cryptographer.DecryptStringWithSalt(profileText, _FtuKey);
            }
            return null;
        }

        private static string _profilesDirectory = "C:\\ProgramData\\Velledex Process Management\\UpgradeStudio\\Storage\\IPS\\FtuProfiles";

        private static readonly ICryphtograpy _cryptographer = new RijndaelCrypthograpy();
        private static string _FtuKey = "PROFILE_KEY_PLACEHOLDER";


    }
}
