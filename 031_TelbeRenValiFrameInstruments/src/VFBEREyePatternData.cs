using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Provides storage for Bit Error Ratio versus Threshold.
    /// </summary>
    public class VFBEREyePatternData : VFObjectList
    {
        #region Constructor
        /// <summary>
        /// Registration order defines the child order of this list.
        /// </summary>
        public VFBEREyePatternData(string name)
            : base(name)
        {
            this.Add(m_yStart);
            this.Add(m_relativeY);
            this.Add(m_bathTubArray);
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the y-axis start value.
        /// </summary>
        public VFValue YStart
        {
            get
            {
                return m_yStart;
            }
            set
            {
                m_yStart.Value = value.Value;
                m_yStart.Unit = value.Unit;
            }
        }

        /// <summary>
        /// Gets the y-axis position(s) where the bathtub(s) where retreived.
        /// </summary>
        public VFNumberArray1D RelativeY
        {
            get
            {
                return m_relativeY;
            }
        }

        /// <summary>
        /// Get the data for the BER vs XThreshold for each Y position from YStart.
        /// </summary>
        public VFObjectList BathTubArray
        {
            get{   return m_bathTubArray;}
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Adds a bathtub measured at a specific Y position.
        /// </summary>
        /// <returns></returns>
        public bool AddBathTub(VFValue relativeY, VFBERBathtubData bathTub)
        {
            // The unit must equal YStart's unit exactly. That unit defaults to Millivolt, so
            // callers using another unit must set YStart first.
            if (!CheckUnit(relativeY.Unit))
            {
                return false;
            }

            if (RelativeY.Count == 0)
            {
                RelativeY.Add(relativeY.Value);
                BathTubArray.Add(bathTub);
            }
            else
            {

                int i;
                // Same ordering as the bathtub x insert: sorted ascending, with equal y values
                // kept in insertion order. RelativeY and BathTubArray are always changed at the
                // same index.
                for (i = 0; i < RelativeY.Count; i++)
                {
                    if (RelativeY[i] > relativeY.Value)
                    {
                        break;
                    }
                }

                if (i < RelativeY.Count)
                {
                    RelativeY.Insert(i, relativeY.Value);
                    BathTubArray.Insert(i, bathTub);
                }
                else
                {
                    RelativeY.Add(relativeY.Value);
                    BathTubArray.Add(bathTub);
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
            RelativeY.RemoveAt(RelativeY.Count - 1);
            BathTubArray.RemoveAt(BathTubArray.Count - 1);

            return true;
        }

        /// <summary>
        /// Removes the first element
        /// </summary>
        /// <returns></returns>
        public bool RemoveHead()
        {
            // remove first items
            RelativeY.RemoveAt(0);
            BathTubArray.RemoveAt(0);

            return true;
        }

        /// <summary>
        /// Always yields no bathtub and returns true.
        /// </summary>
        /// <param name="y"></param>
        /// <param name="bathTub"></param>
        /// <returns></returns>
        public bool GetBathTubAlongXAxis(VFValue y, out VFBERBathtubData bathTub)
        {
            // Callers get true with a null bathtub, so they must check the output for null.
            bathTub = null;
            return true;
        }

        /// <summary>
        /// Always yields no bathtub and returns true.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="bathTub"></param>
        /// <returns></returns>
        public bool GetBathTubAlongYAxis(VFValue x, out VFBERBathtubData bathTub)
        {
            bathTub = null;
            return true;
        }

        #endregion

        #region Implementation
        private bool CheckUnit(UnitType unit)
        {
            if (unit != YStart.Unit)
            {
                Log(Log2.VFLogSeverityTypeE.Critical, "Unit mismatch: Found {0} but expected {1}", VFValue.UnitText(unit), VFValue.UnitText(YStart.Unit));
                return false;
            }
            return true;
        }
        #endregion

        #region Private members
        private VFValue m_yStart = new VFValue("Y Start", 0.0, (UnitType.Voltage));
        private VFNumberArray1D m_relativeY = new VFNumberArray1D("Relative Y");
        private VFObjectList m_bathTubArray = new VFObjectList("Bathtub Array");
        #endregion

    }
}
