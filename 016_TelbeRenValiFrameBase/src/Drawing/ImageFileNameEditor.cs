using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// File dialog for VFImage.ImagePath that offers image files.
	/// </summary>
	public class ImageFileNameEditor : FileNameEditor
	{
		protected override void InitializeDialog(OpenFileDialog openFileDialog)
		{
			base.InitializeDialog(openFileDialog);
			openFileDialog.Filter = "Image Files (*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff)|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|All Files (*.*)|*.*";
		}
	}
}
