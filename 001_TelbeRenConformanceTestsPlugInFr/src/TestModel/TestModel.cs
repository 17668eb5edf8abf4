using System;
using TelbeRen.ConformanceTestsPlugInFramework.MainModel;

namespace TelbeRen.ConformanceTestsPlugInFramework.TestModel
{
  using System.Data;
  using System.Diagnostics;
  using System.Globalization;
  using System.IO;
  using System.Text;
  using System.Threading;
  using System.Xml;

  using Agilent.SeriesM80XX.Api.ApplicationPlugins;
  using Agilent.SeriesM80XX.Api.Enums;
  using Agilent.SeriesM80XX.Api.Errors;
  using Agilent.SeriesM80XX.Api.Errors.Plugin;
  using Agilent.SeriesM80XX.Api.Utilities;

  using Agilent.SeriesM80XX.Api.InstrumentState;

  using TelbeRen.ConformanceTestsPlugInFramework.Utilities;

  using TelbeRen.ValiFrame.Base;
  using TelbeRen.ValiFrame.Data;
  using TelbeRen.ValiFrame.Sequence;
  using TelbeRen.ValiFrame.ValiFrameRemote;

  /// <summary>
  /// One child test under a MainModel. It wraps a single remote procedure, keeps its result state,
  /// result tables and XML results, and saves and restores them in the plugin state file.
  /// </summary>
  public abstract class TestModel : PluginBaseRunnable, IPluginChildModel, IResultsReporting
  {
    protected string m_PlugInKind;
    protected string m_AssemblyName;
    private int m_ProcedureID;
    private VFObject[] m_Properties;
    private MainModel.MainModel m_ParentModel;
    private string m_Category;
    private string m_OriginalParentModelId;
    private string m_OriginalIdName;
    private string m_XmlResults;
    private VFObjectList m_TableList;
    private ProcedureResultE m_Result;
    public IPluginModelWithChildModels ParentModel
    {
      get { return m_ParentModel; }
    }
    public int ProcedureID
    {
      get { return m_ProcedureID; }
    }
    public string Category
    {
      get { return m_Category; }
    }

    // Result state as enum
    public ProcedureResultE ResultState
    {
      get { return m_Result; }
      // Raises change notification so bound views refresh. The private field is set directly
      // elsewhere, and only some of those places raise the event.
      set
      {
        m_Result = value;
        this.OnPropertyChanged("ResultState");
      }
    }

    /// <summary>
    /// Always null, because this model has no CSV configuration.
    /// </summary>
    public object ConfigurationContext
    {
      get
      {
        // We are returning null here because this plugin doesn't actually
        // support saving a plugin model to a CSV file.
        return null;
      }
    }

    private TestModuleAbstractionLayer ModuleAbstractionLayer
    {
      get { return (TestModuleAbstractionLayer)this.PluginApplicationModuleAbstractionLayer; }
    }

    public string OriginalParentModelId
    {
      get { return m_OriginalParentModelId; }
    }

    public override bool IsBreakContinuePossible
    {
      get { return false; }
    }
    /**
    XML result
    */
    public string XmlResults
    {
      get { return m_XmlResults; }
    }

    public VFObjectList TableList
    {
      get { return m_TableList; }
      set { m_TableList = value; }
    }

    public IExecutionState Initialize(
      IPluginEnvironment environment,
      string idName,
      string category,
      IPluginModelWithChildModels parentModel,
      string originalParentModelId,
      object configuration)
    {
      if (environment == null)
      {
        throw new ArgumentNullException("environment");
      }

      var state = ExecutionState.Ok();

      // Initialise Results table
      m_OriginalParentModelId = originalParentModelId;
      // Created before any early exit, so Save and Open never find a null list.
      m_TableList = new VFObjectList();

      // idName comes initiallly from a topology procedure Id Name.
      // parentModelId is the parent model id
      string newFriendlyName = "";
      // A given parent means a fresh creation from the topology. A null parent means the model is
      // being recreated, and the parent is looked up by the stored parent id.
      if (parentModel != null)
      {
        m_ParentModel = (MainModel.MainModel)parentModel;
        newFriendlyName = Helper.GetFilenameFriendlyName(idName);
        m_OriginalIdName = idName;
      }
      else // Redirect for New functionality
      {
        m_ParentModel = environment.PluginAdministration.GetPluginModel(m_PlugInKind, m_OriginalParentModelId) as MainModel.MainModel;
        if (m_ParentModel != null)
        {
          // In this case idName carries a suffix after its last underscore that is not part of the
          // procedure name. For example, "Proc_A_2" becomes "Proc_A".
          int indexEnd = idName.LastIndexOf('_');
          m_OriginalIdName = idName.Remove(indexEnd);
          newFriendlyName = Helper.GetFilenameFriendlyName(m_OriginalIdName);
        }
        else
        {
          // Failed to get the active Plugin Model
          state.Append(-300,
                       59000,
                       "Failed to get the active Plugin Models");
        }
      }

