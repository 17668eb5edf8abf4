using System.ServiceProcess;

namespace TelbeRen.ValiFrame.VFDatabaseApplicationServer
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[]
            { 
                new VFDatabaseApplicationServer() 
            };
            // Blocks until the service stops, and works only when the Service Control Manager
            // starts the process, not from a console.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
