/*
 * Lets the user tick stored work item queries of the current project and returns the ticked
 * queries' GUIDs, as strings, in m_arySelQueries. A caller may preset that list to pre-tick rows,
 * and may set m_bNoValidation, which allows OK with nothing ticked and forces chkLinkToPackage on
 * and locked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Vsip.EclipseIntegrate;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Runtime.InteropServices;

namespace EclipseTS
{
	[ComVisible(false)]
	public class TFSQuerySelect : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvQueries;
		private System.Windows.Forms.Button btnSelectAll;
		private System.Windows.Forms.Button btnSelectNone;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		internal System.Windows.Forms.CheckBox chkLinkToPackage;
		/// <summary>
		/// Query GUID strings: read on Load to pre-tick rows, and replaced on OK with the GUIDs of
		/// the ticked rows.
		/// </summary>
		internal ArrayList m_arySelQueries;
		internal bool m_bNoValidation;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TFSQuerySelect));
            this.lvQueries = new System.Windows.Forms.ListView();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnSelectNone = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.chkLinkToPackage = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lvQueries
            // 
            resources.ApplyResources(this.lvQueries, "lvQueries");
            this.lvQueries.CheckBoxes = true;
            this.lvQueries.Name = "lvQueries";
            this.lvQueries.UseCompatibleStateImageBehavior = false;
            this.lvQueries.View = System.Windows.Forms.View.List;
            // 
            // btnSelectAll
            // 
            resources.ApplyResources(this.btnSelectAll, "btnSelectAll");
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnSelectNone
            // 
            resources.ApplyResources(this.btnSelectNone, "btnSelectNone");
            this.btnSelectNone.Name = "btnSelectNone";
            this.btnSelectNone.UseVisualStyleBackColor = true;
            this.btnSelectNone.Click += new System.EventHandler(this.btnSelectNone_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // chkLinkToPackage
            // 
            resources.ApplyResources(this.chkLinkToPackage, "chkLinkToPackage");
            this.chkLinkToPackage.Name = "chkLinkToPackage";
            this.chkLinkToPackage.UseVisualStyleBackColor = true;
            // 
            // TFSQuerySelect
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkLinkToPackage);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSelectNone);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.lvQueries);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TFSQuerySelect";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.TFSQuerySelect_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		public TFSQuerySelect()
		{
			InitializeComponent();
			m_arySelQueries = new ArrayList();
		}

		private void TFSQuerySelect_Load(object sender, System.EventArgs e)
		{
			// Without a connection or a project, the list stays empty.
			if( TeamLink.theTeamLink!=null && TeamLink.theTeamLink.m_Project!=null )
			{
				ListViewItem lvi;
				foreach( StoredQuery sq in TeamLink.theTeamLink.m_Project.StoredQueries )
				{
					lvi = lvQueries.Items.Add(sq.Name);
					if( lvi!=null )
					{
						// The GUID is kept as a second sub-item, which the List view does not
						// display; OK reads it back from there.
						lvi.SubItems.Add( sq.QueryGuid.ToString() );
						if( m_arySelQueries.Contains(sq.QueryGuid.ToString() ) )
						{
							lvi.Checked = true;
						}
					}					
				}
				if( m_bNoValidation==true )
				{
					chkLinkToPackage.Checked = true;
					chkLinkToPackage.Enabled = false;
				}
			}
		}

		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				foreach( ListViewItem lvi in lvQueries.Items )
				{
					lvi.Checked = true;
				}
			}
			catch(Exception ex)
			{
				Exceptions.Error(ex);
			}	
		}

		private void btnSelectNone_Click(object sender, System.EventArgs e)
		{
			try
			{
				foreach( ListViewItem lvi in lvQueries.Items )
				{
					lvi.Checked = false;
				}
			}
			catch(Exception ex)
			{
				Exceptions.Error(ex);
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// btnOK carries no DialogResult, so returning here keeps the dialog open. The result
			// is set only after the list has been rebuilt.
			if( m_bNoValidation==false && lvQueries.CheckedItems.Count==0 )
			{
				MessageBox.Show( Properties.Resources.TFS_ONE_QUERY_SELECTED, Properties.Resources.TFS_NO_QUERY_SELECTED, MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return;
			}
			m_arySelQueries.Clear();
			foreach( ListViewItem lvi in lvQueries.CheckedItems )
			{
				m_arySelQueries.Add( lvi.SubItems[1].Text );
			}
			this.DialogResult = DialogResult.OK;
		}

	}
}