      // Only runs if a parent model was resolved. Otherwise m_ParentModel would be null below.
      if (state.IsOk)
      {
        // retrieve valid data sets for Historic handling
        m_ProcedureID = m_ParentModel.GetProcedureId(m_OriginalIdName);
        m_Properties = m_ParentModel.GetProcedureProperties(m_ProcedureID);

        VFProcedure procedure = m_ParentModel.VFRemote.GetProcedure(m_ProcedureID);
        // The starting result comes from the procedure's sequence state, not from a stored result.
        m_Result = GetHistoricProcedureState(procedure.State);

        state.Append(base.Initialize(
                  environment, false,                              // Do not create state as plugin cannot exist standalone
                  (m_PlugInKind + @"/" + newFriendlyName),         // Plugin Display Name
                  idName,                                          // Human-readable identifier of the procedure produced by state file,
                                                                   //     used to define user visible names of state files produced by this plugin
                  m_AssemblyName,                                  // Assembly name of this plugin
                  newFriendlyName + ".xml",                        // Name of plugin state file (within configuration directory of solution)
                  true,                                            // This plug-in is a FAILS-LIMIT-ONLY measurement plugin
                  null,                                            // No material display name
                  "TP1",                                           // Name of module the test plugin is associated with
                  new StorageSchema(m_PlugInKind
                            + newFriendlyName, "1.0.0"),           // Search path for names referenced in various plugin (sub)states and default name for plugin state files
                                                                   //     being searched for within value store
                  typeof(TestModel),                              // Type of this plugin's control model class
                  configuration,                                   // Solution initialization instance of this plugin's user interface to its RAM state
                  null));                                          // No delegate for plugin state configurator


      }

      // The module layer is only wired when the parent was passed in directly. In the lookup path
      // it keeps its earlier values.
      if (parentModel != null)
      {
        this.ModuleAbstractionLayer.ParentModel = m_ParentModel;
        this.ModuleAbstractionLayer.Logger = Logger;
        this.ModuleAbstractionLayer.ProcedureID = m_ProcedureID;
        m_Category = category;
      }
      state.Append(base.EnableCopyToHistory(true));
      return state;
    }

    // get PluginModel procedure result, based on procedure state (historically based calculated)
    // @param state                 procedure state
    private ProcedureResultE GetHistoricProcedureState(SequenceTargetStateE state)
    {
      // Passed, Failed and Incomplete map to their online results and Running maps to PassedOffline. Any
      // other state means NotRun.
      ProcedureResultE result = ProcedureResultE.NotRun;

      // read from procedures that are completed
      switch (state)
      {
        case SequenceTargetStateE.Passed:
          result = ProcedureResultE.PassedOnline;
          break;
        case SequenceTargetStateE.Failed:
          result = ProcedureResultE.FailOnline;
          break;
        case SequenceTargetStateE.Incomplete:
          result = ProcedureResultE.Incomplete;
          break;
        case SequenceTargetStateE.Running:
          result = ProcedureResultE.PassedOffline;
          break;
        default:
          result = ProcedureResultE.NotRun;
          break;
      }

      return result;
    }
    // get PluginModel procedure result, based on ValiFrame ProcedureResult
    // @param procedureResult       is ProcedureResult from ValiFrame
    public static ProcedureResultE GetProcedureResultState(VFProcedureResult procedureResult)
    {
      ProcedureResultE result = ProcedureResultE.NotRun;

      // A missing result counts as not run.
      if (procedureResult == null)
      {
        return result;
      }

      // Result types not listed here keep the NotRun default.
      switch (procedureResult.Value)
      {
        case ProcedureResultType.Failed:
          if (procedureResult.IsOffline())
          {
            result = ProcedureResultE.FailOffline;
          }
          else
          {
            result = ProcedureResultE.FailOnline;
          }

          break;
        case ProcedureResultType.Incomplete:
          result = ProcedureResultE.Incomplete;
          break;
        case ProcedureResultType.Passed:
          if (procedureResult.IsOffline())
          {
            result = ProcedureResultE.PassedOffline;
          }
          else
          {
            result = ProcedureResultE.PassedOnline;
          }

          break;
      }

      return result;
    }

