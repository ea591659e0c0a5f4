using System;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace EvreRex
{
    class TrialKeyValidator
    {
        /// <summary>
        /// Length of the trial in days, counted from the date first stored.
        /// </summary>
        private const int KTrialVersionValidUntil = 30;
        private string m_ControlName = null;

        public TrialKeyValidator(string aControlName)
        {
            m_ControlName = aControlName;
        }

        /// <summary>
        /// Upisuje vrijednost kljuca u registry
        /// </summary>
        private void SetValue(string aValue)
        {


            // The value is written under HKCU\Software\evreRex, with the name <control name>Path.
            RegistryKey machineKey = Registry.CurrentUser.OpenSubKey("Software", true);
            machineKey.CreateSubKey("evreRex");

            RegistryKey localKey = machineKey.OpenSubKey("evreRex", true);

            string subKeyName = m_ControlName + "Path";
            // This creates a subkey under Software named like the value. The date itself is stored
            // as a value under evreRex.
            machineKey.CreateSubKey(subKeyName);

            localKey.SetValue(subKeyName, aValue);

            localKey.Close();
            machineKey.Close();
        }

        /// <summary>
        /// Cita vrijednost kljuca iz registry-ja, vraca null ako kljuc ne postoji
        /// </summary>
        private string GetValue()
        {

            RegistryKey machineKey = Registry.CurrentUser.OpenSubKey("Software\\evreRex");

            // A missing evreRex key means a first run; IsKeyValid then starts the trial.
            if (machineKey == null) return null;

            string value = (string)machineKey.GetValue(m_ControlName + "Path");
            machineKey.Close();

            return value;
        }

        /// <summary>
        /// Ako ne postoji kljuc tj. prvobitna instalacija, on setuje kljuc i vraca default value od 30 dana
        /// Inace racuna delta period i vraca true ako nije istekao
        /// </summary>
        public bool IsKeyValid(out int aDays)
        {
            // aDays is 0 on every failure path except one: when the date is inside the key date to
            // key date plus 30 window, it holds the days left.
            aDays = 0;

            string subKey = GetValue();

            // An absent or empty value starts a new trial dated today and reports the full 30
            // days.
            if (null == subKey || String.Empty.Equals(subKey))
            {
                SetValidKey();
                aDays = KTrialVersionValidUntil;
                return true;
            }

            DateTime keyDate = DecodingDate(subKey);
            // MaxValue marks a value that could not be decrypted or parsed. That includes a value
            // written on a volume with another serial.
            if (DateTime.MaxValue.Equals(keyDate)) return false;

            DateTime initDate = keyDate.AddDays(KTrialVersionValidUntil);
            TimeSpan diff = initDate - DateTime.Today;
            // These are whole days until expiry. For example, a key dated ten days ago gives 20,
            // and the last valid day gives 0.
            aDays = diff.Days;

            // Both ends are inclusive. A key date in the future, for example after the clock was
            // set back, is rejected even though aDays is positive.
            if (DateTime.Today.CompareTo(keyDate) >= 0 && DateTime.Today.CompareTo(initDate) <= 0)
                return true;

            return false;
        }

        /// <summary>
        /// Setuje kljuc
        /// </summary>
        private void SetValidKey()
        {
            string keyDate = EncodingDate(DateTime.Today);
            SetValue(keyDate);
        }

        /// <summary>
        /// Dekriptuje datum, vraca DateTime.MaxValue ako dekripcija ne uspije
        /// </summary>
        internal DateTime DecodingDate(string keyDate)
        {
            // Any exception from base64, the cipher or date parsing collapses into this sentinel.
            DateTime returnDate = DateTime.MaxValue;

            try
            {
                returnDate = RijndaelSimple.RijndaelDecrypt(keyDate);
            }
            catch (Exception)
            { }

            return returnDate; 
        }

        /// <summary>
        /// Enkriptuje datum
        /// </summary>
        internal string EncodingDate(DateTime dateTime)
        {
            return RijndaelSimple.RijndaelEncrypt(dateTime);
        }
    }
}
