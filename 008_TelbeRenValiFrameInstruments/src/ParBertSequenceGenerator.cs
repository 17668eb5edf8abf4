/*
 * Turns a PatternSequence into ParBERT sequence and segment definition text, written to a
 * TextWriter. GenerateSequenceData walks the step tree through the recursive EmitSequence and
 * writes a nested SEQ/LOOP/BLOCK expression. It returns each distinct PatternBlock it referenced.
 * GenerateSegmentData writes the vector variable definition for one block, using the same
 * port-suffixed names the sequence refers to. GenerateAnalyzerSequenceData writes a fixed layout
 * of a dummy loop, a synced block and an infinite loop around the block chosen by
 * GetAnalyzerBlock. The properties should be set before any generation call, since every method
 * reads them.
 */
using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Instruments;
using System.IO;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
	public class ParBertSequenceGenerator
	{
		#region Constructor

		/// <summary>
		/// Defaults are one channel and one replica, taken from source channel 0, distributed
		/// across terminals, with no reference clock block. BlockLengthGranularity is not set here
		/// and stays 0 until assigned, and EmitAnalyzerSequence divides by it.
		/// </summary>
		public ParBertSequenceGenerator()
		{
			m_SourceChannelNumber = 0;
			m_NumberOfChannels = 1;
			m_NumberOfReplicas = 1;
			m_DistributeChannelsAcrossTerminals = true;
			m_AddRefClockBlock = false;
			m_RefClockBlockLoops = 2000;
			m_MinBlockLength = 512;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Offset added to every channel index in GetRawdataDescription, so channel 0 of the output
		/// reads Channels[SourceChannelNumber].
		/// </summary>
		public int SourceChannelNumber { get { return m_SourceChannelNumber; } set { m_SourceChannelNumber = value; } }
		/// <summary>
		/// Values below 1 throw ArgumentException, because port and terminal counts are derived
		/// from this and from NumberOfReplicas.
		/// </summary>
		public int NumberOfChannels { get { return m_NumberOfChannels; } set { if (value < 1) throw new ArgumentException(); m_NumberOfChannels = value; } }
		public int NumberOfReplicas { get { return m_NumberOfReplicas; } set { if (value < 1) throw new ArgumentException(); m_NumberOfReplicas = value; } }
		public bool DistributeChannelsAcrossTerminals { get { return m_DistributeChannelsAcrossTerminals; } set { m_DistributeChannelsAcrossTerminals = value; } }
		public bool AddRefClockBlock { get { return m_AddRefClockBlock; } set { m_AddRefClockBlock = value; } }
		public int RefClockBlockLoops { get { return m_RefClockBlockLoops; } set { m_RefClockBlockLoops = value; } }
		public int BlockLengthGranularity { get { return m_BlockLengthGranularity; } set { m_BlockLengthGranularity = value; } }
		public int MinBlockLength { get { return m_MinBlockLength; } set { m_MinBlockLength = value; } }

		#endregion

		#region Private variables

		private int m_SourceChannelNumber;
		private int m_NumberOfChannels;
		private int m_NumberOfReplicas;
		private bool m_DistributeChannelsAcrossTerminals;

		private bool m_AddRefClockBlock;
		private int m_RefClockBlockLoops;

		private int m_BlockLengthGranularity;
		private int m_MinBlockLength;

		#endregion

		#region Private properties

		/// <summary>
		/// When distributing, each replica gets its own port and the channels share its terminals;
		/// otherwise each channel gets a port and the replicas fill its terminals. For example, 3
		/// channels and 2 replicas give 2 ports of 3 terminals, or 3 ports of 2 terminals.
		/// </summary>
		private int NumberOfPorts
		{
			get
			{
				if (m_DistributeChannelsAcrossTerminals)
				{
					return m_NumberOfReplicas;
				}
				else
				{
					return m_NumberOfChannels;
				}
			}
		}

		/// <summary>
		/// Becomes the :vectorWidth: of raw segments, so each vector line has this many characters.
		/// </summary>
		private int NumberOfTerminalsPerPort
		{
			get
			{
				if (m_DistributeChannelsAcrossTerminals)
				{
					return m_NumberOfChannels;
				}
				else
				{
					return m_NumberOfReplicas;
				}
			}
		}

		#endregion

		#region Generate sequence script

		/// <summary>
		/// Writes "(3.0,"&lt;start step&gt;",(SEQ...))", with the SCPI command prefix only when the
		/// text is not sent directly. The start step is "RefClk" when a reference clock block
		/// leads; otherwise it is the first pattern step found depth-first, or "" if there is none.
		/// Blocks are returned in order of first use, each once.
		/// </summary>
		public PatternBlock[] GenerateSequenceData(TextWriter output, PatternSequence sequence, bool sendToParBert, bool deEmphasis)
		{
			// This combination is rejected before anything is written to output.
			if (m_DistributeChannelsAcrossTerminals && m_AddRefClockBlock)
				throw new NotImplementedException("This ParBERT configuration is not supported yet");

			var blockList = new List<PatternBlock>();

			if (!sendToParBert)
			{
				output.Write(":SGEN:GLOB:SEQ ");
			}
			
			string beginOfStep;
			if (m_AddRefClockBlock)
			{
				beginOfStep = "RefClk";
			}
			else
			{
				beginOfStep = GetNextStepName(sequence.Sequence);
			}

			output.Write("(3.0,\"" + beginOfStep + "\"");

			output.Write(",(SEQ");
			// Loop level 4 is the nesting budget; counted loops use it up one level at a time.
			EmitSequence(output, sequence, sequence.Sequence, blockList, 4, true, deEmphasis);
			output.Write(")");

			output.Write(")");

			return blockList.ToArray();
		}


		/// <summary>
		/// Uses the same envelope as GenerateSequenceData but with an empty start step name.
		/// loopedLine selects both the channel whose length is used and the suffix of the segment
		/// name.
		/// </summary>
		public PatternBlock[] GenerateAnalyzerSequenceData(TextWriter output, PatternSequence sequence, bool sendToParBert, double dataRate, int loopedLine = 0)
		{
			if (m_DistributeChannelsAcrossTerminals && m_AddRefClockBlock)
				throw new NotImplementedException("This ParBERT configuration is not supported yet");

			var blockList = new List<PatternBlock>();

			if (!sendToParBert)
			{
				output.Write(":SGEN:GLOB:SEQ ");
			}

			output.Write("(3.0,\"\"");

			output.Write(",(SEQ");
			EmitAnalyzerSequence(output, sequence, dataRate, loopedLine);
			output.Write(")");
			
			output.Write(")");

			return blockList.ToArray();
		}

        
    public void GenerateSegmentData(TextWriter output, PatternBlock block, int port, bool sendToParBert)
		{
			if (m_DistributeChannelsAcrossTerminals && m_AddRefClockBlock)
				throw new NotImplementedException("This ParBERT configuration is not supported yet");

			// Exactly one description is required because only Descriptions[0] is read here and in
			// EmitSequence.
			if (block.Descriptions.Count != 1)
				throw new Exception("Invalid block definition for \"" + block.Name + "\"");

			// When sending directly, the whole definition is wrapped in parentheses, closed by the
			// "})" written at the end of each branch.
			if (sendToParBert)
			{
				output.Write("(");
			}

			var blockDescription = block.Descriptions[0];

			//
			// Generate PRBS block
			//
			if (blockDescription is HardwarePrbsDescription)
			{
				HardwarePrbsDescription prbsDescr = (HardwarePrbsDescription)blockDescription;

				output.WriteLine(":vectorVariablesDefinitions:");
				output.WriteLine("{");				
				output.WriteLine("  :paraPatternVar:");
				output.WriteLine("  {");
				output.WriteLine("    :name: " + block.Name);
				output.WriteLine("    :parameters:");
				output.WriteLine("    {");
				output.WriteLine("      { _Type (PRBS) }");
				output.WriteLine("      { _Rotating () }");
				output.WriteLine("      { _PRxSType (PURE) }");
				// The polynomial text is built from the order, e.g. Order 7 gives "2^7-1".
				output.WriteLine("      { _Polynom (\"2^" + prbsDescr.Order + "-1\") }");
				output.WriteLine("      { _Logic (NORMAL) }");				
				output.WriteLine("    }");	// end of :parameters:
				output.WriteLine("  }");	// end of :paraPatternVar:
				output.WriteLine(sendToParBert ? "})" : "}");	// end of :vectorVariablesDefinitions: (and the parenthesis opened for the instrument)
				return;
			}

			//
			// Generate LT pattern block
			//
			if (blockDescription is ILTDescription)
			{
				throw new Exception("Link Training feature not supported for ParBERT");	
			}

			//
			// Generate raw data block
			//
			if (blockDescription is MultiblockContainerDescription)
			{
				var rawDescr = (MultiblockContainerDescription)blockDescription;
				
				// The length comes from the first output channel only and bounds the vector count
				// for every terminal in distributed mode.
				int length = GetRawdataDescription(rawDescr, 0).LengthInBits;
				if (length <= 0)
					throw new Exception("Invalid block in the sequence (\"" + block.Name + "\" contains no data)");

				string name;
				// The port suffix matches the names EmitSequence writes when channels sit on
				// separate ports. RefClk blocks keep the bare name, because the sequence refers to
				// them as "RefClk"+Name without a port.
				if (m_DistributeChannelsAcrossTerminals || block.Name.Contains("RefClk"))
				{
					name = block.Name; 
				}
				else
				{
					name = block.Name + port; 
				}
				
				output.WriteLine(":vectorVariablesDefinitions:");
				output.WriteLine("{");
				output.WriteLine("  :paraPatternVar:");
                output.WriteLine("  {");
                output.WriteLine("    :name: " + name);
				output.WriteLine("    :statePar: {  {A \"01\"}  }");
				output.WriteLine("    :stateSet: A");
				output.WriteLine("    :vectorWidth: " + NumberOfTerminalsPerPort);
				output.WriteLine("    :vectors:");
				output.WriteLine("    {");

					// Each vector line carries one character per terminal, highest terminal first.
					// With 2 terminals, channel 0 "0110" and channel 1 "1100" give the lines "10",
					// "11", "01", "00". Each channel's data must hold at least length characters.
					if (m_DistributeChannelsAcrossTerminals)
				{
					// Split channel data on terminals
					string[] termData = new string[NumberOfTerminalsPerPort];
					for (int termIdx = NumberOfTerminalsPerPort - 1; termIdx >= 0; termIdx--)
						termData[termIdx] = GetRawdataDescription(rawDescr, termIdx).GetBinData();

					for (int i = 0; i < length; i++)
					{
						for (int termIdx = NumberOfTerminalsPerPort - 1; termIdx >= 0; termIdx--)
							output.Write(termData[termIdx][i]);
						output.WriteLine();
					}
				}
				else
				{
					// all replicas on this port are the same
					string chanData = GetRawdataDescription(rawDescr, port).GetBinData();
					// Each bit is repeated across every terminal, so replicas stay identical. With
					// 3 terminals, a bit '1' becomes the line "111". This loop runs over this
					// channel's own data length.
					for (int i = 0; i < chanData.Length; i++)
					{
						for (int termIdx = 0; termIdx < NumberOfTerminalsPerPort - 1; termIdx++)
							output.Write(chanData[i]);
						output.WriteLine(chanData[i]);
						
					}
				}

                output.WriteLine("    }"); // end of :vectors:
                output.WriteLine("    :parameters:");
				output.WriteLine("    {");
				output.WriteLine("      { _Type (MEMORY) }");
				output.WriteLine("    }");	// end of :parameters:
				output.WriteLine("  }");	// end of :paraPatternVar:

				// also close the parenthesis opened at the start when sending to the instrument
				if(sendToParBert)
					output.WriteLine("})");
				else
					output.WriteLine("}"); // end of :vectorVariablesDefinitions:
				return;
			}

			// Any description type other than PRBS, link training or multiblock ends up here.
			throw new Exception("Invalid block in the sequence (\"" + block.Name + "\" doesn't contain PRBS or raw data)");
		}

		public PatternBlock GetAnalyzerBlock(PatternSequence sequence)
		{
			// Null means the analyzer sequence has no single pattern step that can be used.
			PatternSequenceStep analyzerStep = GetAnalyzerStep(sequence);
			if (analyzerStep == null)
				return null;
            
			return sequence.Blocks[analyzerStep.BlockIndex];
		}

		#endregion

		//
		//	Private methods
		//

		#region Sequence emitting

		private void EmitSequence(TextWriter output, PatternSequence patternSequence, SequenceStep[] sequence, List<PatternBlock> blockList,
								  int loopLevel, bool top, bool deEmphasis) 
		{
			bool first = true;
			int port;

			// De-emphasis doubles each port reference, so the reference clock block writes two
			// PAUSE0 entries per port.
			int deEmphasisRepeat = 1;
			if (deEmphasis)
				deEmphasisRepeat = 2;

			if (m_AddRefClockBlock)
            {
				// The reference clock prefix is written only once, at the outermost level, and not
				// inside nested loops.
				if (top)
				{
					PatternBlock firstBlock = patternSequence.Blocks[0];
													
					// make sure block length is at least 128
					int len = m_MinBlockLength;
					// Doubles until at least 128, e.g. 100 becomes 200 and 40 becomes 160, while
					// 512 stays 512.
					while (len < 128)
						len *= 2;

					// With 2000 loops, len 512 and one port without de-emphasis, this produces
					// ,(LOOP4,0,2000,"00",(BLOCK,0,512,0,"00",(),"RefClkStart",0,0,PAUSE0,0,0)).
					string clockStep = ",(LOOP4,0," + m_RefClockBlockLoops + ",\"00\",(BLOCK,0," + len + ",0,\"00\",(),";

					clockStep += "\"RefClkStart\",0,0,";
					for (port = 0; port < NumberOfPorts* deEmphasisRepeat; port++)
						clockStep += "PAUSE0,0,0,";
					// remove last comma
					clockStep = clockStep.Substring(0, clockStep.Length - 1);
					clockStep += ")";
					clockStep += ")";
					output.Write(clockStep);
					// Clearing first makes the following step write its name label, since the
					// prefix already took the first element slot.
					first = false;
				}
			}

			for (int i = 0; i < sequence.Length; i++)
			{
				// Elements are separated by the name of the element that follows. The very first
				// element at top level takes its name from the start step written by
				// GenerateSequenceData instead.
				if (!first)
					output.Write(",\"" + GetNextStepName(sequence, i) + "\"");

				SequenceStep step = sequence[i];

				//
				// Emit normal pattern step
				//
				if (step is PatternSequenceStep)
				{
					PatternSequenceStep stepDescr = (PatternSequenceStep)step;

					if (stepDescr.BranchCondition != null)
						throw new Exception("Sequence branching is not implemented for ParBERT");
					if (stepDescr.Sync)
						throw new Exception("Explicit sequence synchronization is not supported with ParBERT");

					// A wrapping loop is needed for any step other than a plain single pass, i.e.
					// not Counted with count 1. It always uses loop level 1.
					bool addLoop = (stepDescr.LoopType != SequenceStepLoopE.Counted || stepDescr.LoopCount != 1);
					if (addLoop)
					{
						// The wrapping loop always uses level 1 but still requires some nesting
						// budget to be left.
						if (loopLevel < 1)
							throw new Exception("Loop nesting level too deep for ParBERT");

						output.Write(GetLoopCommand(stepDescr, 1));
					}

					// Only the first description determines the block length, matching what
					// GenerateSegmentData accepts.
					PatternBlock patternBlock = patternSequence.Blocks[stepDescr.BlockIndex];
					var blockDescription = patternBlock.Descriptions[0];

					int blockLength;
					if (blockDescription is HardwarePrbsDescription)
					{
						blockLength = ((HardwarePrbsDescription)blockDescription).Length;
					}
					else if (blockDescription is ILTDescription)
					{
						throw new Exception("Link Training feature not supported for ParBERT");	
					}
					else if (blockDescription is MultiblockContainerDescription)
					{
						blockLength = GetRawdataDescription((MultiblockContainerDescription)blockDescription, 0).LengthInBits;
					}
					else
					{
						throw new Exception("Invalid block in the sequence (\"" + patternBlock.Name + "\" doesn't contain PRBS or raw data)");
					}
					string trigger = stepDescr.TriggerOut ? "1" : "0";
					// The trigger flag is 1 when the step drives the trigger output, followed by
					// the block length in bits.
					output.Write(",(BLOCK," + trigger + "," + blockLength + ",0,\"00\",()");

					// add refclkblock
					if (m_AddRefClockBlock)
						output.Write(",\"RefClk" + patternBlock.Name + "\",0,0");

					// Each port references the segment name. For example, block "A" on 2
					// non-distributed ports with de-emphasis gives
					// ,"A0",0,0,"A0",0,0,"A1",0,0,"A1",0,0.
					for (port = 0; port < NumberOfPorts; port++)
					{
						string portName;
						if (m_DistributeChannelsAcrossTerminals)
						{
							portName = ",\"" + patternBlock.Name + "\",0,0";
							if (deEmphasis)
								portName += ",\"" + patternBlock.Name + "\",0,0";
						}
						else
						{
							portName = ",\"" + patternBlock.Name + port + "\",0,0";
							if (deEmphasis)
								portName += ",\"" + patternBlock.Name + port + "\",0,0";
						}
						output.Write(portName);
					}

					output.Write(")");		// end of BLOCK

					// List.Contains keeps the returned array free of repeats when a block is used
					// by several steps.
					if (!blockList.Contains(patternBlock))
						blockList.Add(patternBlock);

					if (addLoop)
						output.Write(")");
				}
				//
				// Emit loop step
				//
				else if (step is LoopSequenceStep)
				{
					LoopSequenceStep stepDescr = (LoopSequenceStep)step;
					if (loopLevel < 1)
						throw new Exception("Loop nesting level too deep");
					
					output.Write(GetLoopCommand(stepDescr, loopLevel));

					// The SEQ wrapper is needed only when the loop body has more than one step.
					if (stepDescr.SubSequence.Length > 1)
						output.Write(",(SEQ");

					// Infinite loops always emit LOOP5 and so do not use up a level; counted loops
					// pass one level less to their body. For example, a counted loop at level 4
					// emits LOOP4 and its body gets level 3.
					int level = ((stepDescr.LoopType == SequenceStepLoopE.Infinite)? loopLevel : (loopLevel - 1));
					EmitSequence(output, patternSequence, stepDescr.SubSequence, blockList, level, false, deEmphasis);

					if (stepDescr.SubSequence.Length > 1)
						output.Write(")");

					output.Write(")");
				}
				else
				{
					throw new Exception("Internal error: invalid sequence element");
				}
				first = false;
			}
		}

		void EmitAnalyzerSequence(TextWriter output, PatternSequence patternSequence, double dataRate, int loopedLine = 0)
		{
			PatternBlock block = GetAnalyzerBlock(patternSequence);

			// Finds the smallest multiple of the granularity that is at least 1024; granularity 48
			// gives 1056. The modulo needs a nonzero granularity.
			int period = m_BlockLengthGranularity;
			while (((period % m_BlockLengthGranularity) != 0) || (period < 1024))
				period++;


			//
			//	Search length of analyzer block
			//
			int blockLen = 0;
			if (block.Descriptions[0] is MultiblockContainerDescription)
			{
				MultiblockContainerDescription multi = (MultiblockContainerDescription)block.Descriptions[0];
				// The channel is indexed by loopedLine directly, without the SourceChannelNumber
				// offset used elsewhere.
				MultiblockChannelsDescription channel = multi.Channels[loopedLine];
				blockLen = ((RawdataDescription)channel.Descriptions[0]).LengthInBits;
			}
			else
			{
				throw new Exception("Invalid block in the analyzer sequence (\"" + block.Name + "\" doesn't contain raw data)");
			}

			//
			//	Calculate number of loops
			//
			int loops = (int)Math.Round(2.0 * dataRate / period);
			
			//
			//	Emit dummy loop.
			//
			// First step: Need to fit into loop level 3
			if (loops > 200000)
			{
				// Splits the count into LOOP3 times LOOP2 with an inner count of 200000, and drops
				// the remainder. 1953125 becomes 9 × 200000.
				int instrLoops = loops / 200000;
				loops = 200000;

				output.Write(",(LOOP3,0," + instrLoops + ",\"00\",");
				output.Write("(LOOP2,0," + loops + "," + "\"00\",");
				output.Write("(BLOCK,0," + period + "," + "0,\"00\",()" + ",");
				output.Write("PAUSE,0,0" + ")" + ")");
				output.Write(")");
				output.Write(",\"\",");
			}
			else
			{
				output.Write(",(LOOP2,0," + loops + ",\"00\",");
				output.Write("(BLOCK,0," + period + "," + "0,\"00\",()" + ",");
				output.Write("PAUSE,0,0" + ")" + "),\"\",");
			}

			//
			//	Emit seq. data block.
			//
			output.Write("(BLOCK,0," + blockLen + "," + "0,\"00\",SYNC,");
			output.Write("\"" + block.Name + loopedLine + "\",0,0" + ")");

			//
			//	Emit infinite loop.
			//
			output.Write(",\"\",");
			output.Write("(LOOP5,1,INF,\"00\",");
			output.Write("(BLOCK,0," + blockLen + "," + "0,\"00\",()" + ",");
			output.Write("\"" + block.Name + loopedLine + "\",0,0" + ")" + ")");
		}

		#endregion

		//
		//	Util methods
		//

		#region GetNextStepName

		/// <summary>
		/// Search the next sequence step name, or empty if there is no next sequence step.
		/// </summary>
		private string GetNextStepName(SequenceStep[] sequence, int startIndex = 0)
		{
			// Depth-first search: a loop's whole subsequence is searched from its start, and the
			// first pattern step found gives "Step" plus its OriginalStepNumber.
			for (int i = startIndex; i < sequence.Length; i++)
			{
				SequenceStep step = sequence[i];

				if (step is PatternSequenceStep)
				{
					return "Step" + ((PatternSequenceStep)step).OriginalStepNumber;
				}
				
				if (step is LoopSequenceStep)
				{
					string name = GetNextStepName(((LoopSequenceStep)step).SubSequence);
					if (name != "")
						return name;
				}

			}

			return "";
		}

		#endregion

		#region GetLoopCommand

		/// <summary>
		/// The returned text leaves the loop parenthesis open; callers write the body and then
		/// close it. Infinite loops ignore loopLevel, and loop types other than Infinite and
		/// Counted throw.
		/// </summary>
		private string GetLoopCommand(SequenceStep loop, int loopLevel)
		{
			if (loop.LoopType == SequenceStepLoopE.Infinite)
			{
				return ",(LOOP5,1,INF,\"00\"";
			}
			else if (loop.LoopType == SequenceStepLoopE.Counted)
			{
				return ",(LOOP" + loopLevel + ",0," + loop.LoopCount + ",\"00\"";
			}
			else
			{
				throw new Exception("Loop type not allowed for ParBERT");
			}
		}

		#endregion

		#region GetRawdataDescription

		private RawdataDescription GetRawdataDescription(MultiblockContainerDescription multiblockDescr, int channel)
		{
			// For example, source channel 2 with channel 1 reads Channels[3], so Count must be at
			// least 4.
			if (multiblockDescr.Channels.Count <= m_SourceChannelNumber + channel)
				throw new Exception("No data defined for channel " + (m_SourceChannelNumber + channel));

			if (multiblockDescr.Channels[m_SourceChannelNumber + channel].Descriptions.Count != 1)
				throw new Exception("Invalid data in block");

			return (RawdataDescription)multiblockDescr.Channels[m_SourceChannelNumber + channel].Descriptions[0];
		}

		#endregion

		#region GetAnalyzerStep

		/// <summary>
		/// Return the step that can be used by the analyzer, or null if
		/// the sequence contains no direct mappings, eg. loops.
		/// </summary>
		private PatternSequenceStep GetAnalyzerStep(PatternSequence sequence)
		{
			// Only a single-element analyzer sequence qualifies. For a loop, a single body step is
			// returned if it is a pattern step; otherwise the last body step is returned if it is
			// one.
			SequenceStep[] analyzerSequence = sequence.GetAnalyzerSequence();
			if (analyzerSequence.Length != 1)
				return null;

			if (analyzerSequence[0] is PatternSequenceStep)
				return (PatternSequenceStep)analyzerSequence[0];

			if (analyzerSequence[0] is LoopSequenceStep)
			{
				LoopSequenceStep loop = (LoopSequenceStep)analyzerSequence[0];
				if (loop.SubSequence.Length == 1)
				{
					if (loop.SubSequence[0] is PatternSequenceStep)
						return (PatternSequenceStep)loop.SubSequence[0];
				}
				else
				{
					if (loop.SubSequence[loop.SubSequence.Length - 1] is PatternSequenceStep)
						return (PatternSequenceStep)loop.SubSequence[loop.SubSequence.Length - 1];
				}
			}

			return null;
		}

		#endregion
	}
}
