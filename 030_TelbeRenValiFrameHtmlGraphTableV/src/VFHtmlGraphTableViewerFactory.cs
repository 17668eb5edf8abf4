using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using System.Drawing;


namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    /// <summary>
    /// Factory for the HTML graph and table viewer.
    /// </summary>
    internal class VFHtmlGraphTableViewerFactory : VFComponentClass, IVFGraphTableViewerFactory, IDisposable
    {
        #region IVFGraphTableViewerFactory Members

        /// <summary>
        /// Constructor.
        /// </summary>
        public VFHtmlGraphTableViewerFactory() :
            base("HTML Viewer Factory")
        {
            m_WindowPosition = new Rectangle();
        }

        /// <summary>
        /// Creates a new viewer.
        /// </summary>
        /// <returns>Interface pointer to a IVFGraphTableViewer object.</returns>
        public IVFGraphTableViewer CreateViewer()
        {
            // Any earlier viewer is dropped. Each call returns a new viewer, and the factory
            // remembers only the last one.
            if (m_graphTableViewer != null)
            {
                m_graphTableViewer = null;
            }

            m_graphTableViewer = new VFHtmlGraphTableViewer(this);

            return m_graphTableViewer;
        }

        public override VFVersion GetVersion()
        {
            // Version 1.0, stamped with the build time.
            return new VFVersion(1, 0, GetBuildDateTime(),"");
        }

        /// <summary>
        /// Loads a viewer specified by the fileName parameter.
        /// </summary>
        /// <param name="fileName">Name of the file sonstaning the viewer.</param>
        /// <returns>
        /// True if the viewer succesfully were loaded otherwise 
        /// False.
        /// </returns>
        public bool LoadViewer(string fileName)
        {
            // Does nothing and always reports success. Show, Hide and Close below do the same.
            return true;
        }

        /// <summary>
        /// Called from the Station to show the viewer.
        /// </summary>
        /// <returns></returns>
        public bool Show()
        {
            return true;
        }

        /// <summary>
        /// Called from the Station to Hide the viewer.
        /// </summary>
        /// <returns></returns>
        public bool Hide()
        {
            return true;
        }

        /// <summary>
        /// Called from the Station to Close the viewer.
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            return true;
        }

        Rectangle m_WindowPosition;
        private VFHtmlGraphTableViewer m_graphTableViewer;

        public Rectangle WindowPosition
        {
            get
            {
                return this.m_WindowPosition;
            }
            set
            {
                this.m_WindowPosition = value;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Does nothing, because the factory holds no resources that need releasing.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
