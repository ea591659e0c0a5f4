/*
 * Builds a 30-character license key from a serial number, an application id, a duration and a
 * start date, and GetKeyData recovers those parts from a key. GenerateKey checks the lengths,
 * encodes each part separately, and interleaves slices of the encodings at fixed offsets. It then
 * runs the whole string through the AppId cipher. GetKeyData must decrypt the whole key before
 * slicing, using the same offsets.
 */
using System;
using System.Linq;

namespace Dordanor.License.Business
{
    public class LicenseKey
    {
        /// <summary>
        /// Generates the key from the license parts object specified. This key can be validated against application id, duration and start date.
        /// </summary>
        /// <returns>key string</returns>
        public static string GenerateKey(Dordanor.License.Entities.LicenseParts licenseParts)
        {
            string key = "";
            if(licenseParts.AppId.Length != 10)
            {
                throw new Exception("AppId should be of 10 characters");
            }
            if (string.IsNullOrEmpty(licenseParts.SerialNumber))
            {
                throw new Exception("Invalid serial number");
            }
            if (licenseParts.SerialNumber.Length != 12)
            {
                throw new Exception("SerialNumber should be of 12 characters");
            }
            // MinValue is refused because DateEncrpytor would give a 6-digit yyyyMMdd number for
            // year 1, which breaks the 5-character date slot.
            if (licenseParts.StartDate == DateTime.MinValue)
            {
                throw new Exception("Invalid Start date");
            }
            AppEncryptor application_Id_encrypt = new AppEncryptor();
            string encoded_serial_number = application_Id_encrypt.Encode(licenseParts.SerialNumber);
            DateEncrpytor date_encrypt = new DateEncrpytor();
            string encoded_date = date_encrypt.Encode(licenseParts.StartDate);
            DurationEncryptor duration_encrypt = new DurationEncryptor();
            // The duration must encode to exactly 3 characters, from 0 to 29790 days. Otherwise
            // the key length is not 30 and GetKeyData rejects it.
            string encoded_duration = duration_encrypt.Encode(licenseParts.DurationDays);
            string encode_app_id = application_Id_encrypt.Encode(licenseParts.AppId);
            // Layout: serial 0–3, app id 4–8, serial 9–12, duration 13–15, date 16–20, serial
            // 21–24, app id 25–29. That totals 12+10+3+5 = 30 characters.
            key += encoded_serial_number.Substring(0, 4);//1
            key += encode_app_id.Substring(0, 5);//2
            key += encoded_serial_number.Substring(4, 4);//3
            key += encoded_duration;//4
            key += encoded_date;//5
            key += encoded_serial_number.Substring(8, 4);//6
            key += encode_app_id.Substring(5, 5);
            Cypher cypher = new Cypher();
            key = cypher.Encrypt(key, Cypher.CypherType.AppId);
            return key;
        }
        /// <summary>
        /// This key can be decoded and application id, duration and start date can be used to validate the license
        /// </summary>
        public static Entities.LicenseParts GetKeyData(string key)
        {
            // Only the length is checked here. Characters outside the alphabets cause exceptions
            // later, in the decoders' lookups.
            if(key.Length != 30)
            {
                throw new Exception("wrong key");
            }
            key = Cypher.Decrypt(key, Cypher.CypherType.AppId);
            var enc_serial_no = key.Substring(0, 4) + key.Substring(9, 4) + key.Substring(21, 4);
            string serial = Dordanor.License.Business.AppEncryptor.Decode(enc_serial_no);
            DateTime start = Dordanor.License.Business.DateEncrpytor.Decode(key.Substring(16, 5));
            // A duration slot made only of padding comes back as -1.
            long duration = Dordanor.License.Business.DurationEncryptor.Decode(key.Substring(13, 3));
            var enc_app_id = key.Substring(4, 5) + key.Substring(25, 5);
            string appid = Dordanor.License.Business.AppEncryptor.Decode(enc_app_id);
            Entities.LicenseParts result = new Entities.LicenseParts()
            {
                StartDate = start,
                AppId = appid,
                DurationDays = duration,
                SerialNumber = serial
            };
            return result;
        }
    }
}
