/*
 * Reads an XML configuration file into a DataSet, turns it into a VFObjectList and writes its
 * named sections into the given product: product infos with their dynamic properties, product
 * properties, the procedure set and the check state of each procedure. Each section is looked up
 * by name and skipped when GetProperty gives null, so a file without a section leaves that part of
 * the product as it was. CopyPropertyValue moves one loaded value into an existing property
 * object. The sequence tree is initialised last, after all values are written.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;
using System.Data;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Loading of configuration files written by SaveConfiguration.
    /// </summary>
    public partial class ValiFrame
    {
        #region Settings and Configuration
        /// <summary>
        /// Inverse of SaveConfiguration: product infos, product properties, the procedure set and
        /// the selected procedures are read back into the given product.
        /// </summary>
        public void LoadConfiguration(string filename, VFProduct product)
        {
            // ReadXml throws on a missing or malformed file, before anything has been written to
            // the product.
            DataSet dataSet = new DataSet();
            dataSet.ReadXml(filename);
            VFObjectList allProperties = new VFObjectList();
            allProperties.FromDataSet(dataSet);

            VFObjectList productInfoProperties = (VFObjectList)allProperties.GetProperty("Product Infos");
            if (productInfoProperties != null)
            {
                product.ProductInfo.ProductNumber = GetPropertyStringValueFromProductPropertyList(productInfoProperties, "Product Number");
                product.ProductInfo.SerialNumber = GetPropertyStringValueFromProductPropertyList(productInfoProperties, "Serial Number");
                product.ProductInfo.Comment = GetPropertyStringValueFromProductPropertyList(productInfoProperties, "Comment");
                product.ProductInfo.CreationDate = GetPropertyDateTimeValueFromProductPropertyList(productInfoProperties, "Creation Date");
                product.ProductInfo.LastChangeDate = GetPropertyDateTimeValueFromProductPropertyList(productInfoProperties, "Last Change Date");
                product.ProductInfo.ExpertMode = GetPropertyBoolValueFromProductPropertyList(productInfoProperties, "Expert Mode");

                VFObjectList dynInfoProperties = (VFObjectList)productInfoProperties.GetProperty("Product Info Properties");
                if (dynInfoProperties != null)
                {
                    // Loaded entries are matched by Name. An existing property takes the loaded
                    // value, a name the product lacks is added as the loaded object itself, and
                    // properties the file does not name stay untouched.
                    foreach (VFObject loadObj in dynInfoProperties)
                    {
                        // Existing entries keep their object (dialogs hold references to them).
                        VFObject prop = product.ProductInfo.ProductProperties[loadObj.Name] as VFObject;
                        if (prop != null)
                        {
                            CopyPropertyValue(loadObj, prop);
                        }
                        else
                        {
                            product.ProductInfo.ProductProperties[loadObj.Name] = loadObj;
                        }
                    }
                }
            }

            VFObjectList productProperties = (VFObjectList)allProperties.GetProperty("Product Properties");
            if (productProperties != null)
            {
                // SetProperties receives the product itself here, and the current procedure set
                // below.
                SetProperties(productProperties, product);
            }

            VFObjectList procedureSet = (VFObjectList)allProperties.GetProperty("Product Procedure Set");
            if (procedureSet != null)
            {
                SetProperties(procedureSet, product.CurrentProcedureSet);
            }

            VFObjectList selectedProcedureList = (VFObjectList)allProperties.GetProperty("Selected Procedures");
            if (selectedProcedureList != null)
            {
                // Procedures are matched by their ProcedureID as a string key. A procedure without
                // a saved entry, or without a TreeNodeState, keeps its check state.
                foreach (VFProcedure proc in product.Procedures)
                {
                    VFBoolean selected = (VFBoolean)selectedProcedureList.GetProperty(proc.ProcedureID.ToString());
                    if (selected != null && proc.TreeNodeState != null)
                    {
                        proc.TreeNodeState.Checked = selected.Value;
                    }
                }
            }

            // Skipped when no sequence tree view has been set on this instance.
            if (m_sequenceTreeView != null)
            {
                m_sequenceTreeView.Init(Station);
            }
        }

        /// <summary>
        /// Enums and lists were saved in their generic form; every other value as its string.
        /// </summary>
        private void CopyPropertyValue(VFObject loaded, VFObject target)
        {
            // A null on either side copies nothing and reports nothing.
            if (loaded == null || target == null)
            {
                return;
            }

            // The generic form is used only when both sides fit. Otherwise the value falls through
            // to the string copy, for example an enum loaded into a target that is no
            // IVFEnumValue.
            if (loaded is VFGenericEnum && target is IVFEnumValue)
            {
                ((IVFEnumValue)target).FromVFGenericEnum((VFGenericEnum)loaded);
            }
            else if (loaded is VFGenericList && target is IVFList)
            {
                ((IVFList)target).FromVFGenericList((VFGenericList)loaded);
            }
            else
            {
                target.FromString(loaded.ToString());
            }
        }
        #endregion
    }
}
