#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using System.Text.RegularExpressions;
using TelbeRen.ValiFrame.Base;
#endregion





namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// M8000 sequence generator
	/// </summary>
	/// <remarks>
	/// This class generates M8000 sequence files from a given <see cref="PatternSequence"/>.
	/// </remarks>
	public class M8000SequenceGenerator
	{
		#region Public Fields

		/// <summary>
		/// Filename format string used in the output XML data.
		/// </summary>
		/// <remarks>
		/// Can contain the following wildcard patterns:
		/// <list type="bullet">
		/// <listheader>Filename format wildcard:</listheader>
		/// <item><c>$N</c>:  expands to the name of the block</item>
		/// <item><c>$C</c>:  expands to the channel number</item>
		/// <item><c>$I</c>:  expands to the block number</item>
		/// <item><c>$E</c>:  expands to the encoding</item>
		/// <item><c>$$</c>:  expands to a single '$' character, can be used to escape the characters above</item>
		/// </list>
		/// </remarks>
		public string FilenameFormatString {
			get { return m_FilenameFormatString; }
			set { m_FilenameFormatString = value; }
		}

		/// <summary>
		/// Base number of the source channel
		/// </summary>
		/// <remarks>
		/// If the source data is defined in PatternChannelDescription elements <em>m_SourceChannelNumber</em>
		/// of the source channel is taken as the data for <em>ChannelIdentifiers[0]</em>, <em>m_SourceChannelNumber+1</em>
		/// for <tt>ChannelIdentifiers[1]</tt>, <em>m_SourceChannelNumber+2</em> for <tt>ChannelIdentifiers[2]</tt>, etc.
		/// </remarks>
		public int SourceChannelNumber {
			get { return m_SourceChannelNumber; }
			set { m_SourceChannelNumber = value; }
		}

		/// <summary>
		/// Channel identifiers (e.g.: "M1.DataOut1")
		/// </summary>
		public IList<string> ChannelIdentifiers {
			get { return m_ChannelIdentifiers; }
			set { m_ChannelIdentifiers = value; }
		}

		/// <summary>
		/// Block length granularity of the generated data
		/// </summary>
		/// <remarks>
		/// This number specifies the block length granularity of the output data for rawdata blocks.
		/// Possible values includes 64, 66, 80, 130 and 132.
		/// </remarks>
		public int BlockLengthGranularity {
			get { return m_BlockLengthGranularity; }
			set { m_BlockLengthGranularity = value; }
		}

		/// <summary>
		/// Coding configuration
		/// </summary>
		/// <remarks>
		/// Can be one of the <see cref="JBertSymbolFramePresetE"/> settings.
		/// </remarks>
		public JBertSymbolFramePresetE CodingConfiguration {
			get { return m_CodingConfiguration; }
			set { m_CodingConfiguration = value; }
		}

		#endregion
		#region Private Fields
		/// <summary> Filename format string used in the output XML data </summary>
		private string m_FilenameFormatString;

		/// <summary> Base number of the source channel </summary>
		private int m_SourceChannelNumber;

		/// <summary>
		/// Channel identifiers (e.g.: "M1.DataOut1")
		/// </summary>
		private IList<string> m_ChannelIdentifiers;

		/// <summary> Block length granularity of the generated data </summary>
		private int m_BlockLengthGranularity;

		/// <summary> Coding configuration to be applied </summary>
		private JBertSymbolFramePresetE m_CodingConfiguration;
		#endregion
		#region Constructors
		/// <summary>
		/// Instantiates a M8000SequenceGenerator object.
		/// </summary>
		public M8000SequenceGenerator()
		{
			m_FilenameFormatString      = "current:N5990/$N_$C_$E";
			m_SourceChannelNumber       = 0;
			m_ChannelIdentifiers        = new List<string>(new String[] {"M1.DataOut1"});
			m_BlockLengthGranularity    = 64;
			m_CodingConfiguration       = JBertSymbolFramePresetE.None;
		}
		#endregion


		#region Public methods

		/// <summary>
		/// Generates an M8000 compatible sequence definition XML file.
		/// </summary>
		/// <param name="output">
		/// Text stream to which the XML output will be written.
		/// </param>
		/// <param name="sequence">
		/// Sequence to convert.
		/// </param>
		/// <param name="sequenceType">
		/// Type of the sequence (generator or analyzer).
		/// </param>
		/// <param name="linkTrainingConfig">
		/// Link training configuration (optional)
		/// </param>
		/// <param name="sequenceControl">
		/// Sequence control configuration (optional)
		/// </param>
		public PatternBlock[] GenerateSequenceData(
				TextWriter output, PatternSequence sequence, M8000SequenceTypeE sequenceType,
				ILinkTrainingConfiguration linkTrainingConfig = null, M8000SequenceControl sequenceControl = null)
		{
			List<PatternBlock> sequenceUsedBlocks   = new List<PatternBlock>();

			XmlDocument xmlDocument                 = new XmlDocument();
			XmlNode xmlNode;


			// Create header
			XmlElement xmlRootNode      = xmlDocument.CreateElement ("sequenceDefinition");
			xmlRootNode.SetAttribute    ("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			xmlRootNode.SetAttribute    ("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
			xmlRootNode.SetAttribute    ("xmlns", "http://www.agilent.com/schemas/M8000/DataSequence");
			xmlDocument.AppendChild     (xmlRootNode);

			// The XML declaration names the writer's own encoding so the declared charset matches
			// the bytes that reach the output stream; it is inserted before the root because
			// AppendChild would place it after.
			xmlDocument.InsertBefore    (xmlDocument.CreateXmlDeclaration ("1.0", output.Encoding.BodyName, null), xmlRootNode);

			xmlNode                     = xmlDocument.CreateElement("version", xmlDocument.DocumentElement.NamespaceURI);
			xmlNode.InnerText           = "1.0.0";
			xmlRootNode.AppendChild(xmlNode);

			xmlNode                     = xmlDocument.CreateElement("description", xmlDocument.DocumentElement.NamespaceURI);
			xmlNode.InnerText           = "Automatically Generated M8000 " + sequenceType + " Sequence";
			xmlRootNode.AppendChild(xmlNode);


			// Add LinkTrainingConfigurations
			if (linkTrainingConfig != null) {
				xmlNode = xmlDocument.CreateElement ("linkTrainingConfigurations", xmlDocument.DocumentElement.NamespaceURI);
				linkTrainingConfig.ToXml (xmlDocument, xmlNode);
				xmlRootNode.AppendChild (xmlNode);
			}


			// The coding configuration is added before symbolWidth, controls and sequence exist.
			// AddCodingConfiguration therefore appends it at the end here, which keeps it ahead of
			// the elements added later.
			AddCodingConfiguration (xmlDocument, xmlRootNode);


			// Add symbolWidth
			xmlNode = xmlDocument.CreateElement("symbolWidth", xmlDocument.DocumentElement.NamespaceURI);
			// Maps the block length granularity to the symbolWidth value. 64 gives "1" (parallel
			// 64-bit, not emitted), 80 gives "10", and 66, 130 and 132 are passed through. Any
			// other granularity throws before any output is written.
			switch (m_BlockLengthGranularity) {
			case 64:
				xmlNode.InnerText = "1";
				break;
			case 66:
				xmlNode.InnerText = "66";
				break;
			case 80:
				xmlNode.InnerText = "10";
				break;
			case 130:
				xmlNode.InnerText = "130";
				break;
			case 132:
				xmlNode.InnerText = "132";
				break;
			default:
				throw new ArgumentException("Invalid granularity for M8000: " + m_BlockLengthGranularity.ToString() + " bit");
			}

			// Parallel-64 doesn't need symbol width
			if (xmlNode.InnerText != "1") {
				xmlRootNode.AppendChild (xmlNode);
			}



			// Add controls
			if (sequenceControl != null) {
				xmlNode = xmlDocument.CreateElement ("controls", xmlDocument.DocumentElement.NamespaceURI);
				sequenceControl.ToXml (xmlDocument, xmlNode);
				xmlRootNode.AppendChild (xmlNode);
			}



			// Create sequence element
			XmlNode xmlSequenceNode     = xmlDocument.CreateElement("sequence", xmlDocument.DocumentElement.NamespaceURI);
			xmlRootNode.AppendChild(xmlSequenceNode);

			bool syncFlag               = false;
			// Generator sequences start without a sync flag. Analyzer sequences use the analyzer
			// form of the sequence and pass sync = true, so the first emitted block gets sync (and
			// startWordAlign when encoded). The starting loop budget of 4 limits nesting to four
			// counted levels.
			if (sequenceType == M8000SequenceTypeE.Generator) {
				EmitSequence(xmlDocument, xmlSequenceNode, sequence, sequence.Sequence, sequenceUsedBlocks, 4, sequenceType, syncFlag);
			} else {
				SequenceStep[] tempSequence = sequence.GetAnalyzerSequence();
				EmitSequence(xmlDocument, xmlSequenceNode, sequence, tempSequence, sequenceUsedBlocks, 4, sequenceType, true);
			}

			// The writer is closed in the finally block. Closing an XmlTextWriter also closes the
			// underlying TextWriter, so the caller's output stream cannot be written to after this
			// method returns.
			XmlTextWriter writer        = new XmlTextWriter(output);
			try {
				writer.Formatting       = Formatting.Indented;
				writer.Indentation      = 2;
				xmlDocument.WriteTo     (writer); 
				writer.Flush            ();
			} finally {
				if (writer != null) writer.Close();
			}

			// Only rawdata (multiblock) blocks are collected, each once, in first-use order. The
			// caller must generate a data file for each of them under the name given by
			// GenerateBlockFilename.
			return sequenceUsedBlocks.ToArray();
		}







		/// <summary>
		/// Replaces the codingConfigurations element in an existing sequence XML with one built
		/// from the current CodingConfiguration. With None, the old element is only removed. The
		/// root must be a sequenceDefinition in the DataSequence namespace; otherwise xmlRootNode
		/// is null and the next call throws.
		/// </summary>
		public string UpdateSequenceCodingConfiguration (string sequence)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml (sequence);


			XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
			xmlNamespaceManager.AddNamespace ("m8ds", "http://www.agilent.com/schemas/M8000/DataSequence");

			XmlNode xmlRootNode = xmlDocument.SelectSingleNode ("/m8ds:sequenceDefinition", xmlNamespaceManager);


			XmlNode existingConfigNode  = xmlRootNode.SelectSingleNode("./m8ds:codingConfigurations", xmlNamespaceManager);
			if (existingConfigNode != null) {
				existingConfigNode.ParentNode.RemoveChild (existingConfigNode);
			}


			// Here the symbolWidth, controls and sequence elements usually already exist, so the
			// new element is inserted before the first of them rather than appended.
			AddCodingConfiguration (xmlDocument, xmlRootNode);



			StringWriter output     = new StringWriter();
			using (XmlTextWriter writer = new XmlTextWriter(output)) {
				writer.Formatting   = Formatting.Indented;
				writer.Indentation  = 2;
				xmlDocument.WriteTo       (writer);
				writer.Flush        ();
			}

			return output.ToString();
		}







		/// <summary>
		/// Generates data for a block.
		/// </summary>
		/// <param name="output">
		/// Text stream to which the block data is written.
		/// </param>
		/// <param name="block">
		/// Block to convert.
		/// </param>
		/// <param name="channel">
		/// Physical channel to convert.
		/// </param>
		/// <param name="format">
		/// Defines the output data format (optional; default: <variable>PatternFormatE.HEXadecimal</variable>). 
		/// </param>
		/// <param name="encoding">
		/// Defines the data encoding used (optional; default: <variable>PatternEncodingE.NORMal</variable>).
		/// </param>
		/// <returns>
		/// The size of the converted block (bits for unencoded data, symbols or blocks for encoded data).
		/// </returns>
		public long GenerateBlockData(TextWriter output, PatternBlock block, int channel, PatternFormatE format = PatternFormatE.HEXadecimal, PatternEncodingE encoding = PatternEncodingE.NORMal)
		{
			// The whole block is first rendered as binary into memory and then converted to text,
			// so memory use grows with the block size.
			BinaryWriter blockWriter = new BinaryWriter (new MemoryStream ());
			long blockLength         = GenerateBlockData (blockWriter, block, encoding, channel);
			StringBuilder convertedData = new StringBuilder ();

			// Binary data in blockWriter, needs to be converted to hex
			blockWriter.BaseStream.Position = 0;
			// A do/while reads at least once. For an empty stream, ReadByte returns -1, which
			// formats as "FFFFFFFF" instead of producing no output.
			do
			{
				convertedData.Append (blockWriter.BaseStream.ReadByte ().ToString ("X2"));
			} while (blockWriter.BaseStream.Position < blockWriter.BaseStream.Length);



			// For binary format the hex data is converted into
			// an ASCII representation of the single bits
			if (format == PatternFormatE.BINary) {
				StringBuilder convertedASCIIData    = new StringBuilder ();
				// Each hex digit becomes four '0'/'1' characters. For example, "A5" becomes
				// "10100101", so BIN output is four times as long as HEX output.
				HexToBin (convertedData.ToString (), convertedData.Length, convertedASCIIData);
				output.Write (convertedASCIIData);
			}
			else {
				output.Write (convertedData);
			}

			return blockLength;
		}







		/// <summary>
		/// Generates the block data from a block description.
		/// </summary>
		/// <param name="output">
		/// BinaryWriter to which the block data is written.
		/// </param>
		/// <param name="block">
		/// PatternBlock to convert
		/// </param>
		/// <param name="encoding">
		/// target coding of the data
		/// </param>
		/// <param name="channel">
		/// Physical channel to convert.
		/// </param>
		/// <returns>
		/// Size of the created pattern data (bits for unencoded data, symbols or blocks for encoded data).
		/// </returns>
		public long GenerateBlockData (BinaryWriter output, PatternBlock block, PatternEncodingE encoding, int channel)
		{
			// output_size counts bits for ENC_NONE, 10-bit symbols for 8b10b, and 130b or 132b
			// blocks for the 130b encodings. outBlockLength is accumulated but not returned.
			long output_size = 0;
			long outBlockLength = 0;

			// Check block parameters

			if (block.Descriptions.Count != 1) {
				throw new Exception ("Invalid block definition for \"" + block.Name + "\"");
			}

			PatternBlockDescription patternDescription = block.Descriptions [0];
			if (patternDescription is HardwarePrbsDescription || patternDescription is ILTDescription) {
				// Hardware PRBS and ILT --> no data needed
			}
			else if (patternDescription is MultiblockContainerDescription) {
				MultiblockContainerDescription multiblockDescription = (MultiblockContainerDescription)patternDescription;
				// Validation uses the length at SourceChannelNumber + 0, but the data is read from
				// Channels[channel] below. The granularity and length checks therefore apply to
				// the base channel only.
				int blockLength = GetRawdataLength (multiblockDescription, 0);

				if (blockLength <= 0) {
					throw new Exception ("Invalid block in the sequence (\"" + block.Name + "\" contains no data)");
				}

				// Need more impacket description check: the channel count
				// for this multiblock at least need to greater or equal
				// to the channel count in the instrument configuration
				if (multiblockDescription.Channels.Count < ChannelIdentifiers.Count) {
					throw new Exception ("Invalid block in the sequence (\"" + block.Name + "\" has too few channels defined)");
				}

				// Check if block length fulfils required granularity
				if (blockLength % m_BlockLengthGranularity != 0) {
					throw new Exception ("Invalid block in the sequence (\"" + block.Name + "\" doesn't have the required granularity)");
				}

				// Prepare to output the pattern
				M8000Params currentParams = new M8000Params ();

				// Macros change currentParams, and those settings apply to every rawdata element
				// that follows within this block. The parameters start from defaults again for
				// each call.
				foreach (PatternBlockDescription desc in multiblockDescription.Channels[channel].Descriptions) {
					if (desc is MacroDescription) {
						// Check if it is macro description
						UpdateM8000Params (ref currentParams, desc as MacroDescription);
						continue;
					}
					else if (desc is RawdataDescription) {
						// If it is raw data description we can write the content
						// to current fstream
						RawdataDescription rawDesc = (desc as RawdataDescription);
						long rawDescBlockLength    = rawDesc.LengthInBits / m_BlockLengthGranularity;
						outBlockLength += rawDescBlockLength;

						// Prepare unencoded pattern
						if (encoding == PatternEncodingE.NORMal) {
							int rawDescLengthInBits = rawDesc.LengthInBits;

							// Check length for divided by 8
							if (rawDescLengthInBits % 8 != 0) {
								throw new Exception ("Data not given in 8 bit granularity");
							}

							output_size += rawDescLengthInBits;

							String rawDescHexData   = rawDesc.GetBinData ();
							// The two management bits are Mask and Squelch, in that order. Each
							// data bit is followed by this pair, so every data bit takes 3 output
							// bits.
							String rawDescMgtSign   = ((currentParams.Mask == true ? "1" : "0") +
								(currentParams.Squelch == true ? "1" : "0"));
							byte[] writeBytes       = new byte[3] { 0x00, 0x00, 0x00 };

							// Each 8 data bits become 24 bits, which are written as 3 bytes. For
							// example, 16 data bits with Mask=1 and Squelch=0 produce 6 bytes,
							// with each bit written as "b10". GetBinData must return at least
							// LengthInBits characters of '0'/'1'.
							for (int i = 0; i < rawDescLengthInBits; i += 8) {
								StringBuilder bitsToCombine = new StringBuilder (24);
								for (int j = 0; j < 8; ++j) {
									bitsToCombine.Append (rawDescHexData.Substring (i + j, 1));
									bitsToCombine.Append (rawDescMgtSign);
								}

								for (int j = 0; j < 3; ++j) {
									writeBytes [j] = Convert.ToByte (bitsToCombine.ToString ().Substring (j * 8, 8), 2);
								}

								output.Write (writeBytes);
							}
						} 
						else if (encoding == PatternEncodingE.ENC_8B10B) {
							int rawDescLengthInBits = rawDesc.LengthInBits;

							// Check length for divided by 10
							if (rawDescLengthInBits % 10 != 0) {
								throw new Exception ("Data not given in 10b granularity (note that M8000 parameters can only be changed at 130b boundaries as well)");
							}

							String rawDescBinData   = rawDesc.GetBinData ();

							output_size += rawDescLengthInBits / 10;

							// Byte 1 carries the control flags: 0x80 K-code, 0x20 Mask, 0x10
							// Squelch, 0x08 scrambler on (the inverse of BypassScrambler), 0x04
							// Pause, 0x02 Reset, 0x01 StartOfFrame. The flags are set once here
							// and reused for every symbol in this rawdata element.
							byte[] writeBytes       = new byte[2]{ 0x00, 0x00 };
							if (currentParams.Mask)        writeBytes[1] |= 0x20;
							if (currentParams.Squelch)     writeBytes[1] |= 0x10;
							if (!currentParams.BypassScrambler)   writeBytes[1] |= 0x08;
							if (currentParams.PauseScrambler)     writeBytes[1] |= 0x04;
							if (currentParams.ResetScrambler)     writeBytes[1] |= 0x02;
							// These 130b-only parameters have no bit in the 8b10b word, so any of
							// them being set rejects the whole block.
							if (currentParams.BypassByte0Scrambler || currentParams.DcBalancing || currentParams.ResetDcBalance || currentParams.SendScramblerState || currentParams.ResetParity || currentParams.PauseParity) {
								throw new InvalidOperationException ("Invalid M8000 pattern parameters for 8b10b-encoding");
							}
							if (currentParams.StartOfFrame) writeBytes[1] |= 0x01;

							for (int i = 0; i < rawDescLengthInBits; i += 10) {
								// While Squelch is set, the symbol bits are not decoded, so
								// invalid 10b patterns pass silently and each is written as a zero
								// data byte that is not a K-code.
								if (currentParams.Squelch) {
									writeBytes[0] = 0x00;
									writeBytes[1] &= 0x7f;
								}
								else {
									string symbolBin = rawDescBinData.Substring (i, 10);
									string symbolName;
									int symbolValue;
									int symbolDisparity;

									if (CodingTable8b10b.Get8bSymbol (symbolBin, out symbolName, out symbolValue, out symbolDisparity)) {
										if (symbolName.StartsWith ("K")) {
											// K-codes are written with their fixed 8b byte values
											// (for example K28.5 = 0xBC) instead of the table's
											// symbolValue. KCodeNames must list the twelve codes
											// in exactly this order.
											if (symbolName == CodingTable8b10b.KCodeNames [0])      symbolValue = 0x1c; // K28.0
											else if (symbolName == CodingTable8b10b.KCodeNames [1]) symbolValue = 0x3c; // K28.1
											else if (symbolName == CodingTable8b10b.KCodeNames [2]) symbolValue = 0x5c; // K28.2
											else if (symbolName == CodingTable8b10b.KCodeNames [3]) symbolValue = 0x7c; // K28.3
											else if (symbolName == CodingTable8b10b.KCodeNames [4]) symbolValue = 0x9c; // K28.4
											else if (symbolName == CodingTable8b10b.KCodeNames [5]) symbolValue = 0xbc; // K28.5
											else if (symbolName == CodingTable8b10b.KCodeNames [6]) symbolValue = 0xdc; // K28.6
											else if (symbolName == CodingTable8b10b.KCodeNames [7]) symbolValue = 0xfc; // K28.7
											else if (symbolName == CodingTable8b10b.KCodeNames [8]) symbolValue = 0xf7; // K23.7
											else if (symbolName == CodingTable8b10b.KCodeNames [9]) symbolValue = 0xfb; // K27.7
											else if (symbolName == CodingTable8b10b.KCodeNames [10]) symbolValue = 0xfd; // K29.7
											else if (symbolName == CodingTable8b10b.KCodeNames [11]) symbolValue = 0xfe; // K30.7
											else throw new InvalidOperationException ("Invalid 10b symbol: \"" + symbolBin + "\"");

											// The byte is bit-reversed because the data is written
											// with its first bit in the least significant
											// position. Example: 0xBC becomes 0x3D.
											writeBytes[0] = (byte)VFMath.Revert (((uint)symbolValue), 8);
											writeBytes[1] |= 0x80; // K-code
										}
										else {
											writeBytes[0] = (byte)VFMath.Revert (((uint)symbolValue), 8);
											writeBytes[1] &= 0x7f; // Not a K-code
										}
									}
									else {
										throw new InvalidOperationException ("Invalid 10b symbol: \"" + symbolBin + "\"");
									}
								}

								output.Write (writeBytes);
							}
						}
						else if (encoding == PatternEncodingE.ENC_130B) {
							int rawDescLengthInBits = rawDesc.LengthInBits;

							// Check if divided by 130
							if (rawDescLengthInBits % 130 != 0) {
								throw new Exception ("Data not given in 130b granularity (note that M8000 parameters can only be changed at 130b boundaries as well)");
							}

							String rawDescBinData   = rawDesc.GetBinData ();

							output_size += rawDescLengthInBits / 130;

							// Prepare control word
							byte[] writeBytes       = new byte[18] {
								0xaa, 0xaa, 0xaa, 0xaa,	0xaa, 0xaa, 0xaa, 0xaa,
								0xaa, 0xaa, 0xaa, 0xaa,	0xaa, 0xaa, 0xaa, 0xaa,
								0x00, 0x00
							};
							writeBytes [16] = 0;
							writeBytes [17] = 0;
							if (currentParams.Mask) writeBytes [16] |= 0x20;
							if (currentParams.Squelch) writeBytes [16] |= 0x10;
							if (currentParams.ResetScrambler) writeBytes [16] |= 0x08;
							if (currentParams.PauseScrambler) writeBytes [16] |= 0x04;
							if (currentParams.BypassScrambler) writeBytes [16] |= 0x02;
							if (currentParams.BypassByte0Scrambler) writeBytes [16] |= 0x01;
							if (currentParams.DcBalancing) writeBytes [17] |= 0x80;
							if (currentParams.ResetDcBalance) writeBytes [17] |= 0x40;
							if (currentParams.SendScramblerState) writeBytes [17] |= 0x20;
							if (currentParams.ResetParity) writeBytes [17] |= 0x10;
							if (currentParams.PauseParity) writeBytes [17] |= 0x08;
							if (currentParams.StartOfFrame) writeBytes [17] |= 0x04;
							// Output pattern
							for (int i = 0; i < rawDescLengthInBits; i += 130) {
								String stringToCombine = rawDescBinData.Substring (i, 130);
								for (int j = 0; j < 16; ++j) {
									writeBytes [j] = Convert.ToByte (stringToCombine.Substring (j * 8, 8),2);
								}
								// The mask 0x3f keeps the six flag bits, and the two trailing data
								// bits go into bits 7–6. Example: a tail "10" with Mask set gives
								// 0x80 | 0x20 = 0xA0.
								writeBytes [16] = (byte)(
									(writeBytes [16] & 0x3f) | 
									((byte)(Convert.ToByte (stringToCombine.Substring (128, 2),2) << 6))
								);
								output.Write (writeBytes);
							}

						}
						else if (encoding == PatternEncodingE.ENC_130B_HYBRID) {
							int rawDescLengthInBits = rawDesc.LengthInBits;

							// The hybrid layout places the 4 trailing bits of each 132b block in
							// the high nibble of byte 16. Because of that, the flags are packed
							// into the low nibble and byte 17, not into the 130b positions.
							if (rawDescLengthInBits % 132 != 0) {
								throw new Exception ("Data not given in 132b granularity (note that M8000 parameters can only be changed at 132b boundaries as well)");
							}

							String rawDescBinData   = rawDesc.GetBinData ();

							output_size += rawDescLengthInBits / 132;

							byte[] writeBytes = new byte[18] {
								0x55, 0x55, 0x55, 0x55,	0x55, 0x55, 0x55, 0x55,
								0x55, 0x55, 0x55, 0x55,	0x55, 0x55, 0x55, 0x55,
								0x00, 0x00
							};
							writeBytes [16] = 0;
							writeBytes [17] = 0;
							if (currentParams.Mask) writeBytes [16] |= 0x08;
							if (currentParams.Squelch) writeBytes [16] |= 0x04;
							if (currentParams.ResetScrambler) writeBytes [16] |= 0x02;
							if (currentParams.PauseScrambler) writeBytes [16] |= 0x01;
							if (currentParams.BypassScrambler) writeBytes [17] |= 0x80;
							if (currentParams.BypassByte0Scrambler) writeBytes [17] |= 0x40;
							if (currentParams.DcBalancing) writeBytes [17] |= 0x20;
							if (currentParams.ResetDcBalance) writeBytes [17] |= 0x10;
							if (currentParams.SendScramblerState) writeBytes [17] |= 0x08;
							if (currentParams.ResetParity) writeBytes [17] |= 0x04;
							if (currentParams.PauseParity) writeBytes [17] |= 0x02;
							if (currentParams.StartOfFrame) writeBytes [17] |= 0x01;

							for (int i = 0; i < rawDescLengthInBits; i += 132) {
								String stringToCombine = rawDescBinData.Substring (i, 132);
								for (int j = 0; j < 16; ++j) {
									writeBytes [j] = Convert.ToByte (stringToCombine.Substring (j * 8, 8),2);
								}
								// The mask 0x0f keeps the flags in the low nibble. Example: a tail
								// "0110" with Squelch set gives 0x60 | 0x04 = 0x64.
								writeBytes [16] = (byte)(
									(writeBytes [16] & 0x0f) | 
									((byte)(Convert.ToByte (stringToCombine.Substring (128, 4),2) << 4))
								);
								output.Write (writeBytes);
							}
						}
						else {
							throw new Exception ("Encoding scheme \"" + encoding.ToString () + "\" is not supported by the M8000");
						}
					}
					else {
						throw new Exception ("Invalid block in M8000 data block");
					}
				}
			}
			else {
				// Neither hardware PRBS nor rawdata --> error
				throw new Exception ("Invalid block in the sequence (\"" + block.Name + "\" doesn't contain PRBS or raw data)");
			}
			return output_size;
		}







		/// <summary>
		/// Generates a unique filename for a block.
		/// </summary>
		/// <param name="sequence">
		/// Name of the sequence.
		/// </param>
		/// <param name="block">
		/// Block under consideration.
		/// </param>
		/// <param name="channelIdentifier">
		/// Identifier of the physical channel (e.g.: "M1.DataOut1")
		/// </param>
		/// <param name="encoding">
		/// Encoding scheme (the bit-encoding, not data-encoding).
		/// </param>
		/// <returns>
		/// Generated filename.
		/// </returns>
		public string GenerateBlockFilename(PatternSequence sequence, PatternBlock block, string channelIdentifier, PatternEncodingE encoding)
		{
			// Without a sequence or block, a placeholder name is built from "empty", channel "0"
			// and index 0, so filenames stay well-formed.
			if (sequence == null || block == null) {
				return ProcessFilenameFormatString (m_FilenameFormatString, "empty", "0", 0, encoding);
			}
			return ProcessFilenameFormatString(m_FilenameFormatString, block.Name, channelIdentifier, GetBlockNumber(sequence, block), encoding);
		}

		#endregion
		#region Private methods
		/// <summary>
		/// Builds a codingConfigurations element for the selected preset and inserts it into
		/// rootNode. Presets that are not listed throw before the document is changed.
		/// </summary>
		private void AddCodingConfiguration (XmlDocument xmlDocument, XmlNode rootNode)
		{
			// Nothing to do for JBertSymbolFramePresetE.None
			if (m_CodingConfiguration == JBertSymbolFramePresetE.None) {
				return;
			}


			XmlElement xmlCodingConfigNode = xmlDocument.CreateElement ("codingConfigurations", xmlDocument.DocumentElement.NamespaceURI);



			// option_1 .. option_4
			if (m_CodingConfiguration == JBertSymbolFramePresetE.Option_USB3AndPCIeGen2Gen3_Symbol_Framing)  {
				// 8b/10b USB 3.0 and PCIe 2.0/3.0
				//			Comma (for start-of-symbol detection)
				//			<align symbol="K28.5" />
				//			Filler characters (for PMA-level symbol insert and delete clock rate compensation)
				//			<fillerPrimitive symbol1="K28.1" symbol2="K28.1" />
				//			lane-level scrambling (pseudorandom sequence applied only to K28.5 and Dxx.y)
				//			<scrambler polynomial="USB/PCIe" >
				//			<resetPrimitive symbol1="K28.5" />
				//			</scrambler>
				XmlNode codingNode = Add8b10bNode (xmlDocument, xmlCodingConfigNode, "K28.5");
				AddFillerSymbols (xmlDocument, codingNode, new string[] { "K28.1", "K28.1" });
				AddScramblerNode (xmlDocument, codingNode,
					"USB/PCIe",
					null,
					null,
					null,
					new string[] { "K28.5" }
				);
				xmlCodingConfigNode.AppendChild (codingNode);
			}
			else if (m_CodingConfiguration == JBertSymbolFramePresetE.Option_USB3AndPCIeGen2Gen3_Pattern_Only) {
				//			<b8b10 align="K28.1" >
				//			Filler characters (for PMA-level symbol insert and delete clock rate compensation)
				//			<fillerPrimitive symbol1="K28.1" />
				//			lane-level scrambling (pseudorandom sequence applied only to K28.5 and Dxx.y)
				//			<scrambler polynomial="USB/PCIe" >
				//			<resetPrimitive symbol1="K28.5" />
				//			</scrambler>
				//			</b8b10>
				XmlNode codingNode = Add8b10bNode (xmlDocument, xmlCodingConfigNode, "K28.1");
				AddFillerSymbols (xmlDocument, codingNode, new string[] { "K28.1" });
				AddScramblerNode (xmlDocument, codingNode,
					"USB/PCIe",
					null,
					null,
					null,
					new string[] { "K28.5" }
				);
				xmlCodingConfigNode.AppendChild (codingNode);
			}
			else if (m_CodingConfiguration == JBertSymbolFramePresetE.Option_SAS ||
				m_CodingConfiguration == JBertSymbolFramePresetE.Option_SATA)
			{
				// SAS / SATA
				//			Filler characters (for rate compensation); SATA adds further filler primitives
				//			Scrambler with reset, hold, pause start and pause end primitives
				XmlNode codingNode = Add8b10bNode (xmlDocument, xmlCodingConfigNode, "K28.5");
				AddFillerSymbols (xmlDocument, codingNode, new string[] { 
					"K28.5", "D10.2", "D10.2", "D27.3"
				});
				// SATA uses the same base filler as SAS plus two further filler primitives. "*"
				// marks positions that are left unconstrained.
				if (m_CodingConfiguration == JBertSymbolFramePresetE.Option_SATA) {
					AddFillerSymbols (xmlDocument, codingNode, new string[] {
						"K28.3", "*", "*", "*"
					});
					AddFillerSymbols (xmlDocument, codingNode, new string[] {
						"D12.2", "D12.2", "D12.2", "D12.2"
					});
				}
				// Scrambler arguments in order: polynomial, resetAfterFillerRemove (not set),
				// resetValue, resetValueAfterHold, then the reset, hold, pauseStart and pauseEnd
				// primitives.
				AddScramblerNode (xmlDocument, codingNode,
					"SATA",
					null,
					"61686",
					"30349",
					new string[] {
						"K28.3", "D21.5", "D23.1", "D23.1"
					},
					new string[] {
						"K28.3", "*", "*", "*"
					},
					new string[] {
						"K28.3", "D10.5", "D25.4", "D25.4"
					},
					new string[] {
						"K28.3", "*", "*", "*"
					}
				);
				xmlCodingConfigNode.AppendChild (codingNode);
			}
			else if (m_CodingConfiguration == JBertSymbolFramePresetE.Option_SAS1X) 
			{
				// SATA/SAS 1.5G
				//			This is needed in case of long sequences of D24.3, D27.3 or MARK/SPACE that don't contain control symbols
				XmlNode codingNode = Add8b10bNode (xmlDocument, xmlCodingConfigNode,"K28.5");
				AddFillerSymbols (xmlDocument, codingNode, new string[] { "K28.1" });
				xmlCodingConfigNode.AppendChild (codingNode);
			}
			else if (m_CodingConfiguration == JBertSymbolFramePresetE.Option_XAUI) {
				XmlNode codingNode = Add8b10bNode(xmlDocument, xmlCodingConfigNode, "K28.5");
				xmlCodingConfigNode.AppendChild(codingNode);
			}
			else if (m_CodingConfiguration == JBertSymbolFramePresetE.Option_10GBaseKR) {
				XmlNode codingNode = Add8b10bNode(xmlDocument, xmlCodingConfigNode, "K28.5");
				AddFillerSymbols(xmlDocument, codingNode, new string[] { "K28.5", "D10.2", "D10.2", "D27.3" });
				AddFillerSymbols(xmlDocument, codingNode, new string[] { "K28.5", "D7.0", "D7.0", "D7.0" });
				AddFillerSymbols(xmlDocument, codingNode, new string[] { "K28.5", "D1.3", "D1.3", "D1.3" });
				AddFillerSymbols(xmlDocument, codingNode, new string[] { "K28.5", "D27.3", "D27.3", "D27.3" });
				xmlCodingConfigNode.AppendChild(codingNode);
			}
			else if (m_CodingConfiguration == JBertSymbolFramePresetE.Option_USB3_0_Symbol_Framing) {
				//	<b8b10 align="K28.5" >
				//	Filler characters (for PMA-level symbol insert and delete clock rate compensation)
				//	<fillerPrimitive symbol1="K28.5" symbol2="K28.0" />
				//	<fillerPrimitive symbol1="K28.0" />
				//	lane-level scrambling (pseudorandom sequence applied only to K28.5 and Dxx.y)
				//	<scrambler polynomial="USB/PCIe" >
				//	<resetPrimitive symbol1="K28.5" />
				//	</scrambler>
				//	</b8b10>
				XmlNode codingNode = Add8b10bNode(xmlDocument, xmlCodingConfigNode, "K28.5");
				AddFillerSymbols(xmlDocument, codingNode, new string[] { "K28.5", "K28.0" });
				AddFillerSymbols(xmlDocument, codingNode, new string[] { "K28.0" });
				AddScramblerNode(xmlDocument, codingNode,
					"USB/PCIe",
					null,
					null,
					null,
					new string[] { "K28.5" }
				);
				xmlCodingConfigNode.AppendChild(codingNode);
			}
			else {
				throw new NotImplementedException ("Coding configuration not yet supported by M8000: " + m_CodingConfiguration.ToString ().Replace ("_", " "));
			}



			// Now insert the coding config element at the right location (before the first existing element in this set
			// that would appear *after* the coding configuration element according to the schema).
			// The schema is a bit unclear about the correct ordering of the different elements; the actual behavior
			// in the M8000 software is rather unpredictable (it just ignores unexpected elements without any error 
			// message/warning).
			bool inserted = false;
			// The element is inserted before the first symbolWidth, controls or sequence element,
			// so it follows the header and link-training elements, which the instrument software
			// expects in schema order.
			foreach (XmlNode node in rootNode.ChildNodes) {
				if (node.Name == "symbolWidth" || node.Name == "controls" || node.Name == "sequence") {
					rootNode.InsertBefore (xmlCodingConfigNode, node);
					inserted = true;
					break;
				}
			}
			if (!inserted) {
				// Add to very end
				rootNode.AppendChild (xmlCodingConfigNode);
			}
		}



		private XmlNode Add8b10bNode(XmlDocument xmlDocument, XmlNode configNode, string alignSymbol, string substitutionSymbol = null)
		{
			XmlElement xmlCodingNode = xmlDocument.CreateElement ("b8b10", xmlDocument.DocumentElement.NamespaceURI);
			xmlCodingNode.SetAttribute ("align", alignSymbol);
			if (substitutionSymbol != null) {
				xmlCodingNode.SetAttribute ("substitution", substitutionSymbol);
			}
			return xmlCodingNode;
		}

		private void AddFillerSymbols (XmlDocument xmlDocument, XmlNode b8b10Node, string[] symbols)
		{
			AddPrimitiveNode (xmlDocument, b8b10Node, "fillerPrimitive", symbols);
		}
		private void AddScramblerNode (XmlDocument xmlDocument, XmlNode b8b10Node, string polynomial = null, 
			                           bool? resetAfterFillerRemove = null, string resetValue = null, string resetValueAfterHold = null,
			                           string[] resetPrimitive = null, string[] holdPrimitive = null, string[] pauseStartPrimitive = null, string[] pauseEndPrimitive = null)
		{
			// <scrambler polynomial="USB/PCIe" >
			// <resetPrimitive symbol1="K28.5" />
			// </scrambler>	
			XmlElement xmlNode = xmlDocument.CreateElement ("scrambler", xmlDocument.DocumentElement.NamespaceURI);
			if (polynomial != null) {
				xmlNode.SetAttribute ("polynomial", polynomial);
			}
			if (resetAfterFillerRemove != null) {
				xmlNode.SetAttribute ("resetAfterFillerRemove", resetAfterFillerRemove.Value ? "true" : "false");
			}
			if (resetValue != null) {
				xmlNode.SetAttribute ("resetValue", resetValue);
			}
			if (resetValueAfterHold != null) {
				xmlNode.SetAttribute ("resetValueAfterHold", resetValueAfterHold);
			}
			if (resetPrimitive != null) {
				AddPrimitiveNode (xmlDocument, xmlNode, "resetPrimitive", resetPrimitive);
			}
			if (holdPrimitive != null) {
				AddPrimitiveNode (xmlDocument, xmlNode, "holdPrimitive", holdPrimitive);
			}
			if (pauseStartPrimitive != null) {
				AddPrimitiveNode (xmlDocument, xmlNode, "pauseStartPrimitive", pauseStartPrimitive);
			}
			if (pauseEndPrimitive != null) {
				AddPrimitiveNode (xmlDocument, xmlNode, "pauseEndPrimitive", pauseEndPrimitive);
			}
			b8b10Node.AppendChild (xmlNode);
		}




		private void AddPrimitiveNode (XmlDocument xmlDocument, XmlNode parentNode, string name, string[] symbols)
		{
			// The schema allows at most symbol1 to symbol4. A longer array throws before any
			// attribute is written.
			if (symbols.Length > 4) {
				throw new ArgumentException ();
			}
			XmlElement xmlNode = xmlDocument.CreateElement (name, xmlDocument.DocumentElement.NamespaceURI);
			for (int i = 0; i < symbols.Length; ++i) {
				xmlNode.SetAttribute ("symbol" + (i + 1), symbols [i]);
			}
			parentNode.AppendChild(xmlNode);
		}





		/// <summary>
		/// Emits the XML representation for a sequence.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This function builds the XML representation for a pattern sequence using the following rules:
		/// </para>
		/// 
		/// <para>
		/// There are three types of elements in the sequence: block, loop and sequence elements:
		/// </para>
		/// 
		/// <para>
		/// 1. Flat block
		/// </para>
		/// <p>
		/// A block element with a loop count == 1. Conditional branches are not implemented.
		/// This can have a single or <b>no</b> loop element. If a loop element exists, it must contain only a single block element!
		/// The TriggerOut flag is used to indictate special M8000 modes.
		/// </p>
		/// 
		/// <para>
		/// 2. Looped block
		/// </para>
		/// <p>
		/// A block element with a loop count greater than 1. The inserted loop element has "count" set to the loop count,
		/// and the block element "count" is 1.
		/// The TriggerOut flag is used to indictate special M8000 modes.
		/// </p>
		/// 
		/// <para>
		/// 3. Complex loop (containing embedded blocks)
		/// </para>
		/// <p>
		/// A loop element with a loop count greater than 1. This is emitted with a "count" attribute set to
		/// the loop count, and nested inside other loops. The TriggerOut flag is *NOT* used to indictate special 
		/// M8000 modes here.
		/// </p>
		/// </remarks>
		/// <param name="xmlDocument">
		/// XmlDocument object to which data is added (needed for element creation).
		/// </param>
		/// <param name="sequenceNode">
		/// XmlNode object to which data is added.
		/// </param>
		/// <param name="patternSequence">
		/// Sequence overall definition (needed by some callees).
		/// </param>
		/// <param name="sequence">
		/// Sequence to translate.
		/// </param>
		/// <param name="blockList">
		/// List in which we add all the blocks used by the sequence for unique identification later.
		/// </param>
		/// <param name="loopLevel">
		/// Maximum nesting depth; this is used to break recursion.
		/// </param>
		/// <param name="sequenceType">
		/// Sequence type (for generator and analyzer differs; will be removed later).
		/// </param>
		/// <param name="sync">
		/// Set this to true to set sync flag for first block element.
		/// </param>
		private void EmitSequence(XmlDocument xmlDocument, XmlNode sequenceNode, PatternSequence patternSequence, SequenceStep[] sequence, List<PatternBlock> blockList, int loopLevel, M8000SequenceTypeE sequenceType, bool sync)
		{
			// Single-block analyzer sequences are replaced by one syncAndLoopBlock. In that case
			// the sync argument is not used, because that element has no sync attribute.
			if (IsSyncAndLoopBlockSequence(sequenceType, sequence) == true) {
				EmitSequenceSyncAndLoopBlock(xmlDocument, sequenceNode, patternSequence, sequence[0], blockList, loopLevel, sequenceType);
			}
			else {
				EmitSubSequence(xmlDocument, sequenceNode, patternSequence, sequence, blockList, loopLevel, sequenceType, ref sync);
			}
		}





		/// <summary>
		/// Detects a sequence that qualifies for a syncAndLoopBlock element and can thus be optimized.
		/// </summary>
		/// <remarks>
		/// For analyzers this function does a first-order optimization of the pattern sequence data for improved
		/// analyzer performance. The M8000's analyzer sometimes mis-synchronizes when an analyzer sequence is executed 
		/// in single-shot mode and only consists of one analyzer block that is either looped or started with a trigger event.
		/// The trick is to use loop counter of 2 which improves the synchronization stability dramatically (facepalm).
		/// </remarks>
		/// <param name="sequenceType">
		/// Defines the type of sequence to generate.
		/// </param>
		/// <param name="sequence">
		/// Sequence to be checked.
		/// </param>
		/// <returns>
		/// Returns true if syncAndLoopBlock conversion should be done.
		/// </returns>
		private bool IsSyncAndLoopBlockSequence(M8000SequenceTypeE sequenceType, SequenceStep[] sequence)
		{
			// Only applies to analyzer sequences that consist of a single block
			if (sequenceType != M8000SequenceTypeE.Analyzer || sequence.Length != 1) {
				return false;
			}
			SequenceStep sequenceStep = sequence[0];

			if (sequenceStep is PatternSequenceStep) {
				// Single flat block
				return true;
			}
			// Inner loop
			LoopSequenceStep innerLoop = (LoopSequenceStep) sequenceStep;
			// The cast assumes every step that is not a PatternSequenceStep is a LoopSequenceStep;
			// any other step type throws InvalidCastException.
			if (innerLoop.SubSequence.Length != 1) {
				return false;
			}
			return innerLoop.SubSequence [0] is PatternSequenceStep;
		}





		/// <summary>
		/// Recursively emits the XML representation for a sequence.
		/// </summary>
		/// <remarks>
		/// This recursively generates the XML output for a pattern sequence.
		/// </remarks>
		/// <param name="xmlDocument">
		/// XmlDocument object to which data is added (needed for element creation).
		/// </param>
		/// <param name="sequenceNode">
		/// XmlNode object to which data is added.
		/// </param>
		/// <param name="patternSequence">
		/// Sequence overall definition (needed by some callees).
		/// </param>
		/// <param name="sequence">
		/// Sequence to translate.
		/// </param>
		/// <param name="blockList">
		/// List in which we add all the blocks used by the sequence for unique identification later.
		/// </param>
		/// <param name="loopLevel">
		/// Maximum nesting depth; this is used to break recursion.
		/// </param>
		/// <param name="sequenceType">
		/// Sequence type (for generator and analyzer differs; will be removed later).
		/// </param>
		/// <param name="sync">
		/// Flag that tracks if sync flag for first block element is to be set or not.
		/// </param>
		private void EmitSubSequence(XmlDocument xmlDocument, XmlNode sequenceNode, PatternSequence patternSequence, SequenceStep[] sequence, List<PatternBlock> blockList, int loopLevel, M8000SequenceTypeE sequenceType, ref bool sync)
		{
			// sync is passed by ref throughout the recursion, so only the first block in document
			// order gets the sync flag, even when it is nested inside loops.
			for (int i = 0; i < sequence.Length; ++i) {
				SequenceStep step = sequence[i];

				if (step is PatternSequenceStep) {
					EmitSequenceBlock (xmlDocument, sequenceNode, patternSequence, (PatternSequenceStep)step, blockList, loopLevel, sequenceType, ref sync);
				}
				else if (step is LoopSequenceStep) {
					EmitSequenceLoop (xmlDocument, sequenceNode, patternSequence, (LoopSequenceStep)step, blockList, loopLevel, sequenceType, ref sync);
				}
				else {
					throw new Exception ("Internal error: invalid sequence element");
				}
			}
		}







		/// <summary>
		/// Recursively emits the XML representation for a sequence loop element.
		/// </summary>
		/// <remarks>
		/// This recursively generates the XML output for a loop element in pattern sequence.
		/// </remarks>
		/// <param name="xmlDocument">
		/// XmlDocument object to which data is added (needed for element creation).
		/// </param>
		/// <param name="sequenceNode">
		/// XmlNode object to which data is added.
		/// </param>
		/// <param name="patternSequence">
		/// Sequence overall definition.
		/// </param>
		/// <param name="loop">
		/// Loop to translate.
		/// </param>
		/// <param name="blockList">
		/// List in which we add all the blocks used by the sequence for unique identification later.
		/// </param>
		/// <param name="loopLevel">
		/// Maximum nesting depth; this is used to break recursion.
		/// </param>
		/// <param name="sequenceType">
		/// Sequence type (for generator and analyzer differs; will be removed later).
		/// </param>
		/// <param name="sync">
		/// Flag that tracks if sync flag for first block element is to be set or not.
		/// </param>
		private void EmitSequenceLoop(XmlDocument xmlDocument, XmlNode sequenceNode, PatternSequence patternSequence, LoopSequenceStep loop, List<PatternBlock> blockList, int loopLevel, M8000SequenceTypeE sequenceType, ref bool sync)
		{
			if (loopLevel < 1) {
				throw new Exception("Loop nesting level too deep for M8000");
			}

			// Create element and comment for this loop
			XmlComment loopComment;
			XmlElement xmlLoopNode = xmlDocument.CreateElement("loop", xmlDocument.DocumentElement.NamespaceURI);
			string loopCountString   = "";
			if (loop.LoopType == SequenceStepLoopE.Counted) {
				loopComment = xmlDocument.CreateComment("counted sequence loop " + loop.LoopCount + "x");
				loopCountString    = loop.LoopCount.ToString();
			} else if (loop.LoopType == SequenceStepLoopE.Infinite) {
				loopComment = xmlDocument.CreateComment("infinite sequence loop");
			} else if (loop.LoopType == SequenceStepLoopE.Manual) {
				loopComment = xmlDocument.CreateComment("sequence loop until software trigger");
				loopCountString = "manual";
			} else if (loop.LoopType == SequenceStepLoopE.Triggered) {
				loopComment = xmlDocument.CreateComment("sequence loop until external trigger");
				loopCountString = "trigger";
			} else {
				throw new NotImplementedException();
			}
			// Infinite loops get no count attribute. A manual loop is written as count="manual" and
			// a trigger loop as count="trigger".
			if (loop.LoopType != SequenceStepLoopE.Infinite) {
				xmlLoopNode.SetAttribute("count", loopCountString);
			}
			sequenceNode.AppendChild(loopComment);
			sequenceNode.AppendChild(xmlLoopNode);

			// Emit content of the loop iteratively
			int subLoopLevel = loopLevel;
			// Infinite loops do not use up nesting depth; every other loop type reduces it by one.
			// With a starting budget of 4, at most four finite loops can be nested.
			if (loop.LoopType != SequenceStepLoopE.Infinite) {
				--subLoopLevel;
			}
			EmitSubSequence (xmlDocument, xmlLoopNode, patternSequence, loop.SubSequence, blockList, subLoopLevel, sequenceType, ref sync);
		}








		/// <summary>
		/// Emits the XML representation for a sequence block element.
		/// </summary>
		/// <remarks>
		/// This generates the XML output for a block element in a pattern sequence.
		/// </remarks>
		/// <param name="xmlDocument">
		/// XmlDocument object to which data is added (needed for element creation).
		/// </param>
		/// <param name="sequenceNode">
		/// XmlNode object to which data is added.
		/// </param>
		/// <param name="patternSequence">
		/// Sequence overall definition.
		/// </param>
		/// <param name="patternStep">
		/// Block to translate.
		/// </param>
		/// <param name="blockList">
		/// List in which we add all the blocks used by the sequence for unique identification later.
		/// </param>
		/// <param name="loopLevel">
		/// Maximum nesting depth; this is used to break recursion.
		/// </param>
		/// <param name="sequenceType">
		/// Sequence type (for generator and analyzer differs; will be removed later).
		/// </param>
		/// <param name="sync">
		/// Flag that tracks if the sync flag for the current block element is to be set or not.
		/// </param>
		private void EmitSequenceBlock(XmlDocument xmlDocument, XmlNode sequenceNode, PatternSequence patternSequence, PatternSequenceStep patternStep, List<PatternBlock> blockList, int loopLevel, M8000SequenceTypeE sequenceType, ref bool sync)
		{
			bool processUsedBlock               = false;
			PatternEncodingE encoding;

			if (sequenceType == M8000SequenceTypeE.Generator)
				encoding = patternSequence.GeneratorBlocksEncoding;
			else
				encoding = patternSequence.AnalyzerBlocksEncoding;

			// Create block and loop elements for this block
			XmlElement xmlBlockNode             = xmlDocument.CreateElement("block", xmlDocument.DocumentElement.NamespaceURI);
			XmlElement xmlLoopNode              = xmlDocument.CreateElement ("loop", xmlDocument.DocumentElement.NamespaceURI);
			// force a single loop element for all abnormal loop behavior cases (loops > 1, manual, infinite, trigger)
			bool needLoopEl                     = patternStep.LoopType == SequenceStepLoopE.Counted && patternStep.LoopCount == 1 && patternStep.LoopType != SequenceStepLoopE.Manual && patternStep.LoopType != SequenceStepLoopE.Infinite ? (patternStep.LoopType == SequenceStepLoopE.Triggered) : true;

			if (needLoopEl) {
				// The wrapping loop counts toward the nesting limit, so a looped block at depth
				// budget 0 is rejected.
				if (loopLevel < 1) {
					throw new Exception("Loop nesting level too deep for M8000");
				}
				XmlComment commentEl            = null;
				if (patternStep.LoopCount != 1) {
					// Just for beauty nested loops: Insert a comment node for counted loops
					commentEl                   = xmlDocument.CreateComment("counted block loop " + patternStep.LoopCount + "x");
					sequenceNode.AppendChild(commentEl);
				}


				if (patternStep.LoopType == SequenceStepLoopE.Counted) {
					// Avoid adding a count attribute for all non-counted blocks
					xmlLoopNode.SetAttribute("count", patternStep.LoopCount.ToString());
				}
			}

			// Add block length
			PatternBlock        patternBlock    = patternSequence.Blocks[patternStep.BlockIndex];
			PatternBlockDescription desc        = patternBlock.Descriptions [0];
			int length                          = 0;
			if (desc is HardwarePrbsDescription) {
				length                          = ((HardwarePrbsDescription)desc).Length;
			}
			else if (desc is ILTDescription) {
				length                          = ((ILTDescription)desc).Length;
			}
			else if (desc is MultiblockContainerDescription) {
				// The length is the total of all rawdata bits at SourceChannelNumber, with macros
				// ignored.
				length                          = GetRawdataLength ((MultiblockContainerDescription)desc, 0);
				processUsedBlock                = true;
			} else {
				throw new Exception("Invalid block in the sequence (\"" + patternBlock.Name + "\" doesn't contain PRBS or raw data)");
			}




			xmlBlockNode.SetAttribute("length", length.ToString());




			// setting the sync flag enables manual sync on the M8000s - but this is best used at the start of the sequence
			if (sync == true) {
				sync                            = false;
				xmlBlockNode.SetAttribute ("sync", "true");
				if (encoding != PatternEncodingE.NORMal)
					xmlBlockNode.SetAttribute("startWordAlign", "true");
			}



			// Check if trigger pulse is needed
			if (patternStep.TriggerOut) {
				XmlNode nodeTrigger         = xmlDocument.CreateElement("trigger", xmlDocument.DocumentElement.NamespaceURI);
				XmlNode nodePulse           = xmlDocument.CreateElement("pulse", xmlDocument.DocumentElement.NamespaceURI);
				nodeTrigger.AppendChild     (nodePulse);

				xmlBlockNode.AppendChild    (nodeTrigger);
			}




			//
			// Add block content
			//

			if (desc is HardwarePrbsDescription) {
				// For an unlooped block definition that contains nothing but
				// an embedded block (no other data), we can omit the type definition
				XmlElement xmlPrbsNode  = xmlDocument.CreateElement ("prbs", xmlDocument.DocumentElement.NamespaceURI);
				// Example: order 31 is written as polynomial "2^31-1".
				xmlPrbsNode.SetAttribute("polynomial", "2^" + ((HardwarePrbsDescription)desc).Order + "-1");
				xmlBlockNode.AppendChild    (xmlPrbsNode);
			}






			// create Link node
			else if (desc is ILTDescription) {
				string direction                = ((ILTDescription)desc).Direction.ToString().ToLower();
				xmlBlockNode.SetAttribute   ("name", "Link " + direction);

				XmlElement xmlLinkTrainingNode  = xmlDocument.CreateElement("linkTraining", xmlDocument.DocumentElement.NamespaceURI);
				xmlLinkTrainingNode.SetAttribute("direction", direction);
				xmlBlockNode.AppendChild        (xmlLinkTrainingNode);

				// create If node
				XmlElement xmlIfNode            = xmlDocument.CreateElement("if", xmlDocument.DocumentElement.NamespaceURI);
				string source                     = "LinkTraining" + ((ILTDescription)desc).Source.ToString();
				xmlIfNode.SetAttribute("source", source);
				xmlIfNode.SetAttribute("event", "high");
				xmlBlockNode.AppendChild        (xmlIfNode);
				// An upward link-training block also gets a branch to the block named "Link down",
				// which therefore has to exist in the sequence.
				if (direction == "up") {
					XmlElement xmlGotoNode          = xmlDocument.CreateElement("if", xmlDocument.DocumentElement.NamespaceURI);
					string sourceGoto               = "LinkTraining" + ILTDescription.LinkTrainingBranchSourceE.RemoteCRCCorrect.ToString();
					xmlGotoNode.SetAttribute("source", sourceGoto);
					xmlGotoNode.SetAttribute("event", "high");
					xmlGotoNode.SetAttribute("goto", "Link down");
					xmlBlockNode.AppendChild(xmlGotoNode);
				}

			} else if (desc is MultiblockContainerDescription) {
				//
				// In case of rawdata mode, we need to add some description
				// to the descriptor xml
				//
				foreach (string channelIdentifier in m_ChannelIdentifiers) {
					string sourceFilename           = GenerateBlockFilename (patternSequence, patternBlock, channelIdentifier, encoding);

					XmlElement xmlTargetNode    = xmlDocument.CreateElement("target", xmlDocument.DocumentElement.NamespaceURI);
					xmlTargetNode.SetAttribute  ("location", channelIdentifier);

					XmlElement xmlPatternNode   = xmlDocument.CreateElement("pattern", xmlDocument.DocumentElement.NamespaceURI);
					xmlPatternNode.SetAttribute ("source", sourceFilename);

					xmlTargetNode.AppendChild   (xmlPatternNode);
					xmlBlockNode.AppendChild    (xmlTargetNode);
					// Any branch condition on a rawdata step throws. The check sits inside the
					// channel loop, so it only runs when ChannelIdentifiers is not empty.
					if (patternStep.BranchCondition != null) {
						throw new Exception("Sequence branching is not implemented for M8000");
					}
					if (patternStep.Sync) {
						xmlPatternNode.SetAttribute ("sync", "true");
					}
				}

				// Manual and trigger steps get an if element on the block. Counted and infinite
				// steps rely only on their loop element.
				if (((SequenceStep)patternStep).LoopType == SequenceStepLoopE.Manual)
				{
					XmlElement xmlIfNode = xmlDocument.CreateElement("if", xmlDocument.DocumentElement.NamespaceURI);
					xmlIfNode.SetAttribute("source", "Break");
					xmlBlockNode.AppendChild(xmlIfNode);
				}

				if (((SequenceStep)patternStep).LoopType == SequenceStepLoopE.Triggered)
				{
					XmlElement xmlIfNode = xmlDocument.CreateElement("if", xmlDocument.DocumentElement.NamespaceURI);
					xmlIfNode.SetAttribute("source", "SysInA");
					xmlIfNode.SetAttribute("event", "positiveEdge");
					xmlBlockNode.AppendChild(xmlIfNode);
				}
			}

			// Emit a comment telling the step number being emitted (for ease of debugging)
			XmlComment blockComment = xmlDocument.CreateComment ("sequence step " + patternStep.OriginalStepNumber);
			sequenceNode.AppendChild (blockComment);

			// Add block to list of used blocks if required
			if (processUsedBlock && ! blockList.Contains(patternBlock)) {
				blockList.Add(patternBlock);
			}

			// Finalize block
			if (needLoopEl) {
				xmlLoopNode.AppendChild (xmlBlockNode);
				sequenceNode.AppendChild (xmlLoopNode);
			} else {
				sequenceNode.AppendChild (xmlBlockNode);
			}
		}






		/// <summary>
		/// Emits the XML representation for an analyzer sequence consisting of a single block that is optimized for analyzer operation and startup.
		/// </summary>
		/// <remarks>
		/// For analyzers this converts a single block element sequence into a single syncAndLoopBlock element for improved
		/// analyzer performance. The M8000's analyzer sometimes mis-synchronizes when an analyzer sequence is executed 
		/// in single-shot mode and only consists of one analyzer block that is either looped or started with a trigger event.
		/// Use of a syncAndLoopBlock improves the synchronization stability dramatically.
		/// </remarks>
		/// <param name="xmlDocument">
		/// XmlDocument object to which data is added (needed for element creation).
		/// </param>
		/// <param name="sequenceNode">
		/// XmlNode object to which data is added.
		/// </param>
		/// <param name="patternSequence">
		/// Sequence overall definition.
		/// </param>
		/// <param name="step">
		/// Block to convert.
		/// </param>
		/// <param name="blockList">
		/// List in which we add all the blocks used by the sequence for unique identification later.
		/// </param>
		/// <param name="loopLevel">
		/// Maximum nesting depth; this is used to break recursion.
		/// </param>
		/// <param name="sequenceType">
		/// Sequence type (for generator and analyzer differs; will be removed later).
		/// </param>
		private void EmitSequenceSyncAndLoopBlock(XmlDocument xmlDocument, XmlNode sequenceNode, PatternSequence patternSequence, SequenceStep step, List<PatternBlock> blockList, int loopLevel, M8000SequenceTypeE sequenceType)
		{
			// The syncAndLoopBlock path is only reached for analyzer sequences, so this normally
			// selects the analyzer encoding.
			PatternEncodingE encoding           = (sequenceType == M8000SequenceTypeE.Generator) ? patternSequence.GeneratorBlocksEncoding : patternSequence.AnalyzerBlocksEncoding;
			bool processUsedBlock               = false;

			// Convert Flat Block and Looped Block to PatternSequenceStep
			PatternSequenceStep patternStep;
			if (step is PatternSequenceStep) {
				// Flat block
				patternStep = (PatternSequenceStep) step;
			}
			else if (step is LoopSequenceStep) {
				// Looped block
				patternStep = (PatternSequenceStep) ((LoopSequenceStep) step).SubSequence[0];
			}
			else {
				throw new Exception("Internal error: invalid sequence element");
			}



			// Create syncAndLoopBlock
			XmlElement xmlBlockNode             = xmlDocument.CreateElement("syncAndLoopBlock", xmlDocument.DocumentElement.NamespaceURI);
			PatternBlock patternBlock           = patternSequence.Blocks [patternStep.BlockIndex];
			PatternBlockDescription desc        = patternBlock.Descriptions[0];
			int length                          = 0;
			if (desc is HardwarePrbsDescription) {
				length                          = ((HardwarePrbsDescription)desc).Length;
			}
			else if (desc is MultiblockContainerDescription) {
				length                          = GetRawdataLength ((MultiblockContainerDescription) desc, 0);
				processUsedBlock                = true;
			} else {
				// ILT blocks are not supported in a syncAndLoopBlock and throw here.
				throw new Exception("Invalid block in the sequence (\"" + patternBlock.Name + "\" doesn't contain PRBS or raw data)");
			}
			xmlBlockNode.SetAttribute("length", length.ToString());





			// Add word align flag if not binary
			if (encoding != PatternEncodingE.NORMal)
				xmlBlockNode.SetAttribute("startWordAlign", "true");




			// Check if block is PRBS
			if (desc is HardwarePrbsDescription) {
				// For an unlooped block definition that contains nothing but
				// an embedded block (no other data), we can omit the type definition
				XmlElement xmlPrbsNode          = xmlDocument.CreateElement("prbs", xmlDocument.DocumentElement.NamespaceURI);
				xmlPrbsNode.SetAttribute ("polynomial", "2^" + ((HardwarePrbsDescription)desc).Order + "-1");
				xmlBlockNode.AppendChild (xmlPrbsNode);
			}
			else if (desc is MultiblockContainerDescription) {
				//
				// In case of rawdata mode, we need to add some description
				// to the descriptor xml
				//
				foreach (string channelIdentifier in m_ChannelIdentifiers) {
					string sourceFilename       = GenerateBlockFilename (patternSequence, patternBlock, channelIdentifier, encoding);

					XmlElement xmlTargetNode    = xmlDocument.CreateElement ("target", xmlDocument.DocumentElement.NamespaceURI);
					xmlTargetNode.SetAttribute  ("location", channelIdentifier);

					XmlElement xmlPatternNode   = xmlDocument.CreateElement ("pattern", xmlDocument.DocumentElement.NamespaceURI);
					xmlPatternNode.SetAttribute ("source", sourceFilename);

					xmlTargetNode.AppendChild   (xmlPatternNode);
					xmlBlockNode.AppendChild    (xmlTargetNode);
					if (patternStep.BranchCondition != null) {
						throw new Exception("Sequence branching is not implemented for M8000");
					}
					if (patternStep.Sync) {
						xmlPatternNode.SetAttribute ("sync", "true");
					}
				}
			}


			// Emit a comment telling the step number being emitted (for ease of debugging)
			XmlComment blockComment = xmlDocument.CreateComment ("sequence step " + patternStep.OriginalStepNumber);
			sequenceNode.AppendChild (blockComment);




			// Add block to list of used blocks if required
			if (processUsedBlock && ! blockList.Contains(patternBlock)) {
				blockList.Add(patternBlock);
			}

			// Finalize syncAndLoopBlock
			sequenceNode.AppendChild(xmlBlockNode);
		}







		/// <summary>
		/// Returns the name of the first block seen in the sequence.
		/// </summary>
		/// <param name="sequence">
		/// Sequence to scan.
		/// </param>
		/// <param name="startIndex">
		/// Scan sequence starting at startIndex.
		/// </param>
		/// <returns>
		/// The name of the first block or an empty string if no block could be found.
		/// </returns>
		private string GetNextStepName(SequenceStep[] sequence, int startIndex = 0)
		{
			// Depth-first search; it returns "" when no pattern step exists at any level.
			for (int i=startIndex; i<sequence.Length; ++i) {
				SequenceStep step = sequence[i];
				if (step is PatternSequenceStep) {
					return "Step" + ((PatternSequenceStep) step).OriginalStepNumber;
				} else if (step is LoopSequenceStep) {
					string s = GetNextStepName(((LoopSequenceStep) step).SubSequence);
					if (s != ("")) {
						return s;
					}
				}
			}
			return "";
		}




		/// <summary>
		/// Calculates the raw data length by efficiently ignoring any macros and merging all data blocks.
		/// </summary>
		/// <param name="multiblockDescr">
		/// The multiblock description that contains the data.
		/// </param>
		/// <param name="channel">
		/// The impacket channel to consider.
		/// </param>
		private int GetRawdataLength (MultiblockContainerDescription multiblockDescr, int channel)
		{
			int blockLength = 0;

			// The channel index is SourceChannelNumber + channel. Example: with base 2, channel 0
			// needs at least 3 channels, and otherwise this throws.
			if (multiblockDescr.Channels.Count <= m_SourceChannelNumber + channel) {
				throw new Exception ("No data defined for channel " + (m_SourceChannelNumber + channel).ToString());
			}

			for (int j = 0; j < multiblockDescr.Channels [m_SourceChannelNumber + channel].Descriptions.Count; ++j) {
				if (multiblockDescr.Channels [m_SourceChannelNumber + channel].Descriptions [j] is RawdataDescription) {
					blockLength += ((RawdataDescription)multiblockDescr.Channels [m_SourceChannelNumber + channel].Descriptions [j]).LengthInBits;
				}
			}

			return blockLength;
		}




		/// <summary>
		/// Applies the given macro to the current set of M8000 pattern parameters.
		/// </summary>
		/// <param name="m8000Params">
		/// A local copy of the M8000 state is stored here.
		/// </param>
		/// <param name="macroDescription">
		/// The description of the macro that modifies the M8000 state.
		/// </param>
		private void UpdateM8000Params (ref M8000Params m8000Params, MacroDescription macroDescription)
		{
			// SetM8000Param is the only macro accepted. Each argument is true only when its value
			// is exactly "true", with case respected; anything else counts as false.
			if (macroDescription.MacroName == "SetM8000Param") {
				foreach (MacroArgumentDescription arg in macroDescription.Arguments) {
					bool b = arg.ArgumentValue == "true";
					if (arg.ArgumentName == "Mask") {
						m8000Params.Mask = b;
					} else if (arg.ArgumentName == "Squelch") {
						m8000Params.Squelch = b;
					} else if (arg.ArgumentName == "ResetScrambler") {
						m8000Params.ResetScrambler = b;
					} else if (arg.ArgumentName == "PauseScrambler") {
						m8000Params.PauseScrambler = b;
					} else if (arg.ArgumentName == "BypassScrambler") {
						m8000Params.BypassScrambler = b;
					} else if (arg.ArgumentName == "BypassByte0Scrambler") {
						m8000Params.BypassByte0Scrambler = b;
					} else if (arg.ArgumentName == "DcBalancing") {
						m8000Params.DcBalancing = b;
					} else if (arg.ArgumentName == "ResetDcBalance") {
						m8000Params.ResetDcBalance = b;
					} else if (arg.ArgumentName == "SendScramblerState") {
						m8000Params.SendScramblerState = b;
					} else if (arg.ArgumentName == "ResetParity") {
						m8000Params.ResetParity = b;
					} else if (arg.ArgumentName == "PauseParity") {
						m8000Params.PauseParity = b;
					} else if (arg.ArgumentName == "StartOfFrame") {
						m8000Params.StartOfFrame = b;
					} else if (arg.ArgumentName == "Default") {
						m8000Params = new M8000Params();
					} else if (arg.ArgumentName == "Default0") {
						m8000Params = new M8000Params();
						m8000Params.BypassScrambler = false;
					} else {
						throw new ArgumentException("Invalid argument for SetM8000Param(): \"" + arg.ArgumentName + "\"");
					}
				}
			} else {
				throw new Exception("Invalid macro in M8000 data block: \"" + macroDescription.MacroName + "\"");
			}
		}





		/// <summary>
		/// Expands all format parameters in a format string.
		/// </summary>
		/// <param name="formatString">
		/// Format string with format parameters in it.
		/// </param>
		/// <param name="blockName">
		/// Block name to insert into the format string.
		/// </param>
		/// <param name="channelIdentifier">
		/// Physical channel identifier to insert into the format string.
		/// </param>
		/// <param name="index">
		/// Block index to insert into the format string.
		/// </param>
		/// <param name="encoding">
		/// Block encoding scheme to insert into the format string.
		/// </param>
		/// <returns>
		/// Format string with all format parameters expanded.
		/// </returns>
		private string ProcessFilenameFormatString(string formatString, string blockName, string channelIdentifier, int? index, PatternEncodingE encoding)
		{
			string strIndex     = "";
			if (index != null) {
				strIndex        = index.ToString();
			}
			string strEncoding  = encoding.ToString();
			// The lookbehind skips "$$N" so that it survives as a literal. The final pass then
			// turns "$$" into "$". Example: "$N_$$N" with block "A" gives "A_$N".
			formatString        = Regex.Replace(formatString, @"(?<!\$)\$N", blockName);
			formatString        = Regex.Replace(formatString, @"(?<!\$)\$C", channelIdentifier);
			formatString        = Regex.Replace(formatString, @"(?<!\$)\$I", strIndex);
			formatString        = Regex.Replace(formatString, @"(?<!\$)\$E", strEncoding);

			// This must run last. Running it first would turn "$$N" into "$N" before the
			// expansions, and the name would then be substituted into it.
			formatString        = Regex.Replace(formatString, @"\$\$", "$");
			return formatString;
		}




		/// <summary>
		/// Returns the block number of a block object.
		/// </summary>
		/// <param name="sequence">
		/// Ancestral object that references blocks via an index value.
		/// </param>
		/// <param name="block">
		/// Block for which we want to determine the block number.
		/// </param>
		private int? GetBlockNumber(PatternSequence sequence, PatternBlock block)
		{
			for (int i=0; i<sequence.Blocks.Length; ++i) {
				// Blocks are matched by name, not by reference, so duplicate names map to the
				// first index. The number is 1-based.
				if (sequence.Blocks[i].Name == block.Name) {
					return i+1;
				}
			}
			return null;
		}

		/// <summary>
		/// Traverse the whole sequene until we find a sequence block,
		/// then return it.
		/// </summary>
		/// <returns>The sync sequence block.</returns>
		/// <param name="sequence">The sequence to be searched.</param>
		private SequenceStep[] GetSyncSequenceBlock(SequenceStep[] sequence)
		{
			for (int i = 0; i < sequence.Length; ++i) {
				SequenceStep step = sequence [i];
				if (step is PatternSequenceStep) {
					return new SequenceStep[1] { step };
				}
			}

			throw new Exception ("Sequence does not contain any block.");
		}

		#endregion

		#region Helper Function
		private static void HexToBin (string hexData, int length, StringBuilder sb)
		{
			// Only the first length characters are converted, and characters that are not hex
			// digits are skipped without output.
			for (int i = 0; i < length; ++i) {
				switch (hexData[i]) {
				case '0':
					sb.Append ("0000");
					break;
				case '1':
					sb.Append ("0001");
					break;
				case '2':
					sb.Append ("0010");
					break;
				case '3':
					sb.Append ("0011");
					break;
				case '4':
					sb.Append ("0100");
					break;
				case '5':
					sb.Append ("0101");
					break;
				case '6':
					sb.Append ("0110");
					break;
				case '7':
					sb.Append ("0111");
					break;
				case '8':
					sb.Append ("1000");
					break;
				case '9':
					sb.Append ("1001");
					break;
				case 'A': case 'a':
					sb.Append ("1010");
					break;
				case 'B': case 'b':
					sb.Append ("1011");
					break;
				case 'C': case 'c':
					sb.Append ("1100");
					break;
				case 'D': case 'd':
					sb.Append ("1101");
					break;
				case 'E': case 'e':
					sb.Append ("1110");
					break;
				case 'F': case 'f':
					sb.Append ("1111");
					break;
				default:
					// Skip invalid character
					break;
				}
			}
		}
		#endregion



		#region Helper Class

		/// <summary>
		/// Holds information about the mask, squelch etc. settings of the M8000.
		/// </summary>
		public class M8000Params
		{
			///<summary>
			/// Ignores following errors
			///</summary> 
			public bool Mask = false;

			/// <summary>
			/// disables Pattern Data Output and is useful to suppress output signals during setup
			/// </summary>
			public bool Squelch = false;

			/// <summary>
			/// resets the scrambler when the data pattern has been output
			/// </summary>
			public bool ResetScrambler = false;

			/// <summary>
			/// suspends the scrambler until the D-Port Pattern Data Output is completed. 
			/// </summary>
			public bool PauseScrambler = false;

			/// <summary>
			///  bypasses scrambling to output all unscrambled 130b blocks
			/// </summary>
			public bool BypassByte0Scrambler = false;

			///<summary>
			/// specifies the scrambling of Pattern Data only
			/// </summary>
			public bool DcBalancing = false;

			/// <summary>
			/// resets the DC balance when the data pattern has been output
			/// </summary>
			public bool ResetDcBalance = false;

			/// <summary>
			/// Applies when the M8050A is programmed to receive scrambled data from the AnyPHY DUT.
			/// <para>If the option is selected, a 16-bit scrambler seed is output together with the first 5 blocks.
			/// This allows the M8050A analyzer to detect the current state of the scrambler.</para>
			/// </summary>
			public bool SendScramblerState = false;

			/// <summary>
			/// Resets the  8b/10b parity function when the data pattern has been outputed
			/// </summary>
			public bool ResetParity = false;

			/// <summary>
			/// suspends the 8b/10b parity function until the Pattern Data Output is completed
			/// </summary>
			public bool PauseParity = false;

			/// <summary>
			/// Sets a sync flag different from a run-in sync flag. The marker enables setting an additional (internal) sync point.
			/// Restrictions: encoding must be set to 130b Hybrid or 130b for the flag to take effect!!
			/// </summary>
			public bool StartOfFrame = false;

			/// <summary>
			/// Leaves the scrambler untouched if set to false; bypasses Anyphy wide scrambling if set to true
			/// </summary>
			public bool BypassScrambler = true;

			/// <summary>
			/// Creates a parameter set with default values.
			/// </summary>
			public M8000Params()
			{
			}

			/// <summary>
			/// Creates a copy of the given parameter set.
			/// </summary>
			public M8000Params(M8000Params source)
			{
				Mask                 = source.Mask;
				Squelch              = source.Squelch;
				ResetScrambler       = source.ResetScrambler;
				PauseScrambler       = source.PauseScrambler;
				BypassScrambler      = source.BypassScrambler;
				BypassByte0Scrambler = source.BypassByte0Scrambler;
				DcBalancing          = source.DcBalancing;
				ResetDcBalance       = source.ResetDcBalance;
				SendScramblerState   = source.SendScramblerState;
				ResetParity          = source.ResetParity;
				PauseParity          = source.PauseParity;
				StartOfFrame         = source.StartOfFrame;
			}
		}
		#endregion
	}
}
