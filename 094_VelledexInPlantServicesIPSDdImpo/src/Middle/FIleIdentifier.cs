 /*
  * Checks DD files by extension. IdentifyDevice reports whether a file's extension is in the
  * configured dictionary extension list. ValidateDdFiles accepts a file set only when it holds a
  * complete combination for its protocol and throws ArgumentException otherwise. Both methods
  * compare extensions uppercased, so case does not matter.
  */
 using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.InPlant.Common.Configurations;

namespace Velledex.InPlant.Services.IPS.DdImportService.Middle
{
    public static class FIleIdentifier
    {
        /// <summary>
        /// Settings source for the DictionaryExtensions list, read in user configuration scope.
        /// </summary>
        private static readonly ISettings AppSettings = new AppConfigSettings(Configuration.User);
        /// <summary>
        /// Shared static holding the list from the last call; each call overwrites it.
        /// </summary>
        private static string extensions;
        public static bool IdentifyDevice(string file)
        {
            // Entries must include the leading dot and no spaces, because Path.GetExtension
            // returns text like ".abc" and the split does not trim; with ".ABC,.DEF", a file x.def
            // returns true.
            extensions = AppSettings.GetValue("DictionaryExtensions").ToUpper();
            var extensionSet = extensions.Split(',').ToList();
            var currentFileExtensions = Path.GetExtension(file).ToUpper();

            foreach (var extension in extensionSet)
            {
                if (currentFileExtensions == extension)
                {
                    return true;
                }
            }
            return false;
            
        }
        
        /// <summary>
        /// Validate the device and dictionary DD file combinations
        /// </summary>
        public static void ValidateDdFiles(List<string> ddFiles, string protocol)
        {
            // Only a protocol starting with uppercase H is checked against the HART sets;
            // everything else is checked against the Foundation Fieldbus sets. A null protocol
            // throws here.
            if (protocol.StartsWith("H"))
            {
                //Hart common files =  FMA

                var hartCommonFiles = false;
                var hartBinaryFm8 = false;
                var hartBinarySym = false;
                // Flags accumulate over the loop, so file order does not matter, and the method
                // returns as soon as a complete set has been seen.
                foreach (var ddFile in ddFiles)
                {
                    if (Path.GetExtension(ddFile).ToUpper() == ".FM8")
                        hartBinaryFm8 = true;

                    if (Path.GetExtension(ddFile).ToUpper() == ".SYM")
                        hartBinarySym = true;

                    if (Path.GetExtension(ddFile).ToUpper() == ".FMA")
                        hartCommonFiles = true;

                    // Any .FMA file is enough on its own; otherwise both .SYM and .FM8 are
                    // required.
                    if (hartCommonFiles)
                        return;
                    
                    if (hartBinarySym)
                    {
                        if(hartBinaryFm8)
                            return;
                    }
                }
            }
            else
            {
                //FF binary combo = FFO, SYM, and CFF

                var ffBinaryFfo = false;
                var ffBinarySym = false;
                var ffBinaryCff = false;

                var ffX5 = false;
                var ffX5Sym = false;

                var ffCommon = false;

                foreach (var ddFile in ddFiles)
                {
                    if (Path.GetExtension(ddFile).ToUpper() == ".FFO")
                        ffBinaryFfo = true;
                    
                    if (Path.GetExtension(ddFile).ToUpper() == ".SYM")
                        ffBinarySym = true;
                    
                    if (Path.GetExtension(ddFile).ToUpper() == ".CFF")
                        ffBinaryCff = true;

                    if (Path.GetExtension(ddFile).ToUpper() == ".FF5")
                        ffX5 = true;

                    if (Path.GetExtension(ddFile).ToUpper() == ".SY5")
                        ffX5Sym = true;

                    if (Path.GetExtension(ddFile).ToUpper() == ".FF6")
                        ffCommon = true;

                    // Accepted sets are .FFO with .SYM and .CFF, .FF5 with .SY5 and .CFF, or .FF6
                    // with .CFF, so every set needs a .CFF file.
                    if (ffBinaryFfo)
                    {
                        if (ffBinarySym)
                        {
                            if (ffBinaryCff)
                                return;
                        }
                    }

                    if (ffX5)
                    {
                        if (ffX5Sym)
                        {
                            if (ffBinaryCff)
                                return;
                        }
                    }

                    if (ffCommon)
                        if (ffBinaryCff)
                            return;
                }
            }
            // Reached when no accepted set was found, which includes an empty list; the message is
            // a fixed code string.
            throw new ArgumentException("23502");
        }
    }
}
