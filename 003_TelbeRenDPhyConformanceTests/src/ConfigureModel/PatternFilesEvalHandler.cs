/*
 * Derives short file-name properties for the HS, LP and ULP modes and the behavioral sequence from
 * the full paths chosen for the current pattern mode. Initialize() must run first: it stores the
 * resolver and looks up every property handle, attaching to the pattern mode and the four
 * sequence-file properties, and fetching the data-file and file-name properties with GetProperty.
 * Go() reads the pattern mode and uses the data files in compliance mode or the sequence files in
 * the two frame modes. It strips each path to its file name, writes it to the matching name
 * property, and then marks all four name properties pending whatever the mode.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyConformanceTests.ConfigureModel
{
	/// <summary>
	/// Implements IGroupHandlerBehaviorProvider.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, Feature = "renaming")]
	class PatternFilesEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
	{
		private ConfigureModuleAbstractionLayer m_Mal;
		private IDependencyResolver m_Handler;
		private XElement m_XPatternMode;
		private XElement m_XHsModeDataFile;
		private XElement m_XHsModeSequenceFile;
		private XElement m_XHsModeFileName;
		private XElement m_XLpModeDataFile;
		private XElement m_XLpModeSequenceFile;
		private XElement m_XLpModeFileName;
		private XElement m_XUlpModeDataFile;
		private XElement m_XUlpModeSequenceFile;
		private XElement m_XUlpModeFileName;
		private XElement m_XBehavioralSequenceFile;
		private XElement m_XBehavioralSequenceFileName;

		public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
		{
			IExecutionState executionState = ExecutionState.Ok();

			if (containingHandler == null)
				throw new ArgumentNullException("containingHandler");
			if (definingElement == null)
				throw new ArgumentNullException("definingElement");
			if (xmlNamespace == null)
				throw new ArgumentNullException("xmlNamespace");

			m_Handler = containingHandler;

			m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as ConfigureModuleAbstractionLayer;

			// Only the pattern mode and the four sequence files are attached; the data files and
			// the name outputs below are just fetched.
			m_XPatternMode = m_Handler.AttachToProperty(m_Handler.Location, "Global", "PatternMode");
			m_XHsModeSequenceFile = m_Handler.AttachToProperty(m_Handler.Location, "Global", "HsModeSequenceFile");
			m_XLpModeSequenceFile = m_Handler.AttachToProperty(m_Handler.Location, "Global", "LpModeSequenceFile");
			m_XUlpModeSequenceFile = m_Handler.AttachToProperty(m_Handler.Location, "Global", "UlpModeSequenceFile");
			m_XBehavioralSequenceFile = m_Handler.AttachToProperty(m_Handler.Location, "Global", "BehavioralSequenceFile");
			m_XHsModeDataFile = m_Handler.GetProperty(m_Handler.Location, "Global", "HsModeDataFile");
			m_XLpModeDataFile = m_Handler.GetProperty(m_Handler.Location, "Global", "LpModeDataFile");
			m_XUlpModeDataFile = m_Handler.GetProperty(m_Handler.Location, "Global", "UlpModeDataFile");
			m_XHsModeFileName = m_Handler.GetProperty(m_Handler.Location, "Global", "HsModeFileName");
			m_XLpModeFileName = m_Handler.GetProperty(m_Handler.Location, "Global", "LpModeFileName");
			m_XUlpModeFileName = m_Handler.GetProperty(m_Handler.Location, "Global", "UlpModeFileName");
			m_XBehavioralSequenceFileName = m_Handler.GetProperty(m_Handler.Location, "Global", "BehavioralSequenceFileName");

			return executionState;
		}

		public IExecutionState Go()
		{
			IExecutionState executionState = ExecutionState.Ok();

			m_Handler.IsPropertyChanged(m_XPatternMode);

			PatternModeType patternMode = m_Handler.GetPropertyValue(m_XPatternMode);
			switch (patternMode)
			{
				// Compliance mode takes the HS, LP and ULP names from the data-file properties,
				// but the behavioral name still comes from the behavioral sequence file, as it
				// does in the frame modes.
				case PatternModeType.COMpliance:
				{
					string hsFilename = m_Handler.GetPropertyValue(m_XHsModeDataFile);
					string lpFilename = m_Handler.GetPropertyValue(m_XLpModeDataFile);
					string ulpFilename = m_Handler.GetPropertyValue(m_XUlpModeDataFile);
					string behavioralFilename = m_Handler.GetPropertyValue(m_XBehavioralSequenceFile);

					// Path.GetFileName keeps the part after the last directory separator, so
					// "C:\Patterns\hs_data.txt" gives "hs_data.txt". A null path gives null, and a
					// path ending in a separator gives an empty string.
					m_Handler.SetPropertyValue(m_XHsModeFileName, Path.GetFileName(hsFilename));
					m_Handler.SetPropertyValue(m_XLpModeFileName, Path.GetFileName(lpFilename));
					m_Handler.SetPropertyValue(m_XUlpModeFileName, Path.GetFileName(ulpFilename));
					m_Handler.SetPropertyValue(m_XBehavioralSequenceFileName, Path.GetFileName(behavioralFilename));
					break;
				}

				// Both frame modes share one branch, which reads the sequence-file properties
				// instead of the data files.
				case PatternModeType.FRAme:
				case PatternModeType.FRContinous:
				{
					string hsFilename = m_Handler.GetPropertyValue(m_XHsModeSequenceFile);
					string lpFilename = m_Handler.GetPropertyValue(m_XLpModeSequenceFile);
					string ulpFilename = m_Handler.GetPropertyValue(m_XUlpModeSequenceFile);
					string behaviorFilename = m_Handler.GetPropertyValue(m_XBehavioralSequenceFile);

					m_Handler.SetPropertyValue(m_XHsModeFileName, Path.GetFileName(hsFilename));
					m_Handler.SetPropertyValue(m_XLpModeFileName, Path.GetFileName(lpFilename));
					m_Handler.SetPropertyValue(m_XUlpModeFileName, Path.GetFileName(ulpFilename));
					m_Handler.SetPropertyValue(m_XBehavioralSequenceFileName, Path.GetFileName(behaviorFilename));
					break;
				}
			}

			// These calls sit after the switch, so they run for every mode: a mode that matches no
			// case sets no name but still marks all four pending.
			m_Handler.MakePropertyPending(m_XHsModeFileName);
			m_Handler.MakePropertyPending(m_XLpModeFileName);
			m_Handler.MakePropertyPending(m_XUlpModeFileName);
			m_Handler.MakePropertyPending(m_XBehavioralSequenceFileName);

			return executionState;
		}
	}
}
