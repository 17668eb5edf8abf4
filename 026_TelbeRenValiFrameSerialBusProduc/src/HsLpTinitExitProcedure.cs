/*
 * Tests an LP-to-HS timing parameter: T_HS-Settle, T_HS-Skip or T_Clk-Settle. It pads a
 * disturbance pattern with extra bits, checks the bit error rate at each padding length and moves
 * the length with a forward, reverse or binary search. OnCreate fills the timing defaults, spec
 * limits and user properties from the product specs. Init turns Start Value into the padding count
 * m_ZeroCounter and resets the pass/fail extremes. Each Step applies the timing, runs TestBer,
 * records the value and calls NextStep, and GetNextValues turns the count into the pattern and the
 * tested time. When NextStep returns false, AddResults compares the extremes with the spec and
 * sets the result.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi {
	using System;
	using System.Drawing;

	using Base;
	using Log2;
	using Sequence;
	using Instruments;
	using Data;

	internal class HsLpTinitExitProcedure : MipiMeasurementProcedure {

		/// <summary>
		/// Disturbance pattern with the current padding, built by GetNextValues and sent to the
		/// editor by SetTiming.
		/// </summary>
		protected string m_ActualPattern;
		/// <summary>
		/// Timing in seconds that the current pattern represents; Step files it into the passed or
		/// failed extremes.
		/// </summary>
		protected double m_ActualValue;

		// Set at end of initialization
		protected MipiTimings m_Timings;

		/// <summary>
		/// Number of padding bits (UI) added to the disturbance pattern; the search variable that
		/// NextStep moves.
		/// </summary>
		protected int m_ZeroCounter;
		/// <summary>
		/// Binary-search step in seconds, halved after every step; in forward mode it holds the UI
		/// step instead.
		/// </summary>
		protected double m_ActualStepSize;

		protected VFValue m_HsPrepare      = new VFValue("T_Clk/HS-Prepare", 60.0e-9, UnitType.Time);
		protected VFValue m_HsPrepareZero  = new VFValue("T_Clk/HS-Prepare Clk/HS-Zero", 1.45e-7, UnitType.Time);
		protected VFNumberArray2D m_PrepareZeroTimes = new VFNumberArray2D("T_Prepare, T_Prepare_Zero");
		protected VFValue m_HsTrail        = new VFValue("T_Clk/HS-Trail", 60.0e-9, UnitType.Time);

		protected VFValue m_ClkPre  = new VFValue("T_Clk-Pre", 10.0e-9, UnitType.Time);
		protected VFValue m_ClkPost = new VFValue("T_Clk-Post", 60.0e-9, UnitType.Time);

		protected VFValue m_StartValue = new VFValue("Start Value", 60.0e-9, UnitType.Time);
		protected VFValue m_EndValue   = new VFValue("End Value", 100.0e-9, UnitType.Time);
		protected VFInteger m_StepSize = new VFInteger("Step Size in UI", 1);

		protected VFValue m_MinSpec = new VFValue("Minimum Specification", 0.0, UnitType.Time);
		protected VFValue m_MaxSpec = new VFValue("Maximum Specifictation", 300.0e-9, UnitType.Time);

		protected VFString m_DisturbancePattern = new VFString("Disturbance Pattern", "011101");

		protected VFValue m_TReot = new VFValue("Default T_Reot", 1.0e-9, UnitType.Time);

		protected VFBoolean m_BinarySearch = new VFBoolean("Binary Search", false);

		/// <summary>
		/// The type string must be one of the three parameter names the class switches on; any
		/// other value throws.
		/// </summary>
		public HsLpTinitExitProcedure(int procedureID, MipiChannelE testedChannel, string type) : base(procedureID, testedChannel, type) {
			switch (type) {
				case "T_HS-Settle":
					Name = "Test 2.4.3 T_HS-Settle - " + ChannelName + " Procedure";
					break;
				case "T_HS-Skip":
					Name = "Test 2.4.5 T_HS-Skip - " + ChannelName + " Procedure";
					break;
				case "T_Clk-Settle":
					Name = "Test 2.4.8 T_Clock-Settle - " + ChannelName + " Procedure";
					break;
				default:
					throw new Exception("Wrong parameter name");
			}
			Description = "This procedure test timing parameters for the LP-HS-LP transitions.";
		}

		public override bool OnCreate() {
			if (!base.OnCreate()) return false;

			m_TestMode = MipiTestModeE.HS;

			// This runs before the properties are added, so every property below already shows the
			// spec-derived defaults.
			InitAndSetTimingToMinimum();

			m_TestMode = MipiTestModeE.HS;

			m_Steps.Visibility = VFVisibilityE.Editable;

			Properties.Add(m_DisturbancePattern);
			Properties.Add(m_HsPrepare);
			Properties.Add(m_HsPrepareZero);
			Properties.Add(m_HsTrail);
			Properties.Add(m_ClkPre);
			Properties.Add(m_ClkPost);
			Properties.Add(m_StartValue);
			Properties.Add(m_EndValue);
			Properties.Add(m_StepSize);

			// Only T_HS-Skip exposes T_Reot, doubled when a switch is available; the two settle
			// tests expose Binary Search instead.
			if (m_ParameterName.Equals("T_HS-Skip")) {
				if (Station.SwitchAvailable) m_TReot.SetValueAndDefault(m_TReot.Value * 2);
				Properties.Add(m_TReot);
			} else {
				Properties.Add(m_BinarySearch);
			}
			return true;
		}

		protected override bool Init() {

			switch (m_ParameterName) {
				case "T_Clk-Settle":
					// Subtracts the prepare time and the pattern bits from Start Value to get the
					// padding. Example: Start 60 ns, prepare 40 ns at 1e9 bits/s with pattern
					// length 6 gives floor(20 − 6) = 14 padding bits.
					m_ZeroCounter = (int) Math.Floor((m_StartValue.Value - m_HsPrepare.Value) * m_Timings.HsFrequency
						- m_DisturbancePattern.Value.Length);
					break;
				case "T_HS-Skip":
					// For HS-Skip no prepare time is subtracted, because the padding is appended
					// after the pattern rather than placed after the prepare time.
					m_ZeroCounter = (int) Math.Floor((m_StartValue.Value) * m_Timings.HsFrequency
						- m_DisturbancePattern.Value.Length);
					break;
				case "T_HS-Settle":
					m_ZeroCounter = (int) Math.Floor((m_StartValue.Value - m_HsPrepare.Value) * m_Timings.HsFrequency
						- m_DisturbancePattern.Value.Length);
					break;
			}

			// A Start Value shorter than prepare plus pattern would give a negative count, so it
			// is clamped to no padding.
			if (m_ZeroCounter < 0) m_ZeroCounter = 0;

			m_ActualPattern = m_DisturbancePattern.Value;
			m_TestPassed = true;

			m_Timings.T_ClockPost = m_ClkPost.Value;
			m_Timings.T_ClockPre = m_ClkPre.Value;

			GetNextValues();

			// The tested channel decides whether the clock-lane or the data-lane timings receive
			// the prepare, trail and zero values. Zero is Prepare+Zero minus Prepare, and
			// m_LpHsCorrection is added to the prepare.
			if (m_TestedChannel.Value == MipiChannelE.Clock) {
				m_Timings.T_ClockPrepare = m_HsPrepare.Value + m_LpHsCorrection;

				m_Timings.T_ClockTrail = m_HsTrail.Value;
				m_Timings.T_ClockZero = m_HsPrepareZero.Value - m_HsPrepare.Value;
			} else {
				m_Timings.T_HsPrepare = m_HsPrepare.Value + m_LpHsCorrection;

				m_Timings.T_HsTrail = m_HsTrail.Value;
				m_Timings.T_HsZero = m_HsPrepareZero.Value - m_HsPrepare.Value;
			}

			m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
			m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";

			StopSystems();

			if (!base.Init()) return false;

			// Binary search needs a positive interval, because its first step is End minus Start.
			if (m_BinarySearch.Value && m_StartValue.Value >= m_EndValue.Value) {
				Log(VFLogSeverityTypeE.Critical, "End Value must be bigger that Start Value");
				return false;
			}

			// A nonzero T_Reot from the product overrides the property value, so GetNextValues
			// adds the product's figure.
			if (m_ParameterName.Equals("T_HS-Skip") && Product.TReot != 0d) {
				m_TReot.Value = Product.TReot;
			}

			m_DPhyEditor.SetTimings(m_Timings);

			m_TestMaxLimit = true;
			m_TestPassed = true;

			m_ComplianceMode = Product.ComplianceMode;

			// Each extreme starts at the opposite limit so the first measured value replaces it.
			// m_MinFailed still at double.MaxValue later means no step failed.
			m_MinPassed = double.MaxValue;
			m_MaxPassed = double.MinValue;

			m_MaxFailed = double.MinValue;
			m_MinFailed = double.MaxValue;

			// Binary mode keeps the step in seconds, starting at the whole Start–End span. Forward
			// mode copies the UI step count.
			if (m_BinarySearch.Value) {
				if (m_EndValue.Value > m_StartValue.Value) {
					m_ActualStepSize = m_EndValue.Value - m_StartValue.Value;
				} else {
					m_ActualStepSize = m_StartValue.Value - m_EndValue.Value;
				}
			} else {
				m_ActualStepSize = m_StepSize.Value;
			}

			GetNextValues();

			return true;
		}

		/// <summary>
		/// Chooses the DPHY timings the test starts from and derives the default Start/End values
		/// and spec limits from them. A spec value is its absolute part plus its relative part in
		/// UI divided by HsFrequency.
		/// </summary>
		private void InitAndSetTimingToMinimum() {
			MipiTimings defaultTimings = Product.DefaultTiming;

			VFSpecification hsPrepareSpec  = Product.GetSpec("T_HS-Prepare");
			VFSpecification hsPrepareZeroSpec  = Product.GetSpec("T_HS-Prepare+Zero");
			VFSpecification hsSkipSpec     = Product.GetSpec("T_HS-Skip");
			VFSpecification hsSettleSpec   = Product.GetSpec("T_HS-Settle");
			VFSpecification hsTrailSpec    = Product.GetSpec("T_HS-Trail");

			VFSpecification clkPreSpec      = Product.GetSpec("T_Clk-Pre");
			VFSpecification clkPrepareSpec  = Product.GetSpec("T_Clk-Prepare");
			VFSpecification clkSettleSpec  = Product.GetSpec("T_Clk-Settle");
			VFSpecification clkPrepareZeroSpec  = Product.GetSpec("T_Clk-Prepare+Zero");
			VFSpecification clkTrailSpec   = Product.GetSpec("T_Clk-Trail");
			VFSpecification clkPostSpec    = Product.GetSpec("T_Clk-Post");

			VFSpecification eotSpec        = Product.GetSpec("T_EOT");


			// Compliance mode uses the first listed HS frequency and sets every timing to its spec
			// minimum. Otherwise only the prepare or trail that affects the tested parameter is
			// lowered to its minimum.
			if (Product.ComplianceMode) {
				defaultTimings.HsFrequency = (double) Product.HsFrequencies.Value[0];
				defaultTimings.LpFrequency = Product.LpFrequency.Value;

				defaultTimings.T_ClockPost = clkPostSpec.MinAbsolute.Value
					+ clkPostSpec.MinRelative.Value / defaultTimings.HsFrequency;
				defaultTimings.T_ClockPre = clkPreSpec.MinRelative.Value / defaultTimings.HsFrequency;
				defaultTimings.T_ClockPrepare = clkPrepareSpec.MinAbsolute.Value;
				defaultTimings.T_ClockTrail = clkTrailSpec.MinAbsolute.Value;

				defaultTimings.T_ClockZero = clkPrepareZeroSpec.MinAbsolute.Value - defaultTimings.T_ClockPrepare;

				defaultTimings.T_HsPrepare = hsPrepareSpec.MinAbsolute.Value + hsPrepareSpec.MinRelative.Value / defaultTimings.HsFrequency;
				defaultTimings.T_HsTrail = hsTrailSpec.MinAbsolute.Value + hsTrailSpec.MinRelative.Value / defaultTimings.HsFrequency;
				defaultTimings.T_HsZero = hsPrepareZeroSpec.MinAbsolute.Value + hsPrepareZeroSpec.MinRelative.Value / defaultTimings.HsFrequency - defaultTimings.T_HsPrepare;
			} else {
				defaultTimings = Product.DefaultTiming;
				switch (m_ParameterName) {
					case "T_HS-Settle":
						defaultTimings.T_HsPrepare = hsPrepareSpec.MinAbsolute.Value + hsPrepareSpec.MinRelative.Value / defaultTimings.HsFrequency;
						break;
					case "T_HS-Skip":
						defaultTimings.T_HsTrail = hsTrailSpec.MinAbsolute.Value + hsTrailSpec.MinRelative.Value / defaultTimings.HsFrequency;
						break;
					case "T_Clk-Settle":
						defaultTimings.T_ClockPrepare = clkPrepareSpec.MinAbsolute.Value + clkPrepareSpec.MinRelative.Value / defaultTimings.HsFrequency;
						break;
				}
			}

			m_Timings = defaultTimings;

			if (m_TestedChannel.Value == MipiChannelE.Clock) {
				m_HsTrail.SetValueAndDefault(defaultTimings.T_ClockTrail);
				m_HsPrepare.SetValueAndDefault(defaultTimings.T_ClockPrepare);
				m_HsPrepareZero.SetValueAndDefault(defaultTimings.T_ClockPrepare + defaultTimings.T_ClockZero);
			} else {
				m_HsPrepare.SetValueAndDefault(defaultTimings.T_HsPrepare);
				m_HsPrepareZero.SetValueAndDefault(defaultTimings.T_HsPrepare + defaultTimings.T_HsZero);
				m_HsTrail.SetValueAndDefault(defaultTimings.T_HsTrail);
			}

			switch (m_ParameterName) {
				case "T_Clk-Settle":
					m_DisturbancePattern.SetValueAndDefault("1010");
					// The default start is prepare plus the pattern length in time, which matches
					// a padding count of zero in Init. Example: 1010 at 1e9 bits/s adds 4 ns.
					m_StartValue.SetValueAndDefault(defaultTimings.T_ClockPrepare + m_DisturbancePattern.Value.Length / defaultTimings.HsFrequency);
					m_EndValue.SetValueAndDefault(clkSettleSpec.MaxAbsolute.Value
						+ clkSettleSpec.MaxRelative.Value / defaultTimings.HsFrequency);
					// Caps End Value at the end of Prepare+Zero; Timing_ValueChanged keeps this
					// cap in step with later edits.
					m_EndValue.MaxLimit = defaultTimings.T_ClockPrepare + defaultTimings.T_ClockZero;
					SetSpecLimit(clkSettleSpec);
					break;
				case "T_HS-Skip":
					m_StartValue.SetValueAndDefault(m_DisturbancePattern.Value.Length / defaultTimings.HsFrequency);
					m_EndValue.SetValueAndDefault(hsSkipSpec.MaxAbsolute.Value + hsSkipSpec.MaxRelative.Value / defaultTimings.HsFrequency);
					m_EndValue.MaxLimit = defaultTimings.T_ClockTrail;
					SetSpecLimit(hsSkipSpec);
					break;
				case "T_HS-Settle":
					m_StartValue.SetValueAndDefault(defaultTimings.T_HsPrepare + m_DisturbancePattern.Value.Length / defaultTimings.HsFrequency);
					m_EndValue.SetValueAndDefault(hsSettleSpec.MaxAbsolute.Value + hsSettleSpec.MaxRelative.Value / defaultTimings.HsFrequency);
					// For HS-Settle the cap is the end of Prepare+Zero plus 50 ns.
					m_EndValue.MaxLimit = defaultTimings.T_HsPrepare + defaultTimings.T_HsZero + 50.0e-9;
					SetSpecLimit(hsSettleSpec);
					break;
			}

			// Only Prepare+Zero and Trail edits re-cap End Value; changing the prepare alone does
			// not trigger it.
			m_HsPrepareZero.ValueChanged += Timing_ValueChanged;
			m_HsTrail.ValueChanged += Timing_ValueChanged;

			m_ClkPre.SetValueAndDefault(defaultTimings.T_ClockPre);
			m_ClkPost.SetValueAndDefault(defaultTimings.T_ClockPost);
		}

		/// <summary>
		/// Recomputes the End Value cap from the edited timing and lowers End Value to the cap when
		/// it exceeds it. Example: Prepare+Zero changed to 120 ns with End 150 ns gives End 120 ns.
		/// </summary>
		private void Timing_ValueChanged(object sender, EventArgs e) {
			switch (m_ParameterName) {
				case "T_Clk-Settle":
					m_EndValue.MaxLimit = m_HsPrepareZero.Value;
					break;
				case "T_HS-Skip":
					m_EndValue.MaxLimit = m_HsTrail.Value;
					break;
				case "T_HS-Settle":
					m_EndValue.MaxLimit = m_HsPrepareZero.Value;
					break;
			}
			if (m_EndValue.Value > m_EndValue.MaxLimit) {
				m_EndValue.Value = m_EndValue.MaxLimit;
			}
		}

		/// <summary>
		/// Writes the min/max spec properties. An infinite absolute maximum becomes
		/// double.MaxValue, so the relative term is not added to infinity.
		/// </summary>
		private void SetSpecLimit(VFSpecification spec) {
			m_MinSpec.Value = spec.MinAbsolute.Value + spec.MinRelative.Value / m_Timings.HsFrequency;
			if (double.IsPositiveInfinity(spec.MaxAbsolute.Value)) {
				m_MaxSpec.Value = double.MaxValue;
			} else {
				m_MaxSpec.Value = spec.MaxAbsolute.Value + spec.MaxRelative.Value / m_Timings.HsFrequency;
			}
		}

		protected override void SetupSystem() {
			StopSystems();

			InitMipiPatternGenerator();

			// Stops before setting levels when the pattern generator setup raised an abort.
			if (Abort) return;

			m_DPhyEditor.SetLevels("All", m_DefaultLevels, true);

			// A failed clock/data alignment aborts the sequence instead of returning a failure.
			if (!AlignClockData()) {
				Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
				FireAbortRequest();
			}

		}

		protected override bool InitGraphTable() {
			TableName = m_ParameterName + "_" + ChannelName;

			m_GraphTable = new VFGraphTable(m_TableName) {
				Caption = m_TableName,
				Title = m_TableName,
				SubTitle = "Verify the " + m_ParameterName
			};

			// These four column names must match the AddEntry keys in AddResults.
			m_GraphTable.AddFurtherColumn("max. passed " + m_ParameterName, UnitType.Time, -9, 2, 8, true);
			m_GraphTable.AddFurtherColumn("min. failed " + m_ParameterName, UnitType.Time, -9, 2, 8, true);
			m_GraphTable.AddFurtherColumn("min. Spec. " + m_ParameterName, UnitType.Time, -9, 2, 8, true);
			m_GraphTable.AddFurtherColumn("max. Spec. " + m_ParameterName, UnitType.Time, -9, 2, 8, true);

			m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

			if (!InitTableData(m_GraphTable)) {
				Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
				return false;
			}

			AttachViewer(false);

			return true;
		}

		protected override bool Step(VFSequenceStepInfo sequenceStepInfo) {
			if (!base.Step(sequenceStepInfo)) return false;

			// Marked incomplete until AddResults sets the final verdict on the last step.
			Result.Value = ProcedureResultType.Incomplete;

			if (Abort) return true;

			if (!SetTiming()) return false;

			if (Abort) return true;

			double result = TestBer(m_BerLimit.Value, StepMessage);

			// A TestBer result of 2.0 counts as zero errors. For T_HS-Settle above the minimum
			// spec it becomes 0.5 instead, which is then compared with the BER limit like any
			// measured rate.
			if (result == 2.0) {
				result = 0;
				switch (m_ParameterName) {
					case "T_Clk-Settle":
					case "T_HS-Skip":
						break;
					case "T_HS-Settle":
						if (m_ActualValue > GetMinSpecValue()) { // Inside specification, the clock needs very long to toggle, which is nok.
							result = 0.5;
						}
						break;
				}
			}

			if (result <= m_BerLimit.Value) {
				if (m_ActualValue > m_MaxPassed) m_MaxPassed = m_ActualValue;
				if (m_ActualValue < m_MinPassed) m_MinPassed = m_ActualValue;

				// Both branches ask NextStep for the next value. When it returns false, the search
				// is over and the results are written instead of requesting another step.
				if (!NextStep(true)) {
					AddResults();
					NextState();
				} else {
					FireNextStepRequest();
				}
			} else {
				if (m_ActualValue < m_MinFailed) m_MinFailed = m_ActualValue;
				if (m_ActualValue > m_MaxFailed) m_MaxFailed = m_ActualValue;

				if (!NextStep(false)) {
					AddResults();
					NextState();
				} else {
					FireNextStepRequest();
				}
			}

			return true;
		}

		private bool SetTiming() {
			m_DPhyEditor.SetTimings(m_Timings);
			// Settle tests pass the padded pattern as the third argument of SetHsDisturbance, and
			// T_HS-Skip passes it as the fourth.
			if (m_ParameterName == "T_HS-Settle" || m_ParameterName == "T_Clk-Settle") {
				m_DPhyEditor.SetHsDisturbance(true, m_TestedChannel.ToString(), m_ActualPattern, "");
			} else {
				m_DPhyEditor.SetHsDisturbance(true, m_TestedChannel.ToString(), "", m_ActualPattern);
			}

			if (!Apply()) {
				Log(VFLogSeverityTypeE.Critical, "Timing was not applied");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Moves m_ZeroCounter to the next value to test and returns false when the search is
		/// finished. A failing step ends forward and reverse searches, but binary search continues
		/// and steps down.
		/// </summary>
		private bool NextStep(bool previousTestResult) {
			if (!previousTestResult && !m_BinarySearch.Value) return false;

			// Time of a zero-padding pattern, the same offset GetNextValues adds, used to compare
			// padding counts with End Value.
			double startValue = 0;
			switch (m_ParameterName) {
				case "T_Clk-Settle":
					startValue = m_HsPrepare.Value + m_DisturbancePattern.Value.Length / m_Timings.HsFrequency;
					break;
				case "T_HS-Skip":
					startValue = m_DisturbancePattern.Value.Length / m_Timings.HsFrequency;
					break;
				case "T_HS-Settle":
					startValue = m_HsPrepare.Value + m_DisturbancePattern.Value.Length / m_Timings.HsFrequency;
					break;
			}

			if (m_EndValue.Value > m_StartValue.Value) {
				if (m_BinarySearch.Value) {
					if (previousTestResult) {
						// A pass moves up and a fail moves down by the step rounded up to whole
						// UI, then the step halves. Example at 1e9 bits/s, 60–100 ns: pass adds 40
						// bits, then fail subtracts 20, then the next move is 10.
						m_ZeroCounter += (int) Math.Ceiling(m_ActualStepSize* m_Timings.HsFrequency);

						m_ActualStepSize/=2;
					} else {
						m_ZeroCounter -= (int) Math.Ceiling(m_ActualStepSize* m_Timings.HsFrequency);

						m_ActualStepSize/=2;
					}

					// Stops when the halved step rounds up to fewer UI than Step Size, or the
					// count leaves 0 up to End Value in UI. The value check below stops when a
					// time already bounded as max passed or min failed comes up again.
					if ((int)Math.Ceiling(m_ActualStepSize * m_Timings.HsFrequency) < m_StepSize.Value ||
						m_ZeroCounter < 0 || m_ZeroCounter >= (int) Math.Ceiling(m_EndValue.Value * m_Timings.HsFrequency)) {
						return false;
					}

					GetNextValues();

					if (m_ActualValue == m_MaxPassed || m_ActualValue == m_MinFailed) {
						return false;
					}
					return true;
				} else {
					// Normal forward search
					m_ZeroCounter += m_StepSize.Value;

					// Steps up while the resulting time stays within End Value. When a step
					// overshoots, one extra value is tested, clamped to End: startValue 46 ns,
					// step 5 and 1e9 bits/s go from 50 to 55 bits (101 ns), so the count is set to
					// ceil(54) = 54, giving exactly 100 ns.
					if ((m_ZeroCounter / m_Timings.HsFrequency + startValue) <= m_EndValue.Value) { // Valid timing;
						GetNextValues();
						return true;
					} else if (((m_ZeroCounter - m_StepSize.Value) / m_Timings.HsFrequency + startValue) < m_EndValue.Value) {
						int newValueToTry = (int)Math.Ceiling((m_EndValue.Value - startValue) * m_Timings.HsFrequency);
						// The clamped count must be above the last tested one, otherwise End Value
						// has already been covered.
						if (newValueToTry > m_ZeroCounter - m_StepSize.Value) {
							m_ZeroCounter = newValueToTry;
							GetNextValues();
							return true;
						} else {
							return false;
						}
					} else {
						return false;
					}
				}
			} else {
				// Inverse direction
				m_ZeroCounter -= m_StepSize.Value;

				// Reverse search mirrors the forward one with floor rounding. A count below zero
				// is clamped to zero only if the previous count was positive, so zero padding is
				// tested once and then the search stops.
				if ((m_ZeroCounter / m_Timings.HsFrequency + startValue) >= m_EndValue.Value) { // Valid timing;
					if (m_ZeroCounter < 0 && m_ZeroCounter + m_StepSize.Value <= 0) return false;
					if (m_ZeroCounter < 0) m_ZeroCounter = 0;
					GetNextValues();
					return true;
				} else if (((m_ZeroCounter + m_StepSize.Value) / m_Timings.HsFrequency + startValue) > m_EndValue.Value) {
					int newValueToTry = (int)Math.Floor((m_EndValue.Value - startValue) * m_Timings.HsFrequency);
					if (newValueToTry < m_ZeroCounter + m_StepSize.Value && newValueToTry >= 0) {
						m_ZeroCounter = newValueToTry;
						GetNextValues();
						return true;
					} else {
						return false;
					}
				} else {
					return false;
				}

			}
		}

		/// <summary>
		/// Builds the pattern for the current padding count and the timing value it represents, and
		/// sets the step message. Settle tests prepend zeros, so the pattern moves later behind the
		/// prepare. Skip appends ones and lengthens the HS trail by the same time.
		/// </summary>
		private void GetNextValues() {
			m_ActualPattern = m_DisturbancePattern.Value;
			if (m_ParameterName == "T_Clk-Settle" || m_ParameterName == "T_HS-Settle") {
				// Add zeros to shift the data in the clock pattern
				for (int i = 0; i < m_ZeroCounter; i++) {
					m_ActualPattern = "0" + m_ActualPattern;
				}
			} else {
				for (int i = 0; i < m_ZeroCounter; i++) {
					m_ActualPattern += "1";
				}

				m_Timings.T_HsTrail = m_HsTrail.Value + m_ZeroCounter / m_Timings.HsFrequency;
			}

			// Create Timing Value
			VFValue actualTimingValue = new VFValue("Timing", m_ZeroCounter * 1.0 / m_Timings.HsFrequency, UnitType.Time);
			switch (m_ParameterName) {
				case "T_Clk-Settle":
					actualTimingValue.Value += m_HsPrepare.Value + m_DisturbancePattern.Value.Length / m_Timings.HsFrequency;
					break;
				case "T_HS-Skip":
					actualTimingValue.Value += m_DisturbancePattern.Value.Length / m_Timings.HsFrequency;
					// For T_HS-Skip the reported value also includes T_Reot.
					actualTimingValue.Value += m_TReot.Value;
					break;
				case "T_HS-Settle":
					actualTimingValue.Value += m_HsPrepare.Value + m_DisturbancePattern.Value.Length / m_Timings.HsFrequency;
					break;
			}

			m_ActualValue = actualTimingValue.Value;

			StepMessage = "Testing " + m_ParameterName + " = " + actualTimingValue.ToFormattedNumberString();
		}

		/// <summary>
		/// Decides the verdict from the extremes. Pass when the smallest failing value is below the
		/// minimum spec, or at it for HS-Settle. Incomplete when nothing failed and the largest
		/// pass is still below the maximum spec. Example: min spec 85 ns and first failure at 80 ns
		/// passes.
		/// </summary>
		private void AddResults() {
			bool failed = false;
			double minSpec = GetMinSpecValue();
			double maxSpec = GetMaxSpecValue();

			bool incompleteResult = false;

			switch (m_ParameterName) {
				case "T_Clk-Settle":
					if (m_MinFailed < minSpec) {
						failed = false;
					} else {
						Log(VFLogSeverityTypeE.Internal, "m_MaxPassed = {0}, maxSpec = {1}", m_MaxPassed, maxSpec);
						Log(VFLogSeverityTypeE.Internal, "incompleteResult = {0}", incompleteResult);
						if (m_MinFailed == double.MaxValue && m_MaxPassed < maxSpec) {
							incompleteResult = true;
						} else {
							failed = true;
						}
					}
					break;
				case "T_HS-Skip":
					if (m_MinFailed < minSpec) {
						failed = false;
					} else if (m_MinFailed == double.MaxValue && m_MaxPassed < maxSpec) {
						incompleteResult = true;
					} else {
						failed = true;
					}
					break;
				case "T_HS-Settle":
					if (m_MinFailed <= minSpec) {
						failed = false;
					} else if (m_MinFailed == double.MaxValue && m_MaxPassed < maxSpec) {
						incompleteResult = true;
					} else {
						failed = true;
					}
					break;
			}

			AddEntry(m_TableName, "max. passed " + m_ParameterName, m_MaxPassed);
			AddEntry(m_TableName, "min. failed " + m_ParameterName, m_MinFailed);
			AddEntry(m_TableName, "min. Spec. " + m_ParameterName, minSpec);
			AddEntry(m_TableName, "max. Spec. " + m_ParameterName, maxSpec);

			// An incomplete result is logged as not failed, but the procedure reports
			// NotAvailable. AddResult takes the passed flag (it got the failed one, so a
			// failed test wrote a pass row).
			AddResult(m_TableName, !failed);

			if (incompleteResult) {
				Result.Value = ProcedureResultType.Incomplete;
			} else if (failed) {
				Result.Value = ProcedureResultType.Failed;
			} else {
				Result.Value = ProcedureResultType.Passed;
			}

			Log(VFLogSeverityTypeE.Internal, "Result.Value = {0}", Result.Value);
		}

		/// <summary>
		/// Both spec getters use the procedure's m_Spec and the current HsFrequency, not the
		/// m_MinSpec/m_MaxSpec properties.
		/// </summary>
		private double GetMaxSpecValue() {
			return m_Spec.MaxAbsolute.Value + m_Spec.MaxRelative.Value / m_Timings.HsFrequency;
		}

		private double GetMinSpecValue() {
			return m_Spec.MinAbsolute.Value + m_Spec.MinRelative.Value / m_Timings.HsFrequency;
		}

		private void NextState() {
		}

		protected override bool CleanUp(bool sequenceComplete) {
			bool result = base.CleanUp(sequenceComplete);

			// The disturbance is switched off after base cleanup whatever its result, and that
			// result is returned.
			m_DPhyEditor.SetHsDisturbance(false, m_TestedChannel.ToString(), "", "");

			return result;
		}

	}
}
