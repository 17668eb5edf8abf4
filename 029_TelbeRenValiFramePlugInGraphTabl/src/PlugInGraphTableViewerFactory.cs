/*
 * Plug-in entry point that the host uses to build graph/table viewers. The host passes its main
 * view in through SetMainView. Each CreateViewer call makes a new viewer that keeps a reference to
 * this factory. Its views read MainView from here when they are created and again on every
 * rebuild.
 */
using System.Drawing;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    /// <summary>
    /// Registers the class with the host as a viewer plug-in.
    /// </summary>
    [VFPlugIn("Graph/Table Viewer", "1.0" , "Keysight", "Generic Graph- and Table Viewer.", VFPlugInAttribute.Viewer)]
    public class PlugInGraphTableViewerFactory : VFComponentClass, IVFGraphTableViewerFactory, IVFPlugInGraphViewer
    {
        private PlugInGraphTableViewer m_GraphTableViewer = null;

        private Rectangle m_WindowsPosition = new Rectangle();
        public Rectangle WindowPosition { get { return m_WindowsPosition; } set { m_WindowsPosition = value; } }

        private IVFMainView m_MainView;
        public IVFMainView MainView { get { return m_MainView;} set {m_MainView = value;} }

        public PlugInGraphTableViewerFactory() : base("PlugIn Viewer Factory")
        {
            
        }

        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 0, GetBuildDateTime(), "");
        }

        public IVFGraphTableViewer CreateViewer()
        {
            if (m_GraphTableViewer != null)
            {
                m_GraphTableViewer = null;
            }

            m_GraphTableViewer = new PlugInGraphTableViewer(this);
            return m_GraphTableViewer;
        }

        public void SetMainView(object viewModel)
        {
            // The cast throws InvalidCastException unless the object implements IVFMainView. Null
            // passes through and leaves views created afterwards doing nothing.
            this.m_MainView = (IVFMainView)viewModel;
        }

        public bool LoadViewer(string fileName)
        {
            return true;
        }

        #region IVfViaDisplayFactory
        //not supported.
        public bool Show()
        {
            return true;
        }

        //not supported.
        public bool Hide()
        {
            return true;
        }

        public bool Close()
        {
            return true;
        }
        #endregion        
    }
}