    protected override string SavePluginModel()
    {

      //******
      //Save some of Plugin data
      //*******

      // We're making an instance of pluginmodel storage objects
      var result = new StringBuilder();

      // The output must follow the exact element order that OpenPluginModel reads back.
      using (var storage = XmlWriter.Create(result))
      {
        // Gets Culture info, and temporarily set to invariant format,
        // in order to minimize the risk of different regional formats in xml file
        var currentCulture = Thread.CurrentThread.CurrentCulture;
        // Invariant culture keeps numbers independent of regional settings. It is restored before
        // the writer is disposed.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

        storage.WriteStartElement("ModelSpecific");

        storage.WriteElementString("OriginalParentModelId", m_OriginalParentModelId);

        storage.WriteElementString("OriginalModelIdName", m_OriginalIdName);

        storage.WriteElementString("ProcedureID", m_ProcedureID.ToString());

        m_ParentModel.VFRemote.GetProcedureResult(m_ProcedureID);
        storage.WriteElementString("ProcedureResult", m_Result.ToString());

        // Save table list if it is available
        if (m_TableList.Count != 0)
        {
          // Tables are written as Table0, Table1 and so on. OpenPluginModel restores each of them
          // in order.
          for (int i = 0; i < m_TableList.Count; i++)
          {
            storage.WriteStartElement("Table" + i);

            // Each entry is expected to be a VFTableData. It is stored as the DataSet's own XML.
            string dataXml = (m_TableList[i] as VFTableData).ToDataSet().GetXml();
            storage.WriteRaw(dataXml);

            storage.WriteEndElement();
          }
        }

        // Set Result format
        m_ParentModel.VFRemote.SetXmlResultFormat(ResultFormatE.Version2);
        // Get Xml Result
        string[] resultXmls = m_ParentModel.VFRemote.GetXMLProcedureResult(m_ProcedureID);
        if (resultXmls != null)
        {
          // Exclude the xml declaration in the result
          XmlDocument doc = new XmlDocument();
          // The remote engine returns the XML in pieces, so they are joined before parsing.
          doc.LoadXml(String.Join("", resultXmls));

          storage.WriteStartElement("XmlResults");
          // FirstChild is the XML declaration and NextSibling is the root element. Only the root
          // is embedded, because a declaration is not allowed inside another element.
          storage.WriteRaw(doc.FirstChild.NextSibling.OuterXml);
          storage.WriteEndElement();
        }

        storage.WriteEndElement();

        // Set culture back
        Thread.CurrentThread.CurrentCulture = currentCulture;
      }

      Logger.Debug("{0}", "SavePluginModel() called!");

      // Return the whole instance in XML format
      return result.ToString();
    }

    /// <summary>
    /// Reads in the same fixed order SavePluginModel writes. Any other element order raises
    /// XmlException, which is reported as a possibly incomplete recall.
    /// </summary>
    protected override IExecutionState OpenPluginModel(string xml)
    {
      var state = ExecutionState.Ok();

      try
      {
        // Sets up a textreader
        using (StringReader stringReader = new StringReader(xml))
        {
          // Sets up a xmlreader
          using (var storage = XmlReader.Create(stringReader))
          {
            // Gets Culture info, and temporarily set to invariant format,
            // in order to minimize the risk of different regional formats in xml file
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // Reads the storage objects, and stores it to local instance of storage objects
            if (storage.MoveToContent() == XmlNodeType.None) // ModelSpecific element
            {
              throw new XmlException("unexpected end");
            }

            if ((storage.NodeType != XmlNodeType.Element) || (storage.Name != "ModelSpecific"))
            {
              throw new XmlException("unexpected node");
            }

            // Moves from the ModelSpecific start tag to its first child.
            if (!storage.Read()) // <OriginalParentModelID>
            {
              throw new XmlException("unexpected end");
            }

            m_OriginalParentModelId = storage.ReadElementString("OriginalParentModelId");

            m_OriginalIdName = storage.ReadElementString("OriginalModelIdName");
            // If parsing fails, m_ProcedureID is left at 0.
            int.TryParse(storage.ReadElementString("ProcedureID"), out m_ProcedureID);
            IPluginChildModel testModel;

            m_ParentModel.ChildModels.TryGetValue(m_OriginalIdName, out testModel);

            m_Result = (ProcedureResultE)Enum.Parse(typeof(ProcedureResultE), storage.ReadElementString("ProcedureResult"));
            // The result was set through the field, so the change is announced by hand.
            this.OnPropertyChanged("ResultState");

            // Reset container
            m_TableList.Clear();
            // read untyped tables
            if (storage.Name == "Table0")
            {
              // read first table
              string dataText = storage.ReadInnerXml();

              // Each ReadInnerXml call moves the reader past the element, so the next check sees
              // the following sibling.
              DataSet readDataSet = new DataSet();
              readDataSet.ReadXml(new StringReader(dataText));

              VFTableData dt = new VFTableData("New Table", true, true);
              dt.FromDataSet(readDataSet);

              m_TableList.Add(dt);
            }
            while (storage.Name.StartsWith("Table", StringComparison.Ordinal))
            {
              // read each further table
              string dataText = storage.ReadInnerXml();

              DataSet readDataSet = new DataSet();
              readDataSet.ReadXml(new StringReader(dataText));

              VFTableData dt = new VFTableData("New Table", true, true);
              dt.FromDataSet(readDataSet);

              m_TableList.Add(dt);
            }

            if (storage.Name == "XmlResults")
            {
              // read xml results
              string dataText = storage.ReadInnerXml();

              // The stored XML is kept as text and written back out by ResultsReport.
              m_XmlResults = dataText;
            }

            // Restored before the final check. An exception thrown earlier skips this line.
            Thread.CurrentThread.CurrentCulture = currentCulture;

            // After the optional elements the reader must be on the closing ModelSpecific tag.
            if ((storage.NodeType != XmlNodeType.EndElement) || (storage.Name != "ModelSpecific"))
            {
              throw new XmlException("unexpected node");
            }
          }
        }
      }

      catch (InvalidOperationException ex)
      {
        // Failures become state entries rather than exceptions, so any values read before the
        // failure are kept.
        state.Append(Setting.ExceptionWhileRecallingSettingMightBeIncomplete(string.Empty, ex.Message, ex.StackTrace));
      }
      catch (XmlException ex)
      {
        state.Append(Setting.ExceptionWhileRecallingSettingMightBeIncomplete(string.Empty, ex.Message, ex.StackTrace));
      }

      return state;
    }

