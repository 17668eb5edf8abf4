/*
 * Holds one data packet as a byte array whose first 3 bytes are the header and the rest the body.
 * It keeps three other views in step with that array: binary-text strings for header and body,
 * produced by HdmiCoding, and per-byte description labels. Every setter ends up writing m_bPacket.
 * The header paths (bPacket, bHeader, sHeader) also rebuild the header string and call
 * InitDescriptions, which takes PacketType from the first 8 characters of that string. Body-only
 * setters skip the labels because they depend only on the header and the static MhlMode flag.
 */
using System;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    /// <summary>
    /// ISerializable takes over binary serialization, so only the two values written in
    /// GetObjectData are stored; the strings, labels and coder object are rebuilt on load.
    /// </summary>
    [Serializable]
    public class DataPacket : ISerializable
    {
        public bool Enabled;
        /// <summary>
        /// Converts between byte arrays and binary-digit strings; created lazily by InitHdmiCoding
        /// because the deserialization constructor never assigns it directly.
        /// </summary>
        private HdmiCoding m_HdmiCoding;
        /// <summary>
        /// Binary text of the 3 header bytes, 24 characters when set through sHeader; PacketType
        /// parses its first 8 characters. It stays null until a header path assigns it, and bHeader
        /// = null sets it to an empty string, both of which make PacketType return NotDefined.
        /// </summary>
        private string m_Header = null;
        /// <summary>
        /// Binary text of the body bytes; written by sData and the bPacket setter, and set to an
        /// empty string by bData = null without touching m_bPacket.
        /// </summary>
        private string m_Data = null;
        /// <summary>
        /// Packet bytes: index 0..2 are the header, 3 onward the body. All byte getters read from
        /// here; null until a packet or header is assigned.
        /// </summary>
        private byte[] m_bPacket;
        /// <summary>
        /// Labels for the 28 body bytes and the 3 header bytes, rebuilt by InitDescriptions
        /// whenever the header changes; null until then.
        /// </summary>
        string[] dataDescription;
        string[] headerDescription;
        /// <summary>
        /// Static, so one value is shared by every packet; it changes the VendorSpecific body
        /// labels, but only for packets whose labels are rebuilt after it is set.
        /// </summary>
        public static bool MhlMode = false;

        /// <summary>
        /// The source's array goes through the bPacket setter, which keeps the reference itself, so
        /// the copy and the source share one byte array until either replaces it. The strings and
        /// labels are recomputed from that array, and the coder is created first because the setter
        /// needs it.
        /// </summary>
        public DataPacket(DataPacket dp)
        {
            dataDescription = null;
            headerDescription = null;
            Enabled = dp.Enabled;
            m_HdmiCoding = new HdmiCoding();
            bPacket = dp.bPacket;
        }

        /// <summary>
        /// Assigns through bPacket, so a null array or one shorter than 3 bytes is ignored: the
        /// packet stays empty, with null header, body and labels, while Enabled is already true.
        /// </summary>
        public DataPacket(byte[] pPacket)
        {
            dataDescription = null;
            headerDescription = null;
            m_bPacket = null;
            m_HdmiCoding = new HdmiCoding();
            Enabled = true;
            bPacket = pPacket;
        }

        /// <summary>
        /// Starts from 27 zero bytes: 3 header bytes plus 24 body bytes.
        /// </summary>
        public DataPacket()
            : this(new byte[27])
        {
        }

        public String sHeader
        {
            get { return m_Header; }
            set
            {
                // Exactly 24 characters are required, one per header bit (3 bytes x 8).
                if (value.Length != 24)
                    throw (new Exception("Invalid Header size, needs to have 3 bytes"));
                m_Header = value;
                InitHdmiCoding();
                byte[] tmp = m_HdmiCoding.Bin2ByteArray(sHeader);
                // With no packet yet, a header-only 3-byte array is created; otherwise only bytes
                // 0..2 are overwritten and the body bytes are kept. m_Data is left as is because
                // the body did not change.
                if (m_bPacket == null || m_bPacket.Length < 3)
                {
                    m_bPacket = new byte[3];
                }
                for (int i = 0; i < 3; i++)
                {
                    m_bPacket[i] = tmp[i];
                }
                // The packet type may have changed with the header, so the labels are rebuilt.
                InitDescriptions();
            }
        }

        public String sData
        {
            get { return m_Data; }
            set
            {
                // The packet is rebuilt as a new array: the current 3 header bytes followed by the
                // converted body, so the packet length follows this string, not the old size. If
                // Bin2ByteArray returns 10 bytes, the packet becomes 13 bytes. This needs
                // m_bPacket to hold at least 3 bytes and m_HdmiCoding to exist already, and unlike
                // bData it applies no length limit.
                m_Data = value;
                byte[] tmp = m_HdmiCoding.Bin2ByteArray(value);
                byte[] newArr = new byte[tmp.Length + 3];
                for (int i = 0; i < 3; i++)
                {
                    newArr[i] = m_bPacket[i];
                }
                for (int i = 3; i < newArr.Length; i++)
                {
                    newArr[i] = tmp[i - 3];
                }
                // A new array replaces the old one, so an array obtained earlier through bPacket,
                // or shared with a copied packet, no longer tracks this packet.
                m_bPacket = newArr;
            }
        }

        public string[] DataDescription
        {
            // Returns the internal array itself; a header change allocates a new one, so a
            // reference taken earlier keeps the old labels.
            get { return dataDescription; }
        }

        public string[] HeaderDescription
        {
            get { return headerDescription; }
        }

        public byte[] bHeader
        {
            get
            {
                // Returns a copy of bytes 0..2, so changing the result does not alter the packet;
                // null when fewer than 3 bytes exist.
                if (m_bPacket == null || m_bPacket.Length < 3)
                    return null;
                byte[] tmp = new byte[3];
                for (int i = 0; i < 3; i++)
                {
                    tmp[i] = m_bPacket[i];
                }
                return tmp;
            }
            set
            {
                // A null header only clears m_Header to an empty string; the packet bytes and
                // labels stay as they were, while PacketType now reports NotDefined.
                if (value == null)
                {
                    m_Header = "";
                    return;
                }
                if (value.Length != 3)
                    throw (new Exception("Invalid byte array length, must be 3 for the packet header."));
                InitHdmiCoding();
                if (m_bPacket == null || m_bPacket.Length < 3)
                {
                    m_bPacket = new byte[3];
                }
                for (int i = 0; i < 3; i++)
                {
                    m_bPacket[i] = value[i];
                }
                // The header string is built from the passed array, which holds the same bytes
                // just copied into the packet.
                m_Header = m_HdmiCoding.ByteArray2Bin(value);
                InitDescriptions();
            }
        }

        public byte[] bData
        {
            get
            {
                // A header-only (3-byte) packet yields null rather than an empty array, as does a
                // missing packet.
                if (m_bPacket == null || m_bPacket.Length < 4)
                    return null;
                // Copy of bytes 3..end; for the default 27-byte packet this is 24 bytes.
                byte[] tmp = new byte[m_bPacket.Length - 3];
                for (int i = 3; i < m_bPacket.Length; i++)
                {
                    tmp[i - 3] = m_bPacket[i];
                }
                return tmp;
            }
            set
            {
                if (value == null)
                {
                    // Null clears only the body string; m_bPacket keeps its body bytes.
                    m_Data = "";
                    return;
                }
                // At most 28 body bytes are accepted, the same count as the body labels. A shorter
                // body shrinks the packet, because sData rebuilds it at 3 + length bytes.
                if (value.Length > 28)
                    throw (new Exception("Invalid byte array length, must 28 or less for the packet content."));
                InitHdmiCoding();
                // Goes through binary text and the sData setter, which rebuilds m_bPacket from the
                // current header plus these bytes.
                sData = m_HdmiCoding.ByteArray2Bin(value);
            }
        }

        public byte[] bPacket
        {
            get
            {
                return m_bPacket;
            }
            set
            {
                // Null or fewer than 3 bytes is ignored without an error, leaving every field
                // unchanged.
                if (value == null || value.Length < 3)
                    return;
                // The caller's array is kept by reference, not copied. Later writes to it change
                // this packet's bytes without refreshing m_Header, m_Data or the labels.
                m_bPacket = value;
                InitHdmiCoding();
                byte[] header = new byte[3];
                for (int i = 0; i < 3; i++)
                {
                    header[i] = value[i];
                }
                // A 3-byte packet gives an empty body array here, and m_Data then holds the text
                // of no bytes.
                byte[] data = new byte[value.Length - 3];
                for (int i = 3; i < value.Length; i++)
                {
                    data[i - 3] = value[i];
                }
                m_Header = m_HdmiCoding.ByteArray2Bin(header);
                m_Data = m_HdmiCoding.ByteArray2Bin(data);
                InitDescriptions();
            }
        }

        /// <summary>
        /// Builds fresh label arrays from PacketType: 3 header labels, with index 0 always "Header
        /// ID", and 28 body labels, matching the largest body bData accepts. The labels depend only
        /// on the type, not on the body bytes or the body length, so a shorter body still gets 28
        /// labels.
        /// </summary>
        private void InitDescriptions()
        {
            headerDescription = new string[3];
            headerDescription[0] = "Header ID";
            switch (PacketType)
            {
                case DataPacketE.Null:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.ACP:
                    headerDescription[1] = "ACP Type";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.AudioClock:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.AudioInfo:
                    headerDescription[1] = "Version Number=0x01";
                    headerDescription[2] = "Length=0x0A";
                    break;
                case DataPacketE.AudioSample:
                    headerDescription[1] = "0|0|0|layout|sample_present.sp3|sample_present.sp2|sample_present.sp1|sample_present.sp0";
                    headerDescription[2] = "B.3|B.2|B.1|B.0|sample_flat.sp3|sample_flat.sp2|sample_flat.sp1|sample_flat.sp0";
                    break;
                case DataPacketE.AviInfo:
                    headerDescription[1] = "Version= 0x02";
                    headerDescription[2] = "0|0|0|Length=13 (0x0D)";
                    break;
                case DataPacketE.DST:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.GamutMetaData:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.GeneralControl:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.HBR:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.ISRC1:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.ISRC2:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.MpegInfo:
                    headerDescription[1] = "Version Number=0x01";
                    headerDescription[2] = "Length=0x0A";
                    break;
                case DataPacketE.OneBitAudio:
                    headerDescription[1] = "Null Byte";
                    headerDescription[2] = "Null Byte";
                    break;
                case DataPacketE.SPD:
                    headerDescription[1] = "Version Number=0x01";
                    headerDescription[2] = "Length=0x19";
                    break;
                case DataPacketE.VendorSpecific:
                    headerDescription[1] = "Version=0x01";
                    headerDescription[2] = "000|Length";
                    break;
                case DataPacketE.Arbitrary:
                    headerDescription[1] = "Undefined";
                    headerDescription[2] = "Undefined";
                    break;
                case DataPacketE.NotDefined:
                    headerDescription[1] = "Undefined";
                    headerDescription[2] = "Undefined";
                    break;
            }
            dataDescription = new string[28];
            switch (PacketType)
            {
                case DataPacketE.Null:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.ACP:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "ACP Type Dependend";
                    }
                    break;
                case DataPacketE.AudioClock:
                    dataDescription[0] = "Null Byte";
                    dataDescription[1] = "0|0|0|0|CTS.19|CTS.18|CTS.17|CTS.16";
                    dataDescription[2] = "CTS.15|CTS.14|CTS.13|CTS.12|CTS.11|CTS.10|CTS.9|CTS.8";
                    dataDescription[3] = "CTS.7|CTS.6|CTS.5|CTS.4|CTS.3|CTS.2|CTS.1|CTS.0";
                    dataDescription[4] = "0|0|0|0|N.19|N.18|N.17|N.16";
                    dataDescription[5] = "N.15|N.14|N.13|N.12|N.11|N.10|N.9|N.8";
                    dataDescription[6] = "N.7|N.6|N.5|N.4|N.3|N.2|N.1|N.0";
                    for (int i = 7; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.AudioInfo:
                    dataDescription[0] = "Checksum";
                    dataDescription[1] = "CT3|CT2|CT1|CT0|0|CC2|CC1|CC0";
                    dataDescription[2] = "0|0|0|SF2|SF1|SF0|SS1|SS0";
                    dataDescription[3] = "Format";
                    dataDescription[4] = "CA7|CA6|CA5|CA4|CA3|CA2|CA1|CA0";
                    dataDescription[5] = "DM_INH|LSV3|LSV2|LSV1|LSV0|0|LFEP BL1|LFEP BL0";
                    for (int i = 6; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.AudioSample:
                    dataDescription[0] = "L.11|L.10|L.9|L.8|L.7|L.6|L.5|L.4";
                    dataDescription[1] = "L.19|L.18|L.17|L.16|L.15|L.14|L.13|L.12";
                    dataDescription[2] = "L.27|L.26|L.25|L.24|L.23|L.22|L.21|L.20";
                    dataDescription[3] = "R.11|R.10|R.9|R.8|R.7|R.6|R.5|R.4";
                    dataDescription[4] = "R.19|R.18|R.17|R.16|R.15|R.14|R.13|R.12";
                    dataDescription[5] = "R.27|R.26|R.25|R.24|R.23|R.22|R.21|R.20";
                    dataDescription[6] = "P_R|C_R|U_R|V_R|P_L|C_L|U_L|V_L";
                    // Copies the 7 labels of the first group forward three times. i = 0 copies
                    // 0..6 to 7..13, i = 1 copies 7..13 to 14..20, and i = 2 copies 14..20 to
                    // 21..27, giving four identical 7-byte groups.
                    for (int i = 0; i < 3; i++)
                    {
                        for (int j = 0; j < 7; j++)
                        {
                            dataDescription[j + (i + 1) * 7] = dataDescription[j + i * 7];
                        }
                    }
                    break;
                case DataPacketE.AviInfo:
                    dataDescription[0] = "Checksum";
                    dataDescription[1] = "0|Y1|Y0|A0|B1|B0|S1|S0";
                    dataDescription[2] = "C1|C0|M1|M0|R3|R2|R1|R0";
                    dataDescription[3] = "ITC|EC2|EC1|EC0|Q1|Q0|SC1|SC0";
                    dataDescription[4] = "0|VIC6|VIC5|VIC4|VIC3|VI2|VIC1|VIC0";
                    dataDescription[5] = "YQ1|YQ0|CN1|CN0|PR3|PR2|PR1|PR0";
                    dataDescription[6] = "Line Number of End of Top Bar (lower 8 bits)";
                    dataDescription[7] = "Line Number of End of Top Bar (upper 8 bits)";
                    dataDescription[8] = "Line Number of Start of Bottom Bar (lower 8 bits)";
                    dataDescription[9] = "Line Number of Start of Top Bar (upper 8 bits)";
                    dataDescription[10] = "Pixel Number of End of Left Bar (lower 8 bits)";
                    dataDescription[11] = "Pixel Number of End of Left Bar (upper 8 bits)";
                    dataDescription[12] = "Pixel Number of Start of Right Bar (lower 8 bits)";
                    dataDescription[13] = "Pixel Number of Start of Right Bar (upper 8 bits)";
                    for (int i = 14; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.DST:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.Arbitrary:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Undefined";
                    }
                    break;
                case DataPacketE.GamutMetaData:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.GeneralControl:
                    dataDescription[0] = "000|Clear_AvMute|000|Set_AvMute";
                    dataDescription[1] = "PP3|PP2|PP1|PP0|CD3|CD2|CD1|CD0";
                    dataDescription[2] = "0000000|Default_Phase";
                    for (int i = 3; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.HBR:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.ISRC1:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.ISRC2:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.MpegInfo:
                    dataDescription[0] = "Checksum";
                    dataDescription[1] = "Bit rate (bits 7..0)";
                    dataDescription[2] = "Bit rate (bits 15..8)";
                    dataDescription[3] = "Bit rate (bits 23..16)";
                    dataDescription[4] = "Bit rate (bits 31..24)";
                    dataDescription[5] = "000|FR0|00|MF1|MF0";
                    for (int i = 6; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.OneBitAudio:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.SPD:
                    dataDescription[0] = "Checksum";
                    // Layout: index 0 is the checksum, 1..8 the eight vendor name characters,
                    // 9..24 the sixteen product description characters, 25 the source information
                    // and 26..27 null bytes.
                    for (int i = 0; i < 8; i++)
                    {
                        dataDescription[1 + i] = "Vendor Name Character " + (i + 1);
                    }
                    for (int i = 0; i < 16; i++)
                    {
                        dataDescription[9 + i] = "Product Description Character " + (i + 1);
                    }
                    dataDescription[25] = "Source Information";
                    for (int i = 26; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.VendorSpecific:
                    dataDescription[0] = "Checksum";
                    // The static flag is read at rebuild time, so the labels reflect MhlMode as it
                    // was when the header was last set.
                    if (MhlMode)
                    {
                        dataDescription[1] = "24bit IEEE Registration Identifier Byte0 0x7C";
                        dataDescription[2] = "24bit IEEE Registration Identifier Byte1 0xA6";
                        dataDescription[3] = "24bit IEEE Registration Identifier Byte2 0x1D";
                        dataDescription[4] = "00|MHL_3D_FMT_TYPE(0000=FS,0001=TB,0010=LR)|MHL_VID_FMT(00=2D,01=3D)";
                        dataDescription[5] = "Null Byte";
                        dataDescription[6] = "Null Byte";
                    }
                    else
                    {
                        dataDescription[1] = "24bit IEEE Registration Identifier Byte0 0x03";
                        dataDescription[2] = "24bit IEEE Registration Identifier Byte1 0x0C";
                        dataDescription[3] = "24bit IEEE Registration Identifier Byte2 0x00";
                        dataDescription[4] = "HDMI_Video_Format|0000|Y420";
                        dataDescription[5] = "HDMI_VIC/(3D_Structure|0000)";
                        dataDescription[6] = "3D_Ext_Data|0000 if HDMI_Video Format=3D(=010)";
                    }
                    for (int i = 7; i < 28; i++)
                    {
                        dataDescription[i] = "Null Byte";
                    }
                    break;
                case DataPacketE.NotDefined:
                    for (int i = 0; i < 28; i++)
                    {
                        dataDescription[i] = "Not Defined";
                    }
                    break;
            }
        }

        /// <summary>
        /// Lazy creation is needed because the serialization constructor reaches the bPacket setter
        /// without having created the coder.
        /// </summary>
        private void InitHdmiCoding()
        {
            if (m_HdmiCoding == null)
            {
                m_HdmiCoding = new HdmiCoding();
            }
        }

        public DataPacketE PacketType
        {
            get
            {
                // Defaults to NotDefined, which is returned when the header string is missing,
                // shorter than 8 characters, or matches none of the listed patterns.
                DataPacketE packetType = DataPacketE.NotDefined;
                if (m_Header == null || m_Header.Length < 8)
                {
                    return packetType;
                }

                // Only the first 8 characters are examined, so the other 16 header characters
                // never change the type. A header string starting "10000001" selects
                // VendorSpecific, and one starting "10000000" selects AudioClock.
                string type = m_Header.Substring(0, 8);
                switch (type)
                {
                    case "00000000": packetType = DataPacketE.Null; break;
                    case "10000000": packetType = DataPacketE.AudioClock; break;
                    case "01000000": packetType = DataPacketE.AudioSample; break;
                    case "11000000": packetType = DataPacketE.GeneralControl; break;
                    case "00100000": packetType = DataPacketE.ACP; break;
                    case "10100000": packetType = DataPacketE.ISRC1; break;
                    case "01100000": packetType = DataPacketE.ISRC2; break;
                    case "11100000": packetType = DataPacketE.OneBitAudio; break;
                    case "00010000": packetType = DataPacketE.DST; break;
                    case "10010000": packetType = DataPacketE.HBR; break;
                    case "01010000": packetType = DataPacketE.GamutMetaData; break;
                    case "10000001": packetType = DataPacketE.VendorSpecific; break;
                    case "01000001": packetType = DataPacketE.AviInfo; break;
                    case "11000001": packetType = DataPacketE.SPD; break;
                    case "00100001": packetType = DataPacketE.AudioInfo; break;
                    case "10100001": packetType = DataPacketE.MpegInfo; break;
                }

                return packetType;
            }
        }

        #region ISerializable Members

        /// <summary>
        /// Rebuilds through the bPacket setter, which also creates the coder, the header and body
        /// strings and the labels; if the stored array is null or shorter than 3 bytes, those stay
        /// null. MhlMode is static and not stored, so VendorSpecific labels follow the flag's
        /// current value.
        /// </summary>
        public DataPacket(SerializationInfo info, StreamingContext context)
        {
            Enabled = info.GetBoolean("Enabled");
            bPacket = info.GetValue("Data", typeof(byte[])) as byte[];
        }

        /// <summary>
        /// Only Enabled and the raw packet bytes are written, under the key names the
        /// deserialization constructor reads back; the two must stay in step.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Enabled", Enabled);
            info.AddValue("Data", m_bPacket);
        }

        #endregion
    }
}
