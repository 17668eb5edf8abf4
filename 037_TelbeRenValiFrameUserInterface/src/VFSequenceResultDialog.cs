/*
 * Builds a results window with one row per device, each row a pass or fail icon beside the product
 * name, above a docked Close button. The constructor runs the designer layout first and then adds
 * the rows, growing the client height by 36 pixels for each device beyond the first. Both tables
 * are keyed by the same boxed int device ids. The name table decides which rows exist, and the
 * result table supplies a bool for each.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFSequenceResultDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button m_closeButton;
        /// <summary>
        /// Parallel arrays indexed by row; entry i of each belongs to the same device.
        /// </summary>
        private System.Windows.Forms.PictureBox[] m_resultPictureBox;
        private System.Windows.Forms.TextBox[] m_resultTextBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public VFSequenceResultDialog(Hashtable productNameList, Hashtable productResultList)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            InitializeFurtherComponents(productNameList, productResultList);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        private void InitializeFurtherComponents(Hashtable productNameList, Hashtable productResultList)
        {
            int yStep = 36;
            int i = 0;

            // Sized from the name table only, so entries in the result table without a matching
            // name get no row.
            m_resultPictureBox = new PictureBox[productNameList.Keys.Count];
            m_resultTextBox = new TextBox[productNameList.Keys.Count];

            // Rows follow the Hashtable's enumeration order, which need not match the order the
            // entries were added. Every key must be a boxed int, and the result table must hold a
            // bool under it, or the casts below throw.
            foreach (int deviceId in productNameList.Keys)
            {
                m_resultPictureBox[i] = new PictureBox();
                m_resultTextBox[i] = new TextBox();
                //
                // m_resultPictureBox
                //
                m_resultPictureBox[i].Location = new Point(8, 8 + i * yStep);
                m_resultPictureBox[i].Name = "m_resultPictureBox";
                m_resultPictureBox[i].Size = new Size(32, 32);
                // Tab indexes follow the Close button's index 1, with icon and text alternating:
                // row 0 gets 2 and 3, row 1 gets 4 and 5.
                m_resultPictureBox[i].TabIndex = 2 + i * 2;
                m_resultPictureBox[i].TabStop = false;
                // Selects the passed or failed icon from the shared icon cache by this device's
                // result, then draws it as the picture box background.
                Icon icon = (Icon)VFUIIconCollection.Icons[(bool)productResultList[deviceId] ? UIIconType.SequenceResultPassed : UIIconType.SequenceResultFailed];
                m_resultPictureBox[i].BackgroundImage = (Image)icon.ToBitmap();
                //
                // m_resultTextBox
                //
                m_resultTextBox[i].BorderStyle = BorderStyle.None;
                m_resultTextBox[i].Font = new Font("Microsoft Sans Serif", 20.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                m_resultTextBox[i].Location = new Point(48, 8 + i * yStep);
                m_resultTextBox[i].Name = "m_resultTextBox";
                m_resultTextBox[i].Size = new Size(408, 31);
                m_resultTextBox[i].TabIndex = 3 + i * 2;
                m_resultTextBox[i].Text = (string)productNameList[deviceId];
                m_resultTextBox[i].ReadOnly = true;
                m_resultTextBox[i].ForeColor = Color.Black;
                m_resultTextBox[i].BackColor = Color.White;
                //
                // VFSequenceResultDialog
                //
                ClientSize = new Size(456, 85 + i * yStep);
                Controls.AddRange(new Control[] { m_resultTextBox[i], m_resultPictureBox[i] });
                i++;
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFSequenceResultDialog));
            this.m_closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_closeButton
            // 
            this.m_closeButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_closeButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_closeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_closeButton.Location = new System.Drawing.Point(0, 48);
            this.m_closeButton.Name = "m_closeButton";
            this.m_closeButton.Size = new System.Drawing.Size(456, 37);
            this.m_closeButton.TabIndex = 1;
            this.m_closeButton.Text = "Close";
            this.m_closeButton.UseVisualStyleBackColor = false;
            // 
            // VFSequenceResultDialog
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(456, 85);
            this.Controls.Add(this.m_closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VFSequenceResultDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sequence Results";
            this.Load += new System.EventHandler(this.VFSequenceResultDialog_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void VFSequenceResultDialog_Load(object sender, System.EventArgs e)
        {

        }
    }
}
