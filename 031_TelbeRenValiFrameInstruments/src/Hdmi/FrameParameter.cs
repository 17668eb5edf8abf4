/*
 * Holds one video timing: active size, blanking, pixel counts before and during the H and V sync
 * pulses, sync polarity, scan type, frame rate, video code and aspect ratio. A read-only Mode
 * label is regenerated by GenerateModeString whenever FrameRate, HResolution, VResolution, Code or
 * Interlaced is set; the other setters leave it unchanged. The nested VideoCodeConverter lets a
 * property grid show and edit Code in the H/M notation the label also uses. Copy and the copy
 * constructor duplicate every field, including the current label, without regenerating it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Globalization;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    [global::System.Serializable]
    public class FrameParameter
    {
        private int m_HResolution;
        private int m_VResolution;
        /// <summary>
        /// Both sync polarities default to active high, and the parameterless constructor keeps
        /// these defaults.
        /// </summary>
        private bool m_VHighActive = true;
        private bool m_HHighActive = true;
        private bool m_Interlaced;
        private int m_Code;
        /// <summary>
        /// Shown read-only in a property grid and skipped by XmlSerializer. After XML loading the
        /// label returns because the serializer assigns the resolution, code, rate and interlace
        /// properties through setters that call GenerateModeString.
        /// </summary>
        [ReadOnly(true)]
        [XmlIgnore]
        public string Mode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }
        /// <summary>
        /// Starts empty, so a parameterless instance has no label until one of the regenerating
        /// setters runs.
        /// </summary>
        private string m_Mode = "";
        private AspectRatioE m_AspectRatio;
        private int m_HBlank;
        private int m_VBlank;
        private int m_PixelRepetition;
        private int m_PreHCounter;
        private int m_SignalHCounter;
        private int m_PreVCounter;
        private int m_SignalVCounter;
        private double m_FrameRate;

        public FrameParameter()
        {
        }
        /// <summary>
        /// Copies fields directly instead of through the setters, so the label is taken over as is
        /// rather than rebuilt.
        /// </summary>
        public FrameParameter(FrameParameter fp)
        {
            m_HResolution = fp.HResolution;
            m_VResolution = fp.VResolution;
            m_Interlaced = fp.Interlaced;
            m_Code = fp.Code;
            m_AspectRatio = fp.AspectRatio;
            m_HBlank = fp.HBlank;
            m_VBlank = fp.VBlank;
            m_PixelRepetition = fp.PixelRepetition;
            m_PreHCounter = fp.PreHCounter;
            m_SignalHCounter = fp.SignalHCounter;
            m_PreVCounter = fp.PreVCounter;
            m_SignalVCounter = fp.SignalVCounter;
            m_VHighActive = fp.VHighActive;
            m_HHighActive = fp.HHighActive;
            m_FrameRate = fp.FrameRate;
            m_Mode = fp.Mode;


        }

        /// <summary>
        /// Each assignment goes through a property setter, so the label is rebuilt several times
        /// along the way; only the final GenerateModeString call, after every field is set, decides
        /// the result. Both polarities are forced to active high.
        /// </summary>
        public FrameParameter(double frameRate, int hResolution, int vResolution, ColorDepthE colorDepth, ColorSpaceE colorMode,
                              bool interlaced, int code, AspectRatioE aspectRatio, int hBlank, int vBlank,
                              int pixelRepetition, int hFront, int hSync, int vFront, int vSync)
        {
            this.FrameRate = frameRate;
            HResolution = hResolution;
            VResolution = vResolution;
            Interlaced = interlaced;
            Code = code;
            AspectRatio = aspectRatio;
            HBlank = hBlank;
            VBlank = vBlank;
            PixelRepetition = pixelRepetition;
            PreHCounter = hFront;
            SignalHCounter = hSync;
            PreVCounter = vFront;
            SignalVCounter = vSync;
            VHighActive = true;
            HHighActive = true;
            
            GenerateModeString();
        }

        /// <summary>
        /// FrameRate is not set and stays 0, so, for example, code 16 with 1920x1080 progressive
        /// gives "16: 1920x1080p @ 0 Hz". The timing counters are zeroed and the aspect ratio is
        /// fixed at A4_3.
        /// </summary>
        public FrameParameter(int code, int hResolution, int vResolution, ColorDepthE colorDepth, bool interlaced)
        {
            HResolution = hResolution;
            VResolution = vResolution;
            Interlaced = interlaced;
            Code = code;
            HBlank = 0;
            VBlank = 0;
            PixelRepetition = 0;
            PreHCounter = 0;
            SignalHCounter = 0;
            PreVCounter = 0;
            SignalVCounter = 0;
            VHighActive = true;
            HHighActive = true;
            AspectRatio = AspectRatioE.A4_3;

            GenerateModeString();
        }

        /// <summary>
        /// Unlike the other full constructor, this one takes both sync polarities from the caller.
        /// </summary>
        public FrameParameter(int vic, int hResolution, int vResolution, bool interlaced, double frameRate, AspectRatioE aspectRatio, int hFront, int hSync, int hBlank,
                              bool hActiveHigh, int vFront, int vSync, int vBlank, bool vActiveHigh,
                              int pixelRepetition)
        {
            Code = vic;
            HResolution = hResolution;
            VResolution = vResolution;
            Interlaced = interlaced;
            FrameRate = frameRate;
            AspectRatio = aspectRatio;
            PreHCounter = hFront;
            SignalHCounter = hSync;
            HBlank = hBlank;
            HHighActive = hActiveHigh;
            PreVCounter = vFront;
            SignalVCounter = vSync;
            VBlank = vBlank;
            VHighActive = vActiveHigh;
            PixelRepetition = pixelRepetition;
            GenerateModeString();

        }

        public double FrameRate
        {
            get { return m_FrameRate; }
            set
            {
                // Storing the rate also rebuilds the label, and in PRBS form the rate is the data
                // rate shown.
                m_FrameRate = value;
                GenerateModeString();
            }
        }

        [Category("Frame Size")]
        [Description("Vertical Resolution")]
        public int VResolution
        {
            get { return m_VResolution; }
            set
            {
                m_VResolution = value;
                GenerateModeString();
            }
        }

        [Category("Frame Size")]
        [Description("Horizontal Resolution")]
        public int HResolution
        {
            get { return m_HResolution; }
            set
            {
                m_HResolution = value;
                GenerateModeString();
            }
        }

        /// <summary>
        /// Maps the integer Code to text and back: 0 and above print as the number, -1..-99 as "H"
        /// plus the magnitude, and -100 and below as "M" plus -(code + 100). For example, -3 shows
        /// as H3 and -105 as M5, and typing m5 gives -5 - 100 = -105.
        /// </summary>
        public class VideoCodeConverter : Int32Converter
        {
            /// <summary>
            /// No standard value list is offered, so the grid shows a free text box.
            /// </summary>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return false;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return true;
                }
                else
                {
                    return base.CanConvertTo(context, destinationType);
                }
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if ((value is int) && (destinationType == typeof(string)))
                {
                    int num = (int)value;
                    if (num >= 0)
                    {
                        return value.ToString();
                    }
                    else if (num <= -100)
                    {
                        return "M" + (-(num + 100)).ToString();
                    }
                    else
                    {
                        return "H" + (-num).ToString();
                    }
                }
                else
                {
                    return base.ConvertTo(context, culture, value, destinationType);
                }
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                else
                {
                    return base.CanConvertFrom(context, sourceType);
                }
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                {
                    // Upper-casing makes the H and M prefixes case-insensitive.
                    string stringValue = ((string)value).ToUpper();
                    int intValue;

                    if (stringValue.StartsWith("M"))
                    {
                        if (Int32.TryParse(stringValue.Substring(1), out intValue))
                        {
                            return -intValue - 100;
                        }
                    }
                    else if (stringValue.StartsWith("H"))
                    {
                        if (Int32.TryParse(stringValue.Substring(1), out intValue))
                        {
                            return -intValue;
                        }
                    }
                    else
                    {
                        if (Int32.TryParse(stringValue, out intValue))
                        {
                            return intValue;
                        }
                    }
                }

                // Non-string values, and text that TryParse rejects, fall through to the
                // Int32Converter base.
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// The converter only controls how the grid shows and parses Code. The Mode label is built
        /// separately and zero-pads, so code 4 appears as "4" in the grid but "04" in Mode, and -3
        /// as "H3" versus "H03".
        /// </summary>
        [TypeConverter(typeof(VideoCodeConverter))]
        [Description("Video Identification Code")]
        [Category("General")]
        public int Code
        {
            get { return m_Code; }
            set
            {
                m_Code = value;
                GenerateModeString();
            }
        }

        [Description("Horizontal Blanking [pixel]")]
        [Category("Frame Size")]
        public int HBlank
        {
            // The blanking, repetition, counter, polarity and aspect setters only store the value;
            // Mode is not rebuilt, because it does not include them.
            get { return m_HBlank; }
            set { m_HBlank = value; }
        }

        [Description("Vertical Blanking [pixel]")]
        [Category("Frame Size")]
        public int VBlank
        {
            get { return m_VBlank; }
            set { m_VBlank = value; }
        }

        [Description("Pixel Repetiton")]
        [Category("General")]
        public int PixelRepetition
        {
            get { return m_PixelRepetition; }
            set { m_PixelRepetition = value; }
        }

        [Category("Misc")]
        [Description("Number of pixels before HSync is active")]
        public int PreHCounter
        {
            get { return m_PreHCounter; }
            set { m_PreHCounter = value; }
        }

        [Category("Misc")]
        [Description("Number of pixels HSync is active")]
        public int SignalHCounter
        {
            get { return m_SignalHCounter; }
            set { m_SignalHCounter = value; }
        }

        [Description("Number of pixels before VSync is active")]
        [Category("Misc")]
        public int PreVCounter
        {
            get { return m_PreVCounter; }
            set { m_PreVCounter = value; }
        }

        [Category("Misc")]
        [Description("Number of pixels VSync is active")]
        public int SignalVCounter
        {
            get { return m_SignalVCounter; }
            set { m_SignalVCounter = value; }
        }

        [Description("Interlaced or Progressive")]
        public bool Interlaced
        {
            get { return m_Interlaced; }
            set
            {
                m_Interlaced = value;
                GenerateModeString();
            }
        }

        [Category("Misc")]
        [Description("VSync. active high")]
        public bool VHighActive
        {
            get { return m_VHighActive; }
            set { m_VHighActive = value; }
        }

        [Category("Misc")]
        [Description("HSync. active high")]
        public bool HHighActive
        {
            get { return m_HHighActive; }
            set { m_HHighActive = value; }
        }

        [Description("Aspect Ratio")]
        [Category("Misc")]
        public AspectRatioE AspectRatio
        {
            get { return m_AspectRatio; }
            set { m_AspectRatio = value; }
        }

        public void SetPrbsMode(int polynome, double dataRate)
        {
            // Overwrites the label with Code, polynome and data rate, with no padding and no p/i
            // suffix; Code 0, polynome 7 and rate 1485 give "0: PRBS7@1485MHz".
            m_Mode = Code + ": " + "PRBS" + polynome + "@" + dataRate + "MHz";
        }
        private void GenerateModeString()
        {
            // These two VResolution values switch the label to PRBS form, passing HResolution as
            // the polynome and FrameRate as the data rate, so Interlaced no longer affects the
            // label.
            if (VResolution == 9285)
            {
                SetPrbsMode(HResolution, FrameRate);
                return;
            }

            if (VResolution == 9286)
            {
                SetPrbsMode(HResolution, FrameRate);
                return;
            }

            // Negative codes follow the converter's split: -1..-99 become "H" with two-digit
            // padding, and -100 and below become "M" without padding. At 720x480, -3 gives "H03:
            // 720x480" and -105 gives "M5: 720x480".
            if (Code < 0)
            {
                if (Code <= -100)
                {
                    m_Mode = "M" + Math.Abs(Code + 100) + ": " + HResolution + "x" + VResolution;
                }
                else
                {
                    m_Mode = "H" + Math.Abs(Code).ToString("D2") + ": " + HResolution + "x" + VResolution;
                }
            }
            else
            {
                // Non-negative codes are zero-padded to two digits, so 4 becomes "04" and 123
                // stays "123".
                m_Mode = Code.ToString("D2") + ": " + HResolution + "x" + VResolution;
            }
            if (Interlaced)
            {
                m_Mode = m_Mode + "i";
            }
            else
            {
                m_Mode = m_Mode + "p";
            }
            // Code 16, 1920x1080, not interlaced, FrameRate 60 gives "16: 1920x1080p @ 60 Hz". The
            // rate uses default double formatting under the current culture.
            m_Mode = m_Mode + " @ " + FrameRate + " Hz";
        }

        public FrameParameter Copy()
        {
            // Same result as the copy constructor, including the current Mode label, which is
            // carried over without being rebuilt.
            return new FrameParameter(this);
        }
    }
}
