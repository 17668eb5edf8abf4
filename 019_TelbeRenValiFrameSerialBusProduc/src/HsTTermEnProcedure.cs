/*
 * Measures the delay from a rising AUX trigger edge to the HS termination enable signal on scope
 * channel 4, and checks it against the product's T_Term-En maximum. OnCreate lists the instruments
 * the station must provide. The pattern generator configuration picks either the M8190A pair or a
 * single M8195A, and GetConnectionName makes the same choice for the connection name. Init resets
 * the pass flag, InitGraphTable builds a table with signal, timing and spec columns, and Step
 * takes the measurement. With a live scope, Step arms one capture and then blocks on a modal
 * dialog while the operator drags marker B onto the signal. The distance between the markers is
 * the timing that gets checked.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;


namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
    {
    /// <summary>
    /// Procedure that measures the timing of the HS termination enable signal
    /// </summary>
    public class HsTTermEnProcedure : CPhyMeasurementProcedure
                                      {
                                      /// <summary>
                                      /// Trigger level of Data
                                      /// </summary>
                                      protected VFValue m_TriggerLevel = new VFValue( "Trigger Level", 0.55,
                                                                                      -2, 2, UnitType.Voltage);

                                      /// <summary>
                                      /// Creates a new instance of HsTTermEnProcedure
                                      /// </summary>
                                      public HsTTermEnProcedure( int procedureID, CPhyChannelE testedChannel, string parameterName) : base( procedureID, testedChannel, parameterName)
                                          {
                                          // ChannelName goes into both the procedure name and, in
                                          // Init, the table name, so each lane gets its own entry.
                                          Name = "Test 2.4.1 " + ChannelName + " Lane T_HS-TERM-EN";
                                          Description = "This procedure measures the timing of the Term Enable Signal";
                                          }

                                      /// <summary>
                                      /// Called to initialize object. It is called after constructor.
                                      /// </summary>
                                      /// <returns>true if succeeded, otherwise false</returns>
                                      public override bool OnCreate()
                                          {
                                          // Call MeasurementProcedure's method first
                                          if (!base.OnCreate())
                                              return false;

                                          // The list is built up and then handed over as an array
                                          // in one call, so the set of instruments can depend on
                                          // the station mode and the pattern generator type.
                                          List<IVFInstrument> instruments = new List<IVFInstrument>();

                                          // Add required instruments
                                          instruments.Add( m_Dso);
                                          // The M8000 system is required only when the station is
                                          // not in plug-in mode.
                                          if( !((VFStation)this.Station).PlugInMode)
                                              instruments.Add( Station.M8000System);

                                          // The M8190A configuration needs two M8190 systems; any
                                          // other configuration needs one M8195 system.
                                          // GetConnectionName uses the same test.
                                          if( m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
                                              {
                                              instruments.Add( Station.M8190_1System);
                                              instruments.Add( Station.M8190_2System);
                                              }
                                          else
                                              {
                                              instruments.Add( Station.M8195_1System);
                                              }

                                          // Everything that must be declared has to be in the list
                                          // at this point.
                                          this.SetRequiredInstruments( instruments.ToArray());

                                          // Marks this procedure as an HS-mode test for the CPhy
                                          // base class.
                                          m_TestMode = MipiTestModeE.HS;

                                          // Makes the step count editable for this procedure.
                                          m_Steps.Visibility = VFVisibilityE.Editable;
                                          // Exposing the trigger level as a property lets the user
                                          // change it; Step reads it when it sets the AUX trigger.
                                          Properties.Add( m_TriggerLevel);

                                          return true;
                                          }

                                      /// <summary>
                                      /// Returns the product hardware connection name
                                      /// </summary>
                                      /// <returns></returns>
                                      public override string GetConnectionName()
                                          {
                                          // The key is the common prefix plus the generator model,
                                          // giving either "Receiver Test Termination M8190A" or
                                          // "Receiver Test Termination M8195A".
                                          string connectionKey = "Receiver Test Termination";
                                          if( m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
                                              connectionKey += " M8190A";
                                          else
                                              connectionKey += " M8195A";

                                          return connectionKey;
                                          }

                                      /// <summary>
                                      /// Initializes this object.
                                      /// </summary>
                                      protected override bool Init()
                                          {
                                          this.TableName = "T_TERM-EN " + ChannelName;

                                          if( !base.Init())
                                              return false;

                                          // The compliance mode is read from the product on every
                                          // Init, so a change made between runs takes effect.
                                          m_ComplianceMode = ((CPhyProduct)Product).ComplianceMode;

                                          this.StepMessage = "Finding LP-HS Transition";

                                          // Starts as passed. Only a failing live measurement in
                                          // Step clears it, and its value decides the final
                                          // result.
                                          m_TestPassed = true;

                                          return true;
                                          }

                                      /// <summary>
                                      /// Called to initialize graph table that will be used to store test result for the specific test.
                                      /// </summary>
                                      /// <returns></returns>
                                      protected override bool InitGraphTable()
                                          {
                                          // Create graph
                                          TableName = m_ParameterName + " Tolerance_" + ChannelName;

                                          // The table uses the same string as its name and
                                          // caption, and the caption also becomes the title.
                                          m_GraphTable = new VFGraphTable( m_TableName);
                                          m_GraphTable.Caption = m_TableName;
                                          m_GraphTable.Title = m_GraphTable.Caption;
                                          m_GraphTable.SubTitle = "Verify the " + m_ParameterName;

                                          // Three columns make one row per run: the signal label,
                                          // the measured timing and the maximum spec. Both time
                                          // columns share the same unit settings, so the two
                                          // values can be compared side by side.
                                          m_GraphTable.AddFurtherColumn( "Signal", 15, true);
                                          m_GraphTable.AddFurtherColumn( "Timing", UnitType.Time, -9, 1, 8, true);
                                          m_GraphTable.AddFurtherColumn( "Max Spec", UnitType.Time, -9, 1, 8, true);
                                          // A single pass/fail mark covers the whole row;
                                          // AddResult in Step sets it.
                                          m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

                                          // If the table data cannot be initialized, the error is
                                          // logged as critical and false is returned, which stops
                                          // the procedure from starting.
                                          if( !InitTableData( m_GraphTable))
                                              {
                                              Log( VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                                              return false;
                                              }

                                          return true;
                                          }

                                      /// <summary>
                                      /// Performs next test step.
                                      /// </summary>
                                      /// <param name="sequenceStepInfo">Contains occationally sent informationné.</param>
                                      /// <returns>false if test procedure should be finished due to errors, otherwise true</returns>
                                      protected override bool Step( VFSequenceStepInfo sequenceStepInfo)
                                          {
                                          // First call base implementation of the method
                                          if( !base.Step( sequenceStepInfo))
                                              return false;

                                          // The result stays incomplete until the test has finished
                                          Result.Value = ProcedureResultType.Incomplete;

                                          // Get the specification limit
                                          m_Spec = ((CPhyProduct)Product).GetSpec( "T_Term-En");
                                          // Only the absolute maximum is used. The test is
                                          // one-sided: any timing at or below this value passes.
                                          double maxSpec = m_Spec.MaxAbsolute.Value;

                                          // Stop the procedure if requested
                                          if( Abort)
                                              return true;

                                          // A live scope is configured for a manual marker
                                          // measurement. Offline, a fixed timing is recorded
                                          // instead.
                                          if( !m_Dso.Offline)
                                              {
                                              // The scope is reset first, so settings left from
                                              // earlier procedures cannot affect this capture.
                                              m_Dso.Reset();
                                              m_Dso.SetTimeBaseScale( 10e-9);
                                              m_Dso.StartAcquiring();

                                              AddEntry( m_TableName, "Signal", "T_D-Term-En");

                                              // The time base scale is 10 ns per division, and the
                                              // position 4 * 10e-9 moves the time reference by 40
                                              // ns.
                                              m_Dso.SetTimeBasePosition( 4 * 10e-9);
                                              // Channel 1 is hidden and channel 4, the termination
                                              // enable signal, is shown at 0.1 V per division with
                                              // a 0.3 V offset.
                                              m_Dso.GetChannel( 1).SetDisplay( false);
                                              m_Dso.GetChannel( 4).SetDisplay( true);
                                              m_Dso.GetChannel( 4).SetScale( 0.1);
                                              m_Dso.GetChannel( 4).SetOffset( 0.3);

                                              // The capture triggers on a rising edge at the AUX
                                              // input. Its level is the user's Trigger Level
                                              // property (default 0.55 V, allowed range -2 V to 2
                                              // V).
                                              m_Dso.SetTriggerEdgeMode( new VFTriggerEdgeSetup( DsoTriggerSourceE.AUX, DsoTriggerSlopeE.POSitive));
                                              m_Dso.SetTriggerLevel( ScopeSourceE.AUX, m_TriggerLevel.Value);

                                              // Both markers measure time only on channel 4.
                                              // Marker A sits at 0, the trigger point, so marker
                                              // B's position is the delay after the trigger.
                                              m_Dso.SetMarkerASource( MarkerSourceE.CHANNEL4);
                                              m_Dso.SetMarkerBSource( MarkerSourceE.CHANNEL4);
                                              m_Dso.SetMarkerMode( MarkerModeE.XONLY);
                                              m_Dso.SetMarkerAx( 0);
                                              // Marker B starts 10 ns after marker A, as a
                                              // starting point that the operator then moves.
                                              m_Dso.SetMarkerBx( 10e-9);

                                              // Single sweep means the scope captures one
                                              // triggered waveform and holds it while the operator
                                              // places the marker.
                                              m_Dso.SetTriggerSweep( DsoTriggerSweepE.SING);

                                              AutoResetEvent evt = new AutoResetEvent( false);
                                              // The form receives an AutoResetEvent that starts
                                              // unsignaled. ShowDialog then blocks Step until the
                                              // operator presses OK.
                                              VFSynchronizedUserActionForm actionForm = new VFSynchronizedUserActionForm( evt);
                                              actionForm.SetText( "Set Marker B to the Term Enable signal");
                                              actionForm.SetTitle( "Term Enable Test");
                                              actionForm.SetButtonText( "OK");

                                              // Step waits here until the operator closes the
                                              // dialog.
                                              actionForm.ShowDialog();

                                              // The marker positions are read only after the
                                              // dialog closes. For example, marker B at 35 ns and
                                              // marker A at 0 give 35e-9 s.
                                              double separation = m_Dso.GetMarkerBx() - m_Dso.GetMarkerAx();
                                              AddEntry( m_TableName, "Timing", separation);
                                              AddEntry( m_TableName, "Max Spec", maxSpec);

                                              // A timing equal to the spec still passes. Only a
                                              // failure clears m_TestPassed, and the flag then
                                              // decides the result at the end of Step.
                                              if( maxSpec >= separation)
                                                  AddResult( m_TableName, true);
                                              else
                                                  {
                                                  AddResult( m_TableName, false);
                                                  m_TestPassed = false;
                                                  }
                                             }
                                          else
                                              {
                                              // Without a live scope the timing is fixed at 2 *
                                              // 10e-9 = 20 ns. It passes whenever the maximum spec
                                              // is at least 20 ns.
                                              double separation = 2 * 10e-9;
                                              AddEntry( m_TableName, "Signal", "T_D-Term-En");
                                              AddEntry( m_TableName, "Timing", separation);
                                              AddEntry( m_TableName, "Max Spec", maxSpec);

                                              if( maxSpec >= separation)
                                                  {
                                                  AddResult( m_TableName, true);
                                                  Result.Value = ProcedureResultType.Passed;
                                                  }
                                              else
                                                  {
                                                  AddResult( m_TableName, false);
                                                  Result.Value = ProcedureResultType.Failed;
                                                  }
                                             }

                                         // Ending the procedure
                                         if( m_TestPassed)
                                             Result.Value = ProcedureResultType.Passed;
                                         else
                                             Result.Value = ProcedureResultType.Failed;

                                         // Step returns true after a completed measurement and
                                         // after an abort. It returns false only when base.Step
                                         // fails.
                                         return true;
                                         }
                                      }
    }
