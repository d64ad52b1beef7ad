/*
 * Lets the user choose, for each work item type, which element type, stereotype and element
 * properties correspond to it, and keeps the whole mapping set in one XML document that is read
 * from and written back to the repository through CustomCommand. Load fills the lists and parses
 * the stored XML. UpdateMappedFields then copies the entry for the selected work item type into
 * the controls. Every edit calls ConstructXmlDocument, which rebuilds that type's MappingConfig
 * element from the controls, so switching to another type loses nothing. OK saves the whole
 * document, including entries for types not opened in this session.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Vsip.EclipseIntegrate;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation;
using System.Xml;
using System.Runtime.InteropServices;

namespace EclipseTS
{
	[ComVisible(false)]
	public partial class MapWorkItemsFields : Form
	{
		/// <summary>
		/// Mapping document: an XML root holding one MappingConfig per work item type (wi_type,
		/// ea_type, stereotype and exclude attributes, plus Mapping children pairing field with ea)
		/// and a default entry whose wi_type is ea_default_wi. It has no root until stored XML is
		/// loaded or a default section is inserted, so readers must allow DocumentElement to be
		/// null.
		/// </summary>
		public XmlDocument m_xmlDoc;

		public MapWorkItemsFields()
		{
			InitializeComponent();
			m_xmlDoc = new XmlDocument();
		}
		private void MapWorkItemsFields_Load(object sender, System.EventArgs e)
		{
			if(TeamLink.theTeamLink.m_Project.WorkItemTypes.Count>0)
			{
				foreach(WorkItemType wit in TeamLink.theTeamLink.m_Project.WorkItemTypes)
				{
					cbWorkItemTypes.Items.Add(wit.Name);
				}
				cbWorkItemTypes.SelectedIndex = 0;
				// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
				// handler is called directly to build the field rows. The document is still empty
				// at this point, so its UpdateMappedFields call only blanks the combos.
				cbWorkItemTypes_SelectionChangeCommitted(null, null);
			}
			// EA Element
			string Types = TeamLink.theTeamLink.m_Repository.CustomCommand("Repository","GetAvailableMetatypes", "");
			if(String.IsNullOrEmpty(Types) == false)
			{
				// The metatypes arrive as one comma-separated string. SelectedIndex 0 again raises
				// no SelectionChangeCommitted, so the stereotype list stays empty until the user
				// picks an element type.
				string[] ts = Types.Split(',');
				foreach(string t in ts)
				{
					cbEaElement.Items.Add(t);
				}
				cbEaElement.SelectedIndex = 0;
			}
			string strXML = TeamLink.theTeamLink.m_Repository.CustomCommand("CTeamServer","GetTFSFieldMappings", "");
			if( String.IsNullOrEmpty(strXML)==false )
			{
				try
				{
					// Stored XML that fails to parse is ignored, and the document stays empty, as
					// if nothing had been stored.
					m_xmlDoc.LoadXml( strXML );
				}
				catch
				{}
			}
			// Runs again now that the stored mappings are loaded, and fills the rows built above
			// for the first work item type.
			UpdateMappedFields();
		}

		private void cbEaElement_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// Picking another element type discards the stereotype text, fetches that type's
			// stereotypes (the query is "type=" plus the element name), and then records the
			// change for the current work item type.
			cbEleStereotype.Items.Clear();
			cbEleStereotype.ResetText();
			string sStereotype = TeamLink.theTeamLink.m_Repository.CustomCommand("Repository", "GetMetatypesStereotypes", "type=" + cbEaElement.SelectedItem);
			if(String.IsNullOrEmpty(sStereotype) == false)
			{
                string[] ts = sStereotype.Split(',');
				foreach(string t in ts)
				{
					cbEleStereotype.Items.Add(t);
				}
			}
			ConstructXmlDocument();
		}

		private void cbWorkItemTypes_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// Rows are rebuilt from the new type's field definitions with a blank second column,
			// the mapped element property, so UpdateMappedFields only has to fill in the rows that
			// are mapped.
			lvMappedFields.Items.Clear();
			if( cbWorkItemTypes.SelectedIndex!=-1 )
			{
			    WorkItemType wit = TeamLink.theTeamLink.m_Project.WorkItemTypes[cbWorkItemTypes.SelectedItem.ToString()];
				if( wit != null )
				{
					foreach(FieldDefinition field in wit.FieldDefinitions)
                    {
						ListViewItem lvi = lvMappedFields.Items.Add(field.Name);
						if( lvi != null )
						{
							lvi.SubItems.Add("");
						}
					}
					UpdateMappedFields();
				}
			}
		}

		private void lvMappedFields_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( lvMappedFields.SelectedItems.Count==1 )
            {
				MapAttribute();
			}
		}

        private void btnClear_Click(object sender, System.EventArgs e)
        {
			if( lvMappedFields.SelectedItems.Count==1 )
			{
				// Blanking the second column is what unmaps the field, because
				// ConstructXmlDocument writes Mapping elements only for rows with text. The button
				// refresh then disables Clear again.
				lvMappedFields.SelectedItems[0].SubItems[1].Text = String.Empty;
			}
			lvMappedFields_SelectedIndexChanged(null,null);
			ConstructXmlDocument();
		}

        private void lvMappedFields_SelectedIndexChanged(object sender, System.EventArgs e)
        {
			// Map needs exactly one selected row, and Clear also needs that row to have a mapping.
			// Other methods call this directly, with null arguments, to refresh the buttons after
			// an edit.
			bool bMapped = false;
			bool bSingleSel = lvMappedFields.SelectedItems.Count==1;  
			if( bSingleSel )
			{
				bMapped = String.IsNullOrEmpty(lvMappedFields.SelectedItems[0].SubItems[1].Text)==false;
			}
			btnClear.Enabled = bSingleSel && bMapped;
			btnMap.Enabled = bSingleSel;
		}

		private void MapAttribute()
		{
			ConfigureAttributeMapping probDlg = new ConfigureAttributeMapping();
			probDlg.Attribute = lvMappedFields.SelectedItems[0].Text;
			// Offers only element properties that no row uses yet, so each property maps to at
			// most one field; the selected row's own property is hidden as well. [Tagged Value] is
			// always added and can be chosen for several fields.
			foreach(string f in TeamLink.theTeamLink.m_aryElementFields)
			{
				bool bFound = false;
				foreach( ListViewItem lvi in lvMappedFields.Items )
				{
					if( lvi.SubItems[1].Text == f )
					{
						bFound = true;
						break;
					}
				}
				if( bFound==false )
                {
					probDlg.lbEaProperties.Items.Add( f );
				}
			}
			probDlg.lbEaProperties.Items.Add( "[Tagged Value]" );
			// Only OK writes the chosen property into the row; the buttons and the document are
			// then refreshed from it.
			if(probDlg.ShowDialog()==DialogResult.OK)
			{
				lvMappedFields.SelectedItems[0].SubItems[1].Text = probDlg.lbEaProperties.SelectedItem.ToString();
				lvMappedFields_SelectedIndexChanged(null,null); 
				ConstructXmlDocument();
			}
			probDlg.Dispose();
		}

		private void btnMap_Click(object sender, System.EventArgs e)
		{
			if( lvMappedFields.SelectedItems.Count==1 )
            {
				MapAttribute();
			}
		}

		private void UpdateMappedFields()
		{
			// Without a selected work item type there is no entry to look up.
			if(String.IsNullOrEmpty(cbWorkItemTypes.Text) == true)
			{
				return;
			}
			
			// Any error while reading the entry, such as a Mapping without a field or ea
			// attribute, is swallowed and leaves the controls partly filled.
			try
			{
				// If ea_type is absent, the element combo keeps its current text. The stereotype
				// is cleared before it is read, and a missing exclude attribute counts as not
				// excluded.
				XmlNode nodeType = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"" + cbWorkItemTypes.Text + "\"]");
				if( nodeType != null )
				{
					if( nodeType.Attributes.GetNamedItem("ea_type")!=null )
					{
						cbEaElement.Text = nodeType.Attributes.GetNamedItem("ea_type").Value;
					}
					cbEleStereotype.ResetText();
					if( nodeType.Attributes.GetNamedItem("stereotype")!=null )
					{
						cbEleStereotype.Text = nodeType.Attributes.GetNamedItem("stereotype").Value;
					}
					if(nodeType.Attributes.GetNamedItem("exclude") != null)
					{
						chkExlucdeWI.Checked = nodeType.Attributes.GetNamedItem("exclude").Value == "1";
					}
					else
					{
						chkExlucdeWI.Checked = false;
					}
					XmlNodeList nodeMap = nodeType.SelectNodes("Mapping");
					if( nodeMap.Count>0 )
					{
						// Each Mapping fills the row whose name matches its field attribute, and
						// mappings naming a field this type lacks are skipped. For example,
						// <Mapping field="Title" ea="Name"/> puts Name beside the Title row. Rows
						// are not blanked here, so callers must start from cleared rows.
						foreach( XmlNode node in nodeMap )
                        {
							string teamfield = node.Attributes.GetNamedItem("field").Value;
							foreach( ListViewItem lvi in lvMappedFields.Items )
							{
								if( lvi.Text==teamfield )
								{
									lvi.SubItems[1].Text = node.Attributes.GetNamedItem("ea").Value;
									break;
								}
							}
						}
					}
				}
				else
				{
					// The combos are cleared first: if this changes Checked, the handler creates
					// this type's config from them.
					cbEaElement.Text = string.Empty;
					cbEleStereotype.Text = string.Empty;
					chkExlucdeWI.Checked = false;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Seven default pairs of element property (ea) and work item field, used by
		/// InsertDefaultSection, ConstructXmlDocument and btnDefaults_Click.
		/// </summary>
		internal static string GetDefaultInnerXML()
        {
			string sDefault;		
			sDefault =	"<Mapping ea=\"Name\" field=\"Title\" />";
			sDefault = sDefault +	"<Mapping ea=\"Status\" field=\"State\" />";
			sDefault = sDefault +	"<Mapping ea=\"Author\" field=\"Created By\" />";
			sDefault = sDefault +	"<Mapping ea=\"Priority\" field=\"Priority\" />";
			sDefault = sDefault +	"<Mapping ea=\"Stereotype\" field=\"Requirement Type\" />";
			sDefault = sDefault +	"<Mapping ea=\"Difficulty\" field=\"Severity\" />";
			sDefault = sDefault +	"<Mapping ea=\"Notes\" field=\"Description\" />";
			return sDefault; 
		}

		private void InsertDefaultSection()
        {
			// Acts only on a document with no root, creating the root with the default entry; a
			// document that already has a root is left unchanged.
			if( m_xmlDoc.DocumentElement==null )
			{
				string sDefault = "<XML>";
				sDefault = sDefault + "<MappingConfig wi_type=\"ea_default_wi\" ea_type=\"Requirement\">";
				sDefault = sDefault + GetDefaultInnerXML();
				sDefault = sDefault + "</MappingConfig>";
				sDefault = sDefault + "</XML>";
				m_xmlDoc.LoadXml(sDefault);
			}
		}

		private void ConstructXmlDocument()
		{
			// Nothing is recorded until a work item type is selected.
			if(String.IsNullOrEmpty(cbWorkItemTypes.Text) == true)
			{
				return;
			}

			// Guarantees a root and a default entry before the selected type's entry is written,
			// adding the default to loaded XML that lacks it.
			InsertDefaultSection(); 
			XmlNode nodeDefault = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"ea_default_wi\"]"); 
			if( nodeDefault == null )
			{
				XmlElement nodeMapping;
				nodeMapping = m_xmlDoc.CreateElement("MappingConfig");
				nodeMapping.SetAttribute("wi_type", "ea_default_wi");
				nodeMapping.SetAttribute("ea_type", "Requirement");
				nodeMapping.InnerXml = GetDefaultInnerXML();
				m_xmlDoc.DocumentElement.AppendChild(nodeMapping);
			} 

			XmlNode nodeType = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"" + cbWorkItemTypes.Text + "\"]");
			if( nodeType != null )
            {
				// RemoveAll drops the entry's attributes and its Mapping children alike, so
				// everything is rewritten from the controls below, while the element keeps its
				// place among its siblings.
				nodeType.RemoveAll();
			}
			else
            {
				nodeType = m_xmlDoc.CreateElement("MappingConfig");
                m_xmlDoc.DocumentElement.AppendChild(nodeType);
			}
			if( nodeType != null )
            {
				// Attributes are copied straight from the controls: a checked exclude box gives
				// exclude="1", and an empty stereotype box still writes stereotype="".
				XmlAttribute attrib = m_xmlDoc.CreateAttribute("wi_type");
				attrib.Value = cbWorkItemTypes.Text;
				nodeType.Attributes.Append(attrib);

				attrib = m_xmlDoc.CreateAttribute("ea_type");
				attrib.Value = cbEaElement.Text;
				nodeType.Attributes.Append(attrib);

				attrib = m_xmlDoc.CreateAttribute("stereotype");
				attrib.Value = cbEleStereotype.Text;
				nodeType.Attributes.Append(attrib);

				attrib = m_xmlDoc.CreateAttribute("exclude");
				attrib.Value = chkExlucdeWI.Checked ? "1" : "0";
				nodeType.Attributes.Append(attrib);

				foreach( ListViewItem lvi in lvMappedFields.Items )
                {
					// Only mapped rows become Mapping elements; for example, the row Title showing
					// Name gives <Mapping field="Title" ea="Name" />.
					if( String.IsNullOrEmpty(lvi.SubItems[1].Text)==false )
                    {
						XmlNode node;
						node = m_xmlDoc.CreateElement("Mapping");
						if( node != null )
						{
							attrib = m_xmlDoc.CreateAttribute("field");
							attrib.Value = lvi.Text;
							node.Attributes.Append(attrib);

							attrib = m_xmlDoc.CreateAttribute("ea");
							attrib.Value = lvi.SubItems[1].Text;
							node.Attributes.Append(attrib);

							nodeType.AppendChild(node);
						}
					}
				}
			}
		}
			
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ConstructXmlDocument();
			// btnOK carries DialogResult.OK, so the form closes after the whole document is saved;
			// a document still empty (no work item types, nothing stored) has nothing to save.
			if( m_xmlDoc.DocumentElement!=null )
			{
				TeamLink.theTeamLink.m_Repository.CustomCommand("CTeamServer", "SetTFSFieldMappings", m_xmlDoc.DocumentElement.OuterXml );
			}
		}

		/// <summary>
		/// A stereotype picked from the list is recorded at once.
		/// </summary>
		private void cbEleStereotype_SelectedIndexChanged(object sender, System.EventArgs e)
        {
			ConstructXmlDocument();
		}

		private void btnDefaults_Click(object sender, System.EventArgs e)
		{
			// Any failure leaves the rows and the document as far as they got, and shows no
			// message.
			try
			{
				XmlNode nodeDefault = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"ea_default_wi\"]");
				// An empty document is replaced by the default section; a loaded one gets it
				// added, and keeps its other MappingConfig entries.
				if( nodeDefault == null )
				{
					string sDefault = "<XML>";
					sDefault = sDefault + "<MappingConfig wi_type=\"ea_default_wi\" ea_type=\"Requirement\">";
					sDefault = sDefault + GetDefaultInnerXML();
					sDefault = sDefault + "</MappingConfig>";
					sDefault = sDefault + "</XML>";
					if( m_xmlDoc.DocumentElement==null )
					{
						m_xmlDoc.LoadXml(sDefault);
					}
					else
					{
						XmlDocument docDefault = new XmlDocument();
						docDefault.LoadXml(sDefault);
						// Only the MappingConfig element, which is the first child of the parsed
						// root, is imported into this document and appended.
						m_xmlDoc.DocumentElement.AppendChild(m_xmlDoc.ImportNode(docDefault.DocumentElement.FirstChild, true));
					}
					nodeDefault = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"ea_default_wi\"]");
				}

				if( nodeDefault != null )
				{
					// All rows are blanked first, so fields outside the default set end up
					// unmapped. The default pairs then fill the matching rows, and
					// ConstructXmlDocument stores the result for the current type.
					foreach( ListViewItem lvi in lvMappedFields.Items )
					{
						lvi.SubItems[1].Text = string.Empty;
					}
					XmlNodeList nodeMap = nodeDefault.SelectNodes("Mapping");
					foreach( XmlNode node in nodeMap )
					{
						string teamfield = node.Attributes.GetNamedItem("field").Value;
						foreach( ListViewItem lvi in lvMappedFields.Items )
						{
							if( lvi.Text==teamfield )
							{
								lvi.SubItems[1].Text = node.Attributes.GetNamedItem("ea").Value;
								break;
							}
						}
					}
					ConstructXmlDocument(); 
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The stereotype combo accepts typed text, and each keystroke rewrites the entry, so a
		/// stereotype not in the list is recorded too.
		/// </summary>
		private void cbEleStereotype_TextUpdate(object sender, System.EventArgs e)
		{
			ConstructXmlDocument();
		}

		private void chkExlucdeWI_CheckedChanged(object sender, System.EventArgs e)
		{
			// Excluding a type disables its mapping controls. Unchecking enables all six,
			// including Map and Clear, whatever the list selection is.
			this.cbEaElement.Enabled = !this.chkExlucdeWI.Checked;
			this.cbEleStereotype.Enabled = !this.chkExlucdeWI.Checked;
			this.lvMappedFields.Enabled = !this.chkExlucdeWI.Checked;
			this.btnMap.Enabled = !this.chkExlucdeWI.Checked;
			this.btnClear.Enabled = !this.chkExlucdeWI.Checked;
			this.btnDefaults.Enabled = !this.chkExlucdeWI.Checked;

			// For an existing entry only the exclude attribute changes, so its other attributes
			// and its mappings survive a toggle.
			XmlNode nodeType = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"" + this.cbWorkItemTypes.Text + "\"]");
			if( nodeType != null )
			{
				XmlAttribute attrib = null;
				if(nodeType.Attributes.GetNamedItem("exclude") == null)
				{
					attrib = m_xmlDoc.CreateAttribute("exclude");
					nodeType.Attributes.Append(attrib);
				}
				else
				{
					attrib = (XmlAttribute)nodeType.Attributes.GetNamedItem("exclude");
				}

				if(attrib != null)
				{
					attrib.Value = this.chkExlucdeWI.Checked ? "1" : "0";
				}
			}
			else
			{
				// With no entry yet, one is created holding the current combo texts and the
				// exclude flag but no Mapping children; InsertDefaultSection makes sure there is a
				// root to append it to.
				InsertDefaultSection();
				nodeType = m_xmlDoc.CreateElement("MappingConfig");
				if(m_xmlDoc.DocumentElement != null)
				{
					m_xmlDoc.DocumentElement.AppendChild(nodeType);

					XmlAttribute attrib = m_xmlDoc.CreateAttribute("wi_type");
					attrib.Value = this.cbWorkItemTypes.Text;
					nodeType.Attributes.Append(attrib);

					attrib = m_xmlDoc.CreateAttribute("ea_type");
					attrib.Value = this.cbEaElement.Text;
					nodeType.Attributes.Append(attrib);

					attrib = m_xmlDoc.CreateAttribute("stereotype");
					attrib.Value = this.cbEleStereotype.Text;
					nodeType.Attributes.Append(attrib);

					attrib = m_xmlDoc.CreateAttribute("exclude");
					attrib.Value = this.chkExlucdeWI.Checked ? "1" : "0";
					nodeType.Attributes.Append(attrib);
				}
			}
		}
	}
}
