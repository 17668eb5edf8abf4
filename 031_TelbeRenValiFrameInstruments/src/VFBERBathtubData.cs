using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Provides storage for Bit Error Ratio versus Threshold.
    /// </summary>
    public class VFBERBathtubData : VFObjectList
    {
        #region Constructor
        /// <summary>
        /// Registration order defines the child order of this list.
        /// </summary>
        public VFBERBathtubData(string name)
            : base(name)
        {
            this.Add(m_yPosition);
            this.Add(m_xStart);
            this.Add(m_relativeX);
            this.Add(m_bitErrorRatio);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the y-axis position where this bathtub was retrieved.
        /// </summary>
        public VFValue YPosition
        {
            get
            {
                return m_yPosition;
            }
            set
            {
                m_yPosition.Value = value.Value;
                m_yPosition.Unit = value.Unit;
            }
        }

        public VFValue XStart
        {
            get
            {
                return m_xStart;
            }
            set
            {
                m_xStart.Value = value.Value;
                m_xStart.Unit = value.Unit;
            }
        }

        /// <summary>
        /// Gets the x-axis position relative to the m_xStart position.
        /// </summary>
        public VFNumberArray1D RelativeX
        {
            get
            {
                return m_relativeX;
            }
        }

        /// <summary>
        /// Gets the bit error ratios.
        /// </summary>
        public VFNumberArray1D BER
        {
            get
            {
                return m_bitErrorRatio;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Adds a bit error ratio depending on the x-axis position.
        /// The bit error ratios are sorted in relation to the x-axis position.
        /// </summary>
        /// <param name="relativeX">
        /// The value from the x-axis. This value is the x position relative to the start of the x-axis.
        /// </param>
        /// <param name="bitErrorRatio">
        /// The bit error ratio measured at the relative x-axis position.
        /// </param>
        /// <returns>
        /// True if the bit error ratio was added otherwise false.
        /// </returns>
        public bool AddBER(VFValue relativeX, double bitErrorRatio)
        {
            // Rejects a point whose unit differs from XStart, unless XStart's unit is still
            // Unknown.
            if (!CheckUnit(relativeX.Unit))
            {
                return false;
            }
            if (RelativeX.Count == 0)
            {
                RelativeX.Add(relativeX.Value);
                BER.Add(bitErrorRatio);
            }
            else
            {

                int i;
                // Finds the first x strictly greater than the new one, so equal x values keep
                // insertion order. For example, inserting 2 into [1,2,3] gives [1,2,2,3], with the
                // new 2 second. RelativeX and BER are always changed at the same index so they
                // stay paired.
                for (i = 0; i < RelativeX.Count; i++)
                {
                    if (RelativeX[i] > relativeX.Value)
                    {
                        break;
                    }
                }

                if (i < RelativeX.Count)
                {
                    RelativeX.Insert(i, relativeX.Value);
                    BER.Insert(i, bitErrorRatio);
                }
                else
                {
                    RelativeX.Add(relativeX.Value);
                    BER.Add(bitErrorRatio);
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the last element.
        /// </summary>
        /// <returns></returns>
        public bool RemoveTail()
        {
            // remove last items
            RelativeX.RemoveAt(RelativeX.Count - 1);
            BER.RemoveAt(BER.Count - 1);

            return true;
        }

        /// <summary>
        /// Removes the first element
        /// </summary>
        /// <returns></returns>
        public bool RemoveHead()
        {
            // remove first items
            RelativeX.RemoveAt(0);
            BER.RemoveAt(0);

            return true;
        }

        #endregion

        #region Implementation
        private bool CheckUnit(UnitType unit)
        {
            // An Unknown XStart unit accepts any unit, but XStart is not updated from the points.
            if (XStart.Unit != UnitType.Unknown && unit != XStart.Unit)
            {
                Log(Log2.VFLogSeverityTypeE.Critical, "Unit mismatch: Found {0} but expected {1}", VFValue.UnitText(unit), VFValue.UnitText(XStart.Unit));
                return false;
            }
            return true;
        }
        #endregion

        #region Private members
        private VFValue m_yPosition = new VFValue("Y Position", 0.0, UnitType.Unknown);
        private VFValue m_xStart = new VFValue("X Start", 0.0, UnitType.Unknown);
        private VFNumberArray1D m_relativeX = new VFNumberArray1D("Relative X");
        private VFNumberArray1D m_bitErrorRatio = new VFNumberArray1D("BER");
        #endregion

    }
}
