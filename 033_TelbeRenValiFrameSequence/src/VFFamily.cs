/*
 * Turns product assembly files into loaded, initialized products under a family node in the
 * sequence tree. OnCreate must succeed first: it takes the station from the owner of the list that
 * holds this family and empties the product list. LoadProduct then loads a DLL through the shared
 * loader, appends the created VFProduct to the product list, takes that last entry back, and runs
 * its OnCreate. During a sequence, OnInit and OnCleanUp first call the base handlers, which fire
 * sequencer status events, then run Init or CleanUp and log any failure.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Win32;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Sequence
{
    public class VFFamily : VFSequenceTargetComponentClass
    {

        /// <summary>
        /// Static, so one loader is shared by every family instance.
        /// </summary>
        protected static VFComponentLoader m_loader = new VFComponentLoader();

        protected bool m_PlugInMode = false;
        protected bool m_productChangeAllowedDuringRuntime = false;

        public VFFamily(string name)
          : base(name)
        {

        }

        #region handling the test tree and instances
        public override string SequenceTargetType { get { return "Family"; } }

        public bool PlugInMode { get { return m_PlugInMode; } set { m_PlugInMode = value; } }

        public override bool Checked
        {

            get
            {

                // Ignores TreeNodeState, so GetNextChecked on the parent never skips a family.
                return true; // always checked, because a family is always executed

            }

        }

        public bool ProductChangeAllowedDuringRuntime
        {

            get { return m_productChangeAllowedDuringRuntime; }

        }

        public override bool OnCreate()
        {

            if (!base.OnCreate())
            {

                return false;

            }

            if (Parent != null)
            {

                // Parent is the list that holds this family, and its own Parent is the owner; the
                // cast throws if that owner is not a VFStation.
                m_station = (VFStation)Parent.Parent;

            }

            else
            {

                Log(VFLogSeverityTypeE.Critical, "Invalid null-handle to station received");

                return false;

            }



            // Starts every family with no products, so products only come from LoadProduct calls
            // after creation.
            Products.Clear();

            return true;

        }

        private bool LoadProductAssembly(string fileName)
        {

            //prepare filname for loading
            string ending = fileName.Substring(fileName.Length - 4); //last four characters e.g. .dll?
            if (ending != ".dll")
            {
                ending = ".dll";
            }
            else
            {
                ending = "";
            }

            VFComponent assy;
            if (!m_loader.Load(fileName + ending, out assy))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not load product assembly {0}", fileName + ending);

                return false;
            }

            IVFComponentClass instance;
            assy.CreateInstance(out instance);

            // A null instance, or one that is not a VFProduct, becomes null here and is rejected
            // below.
            VFProduct product = instance as VFProduct;

            if (product == null)
            {

                Log(VFLogSeverityTypeE.Critical, "Could not create product instance from {0}", fileName + ending);

                return false;

            }

            // Uses Station, so OnCreate must have set it before any product is loaded.
            Base.VFSplashScreen.Instance.SetStationName(Station.Name + " (" + product.GetVersion() + ")");

            // Appending at the end matters: LoadProduct reads the new product back as the last
            // list entry.
            Products.Add(product);

            return true;

        }

        public virtual bool LoadNewProducts()
        {

            return true;

        }

        protected bool LoadProduct(string fileName)
        {

            // An empty product number tells the two-argument overload to keep the product's own
            // number.
            if (!LoadProduct(fileName, ""))
            {

                return false;

            }

            return true;

        }

        protected bool LoadProduct(string fileName, string productNumber)
        {

            if (!LoadProductAssembly(fileName))
            {

                return false;

            }



            // LoadProductAssembly just appended this product, so it is the last entry.
            VFProduct newProduct = (VFProduct)Products[Products.Count - 1];



            if (productNumber != "")
            {

                newProduct.ProductNumber = productNumber;

            }



            // Calls the Product OnCreate Event

            if (!newProduct.OnCreate())
            {
                // The product stays in Products even though its OnCreate failed.
                Log(VFLogSeverityTypeE.Critical, "Could not initialize product {0}", newProduct.Name);

                return false;
            }

            Log(VFLogSeverityTypeE.Info, "Product assembly {0} successfully loaded", fileName);

            return true;

        }

        /// <summary>
        /// Same list object as Children, so products are the family's sequence children.
        /// </summary>
        public VFBidirectionalLinkedList Products
        {

            get
            {

                return m_Children;

            }

        }

        VFStation m_station;
        public VFStation Station
        {

            get { return m_station; }

        }


        #endregion



        #region Event Handlers

        protected internal override bool OnInit(VFSequenceStepInfo stepInfo)
        {
            if (!base.OnInit(stepInfo))
            {

                return false;

            }

            Log(VFLogSeverityTypeE.Info, "Family Init");

            // Init shows the pause countdown unless it is globally skipped, and logs any
            // non-default properties.
            if (!Init())
            {
                Log(VFLogSeverityTypeE.Critical, "Init of family failed");

                return false;

            }

            return true;
        }

        protected internal override bool OnCleanUp(VFSequenceStepInfo stepInfo)
        {

            if (!base.OnCleanUp(stepInfo))
            {

                return false;

            }



            Log(VFLogSeverityTypeE.Info, "Family Cleanup");

            // The argument is true only when no abort is in progress.
            if (!CleanUp(!stepInfo.AbortInProgress))
            {
                Log(VFLogSeverityTypeE.Critical, "Cleanup of family failed");
                return false;
            }

            return true;

        }

        /// <summary>
        /// Has the EventArgs handler signature so it can be attached to a close event; it only
        /// calls the overridable Close.
        /// </summary>
        public void OnFamilyClose(object sender, EventArgs e)
        {

            Close();

        }

        protected virtual bool Close()
        {

            return true;

        }

        #endregion

    }

}
