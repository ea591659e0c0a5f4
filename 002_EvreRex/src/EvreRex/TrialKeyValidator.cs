/*
 * Tracks a 30-day trial for a named control by keeping an encrypted start date in the current
 * user's registry. IsKeyValid reads the value through GetValue. If no value exists, it stores
 * today's date through SetValidKey and SetValue and grants the full period. Otherwise it decrypts
 * the date and checks today against the trial window.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace EvreRex
{
    internal class TrialKeyValidator
    {
        private const int KTrialVersionValidUntil = 30;
        private string m_ControlName;

        public TrialKeyValidator(string aControlName)
        {
            m_ControlName = aControlName;
        }

        private void SetValue(string aValue)
        {
            // The date is stored under HKCU\Software\evreRex, in a value named after the control
            // plus "Path".
            RegistryKey SWKey = Registry.CurrentUser.OpenSubKey("Software", true);
            SWKey.CreateSubKey("evreRex");
            RegistryKey beeKey = SWKey.OpenSubKey("evreRex", true);
            string keyName = this.m_ControlName + "Path";
            SWKey.CreateSubKey(keyName);
            beeKey.SetValue(keyName, aValue);
            beeKey.Close();
            SWKey.Close();
        }

        private string GetValue()
        {
            // Opens the key read-only, and a missing evreRex key reads as no trial started yet.
            RegistryKey SWKey = Registry.CurrentUser.OpenSubKey("Software\\" + "evreRex");
            if (null == SWKey)
                return null;
            string valueName = this.m_ControlName + "Path";
            string retVal = (string)SWKey.GetValue(valueName);
            SWKey.Close();
            return retVal;
        }


        public bool IsKeyValid(out int aDays)
        {
            aDays = 0;
            string keyValue = this.GetValue();

            // On first run, an absent or empty value starts the trial today, so a fresh user gets
            // 30 days.
            if (null == keyValue || string.Empty.Equals(keyValue))
            {
                SetValidKey();
                aDays = KTrialVersionValidUntil;
                return true;
            }


            DateTime keyDate = DecodingDate(keyValue);

            // MaxValue is what DecodingDate returns when decryption throws, so an unreadable value
            // fails.
            if (keyDate.Equals(DateTime.MaxValue))
                return false;

            DateTime validUntil = keyDate.AddDays(TrialKeyValidator.KTrialVersionValidUntil);
            TimeSpan val = validUntil - DateTime.Today;
            aDays = val.Days;
            // The trial is valid from the start date through validUntil inclusive, and a future
            // start date fails. For example, a start of 1 March gives aDays 30 on 1 March, 0 on 31
            // March (still valid) and -1 on 1 April (invalid).
            return (DateTime.Today.CompareTo(keyDate) >= 0 && !(DateTime.Today.CompareTo(validUntil) > 0));

        }


        private void SetValidKey()
        {
            string validKey = EncodingDate(DateTime.Today);
            SetValue(validKey);
        }

        internal DateTime DecodingDate(string keyDate)
        {
            DateTime decodeVal = DateTime.MaxValue;
            try
            {
                decodeVal = RijndaelSimple.RijndaelDecrypt(keyDate);
            }
            catch (Exception)
            { }

            return decodeVal;
        }


        internal string EncodingDate(DateTime dateTime)
        {
            return RijndaelSimple.RijndaelEncrypt(dateTime);
        }
    }
}
