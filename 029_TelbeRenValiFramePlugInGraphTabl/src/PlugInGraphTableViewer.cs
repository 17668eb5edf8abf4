/*
 * Holds the table-and-graph views created for one viewer, at most two. CreateView numbers each new
 * view by the count already held, so the first gets 0 (primary panes) and the second 1 (secondary
 * panes). A third call throws. Close and Dispose both dispose every held view.
 */
using System;
using System.Collections;
using System.Drawing;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    internal class PlugInGraphTableViewer : VFObject, IVFGraphTableViewer, IDisposable
    {
        /// <summary>
        /// The constructor always creates this list. Views are added but never removed, so the
        /// count only grows.
        /// </summary>
        private ArrayList m_GraphTableViews = null;

        /// <summary>
        /// The most recently created view.
        /// </summary>
        private PlugInGraphTableView m_View;
        private PlugInGraphTableViewerFactory m_Factory;

        private Rectangle m_WindowPosition = new Rectangle();
        public Rectangle WindowPosition { get { return m_WindowPosition; } set { m_WindowPosition = value; } }

        public PlugInGraphTableViewerFactory Factory { get { return m_Factory; } set { m_Factory = value; } }

        public PlugInGraphTableViewer(PlugInGraphTableViewerFactory parent) : base("PlugIn Viewer")
        {
            m_Factory = parent;
            if (m_GraphTableViews == null)
                m_GraphTableViews = new ArrayList();
        }

        public IVFGraphTableView CreateView()
        {
            // The limit is two because PlugInGraphTableView selects panes only for view numbers 0
            // and 1.
            if (m_GraphTableViews.Count == 2)
            {
                throw new Exception("Cannot create more than two views!");
            }

            m_View = new PlugInGraphTableView(m_GraphTableViews.Count, this.m_Factory);
            m_GraphTableViews.Add(m_View);
            return m_View;
        }

        #region IViaDisplayViewer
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
            if (m_GraphTableViews != null)
            {
                // As in Dispose, the views are disposed but remain in the list, so later
                // CreateView calls still count them.
                foreach (PlugInGraphTableView view in m_GraphTableViews)
                {
                    view.Dispose();
                }
            }

            return true;
        }

        public bool Print(bool printGraphs, bool printTables)
        {
            //not supported currently.
            return true;
        }

        public override bool SaveTo(string fileName)
        {
            return true;
        }
        #endregion

        public void Dispose()
        {
            if (m_GraphTableViews != null)
            {
                foreach (PlugInGraphTableView view in m_GraphTableViews)
                {
                    view.Dispose();
                }
            }
        }
    }
}
