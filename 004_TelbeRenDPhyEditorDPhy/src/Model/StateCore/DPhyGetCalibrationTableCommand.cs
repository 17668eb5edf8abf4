using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
   /// <summary>
   /// This class declaration has been tagged with the Obfuscation attribute with a feature of "renaming" and an exclude of true. 
   /// When Community Include Files are processed the renaming obfuscator will
   ///  not obfuscate the names of the class or any methods defined within
   /// This is done to keep Agilent.SeriesM80XX.Api.dll working.
   /// </summary>
   [global::System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
   class DPhyGetCalibrationTableCommand :
      BaseClass,
      IGroupHandlerBehaviorProvider<ICommandActionHandler>,
      IAbortableCommandActionBehavior
   {
      private ICommandActionHandler m_Handler;

      /// <summary>
      /// The inner command does the work; this class only attaches to the property and forwards
      /// execution to it.
      /// </summary>
      private DPhyIscGetCalibrationTableCommand m_IscGetCalibrationTableCommand;

      #region IAbortableCommandActionBehavior implementation
      /// <summary>
      /// Gets the abortion command type.
      /// </summary>
      public Type CancelType
      {
         get
         {
            // Throws if read before Initialize has created the inner command.
            return m_IscGetCalibrationTableCommand.GetType();
         }
      }
      #endregion

      #region IBehaviorProvider implementation
      /// <summary>
      /// See <see cref="IBehaviorProvider"/> for description of this method.
      /// </summary>
      /// <param name="containingHandler">Containing handler for command.</param>
      /// <param name="definingElement">Defining XML element for this command.</param>
      /// <param name="xmlNamespace">The namespace used by XML elements in this module.</param>
      /// <returns>Execution results of initialization (always successful).</returns>
      public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
      {
         // Instantiate results instance.
         var ratc = ExecutionState.Ok();

         // Ensure parameters are valid.
         if (containingHandler == null)
         {
            throw new ArgumentNullException("containingHandler");
         }

         // Store the handler.
         m_Handler = containingHandler;
         // The inner command reads its three properties once here, so the property definitions
         // must exist at attach time.
         m_IscGetCalibrationTableCommand = new DPhyIscGetCalibrationTableCommand(m_Handler);

         // Attach to the instrument state.
         m_Handler.AttachToProperty(m_Handler.Location, "Calibration", "GetCalibrationTable");

         return ratc;
      }
      #endregion

      #region Go Implementation
      /// <summary>
      /// Assert an execution.
      /// </summary>
      /// <returns>Returns execution status class.</returns>
      public IExecutionState Go()
      {
         // Instantiate results instance.
         var ratc = ExecutionState.Ok();

         // Before Initialize runs the field is null and Go returns Ok without doing anything.
         if (m_IscGetCalibrationTableCommand != null)
         {
            ratc.Append(m_Handler.ExecuteCommand(m_IscGetCalibrationTableCommand));
         }

         return ratc;
      }
      #endregion

      #region IAbortableCommandActionBehavior Method
      /// <summary>
      /// Cancel an execution.
      /// </summary>
      public void Cancel()
      {
      }
      #endregion

      #region Dispose Method
      /// <summary>
      /// Resources that are to be cleaned up manually.
      /// </summary>
      /// <param name="disposeManagedResources">
      /// True if managed resources are to be cleaned up. False otherwise.
      /// </param>
      protected override void Dispose(bool disposeManagedResources)
      {
         if (disposeManagedResources)
         {
            if (m_IscGetCalibrationTableCommand != null)
            {
               // This wrapper owns the inner command and disposes it with itself.
               m_IscGetCalibrationTableCommand.Dispose();
            }
         }
         base.Dispose(disposeManagedResources);
      }
      #endregion
   }
   /// <summary>
   /// This class declaration has been tagged with the Obfuscation attribute with a feature of "renaming" and an exclude of true. 
   /// When Community Include Files are processed the renaming obfuscator will
   ///  not obfuscate the names of the class or any methods defined within
   /// This is done to keep Agilent.SeriesM80XX.Api.dll working.
   /// </summary>
   [global::System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
   class DPhyIscGetCalibrationTableCommand : CustomCommandBase, IOverlappedCommand, IDisposable
   {
      private DPhyModuleAbstractionLayer m_Mal;

      private ICommandActionHandler m_Handler = null;
      private XElement m_XChannel;
      private XElement m_XType;
      private XElement m_XContent;

      #region IOverlappedCommand implementation

      /// <summary>
      /// Get execution status.
      /// </summary>
      public OverlappedCommandState Status
      {
         get
         {
            // Status always reports Running, whatever the command has done.
            return OverlappedCommandState.Running;
         }
      }

      #endregion IOverlappedCommand implementation

      #region Constructor
      /// <summary>
      /// The designated constructor.
      /// </summary>
      /// <param name="containingHandler">The handler for origin of the command.</param>
      public DPhyIscGetCalibrationTableCommand(ICommandActionHandler containingHandler)
      {
         if (containingHandler == null)
         {
            throw new ArgumentNullException("containingHandler");
         }
         // Store the instrument's command handler.
         m_Handler = containingHandler;

         // Store ModuleAbstractionLayer object.
         m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;

         // Retrieve this command's properties.
         m_XChannel = m_Handler.GetProperty(m_Handler.Location, "Calibration", "Channel");
         m_XType = m_Handler.GetProperty(m_Handler.Location, "Calibration", "Type");
         m_XContent = m_Handler.GetProperty(m_Handler.Location, "Calibration", "Content");
      }
      #endregion Constructor

      #region IOverlappedCommand Implementation

      /// <summary>
      /// Assert an execution.
      /// </summary>
      /// <returns>Returns execution status class.</returns>
      public override IExecutionState Go()
      {
         // Instantiate results instance.
         var ratc = ExecutionState.Ok();

         System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;


         try
         {
            var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            // Channel, type and content are queried in one post so all three come from the same
            // state snapshot.
            PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XChannel);
            PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XType);
            PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XContent);

            m_Handler.PostCommandAndWait(cmd);
            string sChannel = PropertiesHelper.GetQuerySetValue(cmd, m_XChannel);
            // The queried value is assigned straight to the enum type, so the helper's return must
            // convert to it.
            MipiCalibrationTypeE calType = PropertiesHelper.GetQuerySetValue(cmd, m_XType);
            PropertiesHelper.GetQuerySetValue(cmd, m_XContent);

            // The array may hold null slots; those are skipped when building the text.
            VFCalTable[] cals = m_Mal.DPhyFrameGenerator.GetCalibrationTable(sChannel, calType);
            string szContent = "";
            // Tables are joined with '$' and no separator is placed before the first kept entry,
            // e.g. tables A, null, B give "A$B". An empty or all-null array gives an empty string.
            for (int i = 0; i < cals.Length; i++)
            {
               if (cals[i] != null)
               {
                  if (szContent != string.Empty)
                  {
                     szContent += "$";
                  }
                  szContent += cals[i].ToString();
               }
            }

            var addCmd = (ICommandSetProperty)m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();
            // The joined text is written back into the Content property, overwriting whatever the
            // query above returned.
            PropertiesHelper.AddQuerySetPropertyValue(addCmd, m_XContent, szContent);
            m_Handler.PostCommandAndWait(addCmd);
         }
         catch (Exception ex)
         {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("Failed to save the calibration file!");
            sb.AppendLine(ex.Message);

            // Any failure in query, read or write is reported with the same error code as the
            // sequence block command.
            ratc.Append(-233, 58034, sb.ToString());
         }

         return ratc;
      }

      #endregion IOverlappedCommand Implementation

      #region Null Methods
      /// <summary>
      /// Assert a command execution cancellation.
      /// </summary>
      public void Cancel()
      {
      }
      #endregion Null Methods

      private bool m_Disposed;

      #region IDisposable implementation

      /// <summary>
      /// Implement IAsyncResult caller required functionality.
      /// </summary>
      public void Dispose()
      {
         lock (this)
         {
            if (m_Disposed == false)
            {
               m_Disposed = true;
               GC.SuppressFinalize(this);
            }
         }
      }

      #endregion IDisposable implementation
   };
}
