/*
 * A dialog that collects a team server address and, when asked, one of that server's projects and
 * a default flag. The caller presets the address and the preferred project with
 * SetServerProjectName, opens the dialog with Prompt, and after OK reads the results through
 * GetTFSServerURL, GetProjectSelected and SetDefault. In project mode the project list is filled
 * when the dialog opens, and again whenever the address box loses focus, by querying the server at
 * the typed address.
 */
using System;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Vsip.EclipseIntegrate
{
    /// <summary>
    /// Asks for the team server's address and, for the Properties command, for one of that
    /// server's projects and whether it becomes the default project.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    internal class frmLinkProperties : Form
    {
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label lblProject;
        private System.Windows.Forms.ComboBox cbProjects;
        private System.Windows.Forms.CheckBox chkDefault;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private string m_strProject;

        public frmLinkProperties()
        {
            InitializeComponent();
        }

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.lblServer = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.lblProject = new System.Windows.Forms.Label();
            this.cbProjects = new System.Windows.Forms.ComboBox();
            this.chkDefault = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(12, 15);
            this.lblServer.Name = "lblServer";
            this.lblServer.TabIndex = 0;
            this.lblServer.Text = "Team server address:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(140, 12);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(300, 20);
            this.txtServer.TabIndex = 1;
            this.txtServer.Leave += new System.EventHandler(this.txtServer_Leave);
            // 
            // lblProject
            // 
            this.lblProject.AutoSize = true;
            this.lblProject.Location = new System.Drawing.Point(12, 44);
            this.lblProject.Name = "lblProject";
            this.lblProject.TabIndex = 2;
            this.lblProject.Text = "Project:";
            // 
            // cbProjects
            // 
            this.cbProjects.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProjects.Location = new System.Drawing.Point(140, 41);
            this.cbProjects.Name = "cbProjects";
            this.cbProjects.Size = new System.Drawing.Size(300, 21);
            this.cbProjects.TabIndex = 3;
            // 
            // chkDefault
            // 
            this.chkDefault.AutoSize = true;
            this.chkDefault.Location = new System.Drawing.Point(140, 70);
            this.chkDefault.Name = "chkDefault";
            this.chkDefault.TabIndex = 4;
            this.chkDefault.Text = "Set as default project";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(284, 104);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(365, 104);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            // 
            // frmLinkProperties
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(452, 139);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.lblProject);
            this.Controls.Add(this.cbProjects);
            this.Controls.Add(this.chkDefault);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLinkProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        internal void SetServerProjectName(string strServerUrl, string strProject)
        {
            txtServer.Text = strServerUrl;
            // The project is kept rather than picked at once, because the list is filled only
            // later, by ListProjects.
            m_strProject = strProject;
        }

        /// <summary>
        /// Shows the dialog under the caption; the project controls are shown only when a project
        /// is to be picked.
        /// </summary>
        internal DialogResult Prompt(string strCaption, bool bSelectProject)
        {
            this.Text = strCaption;
            lblProject.Visible = bSelectProject;
            cbProjects.Visible = bSelectProject;
            chkDefault.Visible = bSelectProject;
            // Without the project row the dialog shrinks from 139 to 81 pixels high, and the
            // bottom-anchored buttons move up with the bottom edge.
            this.ClientSize = new System.Drawing.Size(452, bSelectProject ? 139 : 81);
            if (bSelectProject)
            {
                ListProjects();
            }
            return ShowDialog();
        }

        internal string GetTFSServerURL()
        {
            return txtServer.Text.Trim();
        }

        internal string GetProjectSelected()
        {
            return cbProjects.Text;
        }

        internal bool SetDefault()
        {
            return chkDefault.Checked;
        }

        /// <summary>
        /// Lists the projects of the server at the address typed, picking the given project where
        /// the server has it; a server that can't be reached lists none.
        /// </summary>
        private void ListProjects()
        {
            cbProjects.Items.Clear();
            try
            {
                WorkItemStore store = new WorkItemStore(new TeamFoundationServer(GetTFSServerURL()));
                foreach (Project prj in store.Projects)
                {
                    cbProjects.Items.Add(prj.Name);
                }
            }
            catch (Exception e)
            {
                Exceptions.Warning(e);
            }
            // IndexOf gives -1 when the kept project is null or absent, which clears the pick, and
            // the first project is then taken. For example, with Alpha kept and a list of Beta and
            // Gamma, Beta is picked.
            cbProjects.SelectedIndex = cbProjects.Items.IndexOf(m_strProject ?? string.Empty);
            if (cbProjects.SelectedIndex < 0 && cbProjects.Items.Count > 0)
            {
                cbProjects.SelectedIndex = 0;
            }
        }

        private void txtServer_Leave(object sender, EventArgs e)
        {
            // This runs only in project mode: leaving the box after typing a new address lists
            // that server's projects.
            if (cbProjects.Visible)
            {
                ListProjects();
            }
        }
    }
}
