using System;
using System.Collections;
using System.Linq;

namespace TelbeRen.ValiFrame.Sequence
{
    /// <summary>
    /// Class to store shipment information of a product.
    /// </summary>
    public class VFShipmentInfo
    {
        #region /* N E S T E D   C L A S S E S */
        /// <summary>
        /// Specialized class to hold shipment properties.
        /// </summary>
        public class VFShipmentPropertiesHashTable : System.Collections.Hashtable
        {
            #region /* I N T E R N A L   M E M B E R S */
            /// <summary>
            /// Hashtable to store all properties that have been removed.
            /// </summary>
            private Hashtable m_propertiesToRemove = new Hashtable();
            #endregion /* I N T E R N A L   M E M B E R S */

            #region /* I N T E R F A C E   M E T H O D S */
            /// <summary>
            /// Gets the properties to remove.
            /// </summary>
            /// <value>The properties to remove.</value>
            public string[] PropertiesToRemove
            {
                get
                {
                    // Collects the keys into an untyped list first because the removed set is a
                    // non-generic Hashtable; the result is a fresh array, so callers cannot alter
                    // the tracked set through it.
                    ArrayList StringArray = new ArrayList();
                    // The cast to string throws if a non-string key was ever removed, since Remove
                    // accepts any object key.
                    foreach (string str in m_propertiesToRemove.Keys)
                    {
                        StringArray.Add(str);
                    }
                    // Order follows the hashtable's internal bucket order, not the order in which
                    // keys were removed; an empty set yields an empty array, never null.
                    return (string[])StringArray.ToArray(typeof(string));
                }
            }
            #endregion /* I N T E R F A C E   M E T H O D S */

            #region /* O V E R R I D E   B A S E C L A S S   M E T H O D S */
            /// <summary>
            /// Handles the <see cref="VFShipmentInfo"/> object for custom properties when the <see cref="Remove"/> method is called.
            /// </summary>
            /// <param name="key">The key of th property to remove.</param>
            public override void Remove(object key)
            {
                // The key is recorded as removed even if it was not present in the table, so
                // removing an unknown key still lists it in PropertiesToRemove.
                base.Remove(key);
                // Using the key as both key and value makes repeated removals of the same key
                // idempotent.
                m_propertiesToRemove[key] = key;
            }

            /// <summary>
            /// Handles the <see cref="VFShipmentInfo"/> object for custom properties when the <see cref="Clear"/> method is called.
            /// </summary>
            public override void Clear()
            {
                // Every current key must be recorded before the base clear empties the table;
                // reversing these two steps would lose the list of keys to remove.
                foreach (string key in this.Keys)
                {
                    // A non-string key here throws an InvalidCastException before anything is
                    // cleared, leaving the table unchanged.
                    m_propertiesToRemove[key] = key;
                }
                base.Clear();
            }

            /// <summary>
            /// Handles the <see cref="VFShipmentInfo"/> object for custom properties when the <see cref="Add"/> method is called.
            /// </summary>
            /// <param name="key">The new property to add.</param>
            /// <param name="value">The value of the new property.</param>
            public override void Add(object key, object value)
            {
                // The base add runs first, so a duplicate key throws before the key is taken off
                // the removed list; the removed list then stays as it was.
                base.Add(key, value);
                // A key that is added again no longer counts as removed, so a remove followed by
                // an add leaves only the new value.
                m_propertiesToRemove.Remove(key);
            }

            /// <summary>
            /// Gets/sets the value associated with the specified key.
            /// </summary>
            /// <param name="key">The property key.</param>
            /// <returns>The property value.</returns>
            public override object this[object key]
            {
                get
                {
                    return base[key];
                }
                set
                {
                    base[key] = value;
                    // Setting through the indexer also revives a removed key, matching Add, so
                    // both ways of writing a property keep the removed list in step.
                    m_propertiesToRemove.Remove(key);
                }
            }
            #endregion /* O V E R R I D E   B A S E C L A S S   M E T H O D S */
        }
        #endregion /* N E S T E D   C L A S S E S */

        #region /* I N T E R N A L   M E M B E R S */
        /// <summary>
        /// Serial number of the ShipmentInfo, dedicated for this shipment.
        /// </summary>
        private int m_shipmentID;
        /// <summary>
        /// Number of the shipment.
        /// </summary>
        private string m_shipmentNumber;
        /// <summary>
        /// Serial number of the shipment.
        /// </summary>
        private string m_shipmentSerialNumber;
        /// <summary>
        /// Number of the sales order referring to this shipment.
        /// </summary>
        private string m_salesOrderNumber;
        /// <summary>
        /// Date of the shipment.
        /// </summary>
        private DateTime m_date;
        /// <summary>
        /// Name of the customer the product will be shipped to.
        /// </summary>
        private string m_customerName;
        /// <summary>
        /// Additional comment associated to this shipment.
        /// </summary>
        private string m_comment;
        /// <summary>
        /// Category of the shipment.
        /// </summary>
        private string m_category;

