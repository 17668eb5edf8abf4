/*
 * Holds one plotted data series: references to an x, a y and an optional uncertainty column, plus
 * the line colour, style, thickness and marker used to draw it. A caller first binds columns by ID
 * through the Set...Column methods, which look each column up and check that it holds numbers.
 * Points are then appended through AddY, AddYdY, AddXY or AddXYdY. The combined add methods append
 * y, and its uncertainty, before x, and remove those last entries again when a later step fails.
 * Every failure is logged as critical and reported by a false return rather than an exception.
 */
using System;


using System.Drawing;

using TelbeRen.ValiFrame.Base;
using VFLog2 = TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Data
{
    public class VFPlotData : VFPropertyOwner
    {
        private VFReference m_xColumn = new VFReference("X Column Reference", null);
        private VFReference m_yColumn = new VFReference("Y Column Reference", null);
        private VFReference m_uncertaintyColumn = new VFReference("Uncertainty Column Reference", null);

        /// <summary>
        /// Style values start as black, continuous, thin and square until a caller changes them
        /// through the properties below.
        /// </summary>
        private VFColor m_plotColor = new VFColor(Color.Black);
        private VFLineStyle m_lineStyle=new VFLineStyle(LineStyleType.Continuous);
        private VFLineThickness m_lineThickness = new VFLineThickness(LineThicknessType.Thin);
        private VFMarker m_marker = new VFMarker(MarkerType.Square);
        

        /// <summary>
        /// The three column references go through the owner's Add and the four style values into
        /// Properties, so all seven start from the field defaults; every column starts unbound
        /// (null).
        /// </summary>
        public VFPlotData(string name) : base(name)
        {
            Add(m_xColumn);
            Add(m_yColumn);
            Add(m_uncertaintyColumn);

            Properties.Add(m_plotColor);
            Properties.Add(m_lineStyle);
            Properties.Add(m_lineThickness);
            Properties.Add(m_marker);
        }

        public Int64 PlotID
        {
            get { return UniqueRuntimeID; }
        }

        #region X-data

        public bool SetXColumn(Int64 columnID)
        {
            // The lookup result is stored before any check, so a false return still leaves XColumn
            // set to the rejected column, or null when the ID is unknown.
            m_xColumn.Value = VFColumnData.GetObject(columnID) as VFColumnData;
            if (XColumn == null)
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "A column with ID {0} does not exist.", columnID);
                return false;
            }

            // Unlike the y and uncertainty columns, a non-number x column is still accepted when
            // every entry converts to a double. For example, entries "1" and "20" pass, "abc"
            // raises FormatException, and a non-string entry raises InvalidCastException in the
            // foreach cast. An empty entry list passes.
            if (XColumn.EntryType != ColumnEntryType.Number)
            {
                try
                {
                    foreach (string s in XColumn.EntryList)
                    {
                        // The converted value is discarded; the call only tests that the text
                        // converts.
                        Convert.ToDouble(s);
                    }
                }
                catch (InvalidCastException)
                {
                    Log(VFLog2.VFLogSeverityTypeE.Critical, "X-column is not a number column");
                    return false;
                }
                catch (FormatException)
                {
                    Log(VFLog2.VFLogSeverityTypeE.Critical, "X-column is not a number column");
                    return false;
                }
            }

            return true;
        }

        public VFColumnData XColumn
        {
            get
            {
                return m_xColumn.Value as VFColumnData;
            }
        }

        #endregion

        #region Y-data

        public bool SetYColumn(Int64 columnID)
        {
            // As for x, the reference is kept even when the checks below fail, but here only a
            // column whose EntryType is Number is accepted, with no fallback to converting the
            // entries.
            m_yColumn.Value = VFColumnData.GetObject(columnID) as VFColumnData;
            if (YColumn == null)
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "A column with ID {0} does not exist.", columnID);
                return false;
            }
            if (YColumn.EntryType != ColumnEntryType.Number)
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "y column is not a number column");
                return false;
            }
            return true;
        }

        public VFColumnData YColumn
        {
            get
            {
                return m_yColumn.Value as VFColumnData;
            }
        }

        #endregion

        #region Uncertainty data

        public bool SetUncertaintyColumn(Int64 columnID)
        {
            // The reference is kept even on a false return, as in the x and y setters.
            m_uncertaintyColumn.Value = VFColumnData.GetObject(columnID) as VFColumnData;
            if (UncertaintyColumn == null)
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "A column with ID {0} does not exist.", columnID);
                return false;
            }
            if (UncertaintyColumn.EntryType != ColumnEntryType.Number)
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "Uncertainty column is not a number column");
                return false;
            }
            return true;
        }

        public VFColumnData UncertaintyColumn
        {
            get
            {
                return m_uncertaintyColumn.Value as VFColumnData;
            }
            // Assigns directly, without the lookup and Number check that SetUncertaintyColumn
            // performs; assigning null unbinds the column.
            set
            {
                m_uncertaintyColumn.Value = value;
            }
        }

        #endregion

        #region Plot data

        public Color PlotColor
        {
            get
            {
                return m_plotColor.Value;
            }
            set
            {
                m_plotColor.Value = value;
            }
        }

        public LineStyleType LineStyle
        {
            get
            {
                return m_lineStyle.Value;
            }
            set
            {
                m_lineStyle.Value = value;
            }
        }

        public LineThicknessType LineThickness
        {
            get
            {
                return m_lineThickness.Value;
            }
            set
            {
                m_lineThickness.Value = value;
            }
        }

        public MarkerType Marker
        {
            get
            {
                return m_marker.Value;
            }
            set
            {
                m_marker.Value = value;
            }
        }
        #endregion
        /// <summary>
        /// Appends one y entry after a unit check; the value is cast to VFParameter&lt;double&gt;
        /// to read its double.
        /// </summary>
        public bool AddY(VFValue y)
        {
            if (YColumn == null)
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "No y column found");
                return false;
            }
            // A y value with UnitType.Unknown or NoUnit is accepted into any column; only a known unit that
            // differs from the column's unit is rejected.
            if (YColumn.Unit != y.Unit)
            {
                if (y.Unit != UnitType.Unknown && y.Unit != UnitType.NoUnit)
                {
                    Log(VFLog2.VFLogSeverityTypeE.Critical, "y column unit mismatch");
                    return false;
                }
            }
            // Only the y column grows here, so calling AddY alone makes it one entry longer than
            // the x column.
            YColumn.EntryList.Add(((VFParameter<double>)y).Value);
            return true;
        }
        /// <summary>
        /// On success both the y and uncertainty columns end one entry longer; on any false return
        /// neither is changed.
        /// </summary>
        public bool AddYdY(VFUncertainValue y)
        {
            if (!AddY(y))
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "Could not add y value");
                return false;
            }
            // AddY has already appended the y value by this point, so a missing uncertainty column
            // takes it back.
            if (UncertaintyColumn == null)
            {
                YColumn.EntryList.RemoveAt(YColumn.EntryList.Count - 1);
                Log(VFLog2.VFLogSeverityTypeE.Critical, "No uncertainty column found");
                return false;
            }
            // The uncertainty is appended without a unit check, unlike the x and y values.
            UncertaintyColumn.EntryList.Add(y.Uncertainty);
            return true;
        }
        public bool AddXY(VFValue x, VFValue y)
        {
            // Y is added before x, so when AddX fails the y entry already appended is taken back.
            if (!AddY(y))
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "Could not add y value");
                return false;
            }
            if (!AddX(x))
            {
                // The y entry just appended by AddY is the last one, so RemoveAt(Count - 1)
                // removes exactly that entry.
                YColumn.EntryList.RemoveAt(YColumn.EntryList.Count - 1);
                Log(VFLog2.VFLogSeverityTypeE.Critical, "Could not add x value");
                return false;
            }
            return true;
        }

        public bool AddXYdY(VFValue x, VFUncertainValue y)
        {
            // AddYdY runs first, so if AddX then fails, the y value and its uncertainty are
            // taken back.
            if (!AddYdY(y))
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "Could not add uncertain y value");
                return false;
            }
            if (!AddX(x))
            {
                // Both removals target the final entries that AddYdY just appended, restoring each
                // column to its earlier length.
                YColumn.EntryList.RemoveAt(YColumn.EntryList.Count - 1);
                UncertaintyColumn.EntryList.RemoveAt(UncertaintyColumn.EntryList.Count - 1);
                Log(VFLog2.VFLogSeverityTypeE.Critical, "Could not add x value");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Protected; outside callers reach it through SetX or the combined add methods.
        /// </summary>
        protected bool AddX(VFValue x)
        {
            if (XColumn == null)
            {
                Log(VFLog2.VFLogSeverityTypeE.Critical, "No x-column found");
                return false;
            }
            // As for y, an x value with UnitType.Unknown or NoUnit passes whatever unit the column has.
            if (XColumn.Unit != x.Unit)
            {
                if (x.Unit != UnitType.Unknown && x.Unit != UnitType.NoUnit)
                {
                    Log(VFLog2.VFLogSeverityTypeE.Critical, "X-column unit mismatch");
                    return false;
                }
            }
            // The value is cast to VFParameter<double> to read its double, as in AddY.
            XColumn.EntryList.Add(((VFParameter<double>)x).Value);
            return true;
        }

        /// <summary>
        /// Each call appends one more x entry through AddX rather than replacing an existing one.
        /// </summary>
        public bool SetX(VFValue x)
        {
            return AddX(x);
        }

        /// <summary>
        /// Reads the bound column's unit, so an x column must be bound first; XColumn is read
        /// without a null check.
        /// </summary>
        public UnitType XUnit
        {
            get
            {
                return XColumn.Unit;
            }
        }

        /// <summary>
        /// Like XUnit, this needs a bound y column.
        /// </summary>
        public UnitType YUnit
        {
            get
            {
                return YColumn.Unit;
            }
        }
    }
}
