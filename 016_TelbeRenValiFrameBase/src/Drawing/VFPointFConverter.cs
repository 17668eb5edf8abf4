using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// Property-grid converter for VFDrawingObject.Location, which System.Drawing lacks for PointF:
	/// text "x; y" in the culture's list separator, and expandable X and Y entries.
	/// </summary>
	public class VFPointFConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
				return base.ConvertFrom(context, culture, value);
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			string[] parts = text.Split(culture.TextInfo.ListSeparator[0]);
			if (parts.Length != 2)
				throw new ArgumentException("\"" + text + "\" is not a point; expected \"x" + culture.TextInfo.ListSeparator + " y\".");
			return new PointF(float.Parse(parts[0].Trim(), culture), float.Parse(parts[1].Trim(), culture));
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is PointF)
			{
				if (culture == null)
					culture = CultureInfo.CurrentCulture;
				PointF p = (PointF)value;
				return p.X.ToString(culture) + culture.TextInfo.ListSeparator + " " + p.Y.ToString(culture);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// PointF is a struct, so an edited X or Y is applied by building a new point.
		/// </summary>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new PointF((float)propertyValues["X"], (float)propertyValues["Y"]);
		}
	}
}
