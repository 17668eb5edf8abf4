/*
 * Implements the object factory by constructing each requested type directly, so callers can get
 * database and sequence objects through the interface instead of calling constructors.
 */
using System;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.DataBase
{
    public class VFObjectCreator : IVFObjectCreator
    {
        public VFObjectCreator()
        {
        }

        #region IObjectCreator Members

        /// <summary>
        /// Each call builds a new VFProductDataBase, whose constructor rewrites the client config
        /// and connects to the application server, so this call can throw when the server cannot be
        /// reached.
        /// </summary>
        public VFProductDataBase CreateProductDataBase()
        {
            return new VFProductDataBase();
        }

        public VFProduct CreateProduct(string name)
        {
            VFProduct product = new VFProduct(name);
            // If the product's OnCreate hook reports failure, a critical message is logged and
            // null is returned, so callers must check the result for null.
            if (!product.OnCreate())
            {
                Log2.VFLog2.Instance.Log(Log2.VFLogSeverityTypeE.Critical, string.Format("Failed to create product '{0}'", name));
                return null;
            }
            return product;
        }

        /// <summary>
        /// This method is not part of IVFObjectCreator, so callers can reach it only through the
        /// concrete class.
        /// </summary>
        public VFProcedureSubset CreateProcedureSet(string name)
        {
            return new VFProcedureSubset(name);
        }

        public VFProcedure CreateProcedure(int procedureID)
        {
            return new VFProcedure(procedureID);
        }

        public VFRuntimeInfo CreateRuntimeInfo()
        {
            return new VFRuntimeInfo();
        }

        public VFSequenceInfo CreateSequenceInfo(string name)
        {
            return new VFSequenceInfo(name);
        }

        public VFProcedureResult CreateProcedureResult(string name)
        {
            return new VFProcedureResult(name);
        }

        public UnitType CreateUnitType(int unitType)
        {
            return new UnitType(unitType);
        }

        public VFValue CreateValue(double number, UnitType unit)
        {
            return new VFValue(number, unit);
        }

        public VFValue CreateUncertainValue(double number, double uncertainty, UnitType unit)
        {
            // The returned object is a VFUncertainValue typed as VFValue, so a caller that needs
            // the uncertainty must cast it.
            return new VFUncertainValue(number, uncertainty, unit);
        }

        public TimeSpan CreateTimeSpan(int numberOfSeconds)
        {
            // Seconds above 59 are carried into larger units by the TimeSpan constructor; for
            // example, 90 gives 00:01:30.
            return new System.TimeSpan(0, 0, numberOfSeconds);
        }

        #endregion
    }
}
