using System;
using System.Drawing;
using System.Data;
using TelbeRen.ValiFrame.Log2;
	
namespace TelbeRen.ValiFrame.Base
{
	public class VFColor : VFObject
	{	
		public VFColor(Color color)
		{
			this.Name = "Color";
			this.Value = color;
		}	
		
		public VFColor(string name, Color color) : base(name)
		{
			this.Value = color;
		}
			
		public VFColor(VFColor color)
		{
			this.Name = color.Name;
			this.Value = color.Value;
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo (obj);
			((VFColor)obj).Value = this.Value;
		}

		public Color Value
		{
			get
			{
				return this.m_value;
			}

			set
			{
				this.m_value = value;
			}
		}
			
		public override string ToString()
		{
			// Stored as the signed decimal ARGB integer, which FromString reads back.
			return this.Value.ToArgb().ToString();
		}

		public override bool FromString(string str)
		{
			try
			{
				int colorARGB = Convert.ToInt32(str);
				this.Value = Color.FromArgb(colorARGB);
			}
			catch(Exception e)
			{
				this.Log(e);
				this.Log(VFLogSeverityTypeE.Critical, "Could not convert ARGB string \"{0}\" into a color", str);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Mixes two colors (including their alpha channel) together according to
		/// the factor parameter.
		/// </summary>
		/// <param name="start">Start color.</param>
		/// <param name="end">End color.</param>
		/// <param name="factor">Can be a value from 0..1, where zero means the start color
		/// and 1 the end color is returned.</param>
		/// <returns>Mixed color.</returns>
		public static Color MixColors(Color start, Color end, double factor)
		{
			Color color = Color.FromArgb(start.ToArgb());

			if(factor < 0)
			{
				factor = 0;
			}

			if(factor > 1)
			{
				factor = 1;
			}

			// Each channel is interpolated linearly, e.g. R from 0 to 200 at factor 0.25 gives 50;
			// the cast truncates.
			color = Color.FromArgb((byte)(start.A + (end.A - start.A) * factor), 
				(byte)(start.R + (end.R - start.R) * factor), 
				(byte)(start.G + (end.G - start.G) * factor), 
				(byte)(start.B + (end.B - start.B) * factor));

			return color;
		}

		/// <summary>
		/// Returns color from the list of colors in the file colors.xml which are indexed by a unique ID.
		/// </summary>
		/// <param name="colorId">Integer number of color.</param>
		/// <returns>Returns color of the given index</returns>
		public static Color GetColorById(int colorId)
		{
			DataSet dataSet = new DataSet("Colors");

			// The file is read from the working directory on every call; the table is searched by
			// its ID column and columns 1 to 3 are read as red, green and blue.
			dataSet.ReadXml("colors.xml");
				
			DataView view = new DataView (dataSet.Tables[0], "", "ID", DataViewRowState.CurrentRows);
			// Find returns -1 when the ID is absent, and the following indexer then throws.
			int index = view.Find(colorId);
			DataRowView row = view[index];
							
			Color color = Color.FromArgb(Convert.ToInt32(row.Row[1]), Convert.ToInt32(row.Row[2]), Convert.ToInt32(row.Row[3]));

			return color;
		}

		private Color m_value;
	}		
}
