/*
 * Keeps an ordered list of strings in an ArrayList parameter. Its bounds-checked accessors return
 * false or "" instead of throwing, and it also has a '|'-joined text form and a cursor for
 * stepping through the items. ToString joins items with '|' and FromString splits on every '|', so
 * an item that contains '|' comes back as several items. GetFirst or GetLast place the cursor,
 * which GetNext and GetPrevious then move through CurrentIndex.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
    public class VFStringArray1D : VFParameter<ArrayList>, IVFRange, IVFStringArray1D
    {
        public VFStringArray1D(string name)
            : base(name, new ArrayList())
        {
        }

        /// <summary>
        /// Fills the list with size empty strings so indices 0 to size-1 are valid for Set at once.
        /// </summary>
        public VFStringArray1D(string name, int size)
            : base(name, new ArrayList(size))
        {
            for (int i = 0; i < size; i++)
                Value.Add("");
        }

        public VFStringArray1D(string name, ArrayList array1D)
            : base(name, array1D)
        {
        }

        /// <summary>
        /// Clones the source list so the two objects do not share one ArrayList; CopyTo does the
        /// same.
        /// </summary>
        public VFStringArray1D(VFStringArray1D array1D)
            : base(array1D.Name, (ArrayList)array1D.Value.Clone())
        {
        }

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFStringArray1D)obj).Value = (ArrayList)Value.Clone();
        }

        /// <summary>
        /// No bounds check here: a bad index throws from ArrayList, and the cast throws for a
        /// non-string item.
        /// </summary>
        public string this[int index]
        {
            get { return ((string)Value[index]); }
            set { Value[index] = value; }
        }

        /// <summary>
        /// An out-of-range index gives "", which looks the same as a stored empty string.
        /// </summary>
        public string Get(int index)
        {
            if (!CheckIndex(index))
                return "";
            else
                return this[index];
        }

        public bool Set(int index, string str)
        {
            if (!CheckIndex(index))
                return false;
            else
                this[index] = str;

            return true;
        }

        public bool Add(string str)
        {
            Value.Add(str);

            return true;
        }

        /// <summary>
        /// index must already be in range, so inserting at Count or into an empty list fails; Add
        /// is the way to append.
        /// </summary>
        public bool Insert(int index, string str)
        {
            if (!CheckIndex(index))
                return false;
            else
                Value.Insert(index, str);

            return true;
        }

        public bool RemoveAt(int index)
        {
            if (!CheckIndex(index))
                return false;
            else
                Value.RemoveAt(index);

            return true;
        }

        public void Clear()
        {
            Value.Clear();
        }

        private bool CheckIndex(int index)
        {
            if (index >= 0 && index < Count)
                return true;
            else
                return false;
        }

        public int Count { get { return (Value.Count); } }

        /// <summary>
        /// Example: items a, b and an empty string give "a|b|"; an empty list gives "".
        /// </summary>
        protected override string ToString(ArrayList value)
        {
            StringBuilder str = new StringBuilder("");
            if (value.Count > 0)
                str.Append(String.Format("{0}", value[0]));
            for (int i = 1; i < value.Count; i++)
                str.Append(String.Format("|{0}", value[i]));
            return str.ToString();
        }

        public override bool FromString(string str)
        {
            try
            {
                // A fixed-size ArrayList throws on Clear and Add, so it is swapped for a new list
                // first.
                if (Value.IsFixedSize)
                    Value = new ArrayList();
                Value.Clear();
                // An empty string yields one empty item, not an empty list.
                if (str.Length > 0)
                {
                    // Positions hold -1 before the first item, then each '|', then str.Length, and
                    // each neighbouring pair bounds one item. Example: "a||bc" gives -1, 1, 2, 5
                    // and the items "a", "" and "bc".
                    ArrayList indexPositions = new ArrayList();
                    indexPositions.Add((int)-1);
                    int pos = str.IndexOf('|');
                    while (pos >= 0)
                    {
                        indexPositions.Add(pos);
                        pos = str.IndexOf('|', (int)indexPositions[indexPositions.Count - 1] + 1);
                    }
                    indexPositions.Add(str.Length);
                    while (indexPositions.Count > 1)
                    {
                        string substring = str.Substring((int)indexPositions[0] + 1, (int)indexPositions[1] - (int)indexPositions[0] - 1);
                        Value.Add(substring);
                        indexPositions.RemoveAt(0);
                    }
                }
                else
                    Value.Add("");
            }
            catch (Exception e)
            {
                // A null str throws at str.Length after the list was cleared, so the list is left
                // empty.
                Log(e);
                Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a string array object", str);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cursor for the Get* methods; it starts at 0, so GetNext before any GetFirst yields item
        /// 1.
        /// </summary>
        private int m_currentIndex;
        public bool GetFirst(out object step)
        {
            step = null;
            // check amount of steps in list
            if (Count == 0)
                return false;
            // set index to first step
            CurrentIndex = 0;
            // get first step of step list
            step = this[CurrentIndex];

            return true;
        }

        /// <summary>
        /// Past the end the cursor stays at Count. With 3 items it goes from 2 to 3 and fails, a
        /// further call is clamped to 3 again, and GetPrevious then returns item 2.
        /// </summary>
        public bool GetNext(out object step)
        {
            step = null;
            // increase index
            CurrentIndex = CurrentIndex + 1;
            // check if this step exisits
            if (!CheckIndex(CurrentIndex))
            {
                return false;
            }
            // get next step of step list
            step = this[CurrentIndex];

            return true;
        }

        public bool GetLast(out object step)
        {
            step = null;
            if (Count == 0)
                return false;
            // set step index to last step
            CurrentIndex = Count - 1;
            // get last step of step list
            step = this[CurrentIndex];
            return true;
        }

        public bool GetPrevious(out object step)
        {
            step = null;
            // decrease index
            CurrentIndex = CurrentIndex - 1;
            if (!CheckIndex(CurrentIndex))
            {
                return false;
            }
            // get previous step of step list
            step = this[CurrentIndex];

            return true;
        }

        /// <summary>
        /// Clamped to -1..Count, one slot beyond each end, so stepping back in from either end
        /// lands on the first or last item.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return m_currentIndex;
            }
            set
            {
                if (value < -1)
                    m_currentIndex = -1;
                else if (value > Count)
                    m_currentIndex = Count;
                else
                    m_currentIndex = value;
            }
        }
    }
}
