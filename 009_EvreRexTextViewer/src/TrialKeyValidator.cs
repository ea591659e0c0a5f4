using System;
using Microsoft.Win32;

namespace EvreRex.TextViewer
{
	/// <summary>
	/// This class checks controls key.
	/// </summary>
	internal class TrialKeyValidator
	{
		/// <summary>
		/// Length of the trial period in days, counted from the stored start date.
		/// </summary>
		private const int KTrialVersionValidUntil = 30;
		private string m_ControlName = null;
		
		public TrialKeyValidator(string aControlName)
		{
			m_ControlName = aControlName;
		}

		/// <summary>
		/// Write the encoding data to system registry.
		/// </summary>
		private void SetValue(string aValue)
		{
			RegistryKey l_Software = Registry.CurrentUser.OpenSubKey("Software", true);
			l_Software.CreateSubKey("evreRex");
			RegistryKey l_Control = l_Software.OpenSubKey("evreRex", true);
			// The value name is the control name plus "Path". GetValue reads it back under the
			// same name.
			string l_ControlPath = this.m_ControlName + "Path";
			l_Software.CreateSubKey(l_ControlPath);
			l_Control.SetValue(l_ControlPath, aValue);
			l_Control.Close();
			l_Software.Close();
		}

		/// <summary>
		/// Reads the encripted date from system register.
		/// </summary>
		/// <returns>null or encrypted string</returns>
		private string GetValue()
		{
			RegistryKey l_Control = Registry.CurrentUser.OpenSubKey(@"Software\evreRex");
			if (l_Control == null)
			{
				return null;
			}
			string l_Value = (string)(l_Control.GetValue(this.m_ControlName + "Path"));
			l_Control.Close();
			return l_Value;
		}
		
		/// <summary>
		/// Returns true while today lies between the start date and start + 30 days, both ends
		/// included. aDays gets the days left and goes negative after expiry. A missing or empty
		/// value counts as the first start: today is stored and the full period is granted.
		/// </summary>
		public bool IsKeyValid(out int aDays)
		{
			aDays = 0;
			string l_Value = GetValue();
			if (null == l_Value || string.Empty.Equals(l_Value))
			{
				// first start of the component
				SetValidKey();
				aDays = KTrialVersionValidUntil;
				return true;
			}
			DateTime l_DateStart = DecodingDate(l_Value);
			// MaxValue is the marker DecodingDate returns when the stored value cannot be
			// decrypted or parsed. aDays stays 0 in that case.
			if (DateTime.MaxValue.Equals(l_DateStart))
			{
				return false;
			}
			DateTime l_DateEnd = l_DateStart.AddDays(KTrialVersionValidUntil);
			TimeSpan l_Diff = l_DateEnd - DateTime.Today;
			aDays = l_Diff.Days;
			return (DateTime.Today.CompareTo(l_DateStart) >= 0 && (DateTime.Today.CompareTo(l_DateEnd) <= 0));
		}

		private void SetValidKey()
		{
			string l_Value = EncodingDate(DateTime.Today);
			SetValue(l_Value);
		}

		/// <summary>
		/// Propriety just for eval version.
		/// </summary>
		internal DateTime DecodingDate(string keyDate)
		{
			// Any exception during decryption or date parsing leaves this MaxValue as the result.
			DateTime l_Result = DateTime.MaxValue;
			try
			{
				l_Result = RijndaelSimple.RijndaelDecrypt(keyDate);
			}
			catch (Exception)
			{
				// Error date -> invalid date  can not be decrypted
			}
			return l_Result;
		}
		
		internal string EncodingDate(DateTime dateTime)
		{
			return RijndaelSimple.RijndaelEncrypt(dateTime);
		}
	}
}
