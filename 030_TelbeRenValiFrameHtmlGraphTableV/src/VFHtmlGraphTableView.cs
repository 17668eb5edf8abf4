/*
 * Keeps one table on display in the HTML viewer as a browser page. Init builds a VFHtmlBuilder
 * from the table and registers its temporary file with the parent viewer. Every later data or
 * parameter call then halts the form's refresh, rebuilds the page with Reload and asks the viewer
 * to refresh. The file lock comes from the parent viewer and is handed to the builder. Init must
 * run before any data call, because the builder is null until then.
 */
using System.Drawing;

using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    internal class VFHtmlGraphTableView : VFObject, IVFGraphTableView
    {
        /// <summary>
        /// The creating viewer passes in this lock, and Init hands it to the builder, so both use
        /// the same lock object.
        /// </summary>
        private readonly object m_FileLock;       
	    private VFHtmlGraphTableViewer m_Viewer;
	    private VFTableData m_Table;

        private VFHtmlBuilder m_HtmlBuilder;
        private Rectangle m_windowPosition;
        private DataTransferModeType m_dataTransferMode = DataTransferModeType.Pull;
        public VFHtmlBuilder HtmlBuilder
        {
            get
            {
                return m_HtmlBuilder;
            }
        }

        public Rectangle WindowPosition
        {
            get
            {
                return this.m_windowPosition;
            }
            set
            {
                this.m_windowPosition = value;
            }
        }

        public DataTransferModeType DataTransferMode
        {
            get
            {
                return this.m_dataTransferMode;
            }
            set
            {
                this.m_dataTransferMode = value;
            }
        }

        public VFTableData TableData
        {
            get
            {
                return this.m_Table;
            }
        }

        #region IVFGraphTableViewer Members

        /// <summary>
        /// The parent gets this view's LoadHtml call and every stop and refresh call, so it must
        /// not be null.
        /// </summary>
        public VFHtmlGraphTableView(int TableNo, VFHtmlGraphTableViewer parent, object fileLock)
            : base("Sheet")
        {
            this.m_Viewer = parent;
            m_FileLock = fileLock;
        }

        public bool Init(VFTableData table, bool importColumnData)
        {
            this.m_Table = table;
            // The builder is created before LoadHtml because its TempFileLocation is the path that
            // gets registered.
            m_HtmlBuilder = new VFHtmlBuilder(m_Table, m_FileLock);
            // The viewer stores the path as its first or second file, depending on where this view
            // sits in its list of views.
            m_Viewer.LoadHtml(m_HtmlBuilder.TempFileLocation, this);

            return true;
        }
            
        /// <summary>
        /// Initiates printing of the graph and/or table involved in the viewer.
        /// </summary>
        /// <returns></returns>
        public bool Print(bool printGraph, bool printTable)
        {
            return true;
        }

	    public bool AddEntry(long columnID, string entry)
	    {
            // Every data method runs this same three-step sequence. Both viewer calls do nothing
            // when no viewer thread is alive and swallow their exceptions, so they are harmless
            // before Show. Reload is not guarded, and an exception from it reaches the caller.
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
            
            return true;
	    }

        public bool AddEntry(long columnID, string entry, int Red, int Green, int Blue)
        {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
            
            return true;
        }

	    public bool AddEntry(long columnID, VFValue entry)
	    {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
            return true;
	    }

	    public bool SetEntry(long columnID, int rowNumber, string entry)
	    {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
            
		    return true;
	    }

	    public bool SetEntry(long columnID, int rowNumber, VFValue entry)
	    {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();

		    return true;
	    }

	    /// <summary>
	    /// Setting X takes the same path as a table change: the page is rebuilt from the table, not
	    /// patched with x.
	    /// </summary>
	    public bool SetX(VFValue x)
	    {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
		    return true;
	    }

	    public bool AddY(long plotID, VFValue y)
	    {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
		    return true;
	    }

	    public bool AddYdY(long plotID, VFUncertainValue y)
	    {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
		    return true;
	    }

	    public bool AddXY(long plotID, VFValue x, VFValue y)
	    {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
		    return true;
	    }

	    public bool AddXYdY(long plotID, VFValue x, VFUncertainValue y)
	    {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
		    return true;
	    }

        /// <summary>
        /// Parameter changes trigger the same full rebuild and refresh as data changes, and the
        /// method returns true once both are done.
        /// </summary>
        public bool SetParameter(string parameterName, string parameterValue)
        {
            m_Viewer.StopWebBrowser();//Temp
            m_HtmlBuilder.Reload();
            m_Viewer.RefreshContent();
            
            return true;
        }
        #endregion
    }
}
