/*
 * Writes an exception under the entry names of the standard Exception serialization, taking only
 * class name, message, inner exception, stack trace and HResult from the object and writing null
 * or 0 for the rest. On read it sets only the private message, inner exception and HResult fields
 * by reflection, each only if the static constructor found that field on Exception.
 */
using System;
using System.Reflection;

namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
	public class ExceptionSerializationSurrogate : ISerializationSurrogate
	{
        #region ISerializationSurrogate Members

        void ISerializationSurrogate.GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			Exception ex = (Exception) obj;
			info.AddValue("ClassName", obj.GetType().ToString(), typeof(string));
			info.AddValue("Message", ex.Message, typeof(string));
			info.AddValue("Data", null, typeof(global::System.Collections.IDictionary));
			info.AddValue("InnerException", ex.InnerException, typeof(Exception));
			info.AddValue("HelpURL", null, typeof(string));
			info.AddValue("StackTraceString", ex.StackTrace, typeof(string));
			info.AddValue("RemoteStackTraceString", null, typeof(string));
			info.AddValue("RemoteStackIndex", 0, typeof(int));
			info.AddValue("ExceptionMethod", null, typeof(string));
			// HResult comes from the private field when it was found, otherwise 0 is written.
			info.AddValue("HResult", HResultField==null ? (object)0 : HResultField.GetValue(ex), typeof(int));
			info.AddValue("Source", null, typeof(string));
		}

        object ISerializationSurrogate.SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			if (info == null) 
			{
				throw new ArgumentNullException("info");
			}

			if(messageField!=null)
			{
				messageField.SetValue(obj, info.GetString("Message"));
			}

			if(innerExceptionField!=null)
			{
				innerExceptionField.SetValue(obj, info.GetValue("InnerException", typeof(Exception)));
			}

			if(HResultField!=null)
			{
				HResultField.SetValue(obj, info.GetInt32("HResult"));
			}

			return obj;
        }

        #endregion

        private static FieldInfo HResultField;
		private static FieldInfo innerExceptionField;
		private static FieldInfo messageField;

		/// <summary>
		/// Field lookups run once, when the type is initialized; a name the running Exception type
		/// lacks leaves its field null, and every use checks for that first.
		/// </summary>
		static ExceptionSerializationSurrogate()
		{
			HResultField =  typeof(Exception).GetField("_HResult", BindingFlags.Instance | BindingFlags.NonPublic);

			innerExceptionField = typeof(Exception).GetField("_innerException", BindingFlags.Instance | BindingFlags.NonPublic);

			messageField = typeof(Exception).GetField("_message", BindingFlags.Instance | BindingFlags.NonPublic);
		}
	}
}
