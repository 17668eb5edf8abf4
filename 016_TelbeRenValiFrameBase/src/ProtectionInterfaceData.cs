/*
 * Groups license and user details in a mutable struct of public fields. Copies of the struct share
 * the same Features and CustomCounters arrays, because arrays are reference types.
 */
namespace TelbeRen.ValiFrame.Base
{
	public struct ProtectionInterfaceData
	{
		public string ApplicationName;

		public string UserName;
		public string UserAddress;
		public string UserCompany;
		public string SiteCode;
		public string MachineID;

		public bool ApplicationStatus;

		public bool DemoModeActive;
		public int DemoDaysLeft;

		public int DemoUsesLeft;

		public bool LimitedLicenseActive;
		public int LimitedLicenseDaysLeft;

		public string NextSiteCode;
		public string NextMachineID;

		public bool[] Features;
		public int[] CustomCounters;
	}
}
