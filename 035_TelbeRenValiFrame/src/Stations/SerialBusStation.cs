/*
 * Station that owns the database connection and the DVD framework used by serial-bus procedures.
 * The constructor loads the Offline flag from the Database property group and, when
 * EnvironmentalControl.dll sits next to the running assembly, loads it through reflection and
 * connects the climate chamber. OnCreate picks an offline or product database based on that flag
 * and the license. Init then stores runtime info once per station and sequence info on every init.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.DataBase;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Log2;
using System.IO;
using TelbeRen.ValiFrame.Instruments;
using System.Reflection;

namespace TelbeRen.ValiFrame.Stations
{
	public class  SerialBusStation: VFStation
	{
        /// <summary>
        /// Exposed through the virtual DvdFramework property, which DvdFrameworkProcedure reads in
        /// OnCreate.
        /// </summary>
        protected VFDvdFramework m_DvdFramework = null;
		/// <summary>
		/// Stays null until OnCreate assigns it, which is why Init checks for null.
		/// </summary>
		private IVFDataBase m_dataBase = null;

		// Additional plug-in database connection parameter
		private VFBoolean m_dataBaseOffline = new VFBoolean("Offline", true);
		
		// Construction/destruction
		/// <summary>
		/// Default constructor. Calls parent class constructor
		/// and initializes private data.
		/// </summary>
		public SerialBusStation(string name) : base(name)
		{      
			// prepare adding features even in read-only mode
			m_dataBaseOffline.Description = "\"True\": Database is not used; \"False\": Database will be used" +
				"\nThis feature becomes active after the next ValiFrame start";
            
			// BEGIN Database initialization
            VFPropertyOwner dataBase = new VFPropertyOwner("Database");
			// The default value of true means no database is used unless the loaded settings say
			// otherwise.
			dataBase.Properties.Add(m_dataBaseOffline);
			dataBase.Properties.Load(@"Database\");            
            
            
			// END Database initialization

            string path = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName;


            try
            {
                // The DLL is optional. If the file is missing, this step is skipped without a
                // message.
                if (File.Exists(path + "\\EnvironmentalControl.dll"))
                {

                    //load EnvironmentalControl DLL without a static reference
                    Assembly a = Assembly.LoadFrom(path + "\\EnvironmentalControl.dll");
                    a.GetModules();
                    a.GetType("EnvironmentalControl");
                    // The type list is only written to the console.
                    Type[] mytypes = a.GetTypes();
                    foreach (Type type in mytypes)
                    {
                        System.Console.WriteLine(type.ToString());
                    }

                    // Assembly.CreateInstance returns null when the type name is not found.
                    // Connect then throws, and the handler below logs that exception.
                    m_ClimateChamber = (IVFEnvironmentalControl)a.CreateInstance("TelbeRen.ValiFrame.Instruments.EnvironmentalControl");

                    m_ClimateChamber.Connect();

                }

            }
                catch (Exception E)
            {
                Log(VFLogSeverityTypeE.Warning, "Cannot load Environmental control. Reason: " + E.Message);
                // Reflection failures often carry the real cause in the inner exception, so it is
                // logged as well.
                if (E.InnerException != null)
                    Log(VFLogSeverityTypeE.Warning, "Details: " + E.InnerException.Message);
            }

        }

		public bool DataBaseOffline
		{
			get
			{
				return m_dataBaseOffline.Value;
			}
		}
		
		public IVFDataBase DataBase
		{
			get
			{
				return  m_dataBase;
			}
		}

		public override bool OnCreate()
		{
			if (!base.OnCreate()) return false;
			
			// create appropriate database object
			if (this.DataBaseOffline)
			{
				m_dataBase = new VFOfflineDataBase();
			}
			else
			{
                VFSplashScreen.Instance.SetStatusMessage("Connecting to Database");
				// Without the database license, the user is warned, an offline database is used,
				// and the Offline flag is set to true.
				if (VFFeatureManager.Instance.FeatureAvailable(VFFeatureE.Database))
				{
					m_dataBase = new VFProductDataBase();
				}
				else
				{
					MessageBox.Show("Database license not found! Offline Database connection will be used!", 
						"Missing license",
						MessageBoxButtons.OK,MessageBoxIcon.Error);
					m_dataBase = new VFOfflineDataBase();
					m_dataBaseOffline.Value = true;
				}
			}

			return true;
		}

		protected override bool Init()
		{
			if (!base.Init()) return false;

			if(this.DataBase != null)
			{
				// store runtime info in the database
				if(m_FirstStationInit)
				{
					VFRuntimeInfo runtimeInfo = VFSequenceTarget.Sequencer.RuntimeInfo;
					runtimeInfo.TestSoftwareVersion = this.SoftwareVersion;
					if (!this.DataBase.StoreRuntimeInfo(ref runtimeInfo))
					{
						Log(VFLogSeverityTypeE.Critical, "Could not store runtime info in database");
						return false;
					}
					// The ID assigned by the database through the ref argument is copied back onto
					// the sequencer's runtime info for later storage calls.
					VFSequenceTarget.Sequencer.RuntimeInfo.RuntimeID = runtimeInfo.RuntimeID;
          Log(VFLogSeverityTypeE.Info, "Runtime info successfully stored in database");

					this.m_FirstStationInit = false;
				}

				// store sequence info to database
				VFSequenceInfo seqInfo = VFSequenceTarget.Sequencer.SequenceInfo;
				if (!this.DataBase.StoreSequenceInfo(ref seqInfo))
				{
					Log(VFLogSeverityTypeE.Critical, "Could not store sequence info in database");
					return false;
				}
				// The ID from the database is kept on the sequencer's sequence info in the same
				// way.
				VFSequenceTarget.Sequencer.SequenceInfo.SequenceID = seqInfo.SequenceID;
				Log(VFLogSeverityTypeE.Info, "Sequence info successfully stored in database");
			}
			else
			{
				Log(VFLogSeverityTypeE.Warning, "No database connection");
			}

			return true;
		}

		public virtual VFDvdFramework DvdFramework
		{
			get
			{
				return m_DvdFramework;
			}
		}

		/// <summary>
		/// Does nothing here. It is virtual so that derived stations can check an instrument at the
		/// given address.
		/// </summary>
		public virtual void CheckConnection(IVFInstrument instrument, string address)
		{}
		
	}
}
