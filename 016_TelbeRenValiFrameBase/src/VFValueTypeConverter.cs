/*
 * Lets designer and property-grid code turn text into VFValue objects and back. Strings go through
 * VFValue.Parse, VFValue objects pass through unchanged, and any other type falls back to the base
 * TypeConverter. Property support is switched on so that a VFValue can show its own properties as
 * an expandable entry.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TelbeRen.ValiFrame.Base
{
    public class VFValueTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            if (sourceType == typeof(VFValue))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            if (destinationType == typeof(VFValue))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Any exception that VFValue.Parse raises on bad text is not caught here and
                // reaches the caller.
                return VFValue.Parse((string)value);
            }
            if (value is VFValue)
            {
                return value;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // The cast expects value to be a VFValue. Another type throws
                // InvalidCastException, and a null value also throws before a string is produced.
                VFValue vfValue = (VFValue)value;
                return vfValue.ToString();
            }
            if (destinationType == typeof(VFValue))
            {
                return value;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Returns the value's own properties and ignores the attributes argument, so no
            // attribute filter is applied to the list.
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value);
            return pdc;
        }
    }
}
