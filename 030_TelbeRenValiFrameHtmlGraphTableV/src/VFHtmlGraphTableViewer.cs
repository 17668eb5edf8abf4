using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Globalization;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    internal class VFHtmlGraphTableViewer : VFObject, IVFGraphTableViewer
    {
        /// <summary>
        /// One lock shared by the viewer, its views and the form, so that access to the HTML files
        /// is serialised.
        /// </summary>
        private static readonly object m_FileLock = new object();

        private ArrayList m_GraphTableViews;

        private VFHtmlForm m_HtmlViewerForm;
        private Thread m_HtmlFormThread;

        private VFHtmlGraphTableView m_View;

        private string m_HtmlFile;
        private string m_HtmlFile2;

        private Rectangle m_WindowPosition = new Rectangle();
        /// <summary>
        /// AutoReset: each Set releases one wait in RunInSTAThread and then resets.
        /// </summary>
        private EventWaitHandle waitThread = new EventWaitHandle(false, EventResetMode.AutoReset);
        private VFHtmlGraphTableViewerFactory m_factory;

        public Rectangle WindowPosition
        {
            get
            {
                return m_WindowPosition;
            }
            set
            {
                m_WindowPosition = value;
            }
        }
        #region IVFGraphTableViewer Members

        public VFHtmlGraphTableViewer(VFHtmlGraphTableViewerFactory parent)
            : base("HTML Viewer")
        {
            this.Factory = parent;

            if (m_GraphTableViews == null)
            {
                m_GraphTableViews = new ArrayList();
            }
        }
        public VFHtmlGraphTableViewerFactory Factory
        {
            get { return this.m_factory; }
            set { this.m_factory = value; }
        }

        /// <summary>
        /// Creates a view for an VFGraphData or a VFTableData object.
        /// </summary>
        /// <returns>IVFGraphTableView</returns>
        public IVFGraphTableView CreateView()
        {
            // Only two views are allowed, because there are only two HTML file slots: the primary
            // and the secondary browser.
            if (m_GraphTableViews.Count == 2)
            {
                throw new Exception("The HTML viewer cannot handle more thant two VFTableData!");
            }

            // The index passed in is the view's position in m_GraphTableViews. LoadHtml matches
            // views by that position.
            m_View = new VFHtmlGraphTableView(m_GraphTableViews.Count, this, m_FileLock);
            m_GraphTableViews.Add(m_View);
            
            return m_View;
        }

        public void StopWebBrowser()
        {
            try
            {
                if (m_HtmlFormThread != null && m_HtmlFormThread.IsAlive)
                {
                    if (m_HtmlViewerForm != null)
                    {
                        m_HtmlViewerForm.StopRefresh();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void RefreshContent()
        {
            try
            {
                if (m_HtmlFormThread != null && m_HtmlFormThread.IsAlive)
                {
                    if (m_HtmlViewerForm != null)
                    {
                        m_HtmlViewerForm.RefreshContent();
                    }
                }
            }
            catch (Exception)
            {
            }           
        }
        
        /// <summary>
        /// Starts a HtmlForm to visualize the current HTML graph or HTML table.
        /// </summary>
        /// <returns></returns>
        public bool Show()
        {
            /*
             *  This method is exported to the host application.
             *  The host application can call thhis method an so start the HtmlViewer at a pint of time.
             */
            RunInSTAThread();

            return true;
        }

        private void RunInSTAThread()
        {
            try
            {
                // The form runs on its own STA thread, which Windows Forms needs for the browser
                // control.
                m_HtmlFormThread = new Thread(new ThreadStart(CreateHtmlViewer));

                m_HtmlFormThread.Name = "Html Viewer Thread";
                m_HtmlFormThread.SetApartmentState(ApartmentState.STA);
                // Invariant culture keeps number formatting in the viewer thread independent of
                // the host's locale.
                m_HtmlFormThread.CurrentCulture = CultureInfo.InvariantCulture;
                m_HtmlFormThread.CurrentUICulture = CultureInfo.InvariantCulture;

                m_HtmlFormThread.Start();

                // Blocks until CreateHtmlViewer has created the form and loaded the files. Only
                // then can the caller use m_HtmlViewerForm.
                WaitHandle.WaitAny(new WaitHandle[] { waitThread });
            }
            catch (Exception e)
            {
                Log(VFLogSeverityTypeE.Critical, "Exception occurred during VFHtmlGraphTableViewer.RunInSTAThread(). Message: " + e.Message);
            }
        }

        private void CreateHtmlViewer()
        {
            m_HtmlViewerForm = new VFHtmlForm(m_FileLock);

            // The file paths must have been set through LoadHtml before Show is called. With no
            // views, nothing is loaded.
            if (m_GraphTableViews.Count == 1)
            {
                m_HtmlViewerForm.LoadHtml(m_HtmlFile);
            }
            else if (m_GraphTableViews.Count == 2)
            {
                m_HtmlViewerForm.LoadHtml(m_HtmlFile);
                m_HtmlViewerForm.LoadHtmlSecondary(m_HtmlFile2);
                m_HtmlViewerForm.ShowSecondaryBrowser();
            }
            else if (m_GraphTableViews.Count > 2)
            {
                // The wait handle is never set on this path, so the caller waiting in
                // RunInSTAThread stays blocked.
                throw new Exception("More than 2 views is not supported yet!");
            }
                        
            // The handle is made here first: until it exists, InvokeRequired is false and the
            // caller's calls would touch the form from the caller's thread.
            IntPtr handle = m_HtmlViewerForm.Handle;
            // Signals before ShowHtmlViewer, which keeps this thread busy until the form closes.
            waitThread.Set();

            m_HtmlViewerForm.ShowHtmlViewer();                        
        }

        public bool LoadHtml(string htmlFile, VFHtmlGraphTableView view)
        {
            // A single view always uses the primary file. With two views, the view's list position
            // chooses the slot.
            if (m_GraphTableViews.Count == 1)
            {
                m_HtmlFile = htmlFile;
            }
            else if (m_GraphTableViews.Count == 2)
            {
                if (m_GraphTableViews[0].Equals(view))
                {
                    m_HtmlFile = htmlFile;                    
                }
                else if (m_GraphTableViews[1].Equals(view))
                {
                    m_HtmlFile2 = htmlFile;                    
                }
            }

            return true;
        }

        /// <summary>
        /// Hides the HTML viewer.
        /// </summary>
        public bool Hide()
        {
            if (m_HtmlFormThread != null)
            {
                if (m_HtmlFormThread.IsAlive)
                {
                    if (m_HtmlViewerForm != null)
                    {
                        m_HtmlViewerForm.HideHtmlViewer();
                    }
                    return true;
                }
                else
                {
                    return false;//the html viewer have been closed
                }
            }
            else
            {
                return false;//the html viewer have not been oppened
            }
        }

        /// <summary>
        /// Closes the viewer.
        /// </summary>
        public bool Close()
        {
            if (m_HtmlFormThread != null)
            {
                if (m_HtmlFormThread.IsAlive)
                {
                    // When the form has not been created yet, the thread is aborted instead of
                    // closing the form.
                    if (m_HtmlViewerForm == null)
                    {
                        m_HtmlFormThread.Abort();
                        return true;
                    }
                    else if (!m_HtmlViewerForm.IsDisposed)
                    {
                        m_HtmlViewerForm.CloseHtmlViewer();
                    }
                    return true;
                }
                else
                {
                    return false;//the html viewer have been closed
                }
            }
            else
            {
                return false;//the html viewer have not been oppened
            }
        }

        /// <summary>
        /// Initiates printing of the graph and/or table involved in the viewer.
        /// </summary>
        /// <returns></returns>
        public bool Print(bool printGraphs, bool printTables)
        {
            // Starts a viewer thread, unless Show already has one running, and waits for the form
            // to exist before printing.
            if (m_HtmlFormThread == null || !m_HtmlFormThread.IsAlive)
            {
                RunInSTAThread();
            }
            m_HtmlViewerForm.Print();
            m_HtmlFormThread.Join(); //This join will make this method block since the viewer can't print if closed.

            return true;
        }

        /// <summary>
        /// Writes the objects information to file or a database.
        /// </summary>
        /// <param name="fileName">FileDescriptor object</param>
        public override bool SaveTo(string fileName)
        {
            // Save in en-US number and date formats; the caller's culture is restored afterwards.
            System.Globalization.CultureInfo callerCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
            try
            {
                // One view is moved to the target file by its builder. Several views are written
                // together as one workbook.
                if (m_GraphTableViews.Count == 1)
                {
                    foreach (VFHtmlGraphTableView htmlView in m_GraphTableViews)
                    {
                        htmlView.HtmlBuilder.RelocateToStationTemp(fileName);
                    }
                }
                else if (m_GraphTableViews.Count > 1)
                {
                    //to make the HtmlBuilder work for Multiple VFTableData the same way as for one VFTableData
                    //first the tabledatas have to be found from the htmlview's
                    VFObjectList tableDataList = new VFObjectList();
            
                    foreach (VFHtmlGraphTableView graphView in m_GraphTableViews)
                    {
                        tableDataList.Add(graphView.TableData);
                    }

                    VFHtmlWorkBookBuilder htmlBuilder = new VFHtmlWorkBookBuilder(tableDataList, fileName);
                    htmlBuilder.SaveWorkBook();
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = callerCulture;
            }

            return true;
        }

        #endregion
    }
}
