using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.DataBase;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
  /// <summary>
  /// Product that keeps its record in step with the station database and restores and exports
  /// procedure results.
  /// </summary>
  public class SerialBusProduct : VFProduct
  {
    protected Instruments.IBerReader m_SelectedBerReader;

    public SerialBusProduct(string name)
      : base(name)
    {
      RegistryParentKey = "Families\\Serial Bus Family\\Products";
    }

    public virtual Instruments.IBerReader SelectedBerReader
    {
      get
      {
        return m_SelectedBerReader;
      }
    }

    public override bool Configure()
    {
      if (!base.Configure())
      {
        return false;
      }
      //Make sure that the product exists in the database
      SerialBusStation serialBusStation = Station as SerialBusStation;
      if (serialBusStation != null)
      {
        if (serialBusStation.DataBase != null)
        {
          VFProductInfo vfProductInfo = ProductInfo;
          // The record is written before the dialog, so a product that fails to save stops
          // configuration before any user input.
          if (!serialBusStation.DataBase.UpdateProduct(ref vfProductInfo))
          {
            return false;
          }
        }
      }

      //Show the configuration dialog, if available
      if (Configurable)
      {
        // This value is never read. The dialog branch below calls ConfigDialog without a null
        // check.
        bool configDialogIsNull = ConfigDialog != null;
        //A dialog means that the configurable should be treated as non-automatic
        if (ShowConfigDialog && !AutoConfigure)
        {
          //Show the configuration dialog
          if (ConfigDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
          {
            return false;
          }
          //Entering data means the productInfo has changed and must be updated
          //if a database exists
          if (serialBusStation != null && serialBusStation.DataBase != null)
          {
            //Prepare saving of configuration to database
            VFProductInfo vfProductInfo = ProductInfo;
            // The dialog may have edited ProductInfo, so it is written again after the user
            // confirms.
            if (!serialBusStation.DataBase.UpdateProduct(ref vfProductInfo))
            {
              return false;
            }
          }
        }
        //Just checks if the productInfo from the configuration is complete
        //If not a request to register it in the database is sent
        else if (ProductInfo.ProductID <= 0 || ProductInfo.ProductionID <= 0)
        {
          //Registers the product instance in the database
          if (!RegisterProduct())
          {
            this.Log(VFLogSeverityTypeE.Critical, "Failed to register product");
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// RetrieveProceduresHistory():
    /// This method carries out retrieval of the latest procedure results 
    /// for all procedures on this product instance.
    /// </summary>
    protected bool RetrieveProceduresHistory()
    {
      // In offline mode there is no database to read from, so an empty history counts as success.
      if (Offline)
      {
        return true;
      }
      SerialBusStation station = Station as SerialBusStation;
      if (station != null)
      {
        IVFDataBase db = station.DataBase;
        if (db != null)
        {
          //Get all procedures to get the results of
          ArrayList procIDs = new ArrayList();

          //Add the procedure IDs
          foreach (VFProcedure proc in Procedures)
          {
            // Procedures can share a ProcedureID, so each ID is asked for only once.
            if (!procIDs.Contains(proc.ProcedureID))
            {
              procIDs.Add(proc.ProcedureID);
            }
          }
          //Now copy the result in HashTable with key ProcedureID.
          VFProcedureResult[] procResults;
          // The ArrayList only ever holds ints, because ProcedureID values are added directly.
          // That lets ToArray(typeof(int)) cast to int[].
          if (!db.GetProductProceduresHistory(ProductInfo, (int[])procIDs.ToArray(typeof(int)),
            out procResults))
          {
            return false;
          }
          if (procResults != null)
          {
            Hashtable procedureResultsHashTable = new Hashtable();
            foreach (VFProcedureResult procResult in procResults)
            {
              // Results are grouped by ProcedureID. A procedure that has several results ends up
              // with all of them in database order.
              ArrayList ar = (ArrayList)procedureResultsHashTable[procResult.ProcedureID];
              if (ar == null)
              {
                ar = new ArrayList();
                procedureResultsHashTable.Add(procResult.ProcedureID, ar);
              }
              ar.Add(procResult);
            }

            //Run through all procedures and match the results
            foreach (VFProcedureSubset subset in ProcedureSets)
            {
              AddProcedureResultHistory(subset, procedureResultsHashTable);
            }
          }
          // State is compiled even when the database returns a null result array.
          CompileState(false);
        }
      }
      return true;
    }

    /// <summary>
    /// Adds the retrieved procedure results as history list (one per procedure).
    /// </summary>
    /// <param name="procedureSet"></param>
    /// <param name="procedureResultsHashTable"></param>
    private void AddProcedureResultHistory(VFProcedureSubset procedureSet, Hashtable procedureResultsHashTable)
    {
      //Find the procedures
      foreach (VFSequenceTarget sequenceTarget in procedureSet.Children)
      {
        if (sequenceTarget is VFProcedureSubset)
        {
          // Subsets can be nested, so the walk recurses until it reaches leaf procedures.
          AddProcedureResultHistory((VFProcedureSubset)sequenceTarget, procedureResultsHashTable);
        }
        else if (sequenceTarget is VFProcedure)
        {
          VFProcedure proc = (VFProcedure)sequenceTarget;
          ArrayList ar = (ArrayList)procedureResultsHashTable[proc.ProcedureID];
          if (ar != null)
          {
            foreach (VFProcedureResult res in ar)
            {
              //We need to attach the result to the procedure
              res.Procedure = proc;

              //Create the serialBusResult so we can attach data with station context
              VFSerialBusProcedureResult procResult = new VFSerialBusProcedureResult(res.Name);
              res.CopyTo(procResult);

              procResult.Procedure = res.Procedure;
              // The name is suffixed with the current history count, so successive results become
              // "X 0", "X 1" and so on. Every procedure that shares an ID gets the same results
              // added.
              procResult.Name = res.Name + " " + res.Procedure.ResultHistory.Count;

              //Timestamp is important for target state!
              procResult.TimeStamp = res.TimeStamp;

              //Set up the viewer with station specific factory, we need it for loading data
              SerialBusStation station = Station as SerialBusStation;
              // This throws NullReferenceException if the station is not a SerialBusStation.
              // RetrieveProceduresHistory only calls it after that check.
              procResult.ViewerFactory = station.ViewerFactory;

              //Add historic result
              Log("Retrieved result {0}", procResult.Name);
              proc.ResultHistory.Add(procResult);
            }
            //Compile state from history (lastest result)
            proc.CompileStateFromHistory();
          }
        }
      }
    }

    /// <summary>
    /// Overridable method that is called when the Sequence is finished.
    /// If user parameters are set, the results are saved as a single .xls
    /// workbook in the Temp directory.
    /// Returns false if the base clean up fails, otherwise true.
    /// </summary>
    protected override bool OnCleanUp(VFSequenceStepInfo stepInfo)
    {
      if (!base.OnCleanUp(stepInfo))
      {
        Log(VFLogSeverityTypeE.Critical, "OnCleanup of base product failed");
        return false;
      }
      DateTime curr = System.DateTime.Now;      
      // Example: 5 March 2024 at 14:07 gives "ValiFrame_2024_3_5_14-7". No zero padding is
      // applied, so names do not sort in time order.
      string currentDateFileName = VFDirectories.GetDirectory("Temp") + string.Format(@"\ValiFrame_{0}_{1}_{2}_{3}-{4}", curr.Year, curr.Month, curr.Day, curr.Hour, curr.Minute);
      // The workbook is written only when at least one user parameter exists. Each parameter adds
      // "_Name=Value" to the file name.
      if(Station.UserParameter != null && Station.UserParameter.Length > 0)
      {
        for (int i=0; i < Station.UserParameter.Length; i++) 
        {
          currentDateFileName +="_" +Station.UserParameter[i].Name + "=" + Station.UserParameter[i].Value;
        }
        try
        {
          SaveResultsAsWorkbook(currentDateFileName+".xls");
        }
        catch (Exception e)
        {
          Log(VFLogSeverityTypeE.Warning, e.Message);
        }
      }
      return true;
    }

    public void SaveResultsAsWorkbook(string filename)
    {
      ArrayList resultList = new ArrayList();
      // This cast throws if CurrentProcedureSet is not a VFProcedureSubset.
      VFProcedureSubset procedureSet = (VFProcedureSubset)CurrentProcedureSet;

      foreach (VFProcedure proc in procedureSet.Procedures)
      {
        Log(VFLogSeverityTypeE.Internal, "Found " + proc.Name);
        // Procedures that never ran are skipped and write only a log line.
        if (proc.State != SequenceTargetStateE.NotRun)
        {

          if (proc.Result != null)
          {
            if (proc.ReloadResults() == false)
            {
              Log(VFLogSeverityTypeE.Internal, "Could not load results from " + proc.Name);
              // A failed reload leaves only this procedure out of the workbook; the scan goes on.
              continue;
            }
            if (proc.Result.ResultData.Count > 0)
            {
              Log(VFLogSeverityTypeE.Internal, "Added historic result from " + proc.Name);
              resultList.Add(proc.Result);
            }
          }
          else if (proc.ResultHistory.Count > 0)
          {
            if (proc.ReloadResults() == false)
            {
              Log(VFLogSeverityTypeE.Internal, "Could not load results from " + proc.Name);
              continue;
            }

            //Take the latest result, which is stored at the back...
            VFProcedureResult res = (VFProcedureResult)(proc.ResultHistory[proc.ResultHistory.Count - 1]);
            if (res.ResultData.Count > 0)
            {
              Log(VFLogSeverityTypeE.Internal, "Added historic result from " + proc.Name);
              resultList.Add(res);
            }
          }
          else
          {
            Log(VFLogSeverityTypeE.Internal, "No Results found for " + proc.Name);
          }
        }
        else
        {
          Log(VFLogSeverityTypeE.Internal, "Not Run");
        }
      }


      if (resultList.Count == 0)
      {
        // An empty selection throws rather than returning, so the caller sees the exception;
        // OnCleanUp logs it and skips the workbook.
        throw new Exception("No results to save in workbook!");
      }

      string s;
      string s2;
      Log(VFLogSeverityTypeE.Internal, "Found " + resultList.Count + " Results");
      if (resultList.Count > 0)
      {
        //Generate one workbook file
        VFProcedureResult procedureResult = (VFProcedureResult)resultList[0];

        VFSerialBusProcedureResult allResults = new VFSerialBusProcedureResult("All Results");
        // The combined result borrows its context from the first collected result.
        allResults.Procedure = procedureResult.Procedure;
        allResults.ProductInfo = procedureResult.ProductInfo;
        allResults.ViewerFactory = procedureResult.ViewerFactory;
        allResults.StationName = procedureResult.StationName;

        //Add info about instruments used
        IList<Instruments.IVFInstrument> instruments = ((SerialBusStation)Station).InstrumentManager.InstrumentInUseList;


        VFSerialBusProcedureResult instrumentResults = new VFSerialBusProcedureResult("Instruments");
        VFTableData instrumentListTableData = new VFTableData("Instruments", false, true);

        instrumentListTableData.AddColumn(new VFColumnData("Company"));
        instrumentListTableData.AddColumn(new VFColumnData("Instrument Name"));
        instrumentListTableData.AddColumn(new VFColumnData("Serial"));
        instrumentListTableData.AddColumn(new VFColumnData("Instrument Revision"));
        instrumentListTableData.AddColumn(new VFColumnData("Description"));
        ((VFColumnData)instrumentListTableData.ColumnList[0]).DisplayedCharactersLimit = 30;
        ((VFColumnData)instrumentListTableData.ColumnList[1]).DisplayedCharactersLimit = 30;
        ((VFColumnData)instrumentListTableData.ColumnList[2]).DisplayedCharactersLimit = 25;
        ((VFColumnData)instrumentListTableData.ColumnList[3]).DisplayedCharactersLimit = 15;
        ((VFColumnData)instrumentListTableData.ColumnList[4]).DisplayedCharactersLimit = 50;
        instrumentListTableData.Name = "Instruments";
        instrumentListTableData.Title = "Instrument Summary";
        instrumentListTableData.SubTitle = "This table list the instruments used to run these tests";

        instrumentResults.TableDataList.Add(instrumentListTableData);

        foreach (Instruments.IVFInstrument instrument in instruments)
        {
          // A single instrument that fails to supply a field is skipped silently. Entries it added
          // before the failure stay in the table.
          try
          {
            instrumentListTableData.AddEntry("Company", instrument.Company);
            instrumentListTableData.AddEntry("Instrument Name", instrument.Model);
            instrumentListTableData.AddEntry("Serial", instrument.SerialNumber);
            instrumentListTableData.AddEntry("Instrument Revision", instrument.InstrumentRevision);
            instrumentListTableData.AddEntry("Description", instrument.Description);
          }
          catch (Exception)
          {
          }
        }

        //Create summary
        VFSerialBusProcedureResult summaryResults = new VFSerialBusProcedureResult("Summary");

        VFTableData summaryTableData = new VFTableData("Summary", false, true);
        summaryTableData.AddColumn(new VFColumnData("Test name"));
        summaryTableData.AddColumn(new VFColumnData("Result"));
        ((VFColumnData)summaryTableData.ColumnList[0]).DisplayedCharactersLimit = 40;
        ((VFColumnData)summaryTableData.ColumnList[1]).DisplayedCharactersLimit = 10;
        summaryTableData.Name = "Summary";
        summaryTableData.Title = "Test result summary";
        summaryTableData.SubTitle = "Shows the test results as an overview";

        summaryResults.TableDataList.Add(summaryTableData);

        foreach (VFProcedureResult result in resultList)
        {

          //Add each of the results
          foreach (VFTableData table in result.TableDataList)
          {
            //Skip a duplicates!
            if (allResults.TableDataList.Contains(table))
            {
              continue;
            }
            else
            {
              allResults.TableDataList.Add(table);

              // The original name is kept for the link text, while the sanitized name becomes the
              // sheet name the link points to.
              s = ((VFTableData)table).Name;
              ((VFTableData)table).Name = ((VFTableData)table).Name.Replace('-', '_');
              ((VFTableData)table).Name = ((VFTableData)table).Name.Replace('+', 'p');
              ((VFTableData)table).Name = ((VFTableData)table).Name.Replace(' ', '_');
              ((VFTableData)table).Name = ((VFTableData)table).Name.Replace('<', 'L');
              ((VFTableData)table).Name = ((VFTableData)table).Name.Replace('=', 'E');
              ((VFTableData)table).Name = ((VFTableData)table).Name.Replace('>', 'G');
              ((VFTableData)table).Name = ((VFTableData)table).Name.Replace('(', '_');
              ((VFTableData)table).Name = ((VFTableData)table).Name.Replace(')', '_');

              s2 = ((VFTableData)table).Name;
              // This builds an Excel formula such as =HYPERLINK("#Eye_LE_5__p_!A1","Eye <= 5
              // (+)"), which links to cell A1 of that table's sheet.
              summaryTableData.AddEntry("Test name", @"=HYPERLINK(""#" + s2 + @"!A1"","""+s+@""")");

              // Each table row shows the value of its whole procedure result, so a result with
              // several tables repeats that value.
              summaryTableData.AddEntry("Result", result.Value.ToString());
            }
          }
        }

        //Add product info data to the summaryTableData
        summaryTableData.AddParameter("", "");
        // Blank parameters act as spacer rows above the product details.
        summaryTableData.AddParameter("", "");
        summaryTableData.AddParameter("", "");
        summaryTableData.AddParameter("Product Number: ", ProductInfo.ProductNumber);
        summaryTableData.AddParameter("Serial Number: ", ProductInfo.SerialNumber);
        summaryTableData.AddParameter("Description: ", ProductInfo.ProductDescription);
        summaryTableData.AddParameter("User Name: ", Station.UserName);
        summaryTableData.AddParameter("User's Comment: ", ProductInfo.Comment);

        //Add test version information from the module stored in the VFVersion class
        summaryTableData.AddParameter("", "");
        summaryTableData.AddParameter("Software Versions:", "");
        summaryTableData.AddParameter("ValiFrame", VFVersions.GetInstance().ValiFrameVersion.VersionString);
        foreach (IVFComponentClass comp in VFVersions.GetInstance().Modules)
        {
          summaryTableData.AddParameter(comp.Name, comp.GetVersion().VersionString);
        }

        // If every table was a duplicate, nothing is saved and no error is raised.
        if (allResults.TableDataList.Count > 0)
        {
          // Inserting at Count appends, so the instrument sheet and then the summary sheet come
          // after all test sheets.
          allResults.TableDataList.Insert(allResults.TableDataList.Count, instrumentResults.TableDataList[0]);
          allResults.TableDataList.Insert(allResults.TableDataList.Count, summaryResults.TableDataList[0]);
          allResults.SaveResultsInOneWorkbook(filename);
          Log(VFLogSeverityTypeE.Info, "Workbook saved.");
        }

      }
    }

    /// <summary>
    /// Overridable method that is called after the sequence is terminated,
    /// normally by CleanUp. Exports the sequence setup to the database.
    /// </summary>
    protected override bool ExportSequence()
    {
      SerialBusStation serialBusStation = Station as SerialBusStation;
      if (serialBusStation != null)
      {
        IVFDataBase db = serialBusStation.DataBase;
        if (db != null)
        {
          // The database copy of the master sequence is replaced by this product's setup. A
          // failure aborts the export.
          if (!db.ReplaceMasterSequence(this))
          {
            return false;
          }
        }
      }

      return true;
    }
    /// <summary>
    /// Fills in ProductID, ProductionID and ProductDescription from the database record. Offline
    /// mode or a missing database leaves them as they were and still returns true.
    /// </summary>
    public bool RegisterProduct()
    {
      //!! Mutually exlusive the ID numbers will be 0 if the data base is not used
      //(netowrk problems or other problems). In that case don't put the data into 
      //the database
      if (Offline)
      {
        return true;
      }
      SerialBusStation serialBusStation = Station as SerialBusStation;
      if (serialBusStation != null)
      {
        if (serialBusStation.DataBase != null)
        {
          //First check/register the product instance in the data base
          VFProductInfo vfProductInfo = ProductInfo;
          if (!serialBusStation.DataBase.RegisterProduct(ref vfProductInfo))
          {
            Log(VFLogSeverityTypeE.Critical, "Could not check product instance in database");
            return false;
          }

          // The copy's fields are written back to ProductInfo. This covers the case where the
          // property returns a copy rather than the stored object.
          ProductInfo.ProductID = vfProductInfo.ProductID;
          ProductInfo.ProductionID = vfProductInfo.ProductionID;
          ProductInfo.ProductDescription = vfProductInfo.ProductDescription;
          Log(VFLogSeverityTypeE.Internal, "Product instance successfully registered in database");
        }
        else
        {
          Log(VFLogSeverityTypeE.Warning, "No database connection");
        }
      }
      return true;
    }

    /// <summary>
    /// After sequence is run, save state into database
    /// </summary>
    public override bool FinalizeProduct()
    {
      if (!base.FinalizeProduct())
      {
        return false;
      }
      SerialBusStation serialBusStation = Station as SerialBusStation;
      if (serialBusStation != null && serialBusStation.DataBase != null)
      {
        //Update the product instance in the database
        VFProductInfo vfProductInfo = ProductInfo;
        // The final state is written only after base finalization succeeds, so a failed base step
        // leaves the database record untouched.
        if (!serialBusStation.DataBase.UpdateProduct(ref vfProductInfo))
        {
          return false;
        }
      }
      return true;
    }
  }
}
