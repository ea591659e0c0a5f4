/*
 * Contract pairing a ServiceParameterHeader with an untyped object body.
 */
namespace CommonLibraries.DataTransferObjects
{
    public interface IServiceParameter
    {
        ServiceParameterHeader Header { get; set; }
        object Body { get; set; }
    }
}
