using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EclipseTS
{
	/// <summary>
	/// Picks the element property that one work item field maps to. The caller fills
	/// lbEaProperties; OK is possible only with a property picked.
	/// </summary>
	[ComVisible(false)]
	public class ConfigureAttributeMapping : Form
	{
		private System.Windows.Forms.Label lblAttribute;
		internal System.Windows.Forms.ListBox lbEaProperties;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private string m_strAttribute;

		public ConfigureAttributeMapping()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblAttribute = new System.Windows.Forms.Label();
			this.lbEaProperties = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblAttribute
			// 
			this.lblAttribute.AutoEllipsis = true;
			this.lblAttribute.Location = new System.Drawing.Point(12, 9);
			this.lblAttribute.Name = "lblAttribute";
			this.lblAttribute.Size = new System.Drawing.Size(236, 20);
			this.lblAttribute.TabIndex = 0;
			// 
			// lbEaProperties
			// 
			this.lbEaProperties.Location = new System.Drawing.Point(12, 32);
			this.lbEaProperties.Name = "lbEaProperties";
			this.lbEaProperties.Size = new System.Drawing.Size(236, 186);
			this.lbEaProperties.TabIndex = 1;
			this.lbEaProperties.SelectedIndexChanged += new System.EventHandler(this.lbEaProperties_SelectedIndexChanged);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(92, 228);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(173, 228);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// ConfigureAttributeMapping
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(260, 263);
			this.Controls.Add(this.lblAttribute);
			this.Controls.Add(this.lbEaProperties);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigureAttributeMapping";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Map Field";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The work item field being mapped, shown above the list.
		/// </summary>
		public string Attribute
		{
			get { return m_strAttribute; }
			set
			{
				m_strAttribute = value;
				lblAttribute.Text = "Map the field '" + value + "' to:";
			}
		}

		private void lbEaProperties_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is picked, which keeps OK disabled.
			btnOK.Enabled = lbEaProperties.SelectedIndex != -1;
		}
	}
}
