/*
 * Delegate that takes an array of headers and returns an object.
 */
namespace TalraZo.System.Runtime.Remoting.Messaging
{
	public delegate object HeaderHandler (Header [] headers);
}
