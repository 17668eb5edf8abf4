using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.VFDatabaseApplicationServer
{
    public class VFDatabaseApplicationServer : System.ServiceProcess.ServiceBase
    {
        public VFDatabaseApplicationServer()
        {
            InitializeComponent();
        }

        public void Run()
        {
#if DEBUG
            VFLogWriter.SetOutputMode = VFLogWriterModeE.ConsoleAndLogFileOutput;
#else
            VFLogWriter.SetOutputMode = VFLogWriterModeE.EventLogOutput;
#endif
            System.Runtime.Remoting.RemotingConfiguration.Configure(VFDirectories.GetDirectory("Root") + "\\VFDataBaseHost.exe.config", false);

            System.Runtime.Remoting.RemotingConfiguration.CustomErrorsMode = System.Runtime.Remoting.CustomErrorsModes.Off;
            System.Runtime.Remoting.Lifetime.LifetimeServices.LeaseTime = new TimeSpan(7, 0, 0, 0);
            System.Runtime.Remoting.Lifetime.LifetimeServices.RenewOnCallTime = new TimeSpan(7, 0, 0, 0);

        }

        protected override void OnStart(string[] args)
        {
            Run();
        }

        protected override void OnStop()
        {
        }

        private void InitializeComponent()
        {
            ServiceName = "VFDatabaseApplicationServer";
        }
    }
}
