using System;
using System.Globalization;
using System.Runtime;
using System.Threading;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
   /// <summary>
   /// This class declaration has been tagged with the Obfuscation attribute with a feature of "renaming" and an exclude of true. 
   /// When Community Include Files are processed the renaming obfuscator will
   ///  not obfuscate the names of the class or any methods defined within
   /// This is done to keep Agilent.SeriesM80XX.Api.dll working.
   /// </summary>
   [global::System.Reflection.ObfuscationAttribute(Feature = "renaming", Exclude = true)]
   class DPhyIscExecuteModifySequenceBlockLengthCommand : CustomCommandBase, IOverlappedCommand
   {
      private DPhyModuleAbstractionLayer m_Mal;
      private ICommandActionHandler m_Handler = null;
      private bool m_Disposed;
      private OverlappedCommandState m_Status;
      private XElement m_XModifySequenceBlockLength;

      /// <summary>
      /// Get execution status.
      /// </summary>
      public OverlappedCommandState Status
      {
         get { return m_Status; }
      }

      /// <summary>
      /// The designated constructor.
      /// </summary>
      /// <param name="containingHandler">The handler for origin of the command.</param>
      public DPhyIscExecuteModifySequenceBlockLengthCommand(ICommandActionHandler containingHandler)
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
         GetStateCoreProperties();
      }

      /// <summary>
      /// Retrieve this command's properties.
      /// </summary>
      private void GetStateCoreProperties()
      {
         m_XModifySequenceBlockLength = m_Handler.GetProperty(m_Handler.Location, "Pattern", "ModifySequenceBlockLength");
      }

      /// <summary>
      /// Assert an execution.
      /// </summary>
      /// <returns>Returns execution status class.</returns>
      public override IExecutionState Go()
      {
         var ratc = ExecutionState.Ok();

         // Set execution flag to running.
         m_Status = OverlappedCommandState.Running;

         // Invariant culture keeps number parsing independent of the host's regional settings, so
         // "1,5" and "1.5" are not read differently.
         System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

         // When the instrument is not connected nothing is queried and a separate error code is
         // returned.
         if (m_Mal.PluginModel.IsConnected)
         {
            try
            {
               // The query carries one property only; its value is read back from the same command
               // object after the post returns.
               var cmd = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
               PropertiesHelper.AddQueryGetPropertyValue(cmd, m_XModifySequenceBlockLength);

               m_Handler.PostCommandAndWait(cmd);

               string sequenceBlockData = PropertiesHelper.GetQuerySetValue(cmd, m_XModifySequenceBlockLength);

               // An empty or missing value counts as nothing to change, so the command returns Ok
               // without touching the generator.
               if (string.IsNullOrEmpty(sequenceBlockData))
               {
                  if (m_Status != OverlappedCommandState.Cancelled)
                     m_Status = OverlappedCommandState.Complete;
                  return ratc;
               }

               // The value must hold exactly two non-empty parts split on ';', the block name then
               // the new length, e.g. "Blk1;128" gives "Blk1" and 128. Empty entries are dropped
               // first, so "Blk1;;128" is still accepted.
               var sequenceBlockDataContent = sequenceBlockData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

               if (sequenceBlockDataContent.Length != 2)
               {
                  throw new Exception("Invalid settings!");
               }

               // Convert.ToInt32 throws on a non-numeric or out-of-range length; the catch below
               // turns that into an error state instead of letting it reach the host.
               m_Mal.DPhyFrameGenerator.ModifySequenceBlockLength(sequenceBlockDataContent[0], Convert.ToInt32(sequenceBlockDataContent[1]));

            }
            catch (Exception ex)
            {
               System.Text.StringBuilder sb = new System.Text.StringBuilder();
               sb.AppendLine("Could not modify the sequence block length!");
               sb.AppendLine(ex.Message);

               ratc.Append(-233, 58034, sb.ToString());
            }
         }
         else
         {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(Properties.Resources.NotConnectedExceptionMessage);

            ratc.Append(-241, 58080, sb.ToString());
         }

         // Set execution flag to complete, unless the command was cancelled meanwhile.
         if (m_Status != OverlappedCommandState.Cancelled)
            m_Status = OverlappedCommandState.Complete;

         return ratc;
      }

      /// <summary>
      /// Assert a command execution cancellation.
      /// </summary>
      public void Cancel()
      {
         // Cancelling aborts the frame generator and marks both this command and the plug-in run
         // as cancelled.
         m_Mal.DPhyFrameGenerator.Abort();

         // Set execution flag to canceled.
         m_Status = OverlappedCommandState.Cancelled;
         m_Mal.PluginModel.RunStatus = Agilent.SeriesM80XX.Api.ApplicationPlugins.RunStatus.Aborted;
      }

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
   };
}
