// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Service.Shell (not served): opens
// the view exported under a name ([ViewExport]) in a window, hands it its context and parameter
// (IUserInteractionAware), tells it about closing (IInteractionCloseAware) and titles the window
// (ITitledContent). A ModalDialog view is shown modally, so the call returns once it was closed;
// other views are shown beside the caller. Must be called on a WPF UI thread.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Agilent.SeriesM80XX.Api.Presentation.Service
{
    public static class Shell
    {
        private class InteractionContext : IUserInteractionContext
        {
            private readonly Window m_Window;

            public InteractionContext(Window window)
            {
                m_Window = window;
            }

            public void Close()
            {
                m_Window.Dispatcher.Invoke(new Action(m_Window.Close));
            }
        }

        public static void OpenInteraction(string viewName, object parameter)
        {
            Type viewType = null;
            ViewExportAttribute export = null;
            foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types))
            {
                export = type.GetCustomAttributes(typeof(ViewExportAttribute), false).Cast<ViewExportAttribute>().FirstOrDefault(a => a.ViewName == viewName);
                if (export != null)
                {
                    viewType = type;
                    break;
                }
            }
            if (viewType == null)
            {
                throw new InvalidOperationException("No view is exported as " + viewName + ".");
            }

            object view = Activator.CreateInstance(viewType);
            Window window = new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            IUserInteractionAware aware = view as IUserInteractionAware;
            if (aware != null) aware.Initiated(new InteractionContext(window), parameter);
            ITitledContent titled = view as ITitledContent;
            if (titled != null) window.Title = titled.FormattedTitle;
            IInteractionCloseAware closeAware = view as IInteractionCloseAware;
            if (closeAware != null)
            {
                window.Closing += (sender, e) => closeAware.OnClosing(e);
                window.Closed += (sender, e) => closeAware.OnClosed(e);
            }
            if (export.Location == ViewLocation.ModalDialog) window.ShowDialog();
            else window.Show();
        }

        private static Type[] Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
