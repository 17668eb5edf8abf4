/*
 * Reads and writes the oscilloscope's advanced trigger setups: delay by time or by event, standard
 * and user-defined TV, pulse-width violation and setup/hold violation. Each Set method first
 * selects the advanced trigger mode, then the sub-mode, and then sends the sub-mode's parameters
 * joined by semicolons into one command, built from enum member names and invariant-culture
 * numbers. Each Get method fills every field of its out struct with a default before it can
 * return, then queries one setting at a time. It maps each reply by its prefix or its last
 * character and returns false at the first empty string reply, so fields after that point keep
 * their defaults. The Get methods do not switch modes; they read the settings stored under each
 * sub-mode's own command path.
 */
using System;
using System.Globalization;

using TelbeRen.ValiFrame;

using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope, IVFOscilloscope, IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveForm, IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
    {
        /// <summary>
        /// Gets the advanced trigger for delay by event or delay by time mode trigger.
        /// </summary>
        /// <param name="delaySetup"> out Trigger Setup information</param>
        /// <param name="delayByTime"> out True  Trigger mode is set with delay by time;False Trigger mode is set with delay by event</param>
        /// <returns>True: get the configuration succeed; False: otherwise</returns>
        /// <example> For example, <code>delaySetup.ArmSource = new DsoTriggerSourceE();delaySetup.ArmSlope = new DsoTriggerSlopeE();delaySetup.EventNoOfEdges = new int();delaySetup.EventSource = new DsoTriggerSourceE();delaySetup.EventSlope = new DsoTriggerSlopeE();delaySetup.TimeDelay = new double();delaySetup.TriggerSource = new DsoTriggerSourceE();delaySetup.TriggerSlope = new DsoTriggerSlopeE(); mydso.GetTriggerAdvancedDelayMode(out delaySetup, out boolean byTime );</code></example>
        public bool GetTriggerAdvancedDelayMode(out VFTriggerAdvancedDelaySetup delaySetup, out bool delayByTime)
        {
            // The delay mode reply picks which branch below fills the struct, and so which command
            // path (TDLY or EDLY) every later query uses.
            string data = QueryString(":TRIGger:ADVanced:DELay:MODE?");
            // Only the first character is tested. A reply such as TDLY gives by-time; any other
            // reply, including an empty one, gives by-event.
            if (data.StartsWith("T"))
            {
                delayByTime = true;
            }
            else
            {
                delayByTime = false;
            }

            // delaySetup is an out struct whose fields are set one by one, so every field must be
            // assigned here, before the first "return false" below can leave the method. Fields
            // the chosen branch does not read keep these values: in by-time mode the three Event
            // fields stay CHANnel1, POSitive and 0; in by-event mode TimeDelay stays 0.0.
            delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel1;
            delaySetup.TriggerSlope = DsoTriggerSlopeE.POSitive;
            delaySetup.TimeDelay = 0.0;
            delaySetup.EventSource = DsoTriggerSourceE.CHANnel1;
            delaySetup.EventSlope = DsoTriggerSlopeE.POSitive;
            delaySetup.EventNoOfEdges = 0;
            delaySetup.ArmSource = DsoTriggerSourceE.CHANnel1;
            delaySetup.ArmSlope = DsoTriggerSlopeE.POSitive;

            // Holds the one-character tail of each source reply, reused for the arm, event and
            // trigger sources.
            string lastSource;

            // By-time mode reads arm, time delay and trigger settings from the TDLY path. The else
            // branch reads arm, edge count, event and trigger settings from the EDLY path.
            if (delayByTime)
            {
                // An empty reply stops the read here and returns false. ArmSource and all later
                // fields then keep their defaults.
                data = QueryString(":TRIGger:ADVanced:DELay:TDLY:ARM:SOURce?");
                if (data.Equals(""))
                    return false;

                // The source reply is read by its last character, parsed as an integer.
                // Int32.Parse throws FormatException if it is not numeric, so a reply with a
                // non-digit ending escapes as an exception, not as false.
                int iVal = -1;
                lastSource = data.Substring(data.Length - 1);
                iVal = Int32.Parse(lastSource);

                // For example, a reply ending in 2 gives CHANnel2. A reply ending in 0 or in 5 to
                // 9 falls through to CHANnel4.
                if (iVal == 1)
                    delaySetup.ArmSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    delaySetup.ArmSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    delaySetup.ArmSource = DsoTriggerSourceE.CHANnel3;
                else
                    delaySetup.ArmSource = DsoTriggerSourceE.CHANnel4;

                // For slopes only the leading P is tested. Any other non-empty reply is taken as
                // NEGative.
                data = QueryString(":TRIGger:ADVanced:DELay:TDLY:ARM:SLOPe?");
                if (data.Equals(""))
                    return false;

                if (data.StartsWith("P"))
                    delaySetup.ArmSlope = DsoTriggerSlopeE.POSitive;
                else
                    delaySetup.ArmSlope = DsoTriggerSlopeE.NEGative;

                // The delay is read through QueryDouble with no empty-reply check, unlike the text
                // queries around it.
                delaySetup.TimeDelay = QueryDouble("Delay for Delay by Time Trigger", ":TRIGger:ADVanced:DELay:TDLY:DELay?");

                // The trigger source comes after the arm settings and the delay, so a failure here
                // leaves TriggerSource and TriggerSlope at their defaults while the arm fields are
                // already filled.
                data = QueryString(":TRIGger:ADVanced:DELay:TDLY:TRIGger:SOURce?");
                if (data.Equals(""))
                    return false;

                // Same last-character rule as the arm source: a reply ending in 3 gives CHANnel3.
                lastSource = data.Substring(data.Length - 1);
                iVal = Int32.Parse(lastSource);

                if (iVal == 1)
                    delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel3;
                else
                    delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel4;

                // The trigger slope is read last, so returning true means every by-time field came
                // from the instrument.
                data = QueryString(":TRIGger:ADVanced:DELay:TDLY:TRIGger:SLOPe?");
                if (data.Equals(""))
                    return false;

                if (data.StartsWith("P"))
                    delaySetup.TriggerSlope = DsoTriggerSlopeE.POSitive;
                else
                    delaySetup.TriggerSlope = DsoTriggerSlopeE.NEGative;

                // Reached only when all four text queries returned non-empty replies.
                return true;
            }
            else
            {
                // By-event mode starts with the arm settings on the EDLY path, in the same order
                // as the by-time branch.
                data = QueryString(":TRIGger:ADVanced:DELay:EDLY:ARM:SOURce?");
                if (data.Equals(""))
                    return false;

                // A separate iVal is declared in each branch because each branch is its own block
                // scope.
                int iVal = -1;
                lastSource = data.Substring(data.Length - 1);
                iVal = Int32.Parse(lastSource);

                // Same mapping as in the by-time branch: 1, 2 and 3 select the matching channel,
                // and any other digit selects CHANnel4.
                if (iVal == 1)
                    delaySetup.ArmSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    delaySetup.ArmSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    delaySetup.ArmSource = DsoTriggerSourceE.CHANnel3;
                else
                    delaySetup.ArmSource = DsoTriggerSourceE.CHANnel4;

                data = QueryString(":TRIGger:ADVanced:DELay:EDLY:ARM:SLOPe?");
                if (data.Equals(""))
                    return false;

                if (data.StartsWith("P"))
                    delaySetup.ArmSlope = DsoTriggerSlopeE.POSitive;
                else
                    delaySetup.ArmSlope = DsoTriggerSlopeE.NEGative;

                // The number of edges comes from the EVENt:DELay query as an integer and is stored
                // in EventNoOfEdges, not in TimeDelay.
                delaySetup.EventNoOfEdges = QueryInt("Event Delay for Delay by Event Trigger", ":TRIGger:ADVanced:DELay:EDLY:EVENt:DELay?");

                // The event source and slope are only read in this mode. Together with the edge
                // count they describe which edges are counted.
                data = QueryString(":TRIGger:ADVanced:DELay:EDLY:EVENt:SOURce?");
                if (data.Equals(""))
                    return false;

                lastSource = data.Substring(data.Length - 1);
                iVal = Int32.Parse(lastSource);

                if (iVal == 1)
                    delaySetup.EventSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    delaySetup.EventSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    delaySetup.EventSource = DsoTriggerSourceE.CHANnel3;
                else
                    delaySetup.EventSource = DsoTriggerSourceE.CHANnel4;

                // Only a leading P gives POSitive. Any other non-empty reply gives NEGative.
                data = QueryString(":TRIGger:ADVanced:DELay:EDLY:EVENt:SLOPe?");
                if (data.Equals(""))
                    return false;

                if (data.StartsWith("P"))
                    delaySetup.EventSlope = DsoTriggerSlopeE.POSitive;
                else
                    delaySetup.EventSlope = DsoTriggerSlopeE.NEGative;

                // The trigger source query uses the EDLY path. It is read after the event
                // settings, so an empty reply here leaves only the trigger fields at their
                // defaults.
                data = QueryString(":TRIGger:ADVanced:DELay:EDLY:TRIGger:SOURce?");
                if (data.Equals(""))
                    return false;

                lastSource = data.Substring(data.Length - 1);
                iVal = Int32.Parse(lastSource);

                if (iVal == 1)
                    delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel3;
                else
                    delaySetup.TriggerSource = DsoTriggerSourceE.CHANnel4;

                // The trigger slope is the last query in this branch; if its reply is empty, all
                // other by-event fields are already filled.
                data = QueryString(":TRIGger:ADVanced:DELay:EDLY:TRIGger:SLOPe?");
                if (data.Equals(""))
                    return false;

                if (data.StartsWith("P"))
                    delaySetup.TriggerSlope = DsoTriggerSlopeE.POSitive;
                else
                    delaySetup.TriggerSlope = DsoTriggerSlopeE.NEGative;

                // Reached only when all six text queries in this branch returned non-empty
                // replies.
                return true;
            }



        }
        /// <summary>
        /// Sets the stv trigger mode.
        /// </summary>
        /// <param name="stvSetup"> Trigger setup information</param>
        /// <returns> The method has no return value.</returns>
        /// <example> For example, <code> mydso.SetTriggerAdvancedStandardTVMode(new VFTriggerAdvancedStandardTVSetup()); </code></example>
        public void SetTriggerAdvancedStandardTVMode(VFTriggerAdvancedStandardTVSetup stvSetup)
        {
            // Holds the field command. The field command is then prefixed to the combined
            // parameter command.
            string sMode;

            // The general trigger mode is set to advanced, then the advanced mode is set to TV,
            // then the TV standard, and only then are the STV parameters written.
            this.SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE TV");

            // Only L525 is sent as L525. Any other Mode value sends L625.
            if (stvSetup.Mode == DsoTriggerSTVModedE.L525)
                SendCommand(":TRIGger:ADVanced:TV:MODE L525");
            else
                SendCommand(":TRIGger:ADVanced:TV:MODE L625");

            // Field one sends 1. Any other Field value sends 2.
            if (stvSetup.Field == DsoTriggerSTVFieldE.one)
                sMode = ":TRIGger:ADVanced:TV:STV:FIELd 1";
            else
                sMode = ":TRIGger:ADVanced:TV:STV:FIELd 2";

            // Field, line, source and polarity go out as one semicolon-joined command. LineNumber
            // is written as a plain integer, and Source and Polarity use their enum member names,
            // so CHANnel1 and POSitive give "SOURce CHANnel1" and "SPOLarity POSitive".
            SendCommand(sMode + ";:TRIGger:ADVanced:TV:STV:LINE " + stvSetup.LineNumber + ";:TRIGger:ADVanced:TV:STV:SOURce " + stvSetup.Source.ToString() + ";:TRIGger:ADVanced:TV:STV:SPOLarity " + stvSetup.Polarity.ToString());

        }
        /// <summary>
        /// Gets the TV standard trigger mode.
        /// </summary>
        /// <param name="stvSetup">out Trigger setup information</param>
        /// <returns>True:Get Mode Succeed; False:Get failed</returns>
        /// <example> For example, <code>  mydso.GetTriggerAdvancedStandardTVMode(out VFTriggerAdvancedStandardTVSetup stvSetup); </code></example>
        public bool GetTriggerAdvancedStandardTVMode(out VFTriggerAdvancedStandardTVSetup stvSetup)
        {
            // Receives the channel digit parsed from the source reply.
            int iVal;

            // The TV standard is read first, and Mode is set in both branches below before any
            // early return.
            string data = QueryString(":TRIGger:ADVanced:TV:MODE?");

            // The reply is compared with the enum member name. A reply beginning with L525 selects
            // L525; any other reply, including an empty one, selects L626.
            if (data.StartsWith(DsoTriggerSTVModedE.L525.ToString()))
            {
                stvSetup.Mode = DsoTriggerSTVModedE.L525;
            }
            else
            {
                stvSetup.Mode = DsoTriggerSTVModedE.L626;
            }

            // Defaults for every other field of the out struct. They must be assigned before the
            // first "return false", and they remain if a later query fails.
            stvSetup.Source = DsoTriggerSourceE.CHANnel1;
            stvSetup.Polarity = DsoTriggerSlopeE.POSitive;
            stvSetup.Field = DsoTriggerSTVFieldE.one;
            stvSetup.LineNumber = 0;



            // Receives the one-character tail of the source reply.
            string lastSource;
            // An empty field reply returns false with Field, LineNumber, Source and Polarity at
            // their defaults.
            data = QueryString(":TRIGger:ADVanced:TV:STV:FIELd?");
            if (data.Equals(""))
                return false;

            // A leading 1 gives field one. Any other non-empty reply gives field two.
            if (data.StartsWith("1"))
            {
                stvSetup.Field = DsoTriggerSTVFieldE.one;
            }
            else
            {
                stvSetup.Field = DsoTriggerSTVFieldE.two;
            }

            // The line number is read as an integer through QueryInt, without the empty-reply
            // check used for text queries.
            stvSetup.LineNumber = QueryInt("Trigger TV standard line number", ":TRIGger:ADVanced:TV:STV:LINE?");



            // The source is read after the line number, so an empty reply here still leaves Field
            // and LineNumber filled from the instrument.
            data = QueryString(":TRIGger:ADVanced:TV:STV:SOURce?");
            if (data.Equals(""))
                return false;

            // The last character are parsed as the channel number. Values other than 1 to 3
            // map to Channel4.
            lastSource = data.Substring(data.Length - 1);
            iVal = Int32.Parse(lastSource);

            if (iVal == 1)
                stvSetup.Source = DsoTriggerSourceE.CHANnel1;
            else if (iVal == 2)
                stvSetup.Source = DsoTriggerSourceE.CHANnel2;
            else if (iVal == 3)
                stvSetup.Source = DsoTriggerSourceE.CHANnel3;
            else
                stvSetup.Source = DsoTriggerSourceE.CHANnel4;


            // The sync polarity is the last setting read. Only its leading P is tested.
            data = QueryString(":TRIGger:ADVanced:TV:STV:SPOLarity?");

            if (data.Equals(""))
                return false;

            if (data.StartsWith("P"))
                stvSetup.Polarity = DsoTriggerSlopeE.POSitive;
            else
                stvSetup.Polarity = DsoTriggerSlopeE.NEGative;

            // Reached only when the field, source and polarity queries all returned non-empty
            // replies.
            return true;
        }
        /// <summary>
        /// Sets the UDTV trigger mode.
        /// </summary>
        /// <param name="udtvSetup">Trigger setup information </param>
        /// <returns>The method has no return value. </returns>
        /// <example> For example, <code>  mydso.SetTriggerAdvancedUserDefinedTVMode(new VFTriggerAdvancedUserDefinedTVSetup());</code></example>
        public void SetTriggerAdvancedUserDefinedTVMode(VFTriggerAdvancedUserDefinedTVSetup udtvSetup)
        {
            // The advanced mode is set to TV, then the TV mode is set to UDTV, before the event
            // count, minimum pulse width, polarity and source are sent in one command.
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE TV");
            SendCommand(":TRIGger:ADVanced:TV:MODE UDTV");
            // MinPulseWidth is written in the invariant culture, with a decimal point.
            SendCommand(":TRIGger:ADVanced:TV:UDTV:ENUMber " + udtvSetup.NumberOfEvents + ";:TRIGger:ADVanced:TV:UDTV:PGTHan " + udtvSetup.MinPulseWidth.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:TV:UDTV:POLarity " + udtvSetup.Polarity.ToString() + ";:TRIGger:ADVanced:TV:UDTV:SOURce " + udtvSetup.Source.ToString());
        }


        /// <summary>
        /// Gets the UDTV trigger mode.
        /// </summary>
        /// <param name="udtvSetup"> out Trigger setup information</param>
        /// <returns>True:Get Mode Succeed; False:Get failed</returns>
        /// <example> For example, <code>  mydso.GetTriggerAdvancedUserDefinedTVMode(out VFTriggerAdvancedUserDefinedTVSetup ad)</code></example>
        public bool GetTriggerAdvancedUserDefinedTVMode(out VFTriggerAdvancedUserDefinedTVSetup udtvSetup)
        {
            // Defaults for every field of the out struct come first, so the early returns below
            // are allowed. NumberOfEvents is set to 0 and then overwritten by the query on the
            // next line.
            udtvSetup.MinPulseWidth = 0.0;
            udtvSetup.NumberOfEvents = 0;
            udtvSetup.Polarity = DsoTriggerSlopeE.POSitive;
            udtvSetup.Source = DsoTriggerSourceE.CHANnel1;
            // The event count and the minimum pulse width are read through QueryInt and
            // QueryDouble, with no empty-reply check.
            udtvSetup.NumberOfEvents = QueryInt("TV User Trigger Event Number", ":TRIGger:ADVanced:TV:UDTV:ENUMber?");

            udtvSetup.MinPulseWidth = QueryDouble("Trigger TV User Min Pulse Width", ":TRIGger:ADVanced:TV:UDTV:PGTHan?");

            // An empty polarity reply returns false. The numeric fields are already filled, and
            // Source stays CHANnel1.
            string data = QueryString(":TRIGger:ADVanced:TV:UDTV:POLarity?");

            if (data.Equals(""))
                return false;

            if (data.StartsWith("P"))
                udtvSetup.Polarity = DsoTriggerSlopeE.POSitive;
            else
                udtvSetup.Polarity = DsoTriggerSlopeE.NEGative;

            // Source is the last setting read, so returning true means all four fields came from
            // the instrument.
            data = QueryString(":TRIGger:ADVanced:TV:UDTV:SOURce?");
            if (data.Equals(""))
                return false;

            // Receives the channel digit parsed from sTmp.
            int iVal;
            string sTmp;
            // The last character of the source reply give the channel number. Values other
            // than 1 to 3 map to Channel4.
            sTmp = data.Substring(data.Length - 1);
            iVal = Int32.Parse(sTmp);

            // For example, a reply ending in 1 gives CHANnel1.
            if (iVal == 1)
                udtvSetup.Source = DsoTriggerSourceE.CHANnel1;
            else if (iVal == 2)
                udtvSetup.Source = DsoTriggerSourceE.CHANnel2;
            else if (iVal == 3)
                udtvSetup.Source = DsoTriggerSourceE.CHANnel3;
            else
                udtvSetup.Source = DsoTriggerSourceE.CHANnel4;


            return true;

        }
        /// <summary>
        /// Sets the pw violation trigger mode.
        /// </summary>
        /// <param name="pwSetup">Trigger setup information</param>
        /// <returns>The method has no return value. </returns>
        /// <example> For example, <code> mydso.SetTriggerAdvancedViolationPWidthMode(new VFTriggerAdvancedViolationPWidthSetup()); </code></example>
        public void SetTriggerAdvancedViolationPWidthMode(VFTriggerAdvancedViolationPWidthSetup pwSetup)
        {
            // The advanced mode is set to VIOLation and the violation mode to PWIDth before the
            // direction, polarity, source and width are sent in one command. Direction, Polarity
            // and Source are written as their enum member names.
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE VIOLation");
            SendCommand(":TRIGger:ADVanced:VIOLation:MODE PWIDth");
            // Width is written in the invariant culture. A small value such as 1.5e-9 is sent in
            // exponent form, "1.5E-09".
            SendCommand(":TRIGger:ADVanced:VIOLation:PWIDth:DIRection " + pwSetup.Direction.ToString() + ";:TRIGger:ADVanced:VIOLation:PWIDth:POLarity " + pwSetup.Polarity.ToString() + ";:TRIGger:ADVanced:VIOLation:PWIDth:SOURce " + pwSetup.Source.ToString() + ";:TRIGger:ADVanced:VIOLation:PWIDth:WIDTh " + pwSetup.Width.ToString(CultureInfo.InvariantCulture));

        }
        /// <summary>
        /// Gets the PW violation trigger mode.
        /// </summary>
        /// <param name="pwSetup">out Trigger setup information</param>
        /// <returns> True:Get Mode Succeed; False:Get failed</returns>
        /// <example> For example, <code> mydso.GetTriggerAdvancedViolationPWidthMode(out VFTriggerAdvancedViolationPWidthSetup ad) </code></example>
        public bool GetTriggerAdvancedViolationPWidthMode(out VFTriggerAdvancedViolationPWidthSetup pwSetup)
        {
            // Defaults for every field of the out struct, required before any "return false".
            // Width is read last, so it stays 1.5e-9 whenever an earlier text query returns empty.
            pwSetup.Width = 1.5e-9;
            pwSetup.Source = DsoTriggerSourceE.CHANnel1;
            pwSetup.Polarity = DsoTriggerSlopeE.POSitive;
            pwSetup.Direction = DsoTriggerPWViolationDirE.LTHan;

            // Direction is read first. An empty reply returns false with all four fields at their
            // defaults.
            string data = QueryString(":TRIGger:ADVanced:VIOLation:PWIDth:DIRection?");
            if (data.Equals(""))
                return false;

            // A leading G gives GTHan. Any other non-empty reply gives LTHan.
            if (data.StartsWith("G"))
                pwSetup.Direction = DsoTriggerPWViolationDirE.GTHan;
            else
                pwSetup.Direction = DsoTriggerPWViolationDirE.LTHan;


            // Only a leading P gives POSitive. Any other non-empty reply gives NEGative.
            data = QueryString(":TRIGger:ADVanced:VIOLation:PWIDth:POLarity?");
            if (data.Equals(""))
                return false;

            if (data.StartsWith("P"))
                pwSetup.Polarity = DsoTriggerSlopeE.POSitive;
            else
                pwSetup.Polarity = DsoTriggerSlopeE.NEGative;

            // An empty source reply returns false with Direction and Polarity already filled and
            // Width still at 1.5e-9.
            data = QueryString(":TRIGger:ADVanced:VIOLation:PWIDth:SOURce?");
            if (data.Equals(""))
                return false;

            // iVal starts at -1 but is always overwritten by the parse below before it is
            // compared.
            int iVal = -1;
            string sTmp = data.Substring(data.Length - 1);
            // The last character are parsed as the channel number. Values other than 1 to 3
            // map to Channel4.
            iVal = Int32.Parse(sTmp);

            // For example, a reply ending in 4 gives CHANnel4, and so does any digit other than 1,
            // 2 or 3.
            if (iVal == 1)
                pwSetup.Source = DsoTriggerSourceE.CHANnel1;
            else if (iVal == 2)
                pwSetup.Source = DsoTriggerSourceE.CHANnel2;
            else if (iVal == 3)
                pwSetup.Source = DsoTriggerSourceE.CHANnel3;
            else
                pwSetup.Source = DsoTriggerSourceE.CHANnel4;

            // Width is read through QueryDouble after the source, with no empty-reply check.
            pwSetup.Width = QueryDouble("Trigger Violation PW width", ":TRIGger:ADVanced:VIOLation:PWIDth:WIDTh?");

            return true;
        }

        /// <summary>
        /// Sets the setup violation.
        /// </summary>
        /// <param name="setupModeSetup">Trigger setup information</param>
        /// <returns>The method has no return value.</returns>
        /// <example> For example, <code> mydso.SetTriggerAdvancedViolationSetupMode(new VFTriggerAdvancedViolationSetupSetup()); </code></example>
        public void SetTriggerAdvancedViolationSetupMode(VFTriggerAdvancedViolationSetupSetup setupModeSetup)
        {
            // The advanced mode is set to VIOLation, the violation mode to SETup, and then the
            // sub-mode is set from the enum member name. This happens before the branch below
            // sends that sub-mode's parameters.
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE VIOLation");
            SendCommand(":TRIGger:ADVanced:VIOLation:MODE SETup");
            // Mode.ToString() gives the token sent, for example SHOLd. The same Mode value then
            // picks which command path the parameters use.
            SendCommand(":TRIGger:ADVanced:VIOLation:SETup:MODE " + setupModeSetup.Mode.ToString());
            // Each branch sends clock source, clock edge, clock level, data source and both data
            // thresholds. Levels and thresholds take the form "CHANnel<n>,<value>", for example
            // "CHANnel2,0.5". The doubles use the invariant culture because a culture with a
            // decimal comma would write 0,5, and that comma would be read as another field
            // separator.
            if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.SETup)
            {
                // The SETup path ends with SetupTime. HoldTime is not sent in this branch.
                SendCommand(":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce " + setupModeSetup.ClockSource.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce:EDGE " + setupModeSetup.ClockEdge.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce:LEVel CHANnel" + setupModeSetup.ChannelClockSourceLevel + "," + setupModeSetup.ClockSourceLevel.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce " + setupModeSetup.DataSource.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce:HTHReshold CHANnel" + setupModeSetup.ChannelHighThreshold + "," + setupModeSetup.HighThreshold.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce:LTHReshold CHANnel" + setupModeSetup.ChannelLowThreshold + "," + setupModeSetup.LowThreshold.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:SETup:TIME " + setupModeSetup.SetupTime.ToString(CultureInfo.InvariantCulture));
            }
            else if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.HOLD)
            {
                // The HOLD path mirrors the SETup branch but ends with HoldTime instead of
                // SetupTime.
                SendCommand(":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce " + setupModeSetup.ClockSource.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce:EDGE " + setupModeSetup.ClockEdge.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce:LEVel CHANnel" + setupModeSetup.ChannelClockSourceLevel + "," + setupModeSetup.ClockSourceLevel.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce " + setupModeSetup.DataSource.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce:HTHReshold CHANnel" + setupModeSetup.ChannelHighThreshold + "," + setupModeSetup.HighThreshold.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce:LTHReshold CHANnel" + setupModeSetup.ChannelLowThreshold + "," + setupModeSetup.LowThreshold.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:HOLD:TIME " + setupModeSetup.HoldTime.ToString(CultureInfo.InvariantCulture));
            }
            else if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.SHOLd)
            {
                // The SHOLd path sends both times, as HoldTIMe and SetupTIMe. If Mode matches none
                // of the three branches, only the sub-mode command above is sent.
                SendCommand(":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce " + setupModeSetup.ClockSource.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce:EDGE " + setupModeSetup.ClockEdge.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce:LEVel CHANnel" + setupModeSetup.ChannelClockSourceLevel + "," + setupModeSetup.ClockSourceLevel.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce " + setupModeSetup.DataSource.ToString() + ";:TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce:HTHReshold CHANnel" + setupModeSetup.ChannelHighThreshold + "," + setupModeSetup.HighThreshold.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce:LTHReshold CHANnel" + setupModeSetup.ChannelLowThreshold + "," + setupModeSetup.LowThreshold.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:SHOLd:HoldTIMe " + setupModeSetup.HoldTime.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:SETup:SHOLd:SetupTIMe " + setupModeSetup.SetupTime.ToString(CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Gets the setup violation mode.
        /// </summary>
        /// <param name="setupModeSetup">out Trigger setup information</param>
        /// <param name="channelHighThreshold">Dso high threshold channel</param>
        /// <param name="channelLowThreshold">Dso low threshold channel</param>
        /// <param name="channelClock">Dso clock channel</param>
        /// <returns>True：Get succeed; False: Get failed</returns>
        /// <example> For example, <code> mydso.GetTriggerAdvancedViolationSetupMode(out VFTriggerAdvancedViolationSetupSetup setupModeSetup, int channelHighThreshold, int channelLowThreshold, int channelClock);</code></example>
        public bool GetTriggerAdvancedViolationSetupMode(out VFTriggerAdvancedViolationSetupSetup setupModeSetup, int channelHighThreshold, int channelLowThreshold, int channelClock)
        {
            // The three channel numbers come from the caller and are used only as the CHANnel<n>
            // argument of the level and threshold queries. For example, channelClock 2 gives
            // ":CSOurce:LEVel? CHANnel2". The other fields get defaults so the out struct is fully
            // assigned before any early return.
            setupModeSetup.ChannelClockSourceLevel = channelClock;
            setupModeSetup.ChannelHighThreshold = channelHighThreshold;
            setupModeSetup.ChannelLowThreshold = channelLowThreshold;
            // A field that a failed query never reaches keeps its default, for example ClockSource
            // CHANnel2 or LowThreshold -0.2.
            setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.RISing;
            setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel2;
            setupModeSetup.ClockSourceLevel = 0.0;
            setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel1;
            setupModeSetup.HighThreshold = 0.0;
            setupModeSetup.HoldTime = 1.5e-9;
            setupModeSetup.LowThreshold = -0.2;
            setupModeSetup.SetupTime = 1.5e-9;


            // Receives each parsed channel digit for the clock and data sources.
            int iVal;

            string data = "";
            // The sub-mode reply selects which of the three command paths below is read.
            data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:MODE?");
            // H is tested before SH, and SETup does not start with SH. So a reply such as HOLD
            // gives HOLD, SHOLd gives SHOLd, and SETup or any other reply, including an empty one,
            // gives SETup.
            if (data.StartsWith("H"))
                setupModeSetup.Mode = DsoTriggerSetupViolationModeE.HOLD;
            else if (data.StartsWith("SH"))
                setupModeSetup.Mode = DsoTriggerSetupViolationModeE.SHOLd;
            else
                setupModeSetup.Mode = DsoTriggerSetupViolationModeE.SETup;

            // The HOLD branch reads the clock source, edge and level, then the data source and
            // both thresholds, then the hold time. SetupTime keeps its default of 1.5e-9.
            if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.HOLD)
            {
                // An empty clock source reply returns false with every field except Mode at its
                // default.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce?");
                if (data.Equals(""))
                    return false;

                // The last character of the reply are parsed as the channel number. Values
                // other than 1 to 3 map to Channel4.
                iVal = Int32.Parse(data.Substring(data.Length - 1));

                // For example, a reply ending in 3 gives CHANnel3. Any digit other than 1, 2 or 3
                // gives CHANnel4.
                if (iVal == 1)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel3;
                else
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel4;


                // Only a leading R gives RISing. Any other non-empty reply gives FALLing.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce:EDGE?");
                if (data.Equals(""))
                    return false;

                // Same edge rule in all three branches: R gives RISing, anything else gives
                // FALLing.
                if (data.StartsWith("R"))
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.RISing;
                else
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.FALLing;


                // The level query carries the caller's clock channel as its argument, so the level
                // read belongs to that channel, which may differ from the ClockSource just read.
                setupModeSetup.ClockSourceLevel = QueryDouble("Trigger violation Setup Clock Source level", ":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce:LEVel? CHANnel" + setupModeSetup.ChannelClockSourceLevel);


                // An empty data source reply returns false with the clock fields already filled
                // from the instrument.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce?");
                if (data.Equals(""))
                    return false;

                iVal = Int32.Parse(data.Substring(data.Length - 1));

                // Same last-digit mapping as the clock source: 1, 2 and 3 select the matching
                // channel, and anything else selects CHANnel4.
                if (iVal == 1)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel3;
                else
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel4;


                // Each threshold query takes the caller's channel for that threshold, for example
                // channelLowThreshold 1 gives "LTHReshold? CHANnel1". These numeric reads have no
                // empty-reply check.
                setupModeSetup.HighThreshold = QueryDouble("Trigger Violation Setup data source high threshold", ":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce:HTHReshold? CHANnel" + setupModeSetup.ChannelHighThreshold);
                setupModeSetup.LowThreshold = QueryDouble("Trigger Violation Setup data source low threshold", ":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce:LTHReshold? CHANnel" + setupModeSetup.ChannelLowThreshold);
                // Only the hold time is read on the HOLD path.
                setupModeSetup.HoldTime = QueryDouble("Trigger Setup Violation Hold Time", ":TRIGger:ADVanced:VIOLation:SETup:HOLD:TIME?");

                // Reached only when the clock source, clock edge and data source replies were all
                // non-empty.
                return true;
            }
            else if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.SETup)
            {
                // The SETup branch reads the same settings as the HOLD branch on the SETup path
                // and ends with SetupTime. HoldTime keeps its default of 1.5e-9.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce?");

                if (data.Equals(""))
                    return false;

                // A reply ending in 1 gives CHANnel1, and a reply ending in 2 gives CHANnel2.
                iVal = Int32.Parse(data.Substring(data.Length - 1));

                if (iVal == 1)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel3;
                else
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel4;



                // An empty edge reply returns false with ClockSource already filled.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce:EDGE?");

                if (data.Equals(""))
                    return false;

                if (data.StartsWith("R"))
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.RISing;
                else
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.FALLing;

                // The clock level argument is the caller's clock channel, not the parsed
                // ClockSource.
                setupModeSetup.ClockSourceLevel = QueryDouble("Trigger violation Setup Clock Source level", ":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce:LEVel? CHANnel" + setupModeSetup.ChannelClockSourceLevel);

                // An empty reply here leaves DataSource, both thresholds and SetupTime at their
                // defaults.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce?");
                if (data.Equals(""))
                    return false;

                iVal = Int32.Parse(data.Substring(data.Length - 1));

                if (iVal == 1)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel3;
                else
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel4;

                // Both thresholds use the caller's channel numbers as query arguments, in the same
                // CHANnel<n> form the Set method writes.
                setupModeSetup.HighThreshold = QueryDouble("Trigger Violation Setup data source high threshold", ":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce:HTHReshold? CHANnel" + setupModeSetup.ChannelHighThreshold);
                setupModeSetup.LowThreshold = QueryDouble("Trigger Violation Setup data source low threshold", ":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce:LTHReshold? CHANnel" + setupModeSetup.ChannelLowThreshold);
                // Only the setup time is read on the SETup path.
                setupModeSetup.SetupTime = QueryDouble("Trigger Setup Violation Setup Time", ":TRIGger:ADVanced:VIOLation:SETup:SETup:TIME?");

                return true;
            }
            else if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.SHOLd)
            {
                // The SHOLd branch reads the clock and data settings on the SHOLd path, then both
                // times, so it is the only branch that fills both HoldTime and SetupTime.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce?");

                if (data.Equals(""))
                    return false;

                iVal = Int32.Parse(data.Substring(data.Length - 1));

                if (iVal == 1)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel3;
                else
                    setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel4;

                // Only a leading R gives RISing. Any other non-empty reply gives FALLing.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce:EDGE?");
                if (data.Equals(""))
                    return false;

                if (data.StartsWith("R"))
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.RISing;
                else
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.FALLing;


                // The level query takes the caller's clock channel as its argument.
                setupModeSetup.ClockSourceLevel = QueryDouble("Trigger violation Setup Clock Source level", ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce:LEVel? CHANnel" + setupModeSetup.ChannelClockSourceLevel);

                // An empty data source reply returns false with the clock fields already read and
                // both times still at 1.5e-9.
                data = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce?");
                if (data.Equals(""))
                    return false;

                iVal = Int32.Parse(data.Substring(data.Length - 1));

                if (iVal == 1)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel1;
                else if (iVal == 2)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel2;
                else if (iVal == 3)
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel3;
                else
                    setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel4;


                // The thresholds use the caller's channel arguments, as in the other two branches.
                setupModeSetup.HighThreshold = QueryDouble("Trigger Violation Setup data source high threshold", ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce:HTHReshold? CHANnel" + setupModeSetup.ChannelHighThreshold);
                setupModeSetup.LowThreshold = QueryDouble("Trigger Violation Setup data source low threshold", ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce:LTHReshold? CHANnel" + setupModeSetup.ChannelLowThreshold);
                // Both times are read as doubles, the hold time first and then the setup time,
                // matching the HoldTIMe and SetupTIMe names used by the Set method.
                setupModeSetup.HoldTime = QueryDouble("Trigger Setup Violation Hold Time", ":TRIGger:ADVanced:VIOLation:SETup:SHOLD:HoldTIMe?");
                setupModeSetup.SetupTime = QueryDouble("Trigger Setup Violation Setup Time", ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:SetupTIMe?");
                // Reached only when the clock source, clock edge and data source replies were all
                // non-empty.
                return true;
            }
            // Returns false when Mode matches none of the three branches above. The fields then
            // keep their defaults.
            return false;
        }

    }
}
