/*
 * Tracks a trial period for a named control by storing its first-use date, encrypted with
 * RijndaelSimple, in the current user's registry. IsKeyValid reads that value and writes today's
 * date on first use. Otherwise it decrypts the stored date and checks whether today lies within
 * the trial window.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;

namespace EvreRex
{
    internal class TrialKeyValidator
    {
        /// <summary>
        /// Trial length in days, added to the stored start date.
        /// </summary>
        private const int KTrialVersionValidUntil = 30;

        private string m_ControlName;

        public TrialKeyValidator(string aControlName)
        {
            m_ControlName = aControlName;
        }

        /// <summary>
        /// Writes a value named after the control plus "Path" under Software\evreRex, which is
        /// where GetValue reads it back.
        /// </summary>
        private void SetValue(string aValue)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software", true);
            key.CreateSubKey("evreRex");

            RegistryKey subKey = key.OpenSubKey("evreRex", true);
            string LW30KeyName = m_ControlName + "Path";

            key.CreateSubKey(LW30KeyName);
            subKey.SetValue(LW30KeyName, aValue);

            subKey.Close();
            key.Close();
        }

        private string GetValue()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\evreRex");
            if (null == key)
                return null;

            string lResult = (string)key.GetValue(m_ControlName + "Path");
            key.Close();

            return lResult;
        }

        public bool IsKeyValid(out int aDays)
        {
            aDays = 0;
            string lKeyDate = GetValue();
            // A missing or empty value counts as first use: today's date is stored and the full 30
            // days are reported.
            if ( null == lKeyDate || string.Empty.Equals(lKeyDate))
            {
                SetValidKey();
                aDays = KTrialVersionValidUntil;
                return true;
            }

            DateTime dateStart = DecodingDate(lKeyDate);
            // MaxValue is the marker DecodingDate returns when the stored text cannot be decrypted
            // or parsed; in that case aDays stays 0.
            if (DateTime.MaxValue.Equals(dateStart))
                return false;

            DateTime dateEnd = dateStart.AddDays(KTrialVersionValidUntil);
            TimeSpan lResult = dateEnd - DateTime.Today;

            // For example, a start date 10 days ago gives 20 days left; the range check is
            // inclusive, so the last day of the window still passes with aDays 0.
            aDays = lResult.Days;
            return ((DateTime.Today.CompareTo(dateStart) >= 0) && (DateTime.Today.CompareTo(dateEnd) <= 0));
        }

        private void SetValidKey()
        {
            string lKeyValue = EncodingDate(DateTime.Today);
            SetValue(lKeyValue);
        }

        #region Internal Methods

        internal DateTime DecodingDate(string keyDate)
        {
            // Any exception from decryption or date parsing leaves this marker in place instead of
            // propagating.
            DateTime dateResult = DateTime.MaxValue;

            try
            {
                dateResult = RijndaelSimple.RijndaelDecrypt(keyDate);
            }
            catch (Exception)
            {
            }

            return dateResult;
        }

        internal string EncodingDate(DateTime dateTime)
        {
            return RijndaelSimple.RijndaelEncrypt(dateTime);
        }
        #endregion  // Internal Methods
      
    }
}
