using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class PossibleSwitchConnectionsDialog : Form
    {
        private VFConnectionPoint m_point;
        private VFDrawingObjectList m_list;

        private System.ComponentModel.IContainer components;
        private Button OKButton;
        private CheckedListBox checkedListBox1;

        public PossibleSwitchConnectionsDialog(VFConnectionPoint point, VFDrawingObjectList list)
        {
            InitializeComponent();
            m_point = point;
            m_list = list;
            foreach (var obj in list.DrawingObjects)
                if (obj is VFConnectionPoint)
                {
                    var conpoint = obj as VFConnectionPoint;
                    if (conpoint == point)
                        continue;
                    checkedListBox1.Items.Add(conpoint, point.PossibleConnections.Contains(conpoint));
                }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            m_point.PossibleConnections.Clear();
            for (var i = 0; i < checkedListBox1.Items.Count; i++)
            {
                var point = (VFConnectionPoint)checkedListBox1.Items[i];
                if (checkedListBox1.GetItemChecked(i))
                    m_point.PossibleConnections.Add(point);
                foreach (var obj in m_list.DrawingObjects)
                    if (obj is VFConnectionPoint && point == obj)
                        if (point.PossibleConnections.Contains(m_point) && !checkedListBox1.GetItemChecked(i))
                            point.PossibleConnections.Remove(m_point);
                        else if(!point.PossibleConnections.Contains(m_point) && checkedListBox1.GetItemChecked(i))
                            point.PossibleConnections.Add(m_point);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            OKButton = new Button();
            checkedListBox1 = new CheckedListBox();
            SuspendLayout();
            // 
            // OKButton
            // 
            OKButton.DialogResult = DialogResult.OK;
            OKButton.Location = new Point(191, 228);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(66, 37);
            OKButton.TabIndex = 3;
            OKButton.Text = "OK";
            OKButton.UseVisualStyleBackColor = true;
            OKButton.Click += new EventHandler(OKButton_Click);
            // 
            // checkedListBox1
            // 
            checkedListBox1.FormattingEnabled = true;
            checkedListBox1.Location = new Point(16, 26);
            checkedListBox1.Name = "checkedListBox1";
            checkedListBox1.Size = new Size(241, 184);
            checkedListBox1.TabIndex = 2;
            // 
            // PossibleSwitchConnectionsDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(276, 277);
            Controls.Add(OKButton);
            Controls.Add(checkedListBox1);
            Name = "PossibleSwitchConnectionsDialog";
            Text = "Possible Switch Connections";
            ResumeLayout(false);
        }
    }
}
