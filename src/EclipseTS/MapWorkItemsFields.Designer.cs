namespace EclipseTS
{
	partial class MapWorkItemsFields
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cbWorkItemTypes;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cbEaElement;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ComboBox cbEleStereotype;
		private System.Windows.Forms.Label lblEleStereotype;
		private System.Windows.Forms.ListView lvMappedFields;
		private System.Windows.Forms.ColumnHeader colHeadEAField;
		private System.Windows.Forms.ColumnHeader colHeadWIField;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Button btnMap;
		private System.Windows.Forms.Button btnDefaults;
		private System.Windows.Forms.CheckBox chkExlucdeWI;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapWorkItemsFields));
            this.cbWorkItemTypes = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbEaElement = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbEleStereotype = new System.Windows.Forms.ComboBox();
            this.lblEleStereotype = new System.Windows.Forms.Label();
            this.lvMappedFields = new System.Windows.Forms.ListView();
            this.colHeadWIField = new System.Windows.Forms.ColumnHeader();
            this.colHeadEAField = new System.Windows.Forms.ColumnHeader();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnMap = new System.Windows.Forms.Button();
            this.btnDefaults = new System.Windows.Forms.Button();
            this.chkExlucdeWI = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbWorkItemTypes
            // 
            resources.ApplyResources(this.cbWorkItemTypes, "cbWorkItemTypes");
            this.cbWorkItemTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbWorkItemTypes.FormattingEnabled = true;
            this.cbWorkItemTypes.Name = "cbWorkItemTypes";
            this.cbWorkItemTypes.Sorted = true;
            this.cbWorkItemTypes.SelectionChangeCommitted += new System.EventHandler(this.cbWorkItemTypes_SelectionChangeCommitted);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbEaElement
            // 
            resources.ApplyResources(this.cbEaElement, "cbEaElement");
            this.cbEaElement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEaElement.FormattingEnabled = true;
            this.cbEaElement.Name = "cbEaElement";
            this.cbEaElement.Sorted = true;
            this.cbEaElement.SelectionChangeCommitted += new System.EventHandler(this.cbEaElement_SelectionChangeCommitted);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // cbEleStereotype
            // 
            resources.ApplyResources(this.cbEleStereotype, "cbEleStereotype");
            this.cbEleStereotype.FormattingEnabled = true;
            this.cbEleStereotype.Name = "cbEleStereotype";
            this.cbEleStereotype.Sorted = true;
            this.cbEleStereotype.SelectedIndexChanged += new System.EventHandler(this.cbEleStereotype_SelectedIndexChanged);
            this.cbEleStereotype.TextUpdate += new System.EventHandler(this.cbEleStereotype_TextUpdate);
            // 
            // lblEleStereotype
            // 
            resources.ApplyResources(this.lblEleStereotype, "lblEleStereotype");
            this.lblEleStereotype.Name = "lblEleStereotype";
            // 
            // lvMappedFields
            // 
            resources.ApplyResources(this.lvMappedFields, "lvMappedFields");
            this.lvMappedFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHeadWIField,
            this.colHeadEAField});
            this.lvMappedFields.FullRowSelect = true;
            this.lvMappedFields.GridLines = true;
            this.lvMappedFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvMappedFields.HideSelection = false;
            this.lvMappedFields.MultiSelect = false;
            this.lvMappedFields.Name = "lvMappedFields";
            this.lvMappedFields.UseCompatibleStateImageBehavior = false;
            this.lvMappedFields.View = System.Windows.Forms.View.Details;
            this.lvMappedFields.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvMappedFields_MouseDoubleClick);
            this.lvMappedFields.SelectedIndexChanged += new System.EventHandler(this.lvMappedFields_SelectedIndexChanged);
            // 
            // colHeadWIField
            // 
            resources.ApplyResources(this.colHeadWIField, "colHeadWIField");
            // 
            // colHeadEAField
            // 
            resources.ApplyResources(this.colHeadEAField, "colHeadEAField");
            // 
            // btnClear
            // 
            resources.ApplyResources(this.btnClear, "btnClear");
            this.btnClear.Name = "btnClear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnMap
            // 
            resources.ApplyResources(this.btnMap, "btnMap");
            this.btnMap.Name = "btnMap";
            this.btnMap.UseVisualStyleBackColor = true;
            this.btnMap.Click += new System.EventHandler(this.btnMap_Click);
            // 
            // btnDefaults
            // 
            resources.ApplyResources(this.btnDefaults, "btnDefaults");
            this.btnDefaults.Name = "btnDefaults";
            this.btnDefaults.UseVisualStyleBackColor = true;
            this.btnDefaults.Click += new System.EventHandler(this.btnDefaults_Click);
            // 
            // chkExlucdeWI
            // 
            resources.ApplyResources(this.chkExlucdeWI, "chkExlucdeWI");
            this.chkExlucdeWI.Name = "chkExlucdeWI";
            this.chkExlucdeWI.UseVisualStyleBackColor = true;
            this.chkExlucdeWI.CheckedChanged += new System.EventHandler(this.chkExlucdeWI_CheckedChanged);
            // 
            // MapWorkItemsFields
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkExlucdeWI);
            this.Controls.Add(this.btnDefaults);
            this.Controls.Add(this.btnMap);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.lvMappedFields);
            this.Controls.Add(this.lblEleStereotype);
            this.Controls.Add(this.cbEleStereotype);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cbEaElement);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbWorkItemTypes);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MapWorkItemsFields";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.MapWorkItemsFields_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