        /// <summary>
        /// List of all product of this shipment. Each product is represented by a <see cref="VFProductInfo"/> object.
        /// </summary>
        private System.Collections.ArrayList m_productInfoList = new System.Collections.ArrayList();

        /// <summary>
        /// List of key/value pairs of custom properties.
        /// </summary>
        private VFShipmentPropertiesHashTable m_shipmentProperties = new VFShipmentPropertiesHashTable();
        #endregion /* I N T E R N A L   M E M B E R S */

        #region /* C O N S T R U C T I O N   D E S T R U C T I O N */
        /// <summary>
        /// Default constructor. Set the <see cref="ShipmentID"/> to its undefined value and the date accordingly to the current date.
        /// </summary>
        public VFShipmentInfo()
        {
            // Minus ninety-nine marks an ID that has not been assigned; code reading ShipmentID
            // has to treat this value as unset rather than as a real ID.
            m_shipmentID = -99;
            // Local time is used, not UTC, so the default date depends on the machine's time zone.
            m_date = DateTime.Now;
        }
        #endregion /* C O N S T R U C T I O N   D E S T R U C T I O N */

        #region /* I N T E R F A C E   M E T H O D S */
        /// <summary>
        /// Gets/sets the serial number of the ShipmentInfo, dedicated for this shipment.
        /// </summary>
        /// <value>The serial number of the shipment number.</value>
        public int ShipmentID
        {
            get
            {
                return m_shipmentID;
            }
            set
            {
                m_shipmentID = value;
            }
        }
        /// <summary>
        /// Gets/sets the number of the shipment.
        /// </summary>
        /// <value>The number of the shipment.</value>
        public string ShipmentNumber
        {
            get
            {
                return m_shipmentNumber;
            }
            set
            {
                m_shipmentNumber = value;
            }
        }
        /// <summary>
        /// Gets/sets the serial number of the shipment.
        /// </summary>
        /// <value>The serial number of the shipment.</value>
        public string ShipmentSerialNumber
        {
            get
            {
                return m_shipmentSerialNumber;
            }
            set
            {
                m_shipmentSerialNumber = value;
            }
        }
        /// <summary>
        /// Gets/sets the number of the sales order referring to this shipment.
        /// </summary>
        /// <value>The number of the related sales order.</value>
        public string SalesOrderNumber
        {
            get
            {
                return m_salesOrderNumber;
            }
            set
            {
                m_salesOrderNumber = value;
            }
        }
        /// <summary>
        /// Gets/sets the date of the shipment.
        /// </summary>
        /// <value>The date of the shipment.</value>
        public DateTime Date
        {
            get
            {
                return m_date;
            }
            set
            {
                m_date = value;
            }
        }
        /// <summary>
        /// Gets/sets the name of the customer the product will be shipped to.
        /// </summary>
        /// <value>Name of the customer the product will be shipped to.</value>
        public string CustomerName
        {
            get
            {
                return m_customerName;
            }
            set
            {
                m_customerName = value;
            }
        }
        /// <summary>
        /// Gets/sets the comment associated to this shipment.
        /// </summary>
        /// <value>The comment associated to this shipment.</value>
        public string Comment
        {
            get
            {
                return m_comment;
            }
            set
            {
                m_comment = value;
            }
        }
        /// <summary>
        /// Gets/sets the category of the shipment.
        /// </summary>
        /// <value>Category of the shipment.</value>
        public string Category
        {
            get
            {
                return m_category;
            }
            set
            {
                m_category = value;
            }
        }
        /// <summary>
        /// Gets the list of all product of this shipment. Each product is represented by a <see cref="VFProductInfo"/> object.
        /// </summary>
        /// <value>The list of all products of this shipment.</value>
        public ArrayList ProductInfoList
        {
            get
            {
                // The live list is returned, not a copy, so callers add and remove products
                // directly on this shipment.
                return m_productInfoList;
            }
        }
        /// <summary>
        /// Gets the list of key/value pairs of custom properties.
        /// </summary>
        /// <value>List of key/value pairs of custom properties.</value>
        public Hashtable ShipmentProperties
        {
            get
            {
                // Exposed as a plain Hashtable, but the object is the tracking subclass, so
                // Remove, Clear, Add and the indexer still update PropertiesToRemove through
                // virtual dispatch.
                return m_shipmentProperties;
            }
        } 
        #endregion /* I N T E R F A C E   M E T H O D S */
    }
}
