using System;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.DataBase;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
    /// <summary>
    /// Class for the procedures that write DPDM framework data to reports.
    /// </summary>
    public class SerialBusProcedure : VFProcedure
    {
        // Attributes
        /// <summary>
        /// The original name of the table used for results storage. 
        /// In case one used a table name greater than 30 chars, 
        /// the table name is truncated to 30 chars for use in Excel 
        /// and saved for comprasion with the result table in database.
        /// </summary>
        protected string m_TableName;
        /// <summary>
        /// Table that contains the results at the moment.
        /// </summary>
        protected VFGraphTable m_GraphTable;

        // Construction/destruction
        /// <summary>
        /// Default constructor. 
        /// Calls VFProcedure constructor and initializes internal attributes.
        /// </summary>
        /// <param name="procedureID">
        /// An ID value unique to all procedures within the same sequence.
        /// </param>
        public SerialBusProcedure(int procedureID)
            : base(procedureID)
        {
        }

        // Overridden operations
        protected override void ResetResult()
        {
            // The label joins the procedure name with the number of earlier results, so "Jitter"
            // with three stored results becomes "Jitter 3".
            m_Result = new VFSerialBusProcedureResult(string.Format("{0} {1}", Name, ResultHistory.Count));
            m_Result.Procedure = this;
        }

        /// <summary>
        /// Fills ResultData from the database only when it is empty, so a reload never appends the
        /// same tables twice.
        /// </summary>
        public override bool ReloadResults()
        {
            if (!base.ReloadResults())
                return false;

            // A null result or a station that is not a SerialBusStation is not a failure; the
            // method still returns true.
            if (null != this.Result)
            {
                SerialBusStation station = Station as SerialBusStation;
                if ((null != station) && (this.Result.ResultData.Count == 0))
                {
                    IVFDataBase db = station.DataBase;
                    if (null != db)
                    {
                        VFTableData[] tableData;
                        // A failed database read aborts the reload, while a null array or null
                        // entries are simply skipped.
                        if (!db.GetTableDataList(this.Result.ProcedureResultID, out tableData))
                            return false;
                        if (null != tableData)
                        {
                            foreach (VFTableData table in tableData)
                                if (null != table)
                                    this.Result.ResultData.Add(table);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Printing runs in two passes: tables without a "Result Details" parameter go to one
        /// viewer, tables with it go to a second, so each kind prints as its own report.
        /// </summary>
        protected override bool PrintResults()
        {
            if (!base.PrintResults())
                return false;
            if (null != this.Result)
            {
                SerialBusStation station = Station as SerialBusStation;
                if (null != station)
                {
                    // Results may have been released from memory after storage, so they are read
                    // back from the database before printing.
                    if (this.Result.ResultData.Count == 0)
                    {
                        IVFDataBase db = station.DataBase;
                        if (null != db)
                        {
                            VFTableData[] tableData;
                            if (!db.GetTableDataList(this.Result.ProcedureResultID, out tableData))
                                return false;
                            if (null != tableData)
                            {
                                foreach (VFTableData table in tableData)
                                    if (null != table)
                                        this.Result.ResultData.Add(table);
                            }
                        }
                    }
                    // With no tables there is nothing to print, and the factory is never created
                    // or closed.
                    if (this.Result.ResultData.Count > 0)
                    {
                        IVFGraphTableViewerFactory factory = station.CreateViewerFactory();
                        if (null == factory)
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not create graph/table viewer factory");
                            return false;
                        }
                        Log("Printing results");
                        IVFGraphTableViewer viewer = factory.CreateViewer();
                        if (null == viewer)
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");
                            return false;
                        }

                        bool defaultReportResult = false;
                        bool detailReportResult = false;
                        IVFGraphTableView view;

                        foreach (VFTableData table in this.Result.ResultData)
                        {
                            // This pass only marks detail tables and gives them no view; they are
                            // handled in the second pass.
                            if (table.ParameterHashTable["Result Details"] == null)
                            {
                                if (!table.CreateView(viewer, out view))
                                {
                                    Log(VFLogSeverityTypeE.Critical,
                                        "Could not create graph/table view for table data \"{0}\"",
                                        table.Name);
                                    return false;
                                }
                                defaultReportResult = true;
                            }
                            else
                            {
                                detailReportResult = true;
                            }
                        }

                        // Only print and close the first viewer if at least one default table was
                        // added to it.
                        if (defaultReportResult)
                        {
                            viewer.Print(true, true);
                            viewer.Close();
                        }

                        if (detailReportResult)
                        {
                            Log("Showing result details");

                            // The first viewer may already be closed, so a fresh one is needed for
                            // the detail tables.
                            viewer = factory.CreateViewer();
                            if (null == viewer)
                            {
                                Log(VFLogSeverityTypeE.Critical, "Could not create empty graph/table viewer");
                                return false;
                            }

                            foreach (VFTableData table in this.Result.ResultData)
                            {
                                if (table.ParameterHashTable["Result Details"] != null)
                                    if (!table.CreateView(viewer, out view))
                                    {
                                        Log(VFLogSeverityTypeE.Critical,
                                            "Could not create graph/table view for table data \"{0}\"",
                                            table.Name);
                                        return false;
                                    }
                            }

                            viewer.Print(true, true);
                            viewer.Close();
                        }
                        // The factory is closed only after both viewers are done with it.
                        if (!factory.Close())
                            return false;
                    }
                } // if (null != station)
            } // if (null != this.Result)

            return true;
        }

        /// <summary>
        /// Storage is skipped when the product is offline or the station is not a SerialBusStation;
        /// both cases still return true.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            if (!base.CleanUp(sequenceComplete))
                return false;

            // The viewer is detached before the result tables may be cleared below.
            DetachViewer();

            SerialBusStation station = Station as SerialBusStation;
            if (!this.Product.Offline && (null != station))
            {
                if (null != station.DataBase)
                {
                    // store procedure result to database
                    VFProcedureResult res = this.Result;
                    // The call takes the result by ref, so later lines use the instance the
                    // database hands back.
                    if (!station.DataBase.StoreProcedureResult(ref res))
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not store procedure result in database");
                        return false;
                    }
                    else
                    {
                        res.ProductInfo.LastChangeDate = DateTime.Now; // update product info
                        // Tables are dropped from memory only for a non-offline database; the
                        // offline store keeps them, and PrintResults reloads them from the
                        // database when ResultData is empty.
                        if (station.DataBase.GetType() != typeof(VFOfflineDataBase))
                        {
                            // remove procedure result and historical results from the memory to scale large sequences
                            this.TableDataList.Clear();
                            this.TableDataHashTable.Clear();
                            VFSerialBusProcedureResult dvdResultFamily = res as VFSerialBusProcedureResult;
                            if (dvdResultFamily != null)
                                dvdResultFamily.TableDataList.Clear();
                        }
                        Log(VFLogSeverityTypeE.Info, "Procedure result successfully stored in database");
                    }
                }
                else
                {
                    Log(VFLogSeverityTypeE.Warning, "No database connection");
                }
            } // if (!this.Product.Offline && null != station)

            return true;
        }

        // Attribute access
        /// <summary>
        /// Access to the name of the table used for results storage.
        /// </summary>
        /// <remarks>
        /// Here, the name of the table used for results storage
        /// can be set and get.
        /// </remarks>
        public string TableName
        {
            get
            {
                return m_TableName;
            }
            set
            {
                // Names longer than 30 characters are cut to their first 30 and an error is
                // logged; m_TableName then holds the cut name. A null value throws here.
                if (value.Length > 30)
                {
                    Log(VFLogSeverityTypeE.Critical, "Table name '" + value + "' has been truncated for Excel compatibility!");
                    value = value.Substring(0, 30);
                }
                this.m_TableName = value;
            }
        }

        /// <summary>
        /// Access to the table that contains the results at the moment.
        /// </summary>
        protected VFGraphTable GraphTable
        {
            get
            {
                return m_GraphTable;
            }
            set
            {
                m_GraphTable = value;
            }
        }

        // Additional operations
        /// <summary>
        /// Adds a string value to the table parameter list.
        /// </summary>
        /// <param name="parameter">The string to add.</param>
        protected void AddParameter(string parameter)
        {
            // GraphTable must be set, normally by InitGraphTable, before either AddParameter
            // overload is used.
            this.GraphTable.AddParameter(parameter);
        }

        /// <summary>
        /// Adds a value to the table parameter list.
        /// </summary>
        /// <param name="parameter">The value to add.</param>
        protected void AddParameter(VFValue parameter)
        {
            // The true flag is passed on to VFGraphTable.AddParameter for value parameters.
            this.GraphTable.AddParameter(parameter, true);
        }
    }
}
