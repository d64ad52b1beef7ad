/*
 * Dialog that lists work items as checkable titles and returns the tagged values the user checked.
 * SetItemList resolves each tagged value's number to a work item and adds a row only for the ones
 * found, keeping that tagged value at the same index. GetItemList walks the rows and returns the
 * tagged values whose rows are checked. OK with nothing checked shows a message and keeps the
 * dialog open, and Select All and Select None set the check state of every row.
 */
namespace Vsip.EclipseIntegrate
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class WorkItemSelect : Form
    {
        #region Form designer
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkItemSelect));
            this.btOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lbWorkItems = new System.Windows.Forms.CheckedListBox();
            this.btnSelectNone = new System.Windows.Forms.Button();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbWorkItems
            // 
            resources.ApplyResources(this.lbWorkItems, "lbWorkItems");
            this.lbWorkItems.CheckOnClick = true;
            this.lbWorkItems.FormattingEnabled = true;
            this.lbWorkItems.Name = "lbWorkItems";
            // 
            // btnSelectNone
            // 
            resources.ApplyResources(this.btnSelectNone, "btnSelectNone");
            this.btnSelectNone.Name = "btnSelectNone";
            this.btnSelectNone.Click += new System.EventHandler(this.btnSelectNone_Click);
            // 
            // btnSelectAll
            // 
            resources.ApplyResources(this.btnSelectAll, "btnSelectAll");
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // WorkItemSelect
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.btnSelectNone);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.lbWorkItems);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkItemSelect";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckedListBox lbWorkItems;
        private System.Windows.Forms.Button btnSelectNone;
        private System.Windows.Forms.Button btnSelectAll;

        /// <summary>
        /// Holds the tagged values SetItemList shows, one per row; GetItemList reads from it by row
        /// index.
        /// </summary>
        List<EA.TaggedValue> m_listTagValues;
        /// <summary>
        /// Looks up message texts by resource name for the OK validation message.
        /// </summary>
        internal System.Resources.ResourceManager m_rm;

        #endregion

        public WorkItemSelect()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            m_rm = new System.Resources.ResourceManager(this.GetType());
        }

        private void btnSelectNone_Click(object sender, EventArgs e)
        {
            try
            {
                for(int i =0;i<lbWorkItems.Items.Count;i++)
                {
                    lbWorkItems.SetItemCheckState(i, CheckState.Unchecked);
                }
            }
            catch (Exception excep)
            {
                Exceptions.Error(excep);
            }
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            try
            {
                for(int i=0;i<lbWorkItems.Items.Count;i++)
                {
                    lbWorkItems.SetItemCheckState(i, CheckState.Checked);
                }
            }
            catch (Exception excep)
            {
                Exceptions.Error(excep);
            }
        }

        /// <summary>
        /// Call before showing the form: each added row and its tagged value are appended together,
        /// so row i pairs with m_listTagValues[i]. A tagged value whose work item lookup returns
        /// null gets no row, and a value that is not a number throws from Convert.ToInt32.
        /// </summary>
        public void SetItemList(List<EA.TaggedValue> listItems)
        {
            m_listTagValues = new List<EA.TaggedValue>();
            foreach(EA.TaggedValue tv in listItems)
            {
                Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem item = TeamLink.theTeamLink.GetWorkItem(Convert.ToInt32(tv.Value));
                if (item != null)
                {
                    lbWorkItems.Items.Add(item.Title);
                    m_listTagValues.Add(tv);
                }
            }
        }

        /// <summary>
        /// Relies on SetItemList having filled m_listTagValues; returns an empty list when no row
        /// is checked.
        /// </summary>
        public List<EA.TaggedValue> GetItemList()
        {
            List<EA.TaggedValue> listReturn = new List<EA.TaggedValue>();
            for (int i = 0; i < lbWorkItems.Items.Count;i++)
            {
                if (lbWorkItems.GetItemCheckState(i) == CheckState.Checked)
                {
                    listReturn.Add(m_listTagValues[i]);
                }
            }
            return listReturn;
        }

        /// <summary>
        /// btOk's designer DialogResult is OK, so the click would close the form; setting None here
        /// cancels that close when no row is checked.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbWorkItems.CheckedItems.Count == 0)
                {
                    MessageBox.Show(m_rm.GetString("ONE_MUST_BE_SELECTED"), m_rm.GetString("MDG_INTERGRATE"));
                    this.DialogResult = DialogResult.None;
                    return;
                }
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception excep)
            {
                Exceptions.Error(excep);
            }
        }
    }
}
