/*
 * Loads a manufacturer table once, at construction, into an in-memory list of id and name pairs,
 * then answers lookups from that list without rereading the file. Ids are stored as read. Each
 * query drops their first two characters and then normalises the length: four-character ids are
 * padded with 00 to six, and six-character ids are used as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Velledex.InPlant.Services.IPS.DdImportService.Repository
{
    public class ManufacturerTableProvider
    {
        /// <summary>
        /// Keeps file order and allows repeated ids; every key needs at least two characters or the
        /// Remove calls below throw.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _manufacturers = new List<KeyValuePair<string, string>>();
        private readonly string _filePath;

        public ManufacturerTableProvider(string filePath)
        {
            _filePath = filePath;
            GetEntries();
        }

        public string GetManufacturerName(string manufacturerId)
        {
            foreach (var manufacturer in _manufacturers)
            {
                // Key 0x1A2B gives 1A2B, padded to 001A2B, so callers must pass the six-character
                // form; the comparison is case-sensitive and the first match wins.
                var hexOnly = manufacturer.Key.Remove(0, 2);

                if (hexOnly.Count() == 4)
                {
                    hexOnly = "00" + hexOnly;
                }

                if (hexOnly == manufacturerId)
                {
                    return manufacturer.Value;
                }
            }

            return null;
        }

        public Dictionary<string, string> GetManufacturers(string protocol=null)
        {
            var keyValuePairs = new Dictionary<string, string>();

            if (protocol != null)
            {
                // Any protocol starting with H or h returns only four-character ids, padded with
                // 00; every other non-null value returns only six-character ids.
                if (protocol.ToUpper().StartsWith("H"))
                {
                    foreach (var manufacturer in _manufacturers)
                    {
                        if (manufacturer.Key.Remove(0, 2).Count() == 4)
                        {
                            keyValuePairs.Add("00" + manufacturer.Key.Remove(0, 2), manufacturer.Value);
                        }
                    }
                }
                else
                {
                    foreach (var manufacturer in _manufacturers)
                    {
                        if (manufacturer.Key.Remove(0, 2).Count() == 6)
                        {
                            keyValuePairs.Add(manufacturer.Key.Remove(0, 2), manufacturer.Value);
                        }
                    }
                }
            }
            else
            {
                // none
                foreach (var manufacturer in _manufacturers)
                {
                    // With no protocol, every id is left-padded with zeros to six characters; two
                    // entries that map to the same key make Add throw.
                    if (manufacturer.Key.Remove(0, 2).Count() != 6)
                    {
                        var key = manufacturer.Key.Remove(0, 2).PadLeft(6, '0'); ;
                        keyValuePairs.Add(key, manufacturer.Value);
                    }
                    else
                    {
                        keyValuePairs.Add(manufacturer.Key.Remove(0, 2), manufacturer.Value);
                    }
                }
            }

            // Entries are sorted by key before the result dictionary is built.
            return keyValuePairs.OrderBy(m => m.Key).ToDictionary(t => t.Key, t => t.Value);
        }

        private void GetEntries()
        {
            // Any failure, such as a missing file or a Name line with fewer than four quotes, is
            // swallowed; entries read before it remain, so the table may be empty or partial.
            try
            {
                string line;

                using (var file = new System.IO.StreamReader(_filePath))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        if (line.Contains("Name"))
                        {
                            // On a matching line, the text inside the first pair of double quotes
                            // becomes the id and the text inside the second pair becomes the name.
                            var data = line.Split('"');
                            _manufacturers.Add(new KeyValuePair<string, string>(data[1], data[3]));
                        }
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
