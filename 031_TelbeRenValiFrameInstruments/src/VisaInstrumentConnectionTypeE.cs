namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Other is 0 and the default; the three TcpIp members are 1 to 3, and Usb is 4.
	/// </summary>
	public enum VisaInstrumentConnectionTypeE {
		Other,
		TcpIp_socket,
		TcpIp_hislip,
		TcpIp_inst,
		Usb,
	}
}
