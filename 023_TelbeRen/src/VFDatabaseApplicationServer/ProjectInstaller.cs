/*
 * Lets the install tool register the service: the constructor adds installers that run it as
 * LocalSystem and start it automatically.
 */
using System.Configuration.Install;

namespace VFDatabaseApplicationServer
{
    [System.ComponentModel.RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceProcessInstaller1_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {

        }
    }
}
