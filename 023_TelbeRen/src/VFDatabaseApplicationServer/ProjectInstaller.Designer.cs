namespace VFDatabaseApplicationServer
{
    partial class ProjectInstaller
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.VFDatabaseApplicationServer = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.serviceProcessInstaller1.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceProcessInstaller1_AfterInstall);
            // 
            // VFDatabaseApplicationServer
            // 
            this.VFDatabaseApplicationServer.Description = "This service runs the application server for TelbeRen\'s ValiFrame Datbase Option";
            this.VFDatabaseApplicationServer.DisplayName = "TelbeRen ValiFrame Database Application Server";
            this.VFDatabaseApplicationServer.ServiceName = "ValiFrame Database Application Server";
            this.VFDatabaseApplicationServer.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.VFDatabaseApplicationServer});

        }

        #endregion

        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller VFDatabaseApplicationServer;
    }
}
