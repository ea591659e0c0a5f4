/*
 * Gives settings stores organised by section and key a typed read and write layer over two
 * abstract string operations. Typed reads fetch the stored string and convert it by
 * SettingsValueKind, treating a failed conversion as a type mismatch. Typed writes check the
 * value's runtime type, turn it into an en-US string and hand it on. Derived stores call
 * NotifySettingChanged after writing to raise SettingChanged.
 */
namespace Velledex.Dragon.Utility.Settings {
   using System;
   using System.Globalization;

   public abstract class BaseSettings : ISettings, ISettingsWriter, ISettingsEnumerator, ISettingsRemote {
      public abstract string[] GetSections();

      public abstract string[] GetKeys(string sectionName);

      public event EventHandler<SettingChangedEventArgs> SettingChanged;

      /// <summary>
      /// A missing pair and an unconvertible value both throw ArgumentException, so callers that
      /// need a fallback use the overload taking a default.
      /// </summary>
      public object ReadValue(string sectionName, string key, SettingsValueKind valueKind) {
         if (sectionName == null)
            throw new ArgumentNullException("sectionName");
         if (key == null)
            throw new ArgumentNullException("key");
         string stringValue = ReadValue(sectionName, key);
         if (stringValue == null)
            throw new ArgumentException(string.Format("The specified section-key pair {0}\\{1} does not exist", (object) sectionName, (object) key));
         object objectValue = ConvertToObject(stringValue, valueKind);
         if (objectValue == null)
            throw new ArgumentException(string.Format("The specified type {0} does not match the type of the contained value: {1}", (object) valueKind, (object) stringValue), "valueKind");
         return objectValue;
      }

      /// <summary>
      /// Only bool, double, int and string map to a kind. The cast then unboxes the object
      /// ConvertToObject built for exactly that type; for example, ReadValue&lt;int&gt; on "42"
      /// gives 42.
      /// </summary>
      public T ReadValue<T>(string sectionName, string key) {
         SettingsValueKind valueKind;
         if (typeof (T) == typeof (bool))
            valueKind = SettingsValueKind.Boolean;
         else if (typeof (T) == typeof (double))
            valueKind = SettingsValueKind.Double;
         else if (typeof (T) == typeof (int))
            valueKind = SettingsValueKind.Integer;
         else if (typeof (T) == typeof (string))
            valueKind = SettingsValueKind.String;
         else
            throw new NotSupportedException(string.Format("The specified type {0} is not valid", (object) typeof (T)));
         T obj = (T) ReadValue(sectionName, key, valueKind);
         return obj;
      }

      public object ReadValue(string sectionName, string key, SettingsValueKind valueKind, object defaultValue) {
         if (sectionName == null)
            throw new ArgumentNullException("sectionName");
         if (key == null)
            throw new ArgumentNullException("key");
         // A null default is rejected, so ReadValue<string> with a null default throws. The
         // default only covers a missing entry, and a stored value that fails to convert still
         // throws.
         if (defaultValue == null)
            throw new ArgumentNullException("defaultValue");
         object obj;
         string stringValue = ReadValue(sectionName, key);
         if (stringValue == null) {
            obj = defaultValue;
         } else {
            obj = ConvertToObject(stringValue, valueKind);
            if (obj == null)
               throw new ArgumentException(string.Format("The specified type {0} does not match the type of the contained value: {1}", (object) valueKind, (object) stringValue), "valueKind");
         }
         return obj;
      }

      public T ReadValue<T>(string sectionName, string key, T defaultValue) {
         SettingsValueKind valueKind;
         if (typeof (T) == typeof (bool))
            valueKind = SettingsValueKind.Boolean;
         else if (typeof (T) == typeof (double))
            valueKind = SettingsValueKind.Double;
         else if (typeof (T) == typeof (int))
            valueKind = SettingsValueKind.Integer;
         else if (typeof (T) == typeof (string))
            valueKind = SettingsValueKind.String;
         else
            throw new NotSupportedException(string.Format("The specified type {0} is not valid", (object) typeof (T)));
         T obj = (T) ReadValue(sectionName, key, valueKind, (object) defaultValue);
         return obj;
      }

      public string ReadStringValue(string sectionName, string key) {
         return this.ReadValue<string>(sectionName, key);
      }

      /// <summary>
      /// The value is checked against valueKind before any write. For example, an int 3 with kind
      /// Double gives a null string and an ArgumentException, and nothing is stored.
      /// </summary>
      public void WriteValue(string sectionName, string key, SettingsValueKind valueKind, object value) {
         if (sectionName == null)
            throw new ArgumentNullException("sectionName");
         if (key == null)
            throw new ArgumentNullException("key");
         if (value == null)
            throw new ArgumentNullException("value");
         string stringValue = ConvertToString(value, valueKind);
         if (stringValue == null)
            throw new ArgumentException(string.Format("The specified type {0} does not match the type of the specified value: {1}", (object) valueKind, value), "valueKind");
         WriteValue(sectionName, key, stringValue);
      }

      protected void NotifySettingChanged(string section, string key) {
         // Copying the delegate first keeps a handler removed on another thread between the check
         // and the call from causing a NullReferenceException.
         var local = SettingChanged;
         if (local == null)
            return;
         local(this, new SettingChangedEventArgs(section, key));
      }

      protected abstract string ReadValue(string sectionName, string key);

      protected abstract void WriteValue(string sectionName, string key, string stringValue);

      /// <summary>
      /// Returns null for any failed parse or unknown kind, which the readers turn into a mismatch
      /// error. For example, "2147483648" as Integer overflows and "1" as Boolean is a
      /// FormatException, and both yield null.
      /// </summary>
      private static object ConvertToObject(string stringValue, SettingsValueKind valueKind) {
         object obj = null;
         try {
            switch (valueKind) {
               case SettingsValueKind.Boolean:
                  obj = Convert.ToBoolean(stringValue);
                  break;
               case SettingsValueKind.Double:
                  // Doubles are parsed with en-US rules to match ConvertToString, so "2.5" reads
                  // as 2.5 whatever the machine culture.
                  obj = Convert.ToDouble(stringValue, new CultureInfo("en-US"));
                  break;
               case SettingsValueKind.Integer:
                  obj = Convert.ToInt32(stringValue);
                  break;
               case SettingsValueKind.String:
                  obj = stringValue;
                  break;
            }
         }
         catch (FormatException) {
         }
         catch (OverflowException) {
         }
         return obj;
      }

      private static string ConvertToString(object value, SettingsValueKind valueKind) {
         // The string is built before the type check, and a mismatched value discards it. A bool
         // written as "True" reads back through Convert.ToBoolean.
         string str = Convert.ToString(value, new CultureInfo("en-US"));
         switch (valueKind) {
            case SettingsValueKind.Boolean:
               if (!(value is bool))
                  str = null;
               break;
            case SettingsValueKind.Double:
               if (!(value is double))
                  str = null;
               break;
            case SettingsValueKind.Integer:
               if (!(value is int))
                  str = null;
               break;
            case SettingsValueKind.String:
               if (!(value is string))
                  str = null;
               break;
         }
         return str;
      }
   }
}
