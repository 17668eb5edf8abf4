/*
 * Holds the identification recorded for one sequence run: an integer sequence ID, a user label and
 * an array of named user parameters, each wrapped in a VF value object, plus the run's
 * VFRuntimeInfo. The constructor registers the wrapped ID, label and initial parameters in the
 * base object list. GetObjectData writes the values under fixed keys and the serialization
 * constructor reads the same keys back. UserParameterToString and StringToUserParameter turn the
 * label and parameters into a pipe-delimited string and back.
 */
using System;
using System.Runtime.Serialization;
using System.Data;
using System.Collections.Generic;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Sequence
{
    [Serializable]
	public class VFSequenceInfo : VFObjectList, IVFSequenceInfo, ISerializable 
	{
		/// <summary>
		/// Instance field initializers run before this body, so the ID, label and default "Default"
		/// parameter already exist when they are added to the list.
		/// </summary>
		public VFSequenceInfo(string name) : base(name)
		{	
            // Add fields to new sequence info class
            this.Add(m_sequenceID);
            this.Add(m_userLabel);
            this.AddRange(m_userParameter);
        }
		
        /// <summary>
        /// Chains to the name constructor so the default objects are created and registered first,
        /// then overwrites their values from the stored keys.
        /// </summary>
        public VFSequenceInfo(SerializationInfo info, StreamingContext context) : this(info.GetString("Name"))
        {
            // Set sequence ID
            this.SequenceID = info.GetInt32("SequenceID");

            // Set user label
            this.UserLabel = info.GetString("UserLabel");

            // User parameters
            try
            {
                // If "UserParameterCount" is missing, GetInt32 throws a SerializationException
                // that is caught below, and the single "Default" parameter from the field
                // initializer is kept.
                int count = info.GetInt32("UserParameterCount");
                if (count <= 0)
                {
                    // A stored count of zero comes from GetObjectData writing 0 for a null array,
                    // so null is restored here.
                    this.m_userParameter = null;
                }
                else
                {
                    this.m_userParameter = new VFString[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Pairs are read by index, e.g. count 2 reads
                        // UserParameterName0/UserParameterValue0 and then
                        // UserParameterName1/UserParameterValue1.
                        this.m_userParameter[i] = new VFString(info.GetString("UserParameterName" + i), info.GetString("UserParameterValue" + i));
                    }
                }
            }
            catch (SerializationException) { }

            //Runtime info
            this.RuntimeInfo = (VFRuntimeInfo)info.GetValue("RuntimeInfo", RuntimeInfo.GetType());
        }

        private VFInteger m_sequenceID = new VFInteger("Sequence ID", 0);
		public int SequenceID
		{
			get { return m_sequenceID.Value; }
			set { this.m_sequenceID.Value = value; }
		}

        private VFRuntimeInfo m_runtimeInfo = new VFRuntimeInfo();
        public VFRuntimeInfo RuntimeInfo
        {
            get { return this.m_runtimeInfo; }
            set { this.m_runtimeInfo = value; }
        }

        private VFString m_userLabel = new VFString("User Label", "");
        public string UserLabel
        {
            get { return this.m_userLabel.Value; }
            set { this.m_userLabel.Value = value; }
        }

        private VFString[] m_userParameter = new VFString[] { new VFString("Default", "") };
        public VFString[] UserParameter
        {
            get { return this.m_userParameter; }
            set { this.m_userParameter = value; }
        }

        /// <summary>
        /// Builds "User Label|label|name|value|..." with a trailing pipe, e.g. label "A" and one
        /// parameter (T, 25) give "User Label|A|T|25|". Pipes are removed from parameter names and
        /// values but not from the label.
        /// </summary>
        public string UserParameterToString()
        {
            string s = "";
            if (m_userLabel != null)
            {
                s += "User Label" + "|" + m_userLabel.Value + "|";
            }
            if (m_userParameter != null)
            {
                for (int i = 0; i < m_userParameter.Length; i++)
                {
                    string name = m_userParameter[i].Name;
                    string val = m_userParameter[i].Value;

                    name = name.Replace("|", "");
                    val = val.Replace("|", "");

                    s += name + "|" + val + "|";
                }
            }
            return s;
        }

        /// <summary>
        /// Splitting "User Label|A|T|25|" gives five parts. The label becomes "A", i starts at 2,
        /// the pair (T, 25) is read, and the trailing empty part is dropped because at i = 4, i + 1
        /// &lt; 5 fails. Input with no pipe leaves everything unchanged.
        /// </summary>
        public void StringToUserParameter(string userParameters)
        {
            string[] list = userParameters.Split('|');
            if (list.Length > 1)
            {
                int i = 0;
                if (list[0] == "User Label")
                {
                    m_userLabel.Value = list[1];
                    i = 2;
                }
                
                List<VFString> p = new List<VFString>();
                for (; i + 1 < list.Length; i+=2)
                {
                    p.Add(new VFString(list[i], list[i + 1]));
                }
                m_userParameter = p.ToArray();
            }
        }

        #region | X M L |

        /// <summary>
        /// Writes a count of 0 for a null array so the serialization constructor can tell that case
        /// apart from a missing key.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Save sequence identification
            info.AddValue("SequenceID", SequenceID);

            // Save user parameters
            info.AddValue("UserLabel", UserLabel);
            if (m_userParameter != null)
            {
                info.AddValue("UserParameterCount", m_userParameter.Length);
                for (int i = 0; i < m_userParameter.Length; i++)
                {
                    info.AddValue("UserParameterName" + i, m_userParameter[i].Name);
                    info.AddValue("UserParameterValue" + i, m_userParameter[i].Value);
                }
            }
            else
            {
                info.AddValue("UserParameterCount", 0);
            }

            // Save runtime info
            info.AddValue("RuntimeInfo", RuntimeInfo);

            info.AddValue("Name", Name);
        }

        #endregion
    }
}
