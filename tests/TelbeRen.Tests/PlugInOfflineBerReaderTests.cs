using System.Threading;
using BerReader;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 032 (PlugInOfflineBerReader): the operator's decision. Init/ResetDut/Stop/GetCounter open their forms through
	/// Application.Current (WPF), which Mono lacks; the decision the form reports back is tested.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class PlugInOfflineBerReaderTests
	{
		private class DecidedReader : PlugInOfflineBerReader
		{
			// The callback ShowUserDecisionDialog hands the decision form, and the button GetCounter reads after it.
			public DialogButtonEvent Callback { get { return new DialogButtonEvent(SynchronizedUserDecisionDialog_ButtonPressed); } }
			public ButtonE Pressed { get { return m_PressedButton; } }
		}

		[Fact]
		public void Job2_OperatorsDecisionReachesTheReader()
		{
			IVFComponentClass instance;
			Assert.True(new BerReader.VFInstanceCreator().CreateInstance(out instance));
			Assert.IsAssignableFrom<IBerReader>(instance);
			Assert.Contains(instance, VFVersions.GetInstance().Modules);

			DecidedReader reader = new DecidedReader();
			foreach (ButtonE button in new[] { ButtonE.Red, ButtonE.Green, ButtonE.Cancel })
			{
				// The form raises it on the UI thread, not on the thread that waits in GetCounter.
				Thread ui = new Thread(() => reader.Callback(button));
				ui.Start();
				ui.Join();
				Assert.Equal(button, reader.Pressed);
			}
		}
	}
}
