/*
 * Routes procedure dialog requests to the host shell, always running Shell.OpenInteraction on the
 * UI thread of Application.Current. A call from any other thread queues the same call on that
 * dispatcher and returns.
 */
using System;
using System.Windows;
using Agilent.SeriesM80XX.Api.Presentation.Service;
using TelbeRen.ConformanceTestsPlugInFramework.TestModel;
using TelbeRen.ValiFrame.ValiFrameRemote;

namespace TelbeRen.ConformanceTestsPlugInFramework.UserInterface
{
    /// <summary>
    /// Opens the procedure dialogs through the host shell on the WPF dispatcher.
    /// </summary>
    public class WpfDialogHost : IDialogHost
    {
        public void OpenInteraction(string viewName, VFDialogInformation dialogInformation)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Blocks the calling thread at most three seconds while the UI thread runs the
                // nested call, which then passes the CheckAccess test.
                Application.Current.Dispatcher.Invoke(new Action(() => OpenInteraction(viewName, dialogInformation)), TimeSpan.FromSeconds(3));
                return;
            }

            Shell.OpenInteraction(viewName, dialogInformation);
        }
    }
}
