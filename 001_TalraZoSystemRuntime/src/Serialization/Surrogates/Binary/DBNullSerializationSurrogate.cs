/*
 * Writes a DBNull by passing it to UnitySerializationHolder.GetDBNullData, after rejecting a null
 * info with ArgumentNullException; reading one back through this surrogate is not supported and
 * throws NotSupportedException.
 */
using System;

namespace TalraZo.System.Runtime.Serialization.Surrogates.Binary
{
	public class DBNullSerializationSurrogate : ISerializationSurrogate
	{
        void ISerializationSurrogate.GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			if (info == null) 
			{
				throw new ArgumentNullException("info");
			}
			UnitySerializationHolder.GetDBNullData((DBNull)obj, info);
        }

        object ISerializationSurrogate.SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            throw new NotSupportedException();
        }
    }
}
