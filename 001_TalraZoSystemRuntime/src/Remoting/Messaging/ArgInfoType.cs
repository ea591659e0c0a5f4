/*
 * Argument direction flags, stored as one byte: in or out.
 */
namespace TalraZo.System.Runtime.Remoting.Messaging
{
	enum ArgInfoType : byte
	{
		In = 0,
		Out = 1
	}
}
