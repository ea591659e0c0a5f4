using System.ServiceProcess;

namespace Velledex.PlatformComm.Hosts
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            ServiceBase[] servicesToRun;
            servicesToRun = new ServiceBase[]
                {
                    new PlatcommServiceController(args),
                };
            // ServiceBase.Run blocks, dispatching service control requests, until the listed
            // services have stopped.
            ServiceBase.Run(servicesToRun);
        }
    }
}
