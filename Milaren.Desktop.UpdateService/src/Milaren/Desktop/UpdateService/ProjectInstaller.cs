/*
 * Installer found by installation tools through RunInstaller(true). It registers the update
 * service under the same service name that AutoUpdateService sets, running as LocalSystem and
 * starting automatically.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;

namespace Milaren.Desktop.UpdateService
{
    using System.ServiceProcess;

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        #region Private Members

        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        #endregion

        #region Constructors

        public ProjectInstaller()
        {
            this.InitializeComponent();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();

            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;

            this.serviceInstaller1.DisplayName = "Northwind Desktop Update Service";
            this.serviceInstaller1.ServiceName = "MilarenDesktopUpdateSvc";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;

            this.Installers.AddRange(new Installer[] { this.serviceProcessInstaller1, this.serviceInstaller1 });
        }
        #endregion
    }
}
