/*
 * Extends a procedure result for the serial-bus product family with table data loaded from the
 * station database, and lets those tables be shown on screen, printed or saved into one workbook.
 * ImportResults fills TableDataList from the database only while the list is empty. ShowResults,
 * PrintResults and SaveResultsInOneWorkbook each run a base step, then ImportResults, so later
 * calls reuse tables already loaded. Tables are split by their "Result Details" parameter: those
 * without it go into one viewer and those with it into a second viewer. UpdateComment writes the
 * result's Comment back to the same database.
 */
#region Using directives

using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.DataBase;
using TelbeRen.ValiFrame.HtmlGraphTableViewer;
#endregion

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
    /// <summary>
    /// Result type for serial-bus procedures; it relies on Procedure.Station being a
    /// SerialBusStation for database access and on Procedure being a SerialBusProcedure for header
    /// and footer text.
    /// </summary>
    public class VFSerialBusProcedureResult : VFProcedureResult
    {
        public VFSerialBusProcedureResult(string name) : base(name)
        {

        }

        /// <summary>
        /// Copy constructors; all copying is left to the base VFProcedureResult constructor.
        /// </summary>
        public VFSerialBusProcedureResult(VFSerialBusProcedureResult result) : base(result)
        {

        }

        public VFSerialBusProcedureResult(VFProcedureResult result) : base(result)
        {

        }

        /// <summary>
        /// Returns false only when the base import fails or the database lookup fails; a station
        /// that is not a SerialBusStation, or a null database, leaves the list as it was and still
        /// returns true.
        /// </summary>
        public override bool ImportResults()
        {
            if (!base.ImportResults())
            {
                return false;
            }
            // Loads tables only into an empty list, so repeated calls do not add duplicates; if
            // the database returned no tables, the next call queries it again.
            if (TableDataList.Count == 0)
            {
                // Add tabledata
                SerialBusStation station = Procedure.Station as SerialBusStation;
                if (station != null)
                {
                    IVFDataBase dataBase = station.DataBase;
                    if (dataBase != null)
                    {
                        VFTableData[] tempTableDataList;
                        // Tables are looked up by this result's ProcedureResultID.
                        if (!dataBase.GetTableDataList(this.ProcedureResultID, out tempTableDataList))
                        {
                            return false;
                        }
                        if (tempTableDataList != null)
                        {
                            foreach (VFTableData tableData in tempTableDataList)
                            {
                                // Null entries returned by the database are dropped rather than
                                // added to the list.
                                if (tableData != null)
                                {
                                    TableDataList.Add(tableData);
                                }
                            }
                        }
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Shows up to two viewer windows: one for the plain result tables and one for tables
        /// marked as result details.
        /// </summary>
        public override bool ShowResults()
        {
            if (!base.ShowResults())
            {
                return false;
            }
            // Runs the import again so the tables exist before display; an already filled list is
            // not reloaded.
            if (!this.ImportResults())
            {
                return false;
            }
            if (TableDataList.Count > 0)
            {
                // Only a SerialBusStation can display here; any other station, or none, skips
                // display and returns true.
                SerialBusStation station = Procedure.Station as SerialBusStation;
                if (station != null)
                {
                    IVFGraphTableViewerFactory viewerFactory = station.CreateViewerFactory();
                    if (viewerFactory == null)
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not create graph/table viewer factory");
                        return false;
                    }
                    Log("Showing results");
                    IVFGraphTableViewer viewer = viewerFactory.CreateViewer();
                    if (viewer == null)
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");
                        return false;
                    }

                    // Header and footer text from the procedure are added only where the parameter
                    // is null, so values already set on a table are kept.
                    foreach (VFTableData tableData in TableDataList)
                    {
                        if (tableData.ParameterHashTable["<Header>"] == null)
                            tableData.AddParameter("<Header>", GetHeader());
                        if (tableData.ParameterHashTable["<Footer>"] == null)
                            tableData.AddParameter("<Footer>", GetFooter());
                    }

                    bool found_resulttables = false;
                    bool found_resultdetails = false;
                    foreach (VFTableData tableData in TableDataList)
                    {
                        
                        // Any non-null "Result Details" value routes the table to the details
                        // viewer; only a null value keeps it in this first viewer.
                        if (tableData.ParameterHashTable["Result Details"] == null)
                        {
                            IVFGraphTableView view;
                            // A failed view aborts the whole method with false, before either
                            // viewer is shown.
                            if (!tableData.CreateView(viewer, out view))
                            {
                                Log(VFLogSeverityTypeE.Critical, "Could not create graph/table view for table data \"{0}\"", tableData.Name);
                                return false;
                            }
                            found_resulttables = true;
                        }
                        else
                            found_resultdetails = true;
                    }

                    // When every table is a details table, the first factory is closed instead of
                    // showing an empty viewer.
                    if (found_resulttables)
                        viewer.Show();
                    else
                        viewerFactory.Close();

                    if (found_resultdetails)
                    {

                        // The details viewer comes from a new factory. Example: table A without
                        // "Result Details" and table B with it give two windows, A in the first
                        // and B in the second.
                        viewerFactory = station.CreateViewerFactory();
                        if (viewerFactory == null)
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not create graph/table viewer factory");
                            return false;
                        }
                        Log("Showing result details");
                        viewer = viewerFactory.CreateViewer();
                        if (viewer == null)
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");
                            return false;
                        }
                        foreach (VFTableData tableData in TableDataList)
                        {
                            if (tableData.ParameterHashTable["Result Details"] != null)
                            {
                                IVFGraphTableView view;
                                if (!tableData.CreateView(viewer, out view))
                                {
                                    Log(VFLogSeverityTypeE.Critical, "Could not create graph/table view for table data \"{0}\"", tableData.Name);
                                    return false;
                                }
                            }

                        }
                        viewer.Show();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Printing follows the same split as ShowResults but accepts any VFStation, does not add
        /// header or footer parameters, and reuses one factory for both viewers.
        /// </summary>
        protected override bool PrintResults()
        {
            if (!base.PrintResults())
            {
                return false;
            }
            if (!this.ImportResults())
            {
                return false;
            }
            if (TableDataList.Count > 0)
            {
                VFStation station = Procedure.Station;
                if (station != null)
                {
                    IVFGraphTableViewerFactory viewerFactory = station.CreateViewerFactory();
                    if (viewerFactory == null)
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not create graph/table viewer factory");
                        return false;
                    }
                    Log("Printing results");
                    IVFGraphTableViewer viewer = viewerFactory.CreateViewer();
                    if (viewer == null)
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");
                        return false;
                    }

                    bool found_resulttables = false;
                    bool found_resultdetails = false;
                    foreach (VFTableData tableData in TableDataList)
                    {
                        if (tableData.ParameterHashTable["Result Details"] == null)
                        {
                            IVFGraphTableView view;
                            if (!tableData.CreateView(viewer, out view))
                            {
                                Log(VFLogSeverityTypeE.Critical, "Could not create graph/table view for table data \"{0}\"", tableData.Name);
                                return false;
                            }
                            found_resulttables = true;
                        }
                        else
                            found_resultdetails = true;
                    }
                    
                    // Each group's viewer is printed and closed before the next group is built, so
                    // the two groups are printed one after the other.
                    if (found_resulttables)
                    { 
                        viewer.Print(true, true);
                        viewer.Close();                        
                    }

                    if (found_resultdetails)
                    {
                        Log("Showing result details");
                        // The second viewer is created from the same factory that produced the
                        // first.
                        viewer = viewerFactory.CreateViewer();
                        if (viewer == null)
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");
                            return false;
                        }
                        foreach (VFTableData tableData in TableDataList)
                        {
                            if (tableData.ParameterHashTable["Result Details"] != null)
                            {
                                IVFGraphTableView view;
                                if (!tableData.CreateView(viewer, out view))
                                {
                                    Log(VFLogSeverityTypeE.Critical, "Could not create graph/table view for table data \"{0}\"", tableData.Name);
                                    return false;
                                }
                            }

                        }
                        viewer.Print(true, true);
                        viewer.Close();
                    }

                    // The factory is closed once both groups are printed, and a failed close makes
                    // the whole print return false.
                    if (!viewerFactory.Close())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes every table, from both groups, into one workbook at path. It returns true without
        /// writing anything when there are no tables or no station.
        /// </summary>
        public bool SaveResultsInOneWorkbook(string path)
        {
            
            // Number and date text in the saved workbook is formatted as en-US; the caller's
            // culture is restored afterwards.
            System.Globalization.CultureInfo callerCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The culture is switched before any work, and the finally block restores it on every
            // exit, including early returns and exceptions.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
            try
            {
                // Calls the base ShowResults rather than this class's override, so no viewer
                // windows are opened while saving.
                if (!base.ShowResults())               
                    return false;
            
                if (!this.ImportResults())
                {
                    Log(VFLogSeverityTypeE.Critical, "Import Results fails");
                    return false;
                }
                if (TableDataList.Count > 0)
                {
                    VFStation station = Procedure.Station;
                    if (station != null)
                    {
                        IVFGraphTableViewerFactory viewerFactory = station.CreateViewerFactory();
                        if (viewerFactory == null)
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not create graph/table viewer factory");
                            return false;
                        }

                        foreach (VFTableData tableData in TableDataList )
    	                {
                            if (tableData.ParameterHashTable["<Header>"] == null)
                                tableData.AddParameter("<Header>", GetHeader());
                            if (tableData.ParameterHashTable["<Footer>"] == null)
                                tableData.AddParameter("<Footer>", GetFooter());
                        }

                        // Moves the second-to-last table to the front, then the last table in front of
                        // it, so the workbook starts with the former last table followed by the former
                        // second-to-last one. Example with tables A,B,C,D: after the first move
                        // C,A,B,D; after the second D,C,A,B. This needs at least two tables, so it is
                        // skipped when there is only one.
                        if (TableDataList.Count > 1)
                        {
                        VFTableData td = (VFTableData)TableDataList[TableDataList.Count - 2];
                        TableDataList.Remove(td);
                        TableDataList.Insert(0, td);

                        // Count - 1 still points at the original last table because the first move
                        // only shifted the front of the list. With exactly two tables A,B the
                        // first move leaves A,B and the second gives B,A.
                        VFTableData tdd = (VFTableData)TableDataList[TableDataList.Count - 1];
                        TableDataList.Remove(tdd);
                        TableDataList.Insert(0, tdd);
                        }
                    
                        // Exceptions from building or saving the workbook are logged by message
                        // and turned into false.
                        try
                        {
                            // The reordered TableDataList itself is handed to the builder, so the
                            // new order remains on this result after saving.
                            VFHtmlWorkBookBuilder workBookBuilder = new VFHtmlWorkBookBuilder(TableDataList, path);
                            workBookBuilder.SaveWorkBook();
                        }
                        catch (Exception e)
                        { 
                            Log(VFLogSeverityTypeE.Critical, e.Message);
                            return false;
                        }
                    }

                
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = callerCulture;
            }
            return true;
        }

        /// <summary>
        /// Header and footer come from the owning procedure; the cast throws InvalidCastException
        /// if Procedure is not a SerialBusProcedure.
        /// </summary>
        string GetHeader()
        {
            return(((SerialBusProcedure)Procedure).GetHeader());
        }

       
        string GetFooter()
        {
            return (((SerialBusProcedure)Procedure).GetFooter());
        }

        /// <summary>
        /// Finds the owning procedure by checking Parent, then its parent, then the level above
        /// that. If none is a VFProcedure, the access to procedure.Station throws, and the catch
        /// turns that into a logged false.
        /// </summary>
        public override bool UpdateComment()
        {
            try
            {
                VFProcedure procedure = Parent as VFProcedure;

                if (procedure == null)
                    procedure = Parent.Parent as VFProcedure;

                if (procedure == null)
                    procedure = Parent.Parent.Parent as VFProcedure;

                SerialBusStation station = procedure.Station as SerialBusStation;
                if (station != null)
                {                    
                    IVFDataBase dataBase = station.DataBase;
                    if (dataBase != null)
                    {
                        if (!dataBase.UpdateProcedureResultComment(this.ProcedureResultID, this.Comment))
                        {
                            // A refused database update becomes an exception so it goes through
                            // the same log-and-false path as other failures.
                            throw (new ApplicationException("Could not update procedure result comment in database"));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so callers only see the false return
                // value.
                Log(e);
                return false;
            }
            return true;
        }
    }
}
