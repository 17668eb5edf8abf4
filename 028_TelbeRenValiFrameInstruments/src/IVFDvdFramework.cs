using System;
using System.IO;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Represents the ValiFrame Test framework that interfaces to oscilloscopes and DCAs
	/// </summary>
	public interface IVFDvdFramework
	{
		/// <summary>
		/// Connects to the specified oscilloscope via its VISA address or gets and existing remote connection if scope is already running.
		/// </summary>
		/// <param name="address"> The address of the scope to connect to.  
		/// Must not be null or empty.</param>
		/// <param name="timeOut"> The timeout property set on the scope's IO.</param>
		/// <param name="queryIdentity">queryIdentity Get the Scope's *IDN? if this param is true.</param>
		/// <param name="performReset">performReset Perform the Instrument Reset (*RST) oscope if this param is true</param>
		void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset);
		/// <summary>
		/// Starts a virtual run, will execute all Test until EndVirtualRun() is called. Middleware calls.
		/// </summary>
		void StartVirtualRun();
		/// <summary>
		/// Ends a virtual run, hre in case further middleware commands need to be added here.
		/// </summary>
		void EndVirtualRun();
		/// <summary>
		/// Returns whether a .NET Remoting connection could be made, without throwing.
		/// </summary>
		bool TryConnectDotNetRemoting();
		/// <summary>
		/// Disconnects from all scopes and stops, if possible, any running scope application from running.
		/// </summary>
		void Disconnect();
		/// <summary>
		/// Stops the currently running test but keeps the connection to the scope active.
		/// </summary>
		void Abort();
		/// <summary>
		/// Turns all of the message boxes that the framework generates off.  
		/// This would be useful if ValiFrame was being run programmatically and did not need user input.  
		/// Note if this is set while a measurement is running, <see cref="IVFDvdFramework.ClearMessages"/> should be called to clear any outstanding messages.
		/// </summary>
		/// <param name="val">val	if true, suppress all message boxes.  If false, turns message boxes back on.</param>
		void SuppressMessages(bool val);
		/// <summary>
		/// Allows users to change certain internal configurations of the ValiFrame framework.  
		/// Specific options that can be set here include LOGGING_PERFORMANCE_METRICS, MAX_BUFFER_SIZE_BYTES, and ZERO_INTERNAL_OFFSET_BEFORE_CAPTURE.
		/// </summary>
		/// <param name="id">id	The id of the configuration.</param>
		/// <param name="val">val The new value.</param>
		void SetConfig(string id, string val);
		/// <summary>
		/// Gets a specific ValiFrame framework configuration value.
		/// </summary>
		/// <param name="id">id The id of the configuration to retrieve.</param>
		/// <returns>The config value.</returns>
		string GetConfig(string id);
		/// <summary>
		/// returns a listing of all of the various ValiFrame framework configurations.
		/// </summary>
		/// <returns>A linefeed-delimited listing of all of the ValiFrame framework configurations.</returns>
		string GetAllConfigs();
		/// <summary>
		/// returns the current version of the ValiFrame framework.
		/// </summary>
		/// <returns>The version of the ValiFrame framework.</returns>
		string GetFrameworkVersion();
		/// <summary>
		/// Turn on internal debugging.  Will generate lots of extra debug data files.  
		/// Stored in subfolders of the user data directory labeled TestXXX.
		/// </summary>
		void SetDebugMode(bool val);
		/// <summary>
		/// Sets settings for infiniiSim <see href="VFInfiniiSimOptions"/>.
		/// </summary>
		/// <param name="scopeChannel">the integer representation of the oscilloscope channel</param>
		/// <param name="settings">settings for infiniiSim <see href="VFInfiniiSimOptions"/></param>
		void SetInfiniiSimSettings(int scopeChannel, VFInfiniiSimOptions settings);
		/// <summary>
		/// Load setting from the file specified by <paramref name="filename"/>.
		/// Only the test measurement seetings are loaded.
		/// Calibrations, hosts, ports & other scopeapp settings are unaffected.
		/// </summary>
		/// <param name="filename">The file name to load from.</param>
		void LoadSetting(string filename);
		/// <summary>
		/// Saves the current test measurement settings to file specified by <paramref name="filename"/>.
		/// </summary>
		/// <param name="filename">The file name to save to.</param>
		void SaveSetting(string filename);
		/// <summary>
		/// Stop any currently running measurements and reset the framework.
		/// </summary>
		/// <returns>Returns false if the a measurement was running or we failed to stop the previous test.
		/// Returns true if there was no measurement running or we successfully stopped the measurement.</returns>
		bool Reset();
		/// <summary>
		/// Start Measurements.
		/// </summary>
		void Start();
		/// <summary>
		/// Stop Measurements.
		/// </summary>
		void Stop();

		/// <summary>
		/// Clears all results from the list of results without clearing the screen (Kludge)
		/// </summary>
		void ClearAllResults();

		/// <summary>
		/// Stop any currently running measurements, reset the framework, but retain the Switch state.
		/// </summary>
		/// <returns>Returns false if the a measurement was running or we failed to stop the previous test.
		/// Returns true if there was no measurement running or we successfully stopped the measurement.</returns>
		bool ResetPreserveSwitch();
		/// <summary>
		/// Executes the test specified by <paramref name="id"/>.
		/// Note, Test ID's change from release to release so please refer to the appropriate documentation before specifying them.
		/// </summary>
		/// <param name="id">The Id of the test to be run.</param>
		/// <param name="additionalDescription">An optional human readable description which will be displayed along with the test's label and other information 
		/// </param>
		/// <param name="result">test results.</param>
		/// <param name="expectedResultIds">An optional paramater specifying the expected number of test results.</param>
		/// <returns>Returns true if successful, false otherwise.</returns>
		bool RunTest(int id, string additionalDescription, out IVFDvdMeasurementResult result, params int[] expectedResultIds);

		/// <summary>
		/// Dumps all of the test ids that are current supported by the runnning ValiFrame Framework.
		/// </summary>
		/// <param name="filename">The name of the file to save the Ids to or null if using JScope.</param>
		void DumpTestIds(string filename);
		/// <summary>
		/// Query for remote testers driver's revision
		/// </summary>
		string DriverRevision { get; }

		/// <summary>
		/// Return a file stream of the remote file 
		/// </summary>
		/// <returns>file stream on the remote file</returns>
		/// <exception cref="FileLoadException">The File requested was not found</exception>
		/// <exception cref="InvalidOperationException">If instrument is not currently connected</exception>
		FileStream GetRemoteFile(string filename);

		/// <summary>
		/// Query for remote scope asset's version major,minor,... 
		/// </summary>
		Version ScopeAppVersion { get; }

		/// <summary>
		/// Returns whether or not a test is available with the current set of options and switch matrix selections.
		/// </summary>
		bool IsTestAvailable(int testID);

		/// <summary>
		/// Is there a remote tester available
		/// </summary>
		bool IsRemoteTesterAvailable { get; }

		/// <summary>
		/// Returns whether or not the ValiFrame Framework is currently running.
		/// </summary>
		/// <returns>True if the ValiFrame Framework is running, false otherwise.</returns>
		bool Running();

		#region Switch Matrix

		/// <summary>
		/// Connects to the Keysight Infiniium Tx Swtich via its VISA address.
		/// </summary>
		/// <param name="address">Address of the scope to connect to.</param>
		void ConnectToSwitch(string address);

		/// <summary>
		/// Disconnects from the switch.
		/// </summary>
		void DisconnectSwitch();

		/// <summary>
		/// Runs the Tx Switch Configuration Calibration.
		/// </summary>
		/// <param name="fileName">Name of the file to save the results to.</param>
		/// <param name="instructionMessage">Instructions to display before each path is measured.  
		///Should have a userInfo variable in it to make sure information comes out at correctly.</param>
		/// <param name="testPointsToDeEmbed">two dimensional array containing the test node combinations to acquire background data for.</param>
		bool RunTxSwitchConfigCal(string fileName, string instructionMessage, string[,] testPointsToDeEmbed);

		/// <summary>
		/// Loads the S-Params from file and sets them as the current configuration of mapped test points  
		/// </summary>
		void LoadTxSwitchConfig(string fileName, string[,] testPointsToDeEmbed);

		/// <summary>
		/// Queries Switch Matrix for the Path's normalization mode.
		/// </summary>
		/// <returns>IVFSwitchMatrix</returns>
		IVFSwitchMatrixNormalizationMode SwitchMatrixGetPathNormMode(string port1, string port2);

		/// <summary>
		/// Queries Switch Matrix for the Path's PrecisionProbe settings. 
		/// </summary>
		/// <returns>IVFPrecisionProbeOptions.</returns>
		IVFPrecisionProbeOptions SwitchMatrixGetPathPrecisionProbe(string port1, string port2);

		/// <summary>
		/// Queries Switch Matrix for the Path's infiniiSim settings. returns NULL if path does not exist.
		/// </summary>
		/// <returns>IVFInfiniiSimOptions.</returns>
		IVFInfiniiSimOptions SwitchMatrixGetPathInfiniiSim(string port1, string port2);
		#endregion
	}
}
