/*
 * Declares the contract for an HDMI frame generator: connection state, content and colour
 * settings, clock and level control, data packets, pattern generation and Start, Stop and Abort,
 * with a Progress event for status. System.Windows.Forms is imported because FillParameters takes
 * a DataGridViewRowCollection.
 */
using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	/// <summary>
	/// Handlers receive the sender, a text message and a double; the delegate sets no scale for the
	/// number.
	/// </summary>
	public delegate void ProgessHandler(object sender, string progessMessage, double progress);

	public interface IVFHdmiFrameGenerator {

		event ProgessHandler Progress;

		//Connection
		bool Connected { get; }
		void Disconnect();

		//Content
		ColorScale CScale { get; set; }
		bool MaxLineMode { get; set; }
		ContentInformation Content { get; set; }
		bool Valid { get; }

		//Clock
		double ClockRate { get; }
		/// <summary>
		/// FrameRate can be set, but ClockRate and PixelClock have only getters, so this interface
		/// can read them and never set them.
		/// </summary>
		double FrameRate { get; set; }

		//Levels
		double PixelClock { get;  }

		double BitsPerLine { get; }

		void SetClockDataDelay(double delay);
		void SetLevels(double ampClock, double ampData, double v_icm);
	
		//Parameters
		ColorDepthE ColorDepth { get; set; }
		ColorSpaceE ColorMode { get; set; }
		FrameParameter Parameter { get; set; }
		/// <summary>
		/// videoMode is a plain string; GetVideoModes is the only source of mode names in this
		/// interface.
		/// </summary>
		void SetParameters(string videoMode, ColorDepthE colorDepth, ColorSpaceE colorspace);

		//Filler
		bool Scrambled { get; set; }
		bool FillWithNullPackets { get; set; }

		string[] GetVideoModes();
		
		void FillParameters(DataGridViewRowCollection rows);
		
		void InitInstruments(bool applySetting);
		void StoreSequence(string filename);

		
		void GeneratePattern();

		DataPacket[] GetPackets();
		void SetPackets(DataPacket[] packets);
		void SetPacket(DataPacket dp);
		/// <summary>
		/// Takes two amplitude, frequency and phase triples and a flag; the interface fixes no
		/// units for them.
		/// </summary>
		void SetJitter(bool isDataJitter, double amp, double freq, double phase, double amp2, double freq2, double phase2);
		void Stop();
		void Start();
		void Abort();
	}
}
