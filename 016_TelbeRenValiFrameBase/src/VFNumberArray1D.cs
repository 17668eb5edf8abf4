/*
 * Stores a list of doubles as the parameter value, with a separate default list, and lets callers
 * step through it as a range with GetFirst, GetNext, GetLast and GetPrevious, which all move the
 * shared m_currentIndex cursor. ToString writes the values as semicolon-separated text and
 * FromString rebuilds the list from that form. Index-taking methods check bounds and return false
 * or zero instead of throwing; the plain indexer does not check.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Text;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// One dimensional array of numbers which can be stepped through as a range.
	/// </summary>
	public class VFNumberArray1D:VFParameter<ArrayList>, IVFRange {
		/// <summary>
		/// Cursor for range stepping; the CurrentIndex setter keeps it within -1..Count, so one
		/// step past either end is the furthest it goes.
		/// </summary>
		private int m_currentIndex;

		public VFNumberArray1D(string name)
			: base(name, new ArrayList()) {
			this.m_Default = new ArrayList();
		}

		/// <summary>
		/// The default is filled from the source's current values, not from the source's own
		/// default.
		/// </summary>
		public VFNumberArray1D(VFNumberArray1D array1D)
			: base(array1D) {
			this.m_Default = new ArrayList();
			foreach (double d in array1D.Value) {
				this.m_Default.Add(d);
			}
		}

		public VFNumberArray1D(string name, int size)
			: base(name, new ArrayList()) {
			this.m_Default = new ArrayList();
			for (int i = 0; i < size; i++) {
				this.Value.Add(0d);
				this.m_Default.Add(0d);
			}
		}

		public VFNumberArray1D(string name, ArrayList array1D)
			: base(name, array1D) {
			this.m_Default = new ArrayList();
			foreach (double d in array1D) {
				this.m_Default.Add(d);
			}
		}

		/// <summary>
		/// Separate clones keep Value and Default from sharing one list, so editing one never
		/// changes the other.
		/// </summary>
		public override void SetValueAndDefault(ArrayList value) {
			this.Value = (ArrayList)value.Clone();
			this.m_Default = (ArrayList)value.Clone();
		}

		/// <summary>
		/// A fresh list is built so that later edits to Value leave Default untouched.
		/// </summary>
		public override void SetToDefault() {
			this.Value = new ArrayList();
			foreach (double d in this.Default) {
				this.Value.Add(d);
			}
		}

		public override void CopyTo(VFObject obj) {
			base.CopyTo(obj);
			((VFNumberArray1D)obj).Value = (ArrayList)this.Value.Clone();
		}

		public double this[int index] {
			get {
				return (double)this.Value[index];
			}
			set {
				this.Value[index] = value;
			}
		}

		public double Get(int index) {
			if (!this.CheckIndex(index)) {
				return 0d;
			}
			return this[index];
		}

		public bool Set(int index, double number) {
			if (!this.CheckIndex(index)) {
				return false;
			}
			this[index] = number;
			return true;
		}

		public bool Add(double number) {
			this.Value.Add(number);
			return true;
		}

		/// <summary>
		/// Only existing positions 0..Count-1 pass the check, so appending at the end has to go
		/// through Add.
		/// </summary>
		public bool Insert(int index, double number) {
			if (!this.CheckIndex(index)) {
				return false;
			}
			this.Value.Insert(index, number);
			return true;
		}

		public bool RemoveAt(int index) {
			if (!this.CheckIndex(index)) {
				return false;
			}
			this.Value.RemoveAt(index);
			return true;
		}

		public void Clear() {
			this.Value.Clear();
		}

		private bool CheckIndex(int index) {
			if (index < 0 || index >= this.Count) {
				return false;
			}
			return true;
		}


		public int Count {
			get {
				return this.Value.Count;
			}
		}

		protected override string ToString(ArrayList value) {
			if (value.Count > 0) {
				double d = (double)value[0];
				StringBuilder stringBuilder = new StringBuilder(d.ToString("G"));
				for (int i = 1; i < value.Count; i++) {
					stringBuilder.Append(";" + ((double)value[i]).ToString("G"));
				}
				return stringBuilder.ToString();
			}
			return "";
		}

		/// <summary>
		/// Separator positions are collected between two sentinels, -1 and str.Length, and each
		/// adjacent pair cuts out one number: "1;2.5;3" gives positions -1,1,5,7 and the pieces
		/// "1", "2.5", "3". An empty string leaves an empty list. Value is cleared first, so a bad
		/// piece returns false with only the earlier numbers kept.
		/// </summary>
		public override bool FromString(string str) {
			try {
				this.Value.Clear();
				if (str.Length > 0) {
					ArrayList arrayList = new ArrayList();
					arrayList.Add(-1);
					int num = str.IndexOf(';');
					while (num > 0) {
						arrayList.Add(num);
						num = str.IndexOf(';', (int)arrayList[arrayList.Count - 1] + 1);
					}
					arrayList.Add(str.Length);
					while (arrayList.Count > 1) {
						double number = Convert.ToDouble(str.Substring((int)arrayList[0] + 1, (int)arrayList[1] - (int)arrayList[0] - 1));
						arrayList.RemoveAt(0);
						this.Value.Add(number);
					}
				}
			}
			catch (Exception e) {
				this.Log(e);
				this.Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a number array", new object[]
				{
					str
				});
				return false;
			}
			return true;
		}

		public bool GetFirst(out object step) {
			step = null;
			if (this.Count == 0) {
				return false;
			}
			this.CurrentIndex = 0;
			step = this[this.CurrentIndex];
			return true;
		}

		/// <summary>
		/// The cursor moves before the check, so after the last element it sits at Count and a
		/// following GetPrevious returns the last element again.
		/// </summary>
		public bool GetNext(out object step) {
			step = null;
			this.CurrentIndex++;
			if (!this.CheckIndex(this.CurrentIndex)) {
				return false;
			}
			step = this[this.CurrentIndex];
			return true;
		}

		public bool GetLast(out object step) {
			step = null;
			if (this.Count == 0) {
				return false;
			}
			this.CurrentIndex = this.Count - 1;
			step = this[this.CurrentIndex];
			return true;
		}

		public bool GetPrevious(out object step) {
			step = null;
			this.CurrentIndex--;
			if (!this.CheckIndex(this.CurrentIndex)) {
				return false;
			}
			step = this[this.CurrentIndex];
			return true;
		}

		public int CurrentIndex {
			get {
				return this.m_currentIndex;
			}
			set {
				// Clamping keeps a later single step in the opposite direction landing on a valid
				// end element.
				if (value < -1) {
					this.m_currentIndex = -1;
					return;
				}
				if (value > this.Count) {
					this.m_currentIndex = this.Count;
					return;
				}
				this.m_currentIndex = value;
			}
		}

		/// <summary>
		/// Equal means the same length and the same doubles in the same order.
		/// </summary>
		public override bool IsDefaultValue {
			get {
				if (this.Value.Count != this.Default.Count) {
					return false;
				}
				for (int i = 0; i < this.Value.Count; i++) {
					if ((double)this.Value[i] != (double)this.Default[i]) {
						return false;
					}
				}
				return true;
			}
		}
	}
}
