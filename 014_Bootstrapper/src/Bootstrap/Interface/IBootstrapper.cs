namespace Bootstrap.Interface
{
    /// <summary>
    /// Marks the object that builds the installer's dependencies; consumers read them through
    /// IBootstrapperConsumer.
    /// </summary>
    public interface IBootstrapper
    {
    }
}
