/*
 * Assigns each of 70 feature identifiers an explicit integer, running without gaps from 0 to 69 in
 * declaration order. Because every value is written out, the numbers stay fixed if members are
 * moved in the source, and a new member must take a number that is not yet used, the next being
 * 70.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum VFFeatureE
	{
		/// <summary>
		/// Receive and transmit entries for one standard sit next to each other, but their order
		/// varies: Usb2_Tx is 38 and Usb2_Rx is 39, while Usb3_Rx is 40 and Usb3_Tx is 41.
		/// </summary>
		Pci_Express1_Rx = 0,
		Pci_Express1_Tx = 1,
		Pci_Express2_Rx = 2,
		Pci_Express2_Tx = 3,
		Pci_Express3_Rx = 4,
		Pci_Express3_Tx = 5,
		Pci_Express3_Eq = 6,
		Hdmi1_3_Rx = 7,
		Hdmi1_3_Tx = 8,
		Hdmi1_3_Protocol = 9,
		Hdmi1_4_CableTest = 10,
		Hdmi1_4_Rx = 11,
		Hdmi1_4_Awg_Rx = 12,
		Hdmi1_4_Protocol = 13,
		Hdmi2_0_Protocol = 14,
		Hdmi1_4_Tx = 15,
		Hdmi2_0_Rx_ParBERT = 16,
		Hdmi2_0_Rx_AWG = 17,
		Heac = 18,
		Mhl_Rx = 19,
		Mhl_Tx = 20,
		Mhl_Awg_Rx = 21,
		Mhl2_Rx = 22,
		Mhl2_Tx = 23,
		Mhl2_Awg_Rx = 24,
		Mhl_CableTmds = 25,
		Mhl3_Rx = 26,
		Mhl3_Awg_Rx = 27,
		Mhl3_Tx = 28,
		Mhl3_Sink_Tx = 29,
		MipiDPhy1_Rx = 30,
		MipiDPhy1_2_Rx = 31,
		MipiDPhy1_Tx = 32,
		MipiDPhy1_Ppi = 33,
		MipiMPhy1_Rx = 34,
		MipiMPhy1_Tx = 35,
		MipiMPhy3_Rx = 36,
		MipiMPhy3_Tx = 37,
		Usb2_Tx = 38,
		Usb2_Rx = 39,
		Usb3_Rx = 40,
		Usb3_Tx = 41,
		Usb3_CableTest = 42,
		Usb_TypeC_CableTest = 43,
		Usb3_1_Rx = 44,
		Usb3_1_Tx = 45,
		Sata2_Rx = 46,
		Sata2_Tx = 47,
		Sata2_Tdr = 48,
		Sata3_Rx = 49,
		Sata3_Tx = 50,
		DisplayPort1_1_Rx = 51,
		DisplayPort1_1_Tx = 52,
		DisplayPort1_2_Rx = 53,
		DisplayPort1_2_Tx = 54,
		EmbeddedDP1_4_Rx = 55,
		MyDP1_0_Rx = 56,
		Thunderbolt_Rx = 57,
		Uhs2_Rx = 58,
		Uhs2_Tx = 59,
		UserProgramming = 60,
		Database = 61,
		Multilane = 62,
		PowerSwitchAutomation = 63,
		BerReader = 64,
		OfflineOnly = 65,
		RemoteOnly = 66,
		DemoAll = 67,		// Being replaced by DemoAll2 on interface
		DemoAll2 = 68,
		Unknown = 69		// Placed at end to not change enum values of existing features
	};
}
