/*
 * Looks up edit types registered as subkeys of a fixed HKLM key. GetTypes lists their names, and
 * GetType builds one IEditType from a single subkey's size, path, primary keyboard and keyboard
 * subkeys. Both open the root read-only and return null or an empty list when it is absent, so
 * neither creates registry state.
 */
namespace Velledex.Dragon.IO
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Microsoft.Win32;
    using Interface;

    public class EditTypes : IEditTypes
    {
        private const string KeyEditTypes = @"Software\Velledex Process Management\Dragon\Keyboards";
        private const string KeyHeight = "Height";
        private const string KeyWidth = "Width";
        private const string KeyPath = "Path";
        private const string PrimaryKb = "PrimaryKb";

        /// <summary>
        /// Gets edittype with the provided name from the registry or null
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IEditType GetType(string name)
        {
            IEditType result = null;
            // Lower-casing both sides makes the match case-insensitive; a null name throws here.
            string lname = name.ToLower();

            RegistryKey keyEditTypes = Registry.LocalMachine.OpenSubKey(KeyEditTypes, false);
            if (keyEditTypes != null)
            {
                // Only the first matching subkey is used because of the break below, and its name
                // keeps the registry's casing, e.g. 'Docs' for a lookup of 'DOCS'.
                foreach (string edittype in keyEditTypes.GetSubKeyNames().Where(edittypex => lname.Equals(edittypex.ToLower())))
                {
                    result = new EditType();
                    result.Keyboards = new List<string>();
                    result.Name = edittype;

                    RegistryKey keyEditType = Registry.LocalMachine.OpenSubKey(KeyEditTypes + "\\" + edittype);
                    // Missing Width or Height values fall back to 180 each.
                    result.Dimension = new Size((int)keyEditType.GetValue(KeyWidth, 180), (int)keyEditType.GetValue(KeyHeight, 180));
                    result.Path = keyEditType.GetValue(KeyPath, string.Empty).ToString().ToLower();
                    result.PrimaryKb = keyEditType.GetValue(PrimaryKb, string.Empty).ToString().ToLower();

                    string[] keyboardNames = keyEditType.GetSubKeyNames();
                    foreach (string keyboard in keyboardNames)
                    {
                        result.Keyboards.Add(keyboard.ToLower());
                    }

                    // When no PrimaryKb value is stored, the first keyboard subkey becomes
                    // primary; e.g. keyboards {num, alpha} with an empty PrimaryKb gives 'num'.
                    // With no keyboards it stays empty.
                    if (result.Keyboards.Count > 0 && result.PrimaryKb.Equals(""))
                    {
                        result.PrimaryKb = result.Keyboards[0].ToLower();
                    }

                    break;
                }

            }

            return result;
        }

        /// <summary>
        /// Gets a list of edittypes that are registered or an empty list.
        /// </summary>
        /// <returns></returns>
        public List<string> GetTypes()
        {
            var result = new List<string>();
            RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyEditTypes, false);
            if (key != null)
            {
                // Names come back in registry casing, not lower-cased the way GetType treats
                // keyboards.
                result.AddRange(key.GetSubKeyNames());
            }
            return result;
        }
    }
}
