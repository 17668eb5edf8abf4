/*
 * Reads licensing and demo state from process environment variables into one
 * ProtectionInterfaceData record, when the single VFProtection instance is created through
 * GetInstance. The constructor calls InitBlock, which first checks the application name variable:
 * if it is unset, the object reports Protected as false and no other variable is read. Otherwise
 * each value is read in turn: flags are true only for the exact text "1", and numbers that fail to
 * parse are stored as -1. The properties and GetInterfaceData then return that stored record
 * without reading the environment again.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    class VFProtection
    {
        private bool m_Protected;
        /// <summary>
        /// Holds the one instance built by GetInstance and stays null until the first call.
        /// </summary>
        private static VFProtection me = null;
        private ProtectionInterfaceData m_Data;

        void InitBlock()
        {
            if (m_UseEnvironment)
            {
                m_Data.ApplicationName = Environment.GetEnvironmentVariable("PCGI_ApplicationName");
                // An unset variable comes back as null. Returning here skips every later read, so
                // the demo, license, feature and counter fields keep their initial values.
                if (m_Data.ApplicationName == null)
                {
                    m_Protected = false;
                    return;
                }
                else
                {
                    m_Protected = true;
                }
                m_Data.UserName = Environment.GetEnvironmentVariable("PCGI_UserName");
                m_Data.UserAddress = Environment.GetEnvironmentVariable("PCGI_UserAddress");
                m_Data.UserCompany = Environment.GetEnvironmentVariable("PCGI_UserCompany");

                m_Data.SiteCode = Environment.GetEnvironmentVariable("PCGI_SiteCode");
                m_Data.MachineID = Environment.GetEnvironmentVariable("PCGI_MachineID");

                // Application status
                string env_var = Environment.GetEnvironmentVariable("PCGI_ApplicationStatus");
                m_Data.ApplicationStatus = (env_var == "1" ? true : false);

                // Demo features
                env_var = Environment.GetEnvironmentVariable("PCGI_DemoModeActive");
                m_Data.DemoModeActive = (env_var == "1" ? true : false);

                try
                {
                    // int.Parse throws on an unset (null) or non-numeric variable, and the catch
                    // turns either case into -1, so text such as "ten" gives -1.
                    m_Data.DemoUsesLeft = int.Parse(Environment.GetEnvironmentVariable("PCGI_DemoUsesLeft"));
                }
                catch (Exception)
                {
                    m_Data.DemoUsesLeft = -1;
                }
                try
                {
                    m_Data.DemoDaysLeft = int.Parse(Environment.GetEnvironmentVariable("PCGI_DemoDaysLeft"));
                }
                catch (Exception)
                {
                    m_Data.DemoDaysLeft = -1;
                }

                // Limited license
                env_var = Environment.GetEnvironmentVariable("PCGI_LimitedLicenseActive");
                m_Data.LimitedLicenseActive = (env_var == "1" ? true : false);

                try
                {
                    m_Data.LimitedLicenseDaysLeft = int.Parse(Environment.GetEnvironmentVariable("PCGI_LimitedLicenseDaysLeft"));
                }
                catch (Exception)
                {
                    m_Data.LimitedLicenseDaysLeft = -1;
                }

                m_Data.NextSiteCode = Environment.GetEnvironmentVariable("PCGI_NextSiteCode");
                m_Data.NextMachineID = Environment.GetEnvironmentVariable("PCGI_NextMachineID");

                m_Data.Features = new bool[16];
                // The loop runs from 1 to 16 so that the "00" format gives two-digit names, such
                // as Feature01 to Feature16, while the array slot is i - 1.
                for (int i = 1; i <= 16; ++i)
                {
                    try
                    {
                        env_var = Environment.GetEnvironmentVariable("PCGI_Feature" + i.ToString("00"));
                        m_Data.Features[i - 1] = (env_var == "1" ? true : false);
                    }
                    catch (Exception)
                    {
                        // Any exception while reading a feature variable marks that feature as
                        // enabled rather than disabled.
                        m_Data.Features[i - 1] = true;
                    }
                }

                m_Data.CustomCounters = new int[10];
                for (int i = 1; i <= 10; ++i)
                {
                    try
                    {
                        m_Data.CustomCounters[i - 1] = int.Parse(Environment.GetEnvironmentVariable("PCGI_Counter" + i.ToString("00")));
                    }
                    catch (Exception)
                    {
                        m_Data.CustomCounters[i - 1] = -1;
                    }
                }
            }
        }
        /// <summary>
        /// Field initializers run before the constructor body, so this flag is already true when
        /// InitBlock runs.
        /// </summary>
        bool m_UseEnvironment = true;
        VFProtection()
        {
            InitBlock();
        }
        public bool Protected
        {
            get
            {
                return m_Protected;
            }
        }

        public bool DemoMode
        {
            get
            {
                return m_Data.DemoModeActive;
            }
        }
        public int DemoDaysLeft
        {
            get
            {
                return m_Data.DemoDaysLeft;
            }
        }
        /// <summary>
        /// The first call builds the instance and reads the environment, and later calls return
        /// that same object, so later changes to the variables are not seen.
        /// </summary>
        public static VFProtection GetInstance()
        {
            if (me == null)
            {
                me = new VFProtection();
            }
            return me;
        }
        public ProtectionInterfaceData GetInterfaceData()
        {
            return m_Data;
        }
    }
}