    // Returns the result state as a enum
    public ProcedureResultE Result
    {
      get { return m_Result; }
    }

    // Writes the results in the requested format, particulary for the report generation
    public IExecutionState ResultsReport(StringBuilder results, ResultResponseFormat format)
    {
      IExecutionState state = ExecutionState.Ok();

      // A null builder produces no output, and the state is still Ok.
      if (results != null)
      {
        if (format == ResultResponseFormat.Xml)
        {
          XmlWriterSettings setttings = new XmlWriterSettings();
          setttings.Indent = true;
          using (XmlWriter writer = XmlWriter.Create(results, setttings))
          {
            // The stored results are written out unchanged. This assumes a results file was loaded
            // earlier.
            writer.WriteRaw(m_XmlResults);
            writer.Flush();
          }
        }
        else if (format == ResultResponseFormat.Raw && !string.IsNullOrEmpty(m_XmlResults))
        {
          XmlDocument doc = new XmlDocument();

          // A declaration is added first, so child node 1 of the document is the results root
          // element.
          string stringFormat = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";

          doc.LoadXml(stringFormat + m_XmlResults);
          foreach (XmlNode xnode in doc.ChildNodes.Item(1).ChildNodes)
          {
            if (xnode.Name == "Summary")
            {
              results.AppendLine("-- " + xnode.Name + " --");
              foreach (XmlNode s in xnode.ChildNodes)
              {
                results.AppendLine(s.Name + ", " + s.InnerText);
              }
            }
            else if (xnode.Name == "DocumentElement")
            {
              results.AppendLine("-- Parameters --");
              foreach (XmlNode s in xnode.ChildNodes)
              {
                // Each parameter row holds its name in the first child and its value in the
                // second.
                results.AppendLine(s.ChildNodes[0].InnerText + ", " + s.ChildNodes[1].InnerText);
              }
            }
            else if (xnode.Name == "Data")
            {
              results.AppendLine("-- Results --");
              foreach (XmlNode s in xnode.ChildNodes)
              {
                // Outer pipes are removed and inner ones become comma separators. For example,
                // "|1|2.5|" becomes "1, 2.5".
                string trimNode = s.InnerText.Trim(new char[] { '|' });
                results.AppendLine(trimNode.Replace("|", ", "));
              }
            }

          }
        }
      }

      return state;
    }

    // Returns the pass fail unknown
    public PassFailUnknown ResultPassFail()
    {
      // Any result state not listed below stays Unknown.
      PassFailUnknown result = PassFailUnknown.Unknown;

      switch (m_Result)
      {
        case ProcedureResultE.PassedOffline:
        case ProcedureResultE.PassedOnline:
          result = PassFailUnknown.Pass;
          break;

        case ProcedureResultE.FailOffline:
        case ProcedureResultE.FailOnline:
          result = PassFailUnknown.Fail;
          break;

        case ProcedureResultE.Incomplete:
        case ProcedureResultE.NotRun:
          result = PassFailUnknown.Unknown;
          break;
      }

      return result;
    }

    protected override void Dispose(bool disposeManagedResources)
    {

      base.Dispose(disposeManagedResources);
    }

  }
}
