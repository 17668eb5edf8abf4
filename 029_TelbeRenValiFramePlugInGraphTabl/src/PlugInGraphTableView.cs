/*
 * Drives one of the main view's two result pane sets, a table and a chart, from the table data
 * handed to Init. The view number fixed at creation, 0 or 1, picks the primary or secondary panes.
 * Init, Update and CreateViewer each hop onto the main view's dispatcher with BeginInvoke when
 * called from another thread, then do their work there. CreateViewer hides the panes, builds fresh
 * table and graph view models and shows what the data contains. Each AddEntry call triggers
 * Update, which rebuilds the panes if the factory's main view was replaced and then refreshes
 * table and graph from the shared table data.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Threading;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Presentation.Views;
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
using AxisType = Agilent.SeriesM80XX.Api.Presentation.ViewModels.AxisType;
using AxisUnit = Agilent.SeriesM80XX.Api.Presentation.ViewModels.AxisUnit;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    internal class PlugInGraphTableView : VFObject, IVFGraphTableView, IDisposable
    {
        private VFTableData m_VFTableData;

        private PlugInTableViewModel m_TableViewModel;
        private PlugInGraphViewModel m_GraphViewModel;

        /// <summary>
        /// Copied from the factory at construction. While it is null, Init and Update return
        /// without doing anything, so the factory's main view has to be set before the view is
        /// created.
        /// </summary>
        private IVFMainView m_MainView;

        private Rectangle m_WindowsPostition = new Rectangle();
        private DataTransferModeType m_DataTransferMode = DataTransferModeType.UpdatePeriodical;

        public Rectangle WindowPosition { get { return m_WindowsPostition; } set { m_WindowsPostition = value; } }
        public DataTransferModeType DataTransferMode { get { return m_DataTransferMode; } set { m_DataTransferMode = value; } }

        /// <summary>
        /// 0 selects the primary pane set and 1 the secondary one; the viewer hands out only these
        /// two values.
        /// </summary>
        private int m_ViewNumber;

        private IChartPlotterView m_ChartPlotterView;
        private PlugInTableView m_TableView;
        private PlugInGraphTableViewerFactory m_Factory;

        public PlugInGraphTableView(int viewNumber, PlugInGraphTableViewerFactory factory)
        {
            m_ViewNumber = viewNumber;
            m_Factory = factory;
            this.m_MainView = factory.MainView;
        }

        private void CreateViewer()
        {
            // Marshals to the UI thread asynchronously and stops here. The queued call repeats the
            // check and then passes it.
            if (!m_MainView.GetDispatcher().CheckAccess())
            {
                m_MainView.GetDispatcher().BeginInvoke((Action)(() =>
                {
                    this.CreateViewer();
                }));
                return;
            }

            // Re-reads the factory's main view so that a replaced one is used. Update detects a
            // replacement by comparing this field with the factory's.
            this.m_MainView = m_Factory.MainView;
            if(m_MainView == null)
            {
                return;
            }

            //select which chartPlotter and ResultTableView
            if(m_ViewNumber == 0)
            {
                m_ChartPlotterView = m_MainView.PrimaryChartPlotterView;
                m_TableView = m_MainView.PrimaryResultsTableView;
            }
            else if(m_ViewNumber == 1)
            {
                m_ChartPlotterView = m_MainView.SecondaryChartPlotterView;
                m_TableView = m_MainView.SecondaryResultsTableView;
            }

            //close the default tableviews and chartplotters; the second pane leaves the first one's open
            if (m_ViewNumber == 0)
            {
                m_MainView.HidePrimaryTableData();
            }
            // The secondary panes are hidden for both view numbers, so setting up view 0 also
            // hides the secondary panes.
            m_MainView.HideSecondaryTableData();
            if (m_ViewNumber == 0)
            {
                m_MainView.HidePrimaryChartPlotter();
            }
            m_MainView.HideSecondaryChartPlotter();

            //dispose existing viewModels if exist.
            if (m_TableViewModel != null) m_TableViewModel.Dispose();
            if (m_GraphViewModel != null) m_GraphViewModel.Dispose();

            //create table- and graph viewModel
            m_GraphViewModel = new PlugInGraphViewModel(m_ChartPlotterView.ViewModel);
            m_TableViewModel = new PlugInTableViewModel();

            //initialize table
            m_TableView.ClearContent();
            m_TableView.DataContext = m_TableViewModel;
            // Header columns come from the table data before InitializeTable below loads the rows.
            m_TableView.PopulateTableHeader(m_VFTableData);

            //show table
            if(m_ViewNumber == 0)
            {
                m_MainView.ShowPrimaryTableData();
            }
            else if (m_ViewNumber == 1)
            {
                m_MainView.ShowSecondaryTableData();
            }

            //initialize with existing data
            m_TableViewModel.InitializeTable(m_VFTableData);

            //intizalize Graph
            if(m_VFTableData.Graph == null)
            {
                if(m_ViewNumber == 0)
                {
                    m_MainView.HidePrimaryChartPlotter();
                }
                else if(m_ViewNumber == 1)
                {
                    m_MainView.HideSecondaryChartPlotter();
                }
            }
            else
            {
                //show graph
                if (m_ViewNumber == 0)
                {
                    m_MainView.ShowPrimaryChartPlotter();
                }
                else if (m_ViewNumber == 1)
                {
                    m_MainView.ShowSecondaryChartPlotter();
                }

                //initialize with existing data
                m_GraphViewModel.InitializeGraph(m_VFTableData);
            }
        }


        public bool Init(VFTableData table, bool importColumnData)
        {
            //do initialization on the dispatcher.
            if(m_MainView == null)
            {
                return true;
            }

            if (!m_MainView.GetDispatcher().CheckAccess())
            {
                // BeginInvoke returns at once, so true is returned before the table is stored or
                // the panes are built.
                m_MainView.GetDispatcher().BeginInvoke((Action)(() =>
                {
                    this.Init(table, importColumnData);
                }));
                return true;
            }

            // The view models read rows and plots from this object on every Update.
            m_VFTableData = table;

            this.CreateViewer();

            return true;
        }

        private void Update()
        {
            if (m_MainView == null)
            {
                return;
            }

            if (!m_MainView.GetDispatcher().CheckAccess())
            {
                m_MainView.GetDispatcher().BeginInvoke((Action)(() =>
                {
                    this.Update();
                }));
                return;
            }

            // The factory's main view differs once SetMainView has supplied a new one. In that
            // case the panes are built again on the new view before refreshing.
            if (!m_MainView.Equals(this.m_Factory.MainView))
            {
                CreateViewer();
            }

            m_TableViewModel.UpdateTable();

            if (m_VFTableData.Graph != null)
            {
                m_GraphViewModel.UpdateGraph();
            }
        }

        public bool Print(bool printGraph, bool printTable)
        {
            //print viadisplay not supported.
            return true;
        }

        public bool AddEntry(long columnID, string entry)
        {
            // The arguments are not passed on; Update redraws from the table data given to Init.
            Update();
            return true;
        }

        public bool AddEntry(long columnID, string entry, int Red, int Green, int Blue)
        {
            Update();
            return true;
        }

        public bool AddEntry(long columnID, VFValue entry)
        {
            Update();
            return true;
        }

        public bool SetEntry(long columnID, int rowNumber, string entry)
        {
            return true;
        }

        public bool SetEntry(long columnID, int rowNumber, VFValue entry)
        {
            return true;
        }

        public bool SetX(VFValue x)
        {
            return true;
        }

        public bool AddY(long plotID, VFValue y)
        {
            return true;
        }

        public bool AddYdY(long plotID, VFUncertainValue y)
        {
            return true;
        }

        public bool AddXY(long plotID, VFValue x, VFValue y)
        {
            return true;
        }

        public bool AddXYdY(long plotID, VFValue x, VFUncertainValue y)
        {
            return true;
        }

        public bool SetParameter(string parameterName, string parameterValue)
        {
            return true;
        }

        /// <summary>
        /// Disposes only the two view models and leaves the main view's panes as they are.
        /// </summary>
        public void Dispose()
        {
            if (m_GraphViewModel != null) m_GraphViewModel.Dispose();
            if (m_TableViewModel != null) m_TableViewModel.Dispose();
        }
    }
}
