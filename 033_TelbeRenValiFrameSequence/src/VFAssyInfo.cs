/*
 * Holds assembly data as named VF value objects in a VFObjectList: the constructor adds them as
 * children, and the properties read and write their Value. Assembly numbers are kept as a pool of
 * strings plus a selected index. AssyNumber converts between a string and its place in the pool,
 * and appends strings it has not seen. VFChange is a separate class of plain change-record fields.
 */
using System;
using System.Collections.Generic; 

using TelbeRen.ValiFrame.Base; 

namespace TelbeRen.ValiFrame.Sequence
{
    public class VFAssyInfo : VFObjectList, IVFAssyInfo
    {
        /// <summary>
        /// Each value object gets a display name and a default; values such as -1 and -9999 are
        /// what the properties return until set.
        /// </summary>
        VFInteger m_assyID = new VFInteger("Assy ID", -1);
        VFBoolean m_virtualAssy = new VFBoolean("Virtual Assy", false);
        VFInteger m_assyNumberIndex = new VFInteger("Assy Number Index", -1);
        VFStringArray1D m_assyNumberPool = new VFStringArray1D("Assy Number Pool");
        VFString m_assySerialNumber = new VFString("Assy Serial Number", "");
        VFInteger m_revisionID = new VFInteger("Revision ID", -1);
        VFInteger m_revisionNumber = new VFInteger("Revision Number", -9999);
        VFInteger m_dateCode = new VFInteger("Date Code", -1);
        VFBoolean m_revisionRequired = new VFBoolean("Revision Required Flag", false);
        VFString m_comment = new VFString("Comment", "");
        VFObjectList m_changeList = new VFObjectList("Change List");

        /// <summary>
        /// Adds the same objects the properties use, so reading or writing a property goes through
        /// the list's children.
        /// </summary>
        public VFAssyInfo(string name) : base(name)
        {
            this.Add(m_assyID);
            this.Add(m_assyNumberIndex);
            this.Add(m_assyNumberPool);
            this.Add(m_assySerialNumber);
            this.Add(m_comment);

            this.Add(m_virtualAssy);
            this.Add(m_revisionNumber);
            this.Add(m_dateCode);
            this.Add(m_revisionRequired);
            this.Add(m_changeList);
        }

        public int AssyID
        {
            get { return m_assyID.Value; }
            set { m_assyID.Value = value; }
        }

        public bool VirtualAssy
        {
            get { return m_virtualAssy.Value; }
            set { m_virtualAssy.Value = value; }
        }

        public int AssyNumberIndex
        {
            get { return m_assyNumberIndex.Value; }
            // Indices outside the pool are ignored without error and leave the old index, so an
            // index can only be selected once the pool holds that entry.
            set
            {
                if ((value >= 0) &&
                    (value < m_assyNumberPool.Count))
                {
                    m_assyNumberIndex.Value = value;
                }
            }
        }

        public string AssyNumber
        {
            get
            {
                // The default of -1 means nothing is selected, which reads as an empty string.
                if (AssyNumberIndex < 0)
                    return "";

                return m_assyNumberPool[AssyNumberIndex];
            }
            set
            {
                // After the loop, i is the position of the match, or Count when the value is new.
                int i;

                for (i = 0; i < m_assyNumberPool.Count; i++)
                {
                    if (m_assyNumberPool[i] == value) break;
                }
                // An empty string is ignored and leaves the selection unchanged.
                if (value != "")
                {
                    // The string is appended before the index is set, because the setter only
                    // accepts indices below Count; e.g. setting C on pool A, B appends C and
                    // selects 2.
                    if (i == m_assyNumberPool.Count)
                    {
                        // New assy number
                        m_assyNumberPool.Add(value);
                    }
                    AssyNumberIndex = i;
                }
            }
        }

        public VFStringArray1D AssyNumberPool
        {
            get { return m_assyNumberPool; }
        }

        public string AssySerialNumber
        {
            get { return m_assySerialNumber.Value; }
            set { m_assySerialNumber.Value = value; }
        }


        public int RevisionID
        {
            get { return m_revisionID.Value; }
            set { m_revisionID.Value = value; }
        }

        public int RevisionNumber
        {
            get { return m_revisionNumber.Value; }
            set { m_revisionNumber.Value = value; }
        }

        public int DateCode
        {
            get { return m_dateCode.Value; }
            set { m_dateCode.Value = value; }
        }

        public bool RevisionRequired
        {
            get { return m_revisionRequired.Value; }
            set { m_revisionRequired.Value = value; }
        }

        public string Comment
        {
            get { return m_comment.Value; }
            set { m_comment.Value = value; }
        }

        public VFObjectList ChangeList
        {
            get { return m_changeList; }
        }

        /// <summary>
        /// A plain data record; its fields are ordinary members rather than VF value objects.
        /// </summary>
        public class VFChange
        {
            /// <summary>
            /// The numeric values are explicit, and a new record starts as NotImplemented.
            /// </summary>
            public enum ChangeStatus { Ignored = 0, Implemented = 1, NotImplemented = 2 };
            /// <summary>
            /// These negative and MinValue defaults are what a fresh record reports until its
            /// fields are set.
            /// </summary>
            int m_changeID = -99;
            int m_revisionNumber = -9999;
            DateTime m_creationDate = DateTime.MinValue;
            int m_implementationDateCode = -99;
            string m_owner = "";
            string m_shortDescription = "";
            string m_longDescription = "";
            string m_documentationLink = "";
            ChangeStatus m_status = ChangeStatus.NotImplemented;


            public int ChangeID
            {
                get { return m_changeID; }
                set { m_changeID = value; }
            }

            public int RevisionNumber
            {
                get { return m_revisionNumber; }
                set { m_revisionNumber = value; }
            }

            public DateTime CreationDate
            {
                get { return m_creationDate; }
                set { m_creationDate = value; }
            }

            public int ImplementationDateCode
            {
                get { return m_implementationDateCode; }
                set { m_implementationDateCode = value; }
            }

            public string Owner
            {
                get { return m_owner; }
                set { m_owner = value; }
            }

            public string ShortDescription
            {
                get { return m_shortDescription; }
                set { m_shortDescription = value; }
            }

            public string LongDescription
            {
                get { return m_longDescription; }
                set { m_longDescription = value; }
            }

            public string DocumentationLink
            {
                get { return m_documentationLink; }
                set { m_documentationLink = value; }
            }

            public ChangeStatus Status
            {
                get { return m_status; }
                set { m_status = value; }
            }
        }
    }
}
