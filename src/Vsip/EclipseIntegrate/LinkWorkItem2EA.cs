/*
 * Dialog that reads semicolon-separated work item ids typed by the user. The accept button splits
 * the text, keeps in m_aryListId each part that parses as an integer above zero, and closes with
 * OK; the other button closes with Cancel.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Vsip.EclipseIntegrate
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
    internal class LinkWorkItem2Ea : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtIds;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkWorkItem2Ea));
            this.txtIds = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtIds
            // 
            resources.ApplyResources(this.txtIds, "txtIds");
            this.txtIds.Name = "txtIds";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // LinkWorkItem2Ea
            // 
            this.AcceptButton = this.button2;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtIds);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LinkWorkItem2Ea";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Holds the accepted ids as the typed strings, not integers; parts with spaces around
        /// digits are kept, since Convert.ToInt32 allows surrounding whitespace.
        /// </summary>
        public ArrayList m_aryListId;
        System.Resources.ResourceManager m_rm;

        public LinkWorkItem2Ea()
        {
            InitializeComponent();
            m_aryListId = new ArrayList();
            m_rm = new System.Resources.ResourceManager(this.GetType());
        }

        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                // Empty text is rejected with a message, and the dialog stays open.
                if (string.IsNullOrEmpty(this.txtIds.Text))
                {
                    MessageBox.Show(m_rm.GetString("ID_FIELD_NOT_EMPTY"), m_rm.GetString("ID_INVALID_STRING"));
                    return;
                }

                string[] astrIds = this.txtIds.Text.Split(";".ToCharArray());
                foreach (string id in astrIds)
                {
                    try
                    {
                        // Parts that are non-numeric, empty, zero or negative, such as the
                        // trailing empty part of "12;34;", are dropped silently; if every part is
                        // dropped the dialog still closes with OK and an empty list.
                        if (Convert.ToInt32(id)>0)
                        {
                            m_aryListId.Add(id);
                        }
                    }
                    catch
                    {
                    }
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception exce)
            {
                Exceptions.Error(exce);
            }
        }
    }
}
