using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Text;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// This class represents a two dimensional array of values
	/// </summary>
	public class VFNumberArray2D:VFParameter<ArrayList> {
		/// <summary>
		/// Default constructor for 2D number arrays
		/// </summary>
		/// <param name="name"></param>
		public VFNumberArray2D(string name):base(name,new ArrayList()) {
			m_Default = new ArrayList();
		}
		
		/// <summary>
		/// Constructor with definition of array size. Array is initialized with zero!
		/// </summary>
		/// <param name="name">Name of array</param>
		/// <param name="numberOfRows">First dimension</param>
		/// <param name="numberOfColumns">Second dimension</param>
		public VFNumberArray2D(string name, int numberOfRows,int numberOfColumns):base(name,new ArrayList()) {
			// to make display works correctly, we need to put correct data in it!
			for(int i=0;i<numberOfRows;i++) {
				Value.Add(new ArrayList());
				for(int j=0;j<numberOfColumns;j++) {
					// The row indexer returns the stored row, not a copy, so this Add writes
					// straight into Value.
					this[i].Add(0.0);
				}
			}
			m_Default = new ArrayList();
			for (int i = 0; i < numberOfRows; i++) {
				m_Default.Add(new ArrayList());
				for (int j = 0; j < numberOfColumns; j++) {
					((ArrayList)m_Default[i]).Add(0.0);
				}
			}
		}


		/// <summary>
		/// This is the copyconstructor, used for mostly restoring default settings
		/// </summary>
		/// <param name="array2D"></param>
		public VFNumberArray2D(VFNumberArray2D array2D):base(array2D) {
			// Each row is cloned because ArrayList.Clone is shallow, and sharing rows would let
			// edits leak between the two instances.
			Value = new ArrayList();
			foreach (ArrayList row in array2D.Value) {
				Value.Add(row.Clone());
			}
			m_Default = new ArrayList();
			// The default is built from the source's current Value, not its Default.
			foreach (ArrayList row in array2D.Value) {
				m_Default.Add(row.Clone());
			}
		}

		/// <summary>
		/// Set array value and default
		/// </summary>
		/// <param name="value"></param>
		public override void SetValueAndDefault(ArrayList value) {
			Value = new ArrayList();
			foreach(ArrayList row in value) {
				Value.Add(row.Clone());
			}
			m_Default = new ArrayList();
			foreach (ArrayList row in value) {
				m_Default.Add(row.Clone());
			}
		}

		/// <summary>
		/// Sets the arraylist back to its default values
		/// </summary>
		public override void SetToDefault() {
			Value = new ArrayList();
			foreach (ArrayList row in m_Default) {
				Value.Add(row.Clone());
			}
		}		
		/// <summary>
		/// This is true if the current parameter value is equal to its default value
		/// </summary>
		public override bool IsDefaultValue {
			get {
				
				// Check row count first
				if (Value.Count != Default.Count)
					return false;

				// Check each row
				for (int i = 0; i < Value.Count; i++) {					
					
					// Rows are assumed to be ArrayLists, since the as-casts give null otherwise
					// and Count would then throw.
					ArrayList cur_value = Default[i] as ArrayList;
					ArrayList value =  Value[i] as ArrayList;
					
					// Check for column count
					if (value.Count!=cur_value.Count)
						return false;
					
					// Check each column
					for (int j = 0; j < value.Count; j++) {
						if ((double)value[j] != (double)cur_value[j])
							return false;						
					}
				}
				return true;
			}
		}
		
		/// <summary>
		/// All children can share this copy function
		/// </summary>
		/// <param name="obj"></param>
		public override void CopyTo(VFObject obj) {
			base.CopyTo(obj);

			((VFNumberArray2D)obj).Value.Clear();
			// The target keeps its own outer list object, but its rows are replaced by clones of
			// this array's rows.
			foreach (ArrayList row in Value) {
				((VFNumberArray2D)obj).Value.Add(row.Clone());
			}
		}
		
		/// <summary>
		/// This operator returns one row or null if the index is out of range
		/// </summary>
		public ArrayList this[int i] {
			// The getter hands out the live row, so writing through it changes the array without
			// any check on type or length.
			get {
				if (i < 0 || i >= Value.Count) {
					return null;
				}
				return (ArrayList)Value[i];
			}
			set {
				// The setter stores a clone and does no length or type check, so it can leave rows
				// with different column counts.
				Value[i] = value.Clone();
			}
		}
			

		private bool CheckRowIndex(int i) {
			if (i<0 || i>=NumberOfRows) {
				Log(VFLogSeverityTypeE.Warning, "Row index {0} not in \"0...{1}\"",i,NumberOfRows);
				return false;
			}
			return true;
		}
		
		private bool CheckColumnIndex(int j) {
			if (j < 0 || j >= NumberOfColumns) {
				Log(VFLogSeverityTypeE.Warning, "Column index {0} not in \"0...{1}\"", j, NumberOfColumns);
				return false;
			}
			return true;
		}
		
		private bool CheckIndex(int i,int j) {
			return CheckRowIndex(i)&&CheckColumnIndex(j);
		}

		private bool CheckItemTypes(ArrayList list) {
			foreach (object item in list) {
				// A null item throws here instead of being logged; boxed ints are rejected, so
				// callers must add 0.0 and not 0.
				if (item.GetType()!=typeof(double)) {
					Log(VFLogSeverityTypeE.Critical,"ArrayList item of type {0} detected, but expected type is double",item.GetType().ToString());
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Returns the value at the specific array index, or zero on error
		/// </summary>
		/// <param name="i"></param>
		/// <param name="j"></param>
		/// <returns></returns>
		public double Get(int i,int j) {
			if (!CheckIndex(i,j)) {				
				// null value array
				return 0;
			}
			// The i and j indexes were already checked, so the unchecked row access and unboxing
			// here are within range.
			return (double)this[i][j];
		}
		
		/// <summary>
		/// Sets the selected array index to the specified number value
		/// </summary>
		/// <param name="i"></param>
		/// <param name="j"></param>
		/// <param name="number"></param>
		/// <returns></returns>
		public bool Set(int i,int j,double number) {
			if (!CheckIndex(i,j)) {
				// null value array
				return false;
			}
			this[i][j] = number;
			return true;
		}
		
		/// <summary>
		/// This method retrieves a full row
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public ArrayList GetRow(int i) {
			if (!CheckRowIndex(i)) 
				return null;
			// A clone is returned so that the caller cannot change the array through the result.
			return (ArrayList)this[i].Clone();
		}
		
		/// <summary>
		/// Sets one row to a specified arraylist of double
		/// </summary>
		/// <param name="i"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public bool SetRow(int i,ArrayList row) {
			if (!CheckRowIndex(i)) 
				return false;

			if (!CheckItemTypes(row))
				return false;

			if (row.Count!=NumberOfColumns) {
				Log(VFLogSeverityTypeE.Critical,"Row length {0} does not match with number of columns {1}",row.Count,NumberOfColumns);
				return false;
			}
			Value[i] = row.Clone();
			return true;
		}
		
		/// <summary>
		/// Sets one row of the 2D array with a standard double[] 1D array
		/// </summary>
		/// <param name="i"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public bool SetRow(int i,double[] row) {
			if (!CheckRowIndex(i)) 
				return false;

			ArrayList _temp = new ArrayList(row);
			return SetRow(i,_temp);
		}
		
		/// <summary>
		/// This method adds one row at the end of the 2D array and returns false if the row does not fit to the specified array size
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		public bool AddRow(ArrayList row) {
			if (!CheckItemTypes(row))
				return false;

			// The length check is skipped for the first row, so that row decides NumberOfColumns
			// for all rows added later.
			if (row.Count!=NumberOfColumns && NumberOfRows>0) {
				Log(VFLogSeverityTypeE.Critical,"Row length {0} does not match with number of columns {1}",row.Count,NumberOfColumns);
				return false;
			}

			Value.Add(row.Clone());
			return true;
		}
		
		/// <summary>
		/// Adds a new 1D array at selected position, returns false if the row doesn't match the specified arraysize
		/// </summary>
		/// <param name="i"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public bool InsertRow(int i,ArrayList row) {
			// Only existing row positions are accepted, so InsertRow cannot append at the end; use
			// AddRow for that.
			if (!CheckRowIndex(i)) 
				return false;

			if (!CheckItemTypes(row))
				return false;

			if (row.Count!=NumberOfColumns && NumberOfRows>0) {
				Log(VFLogSeverityTypeE.Critical,"Row length {0} does not match with number of columns {1}",row.Count,NumberOfColumns);
				return false;
			}
			
			Value.Insert(i,row.Clone());
			return true;
		}
		
		/// <summary>
		/// This method removes one complete row
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public bool RemoveRow(int i) {
			if (!CheckRowIndex(i)) 
				return false;
			
			Value.RemoveAt(i);
			return true;
		}
		
		/// <summary>
		/// This method retrieves the full column
		/// </summary>
		/// <param name="j"></param>
		/// <returns></returns>
		public ArrayList GetColumn(int j) {			
			if (!CheckColumnIndex(j)) 
				return null;

			ArrayList column = new ArrayList();
			for(int i=0;i<NumberOfRows;i++) {
				column.Add(Get(i,j));
			}
			return column;
		}
		
		/// <summary>
		/// This method sets a specified column in the array to a certain 1D array
		/// </summary>
		/// <param name="j"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public bool SetColumn(int j,ArrayList column) {
			if (!CheckColumnIndex(j)) 
				return false;

			if (!CheckItemTypes(column))
				return false;

			if (column.Count!=NumberOfRows) {
				Log(VFLogSeverityTypeE.Critical,"Column length {0} does not match with number of rows {1}",column.Count,NumberOfRows);
				return false;
			}
			for(int i=0;i<NumberOfRows;i++) {
				// Set can only fail on a bad index, which was already ruled out, so a partial
				// write is not expected here.
				if (!Set(i,j,(double)column[i])) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Adds a 1D array, returns false if the array size is not correct
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public bool AddColumn(ArrayList column) {
			if (!CheckItemTypes(column))
				return false;

			if (column.Count!=NumberOfRows && NumberOfRows>0) {
				Log(VFLogSeverityTypeE.Critical,"Column length {0} does not match with number of rows {1}",column.Count,NumberOfRows);
				return false;
			}

			// This counter is used to initialize the first rows if not existing
			if (NumberOfRows==0) {
				for(int i=0;i<column.Count;i++) {
					Value.Add(new ArrayList());
				}
			}
			
			for(int i=0;i<column.Count;i++) {
				((ArrayList)Value[i]).Add((double)column[i]);
			}
			return true;
		}
		
		/// <summary>
		/// Inserts a 1D array and shifts every followed array one step back
		/// </summary>
		/// <param name="j"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public bool InsertColumn(int j,ArrayList column) {
			if (!CheckColumnIndex(j)) 
				return false;
			
			if (!CheckItemTypes(column)) 
				return false;

			// Unlike AddColumn, this check has no exception for an empty array; CheckColumnIndex
			// already fails there because there are no columns.
			if (column.Count!=NumberOfRows) {
				Log(VFLogSeverityTypeE.Critical,"Column length {0} does not match with number of rows {1}",column.Count,NumberOfRows);
				return false;
			}
			for (int i=0;i<NumberOfRows;i++) {
				((ArrayList)Value[i]).Insert(j,(double)column[i]);
			}
			return true;
		}

		/// <summary>
		/// This method removes a certain element of all arrays
		/// </summary>
		/// <param name="j"></param>
		/// <returns></returns>
		public bool RemoveColumn(int j) {
			if (!CheckColumnIndex(j)) 
				return false;
			
			for (int i=0;i<NumberOfRows;i++) {
				((ArrayList)Value[i]).RemoveAt(j);
			}
			return true;
		}
		
		/// <summary>
		/// Returns number of rows
		/// </summary>
		public int NumberOfRows {
			get {
				return Value.Count;
			}
		}
		
		/// <summary>
		/// Returns the number of columns
		/// </summary>
		public int NumberOfColumns {
			get {
				if (NumberOfRows> 0) {
					// Only the first row is measured, so this assumes every row has the same
					// length.
					return ((ArrayList)Value[0]).Count;
				}
				else {
					return 0;
				}
			}
		}
		
		/// <summary>
		/// Clears the array
		/// </summary>
		public void Clear() {
			Value.Clear();
		}
		
		/// <summary>
		/// Two dimensional array of numbers..
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override string ToString(ArrayList value) {
			if (value.Count > 0) {
				// The 1D helper is handed the live row without a copy; it is used here only for
				// formatting.
				VFNumberArray1D _one = new VFNumberArray1D("Row",(ArrayList)value[0]);
				StringBuilder builder = new StringBuilder(_one.ToString());
				for (int i = 1; i < value.Count; i++) {
					_one.Value = (ArrayList)value[i];
					builder.Append("|" + _one.ToString());
				}
				return builder.ToString();
			}
			return "";
		}
		
		/// <summary>
		/// Converts a string into two dimensional number array
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public override bool FromString(string str) {
			try {
				Value.Clear();
				
				if (str.Length>0) {
					ArrayList runner = new ArrayList();
					runner.Add(-1);
					int pos = str.IndexOf('|');
					// Rows are split on '|' and each row on ';', for example "1;2|3;4" gives two
					// rows of two. As in the 1D parser, a leading '|' stops the split at position
					// 0.
					while (pos>0) {
						runner.Add(pos);
						pos = str.IndexOf('|',(int)runner[runner.Count-1]+1);
					}
					runner.Add(str.Length);

					VFNumberArray1D row = new VFNumberArray1D("Row");
					while (runner.Count>1) {
						string line = str.Substring((int)runner[0]+1,(int)runner[1]-(int)runner[0]-1);
						runner.RemoveAt(0);
						if (!row.FromString(line)) {
							throw new ApplicationException("Could not convert extracted row");
						}
						// Because AddRow fixes the width from the first row, a later row of
						// another length makes AddRow return false. That result is not checked, so
						// the row is silently dropped.
						AddRow((ArrayList)row.Value.Clone());
					}
				}
			} 
			catch (Exception e) {
				Log(e);
				Log(VFLogSeverityTypeE.Critical,"Could not convert string \"{0}\" into a number array",str);	
				return false;
			}
			return true;
		}
	}
}
