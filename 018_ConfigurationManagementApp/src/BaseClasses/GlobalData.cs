/*
 * Holds application-wide constants: icon pack URIs for the device connect state, tree view names
 * and a key value. It also provides the text filter that FileManager.ReadConfig applies to
 * decrypted config content.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using Velledex.Dragon.Utility.Log;
using ConfigurationManagementApp.Properties;


namespace ConfigurationManagementApp.BaseClasses
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// This class is responsible for:
    /// Global static non-control-specific information.
    /// </summary>
    public static class GlobalData
    {
        public const string EncryptionKey = "??eicp//";

        public const string DisconnectDevIconPath = @"pack://application:,,,/Resources/DisConnectDevice_16x16.png";
        public const string ConnectDevIconPath = @"pack://application:,,,/Resources/ConnectDevice_16x16.png";

        public const string TreeViewPcConfigs = "TreeViewPcConfigs";
        public const string TreeViewPrintConfig = "TreeViewPrintConfig";
        public const string TreeViewDeviceConfigs = "TreeViewDeviceConfigs";
        public const string Ff = "FF";
     
      
        public static string NeutralizeRestrictedXmlChar(string fileContents)
        {
            // Inside each text span matched by Resources.SpecialChars, every run of ampersands
            // becomes "and", so "&&&" becomes "and"; text outside the matches is unchanged.
            MatchEvaluator evaluator =delegate(Match match)
            {
                return Regex.Replace(match.Value, "&+", "and", RegexOptions.Singleline);
            };
            string filter = "";
            try
            {
                filter =   Regex.Replace(fileContents, Resources.SpecialChars, evaluator,RegexOptions.Singleline);
            }
            catch (Exception) {}
            // If Regex.Replace throws, for example on null input, an empty string is returned
            // instead of an exception.
            return filter;

        }
    }
}
