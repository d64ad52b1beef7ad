/*
 * Imports work items from selected stored queries into a chosen package on a background thread,
 * while a modal dialog shows progress. The constructor loads a field-mapping XML document: the
 * repository's custom command reply, or a built-in default keyed ea_default_wi. Load sizes the
 * query bar and creates the thread, Shown starts it together with a 500 ms timer, and the timer
 * closes the dialog with OK once the thread sets its end flag. For each work item the worker picks
 * a MappingConfig by work item type, finds or creates the element tagged with that work item's id,
 * and copies the mapped fields through UpdateMappedFields. UpdateSingleElement applies the same
 * mapping to one already linked element and reports the outcome in message boxes.
 */
namespace EclipseTS
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;
    using Vsip.EclipseIntegrate;
    using System.Xml;

    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class QueryImportProgress : System.Windows.Forms.Form
    {
        #region Delegate

        /// <summary>
        /// Matches PropertyInfo.SetValue(object, object, object[]) so SetControlProperty can run a
        /// reflected property setter on the control's UI thread.
        /// </summary>
        private delegate void SetValueDelegate(object obj, object val, Object[] index);
        /// <summary>
        /// Parameterless void signature for SetControlMethod; only methods with no arguments and no
        /// return value, such as ProgressBar.PerformStep, can be bound to it.
        /// </summary>
        private delegate void CallMethodDelegate();

        #endregion

        #region Form Designer
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryImportProgress));
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblQuery = new System.Windows.Forms.Label();
            this.lblCurrentQuery = new System.Windows.Forms.Label();
            this.lblImportCurrent = new System.Windows.Forms.Label();
            this.lblImporting = new System.Windows.Forms.Label();
            this.progBarQueries = new System.Windows.Forms.ProgressBar();
            this.progBarItems = new System.Windows.Forms.ProgressBar();
            this.timerImport = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblQuery
            // 
            resources.ApplyResources(this.lblQuery, "lblQuery");
            this.lblQuery.Name = "lblQuery";
            // 
            // lblCurrentQuery
            // 
            resources.ApplyResources(this.lblCurrentQuery, "lblCurrentQuery");
            this.lblCurrentQuery.Name = "lblCurrentQuery";
            // 
            // lblImportCurrent
            // 
            resources.ApplyResources(this.lblImportCurrent, "lblImportCurrent");
            this.lblImportCurrent.Name = "lblImportCurrent";
            // 
            // lblImporting
            // 
            resources.ApplyResources(this.lblImporting, "lblImporting");
            this.lblImporting.Name = "lblImporting";
            // 
            // progBarQueries
            // 
            resources.ApplyResources(this.progBarQueries, "progBarQueries");
            this.progBarQueries.Name = "progBarQueries";
            this.progBarQueries.Step = 1;
            // 
            // progBarItems
            // 
            resources.ApplyResources(this.progBarItems, "progBarItems");
            this.progBarItems.Name = "progBarItems";
            this.progBarItems.Step = 1;
            // 
            // timerImport
            // 
            this.timerImport.Interval = 500;
            this.timerImport.Tick += new System.EventHandler(this.timerImport_Tick);
            // 
            // QueryImportProgress
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progBarItems);
            this.Controls.Add(this.progBarQueries);
            this.Controls.Add(this.lblImportCurrent);
            this.Controls.Add(this.lblImporting);
            this.Controls.Add(this.lblCurrentQuery);
            this.Controls.Add(this.lblQuery);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryImportProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.QueryImportProgress_Shown);
            this.Load += new System.EventHandler(this.QueryImportProgress_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblQuery;
        private System.Windows.Forms.Label lblCurrentQuery;
        private System.Windows.Forms.Label lblImportCurrent;
        private System.Windows.Forms.Label lblImporting;
        /// <summary>
        /// Counts finished queries; its Maximum is the number of selected queries and the worker
        /// steps it once per query.
        /// </summary>
        private System.Windows.Forms.ProgressBar progBarQueries;
        /// <summary>
        /// Counts the work items of the current query; it is reset to 0 and resized for each
        /// query's result.
        /// </summary>
        private System.Windows.Forms.ProgressBar progBarItems;
        /// <summary>
        /// Ticks every 500 ms on the UI thread and only checks the worker's end flag.
        /// </summary>
        private System.Windows.Forms.Timer timerImport;
        #endregion

        /// <summary>
        /// Set on the UI thread by Cancel and read by the worker before each query and each work
        /// item, so the item in progress still finishes.
        /// </summary>
        private bool m_bCancelledPressed;
        /// <summary>
        /// Stored query GUIDs as strings; each is parsed with new Guid, and one that does not parse
        /// is reported and that query is skipped.
        /// </summary>
        internal ArrayList m_arySelQueries;
        /// <summary>
        /// Target package, which must be set before Load reads its PackageID; the worker replaces
        /// it with a fresh lookup by m_nPackageId for each query.
        /// </summary>
        internal EA.Package m_pkgSelected;
        /// <summary>
        /// Captured on the UI thread in Load so the worker can fetch the package again by id.
        /// </summary>
        internal int m_nPackageId;
        /// <summary>
        /// Created in Load and started in Shown.
        /// </summary>
        Thread m_threadImport;
        /// <summary>
        /// Set by the worker as its last step, also after an exception caught by its outer catch;
        /// the timer closes the dialog once it is true.
        /// </summary>
        bool m_bHasEnded;
        /// <summary>
        /// Root element XML holding one MappingConfig per work item type, matched on wi_type, plus
        /// the ea_default_wi fallback.
        /// </summary>
        XmlDocument m_xmlDoc;

        public QueryImportProgress()
        {
            InitializeComponent();
            // Created here so callers can add query GUIDs between construction and showing the
            // form.
            m_arySelQueries = new ArrayList();
            m_xmlDoc = new XmlDocument();

            // The reply is parsed only when it is non-empty and does not start with Error:;
            // anything else selects the built-in default.
            string strReturn = TeamLink.theTeamLink.m_Repository.CustomCommand("CTeamServer", "GetTFSFieldMappings", "");
            if (!string.IsNullOrEmpty(strReturn) && !strReturn.StartsWith("Error:"))
            {
                try
                {
                    // Malformed XML is reported and leaves the document empty. No mapping is then
                    // found: the import skips every item and UpdateSingleElement reports invalid
                    // data.
                    m_xmlDoc.LoadXml(strReturn);
                }
                catch
                {
                    MessageBox.Show(EclipseTS.Properties.Resources.INVALID_XML_DATA, EclipseTS.Properties.Resources.INVALID_XML_DATA, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                // Default document: a single ea_default_wi config that creates Requirement
                // elements, whose Mapping children come from
                // MapWorkItemsFields.GetDefaultInnerXML.
                string strXML = "<XML>";
                strXML += "<MappingConfig wi_type=\"ea_default_wi\" ea_type=\"Requirement\">";
                strXML += MapWorkItemsFields.GetDefaultInnerXML();
                strXML += "</MappingConfig>";
                strXML += "</XML>";
                m_xmlDoc.LoadXml(strXML);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only raises the flag; the worker stops at its next check, and disabling the button
            // prevents further clicks.
            m_bCancelledPressed = true;
            this.btnCancel.Enabled = false;
        }

        private void QueryImportProgress_Load(object sender, EventArgs e)
        {
            // Value starts at 1 and each finished query steps it by 1, stopping at Maximum; with 3
            // queries it reads 2 after the first and 3 after the second.
            progBarQueries.Maximum = this.m_arySelQueries.Count;
            progBarQueries.Value = 1;

            m_nPackageId = m_pkgSelected.PackageID;

            // A background thread does not keep the process alive on its own; it starts in Shown
            // rather than here, so the form is on screen before progress updates begin.
            m_threadImport = new Thread(new ThreadStart(this.ImportWorkItems));
            m_threadImport.IsBackground = true;

            lblCurrentQuery.Text = string.Empty;
            lblImportCurrent.Text = string.Empty;
        }

        /// <summary>
        /// Refreshes one element from the work item in its TeamSystemWorkOrder tag. A type entry
        /// with no child nodes falls back to the default, and exclude is not consulted here. Any
        /// exception, including a non-numeric tag, is reported as a failed update.
        /// </summary>
        public void UpdateSingleElement(EA.Element ele)
        {
            try
            {
                int nId = 0;
                EA.TaggedValue tv = ele.TaggedValues.GetByName("TeamSystemWorkOrder") as EA.TaggedValue;
                if (tv != null)
                {
                    // A found tag supplies the work item id; everything after this depends on that
                    // id.
                    nId = Convert.ToInt32(tv.Value);
                }
                else
                {
                    // An element without the tag has no work item id, so the user is told and
                    // nothing changes.
                    MessageBox.Show(EclipseTS.Properties.Resources.ELE_NO_WI_FOUND, EclipseTS.Properties.Resources.ELE_UPDATED_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                WorkItemStore wistore = TeamLink.theTeamLink.m_WorkItemStore;
                // With no work item store nothing is fetched and no message is shown.
                if (wistore != null)
                {
                    WorkItem item = wistore.GetWorkItem(nId);
                    if (item != null)
                    {
                        // The work item type name is placed between double quotes in the XPath, so
                        // configs match on the exact wi_type text.
                        XmlNode nodeFields = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"" + item.Type.Name + "\"]");
                        if (nodeFields == null || nodeFields.ChildNodes.Count == 0)
                        {
                            nodeFields = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"ea_default_wi\"]");
                        }
                        if (nodeFields == null)
                        {
                            MessageBox.Show(EclipseTS.Properties.Resources.INVALID_XML_DATA, EclipseTS.Properties.Resources.INVALID_XML_DATA, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        // Fields are written and the element saved inside UpdateMappedFields
                        // before success is reported.
                        UpdateMappedFields(item, ele, nodeFields);
                        MessageBox.Show(EclipseTS.Properties.Resources.ELE_UPDATED_SUCCESS, EclipseTS.Properties.Resources.ELE_UPDATED_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show(EclipseTS.Properties.Resources.ELE_UPDATED_FAILED, EclipseTS.Properties.Resources.ELE_UPDATED_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(EclipseTS.Properties.Resources.ELE_UPDATED_FAILED, EclipseTS.Properties.Resources.ELE_UPDATED_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Copies the field named by each Mapping's field attribute into the element property named
        /// by its ea attribute, then saves the element once. A mapping that throws, for example one
        /// missing an attribute, is skipped silently and the rest still apply; when SetFieldValue
        /// returns false the property is left unchanged.
        /// </summary>
        private void UpdateMappedFields(WorkItem wi, EA.Element ele, XmlNode xmlNodeFields)
        {
            if (wi == null || ele == null)
            {
                return;
            }

            //update other fields based on mappings
            //<MappingConfig wi_type="Feature">
            //<Mapping ea="Status" field="State" />
            //</MappingConfig> 
            XmlNodeList nlMappings = xmlNodeFields.SelectNodes("Mapping");
            foreach (XmlNode nodeField in nlMappings)
            {
                try
                {
                    string strEleField = string.Empty;
                    string eaField = nodeField.Attributes.GetNamedItem("ea").Value;
                    string tfsField = nodeField.Attributes.GetNamedItem("field").Value;

                    // Only a Notes target may be overwritten with an empty value; for any other
                    // target an empty field value leaves the element as it is.
                    bool bRet = SetFieldValue(nodeField, wi, ref strEleField, eaField == "Notes");

                    if (bRet)
                    {
                        switch (eaField)
                        {
                            case "Name":
                                ele.Name = strEleField;
                                break;
                            case "Alias":
                                ele.Alias = strEleField;
                                break;
                            case "Status":
                                ele.Status = strEleField;
                                break;
                            case "Difficulty":
                                ele.Difficulty = strEleField;
                                break;
                            case "Priority":
                                // Numeric priorities become words: a field value of 1 is stored as
                                // High, 2 as Medium and 3 as Low; any other text, such as 4, is
                                // stored unchanged.
                                switch (strEleField)
                                {
                                    case "1":
                                        strEleField = "High";
                                        break;
                                    case "2":
                                        strEleField = "Medium";
                                        break;
                                    case "3":
                                        strEleField = "Low";
                                        break;
                                }
                                ele.Priority = strEleField;
                                break;
                            case "Author":
                                ele.Author = strEleField;
                                break;
                            // KeyWords is written to the element's Tag property.
                            case "KeyWords":
                                ele.Tag = strEleField;
                                break;
                            case "Phase":
                                ele.Phase = strEleField;
                                break;
                            case "Version":
                                ele.Version = strEleField;
                                break;
                            case "Notes":
                                ele.Notes = strEleField;
                                break;
                            case "Stereotype":
                                ele.Stereotype = strEleField;
                                break;
                            // The work item field name also serves as the tagged value's name: an
                            // existing tagged value with that name is updated, otherwise one is
                            // added, and it is saved at once with its own Update.
                            case "[Tagged Value]":
                                EA.TaggedValue tVal = null;
                                foreach (EA.TaggedValue loopTV in ele.TaggedValues)
                                {
                                    if (loopTV.Name == tfsField)
                                    {
                                        tVal = loopTV;
                                        break;
                                    }
                                }
                                if (tVal == null)
                                {
                                    tVal = ele.TaggedValues.AddNew(tfsField, "") as EA.TaggedValue;
                                }
                                tVal.Value = strEleField;
                                tVal.Update();
                                break;
                        }
                    }
                }
                catch
                {
                }
            }
            // One save for all property changes, also made when every mapping was skipped.
            ele.Update();
        }

        /// <summary>
        /// After a Contains check it scans the fields for an exact name match and returns its value
        /// as text. It returns false when the field attribute is empty, the work item has no such
        /// field, or the value is empty and bAllowBlank is false.
        /// </summary>
        private bool SetFieldValue(XmlNode nodeField, WorkItem wi, ref string strEleField, bool bAllowBlank)
        {
            //return false, if needs to skip the update
            strEleField = string.Empty;
            string tfsField = nodeField.Attributes.GetNamedItem("field").Value;
            if (!string.IsNullOrEmpty(tfsField) && wi.Fields.Contains(tfsField))
            {
                foreach (Field loopField in wi.Fields)
                {
                    if (loopField.Name == tfsField)
                    {
                        // Convert.ToString turns a null field value into an empty string, which
                        // then counts as blank.
                        strEleField = Convert.ToString(loopField.Value);
                        if (!bAllowBlank && string.IsNullOrEmpty(strEleField))
                            return false;

                        return true;
                    }
                }
            }
            return false;
        }

        private void QueryImportProgress_Shown(object sender, EventArgs e)
        {
            // The thread and the timer start together, so polling begins as soon as the import
            // runs.
            m_threadImport.Start();
            timerImport.Start();
        }

        /// <summary>
        /// Sets a public property by name on the control's UI thread, and Invoke blocks the worker
        /// until the set is done. For example SetControlProperty(progBarItems, "Maximum", 12) runs
        /// PropertyInfo.SetValue(progBarItems, 12, null) on that thread; an unknown property name
        /// leaves oInfo null and the call throws.
        /// </summary>
        public void SetControlProperty(Control ctrl, string propName, object val)
        {
            System.Reflection.PropertyInfo oInfo = ctrl.GetType().GetProperty(propName);
            Delegate oDelegate = new SetValueDelegate(oInfo.SetValue);
            ctrl.Invoke(oDelegate, ctrl, val, null);
        }

        /// <summary>
        /// Calls a public parameterless void method by name on the control's UI thread; val is not
        /// used, and GetMethod by name alone throws when the name is overloaded.
        /// </summary>
        public void SetControlMethod(Control ctrl, string propName, object val)
        {
            System.Reflection.MethodInfo oInfo = ctrl.GetType().GetMethod(propName);
            Delegate oDelegate = Delegate.CreateDelegate(typeof(CallMethodDelegate), ctrl, oInfo);
            ctrl.Invoke(oDelegate);
        }

        /// <summary>
        /// Worker body. For each selected query it indexes the package elements that are already
        /// linked, runs the query, and creates or refreshes one element per work item. Controls are
        /// changed only through SetControlProperty and SetControlMethod because this code runs off
        /// the UI thread. An exception outside the per-query handlers ends the loop silently, and
        /// the end flag is then set so the timer can close the dialog.
        /// </summary>
        private void ImportWorkItems()
        {
            try
            {
                if (this.m_pkgSelected == null)
                    return;

                // Ids handled so far in this run; a work item returned by several queries is
                // mapped only once.
                ArrayList aryUsedWorkItemIds = new ArrayList(); 
                // When either connection check fails no query runs, and the dialog closes with
                // nothing imported.
                if (TeamLink.theTeamLink.IsProjectConnected() && TeamLink.theTeamLink.IsServerConnected())
                {
                    foreach (string strGuid in this.m_arySelQueries)
                    {
                        if (this.m_bCancelledPressed)
                        {
                            break;
                        }
                        // Caching and batch append are switched on for each query and off after
                        // it, followed by a refresh of the package's model view.
                        TeamLink.theTeamLink.m_Repository.EnableCache = true;
                        TeamLink.theTeamLink.m_Repository.EnableUIUpdates = true;
                        TeamLink.theTeamLink.m_Repository.BatchAppend = true;
                        try
                        {
                            Guid guidQuery = new Guid(strGuid);
                            WorkItemStore wistore = TeamLink.theTeamLink.m_WorkItemStore;
                            StoredQuery query = wistore.GetStoredQuery(guidQuery);
                            if (query != null)
                            {
                                SetControlProperty(lblCurrentQuery, "Text", query.Name);
                                SetControlProperty(lblImportCurrent, "Text", string.Empty);

                                string strQuery = query.QueryText;
                                // The @Project and @project macros are replaced separately, from
                                // ProjectName and m_ProjectName, with a quoted literal in which
                                // single quotes are doubled: a project Dev's Team becomes 'Dev''s
                                // Team'.
                                strQuery = strQuery.Replace("@Project", "'" + Convert.ToString(TeamLink.theTeamLink.ProjectName).Replace("'", "''") + "'");
                                strQuery = strQuery.Replace("@project", "'" + Convert.ToString(TeamLink.theTeamLink.m_ProjectName).Replace("'", "''") + "'");
                                // Maps work item id to the package element tagged with it; rebuilt
                                // for each query from a freshly fetched package.
                                Hashtable hashWorkElement = new Hashtable();
                                try
                                {
                                    m_pkgSelected = TeamLink.theTeamLink.m_Repository.GetPackageByID(m_nPackageId);
                                    foreach (object item in m_pkgSelected.Elements)
                                    {
                                        EA.Element ele = item as EA.Element;
                                        if (ele != null)
                                        {
                                            EA.TaggedValue tv = ele.TaggedValues.GetByName("TeamSystemWorkOrder") as EA.TaggedValue;
                                            if (tv != null)
                                            {
                                                //element has tagged value
                                                try
                                                {
                                                    // Only the first element for an id is kept; a tag
                                                    // whose value is not a number is skipped by the
                                                    // empty catch.
                                                    if (!hashWorkElement.ContainsKey(Convert.ToInt32(tv.Value)))
                                                    {
                                                        hashWorkElement.Add(Convert.ToInt32(tv.Value), ele);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }

                                }
                                catch
                                {
                                }

                                try
                                {
                                    WorkItemCollection wicoll = wistore.Query(strQuery);
                                    // Reset to 0 and sized to this query's result count before the
                                    // items are walked.
                                    SetControlProperty(progBarItems, "Value", 0);
                                    SetControlProperty(progBarItems, "Maximum", wicoll.Count);
                                    foreach (WorkItem wi in wicoll)
                                    {
                                        if (this.m_bCancelledPressed)
                                        {
                                            break;
                                        }

                                        // Ids already handled by an earlier query are not mapped
                                        // again, but the bar still steps for them.
                                        if (!aryUsedWorkItemIds.Contains(wi.Id))
                                        {
                                            SetControlProperty(lblImportCurrent, "Text", wi.Title);

                                            // Config choice: if the type has no config, the
                                            // default is used; a type config with no children and
                                            // an exclude attribute skips the item when exclude is
                                            // 1 and otherwise falls back to the default; any other
                                            // type config is used as is. For example wi_type="Bug"
                                            // exclude="1" with no children skips every Bug, while
                                            // a childless Task config with exclude="0" uses
                                            // ea_default_wi.
                                            XmlNode nodeFields = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"" + wi.Type.Name + "\"]");
                                            if (nodeFields == null)
                                            {
                                                nodeFields = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"ea_default_wi\"]");
                                            }
                                            else if (nodeFields.ChildNodes.Count == 0 && nodeFields.Attributes.GetNamedItem("exclude") != null)
                                            {
                                                if (nodeFields.Attributes.GetNamedItem("exclude").Value == "1")
                                                {
                                                    continue;
                                                }
                                                nodeFields = m_xmlDoc.SelectSingleNode("/XML/MappingConfig[@wi_type=\"ea_default_wi\"]");
                                            }

                                            // The chosen config, possibly the default, must exist
                                            // and must not be marked exclude="1"; otherwise the
                                            // item is skipped.
                                            if (nodeFields == null || (nodeFields.Attributes.GetNamedItem("exclude") != null && nodeFields.Attributes.GetNamedItem("exclude").Value == "1"))
                                            {
                                                continue;
                                            }

                                            // A config without ea_type throws here, which ends the
                                            // rest of this query's items through the catch below.
                                            string strEleType = nodeFields.Attributes.GetNamedItem("ea_type").Value;
                                            string strStereotype = string.Empty;

                                            if (nodeFields.Attributes.GetNamedItem("stereotype") != null)
                                            {
                                                strStereotype = nodeFields.Attributes.GetNamedItem("stereotype").Value;
                                            }
                                            EA.Element ele = null;
                                            // An element already tagged with this id is refreshed
                                            // in place; otherwise a new element named after the
                                            // work item title and typed by ea_type is added.
                                            if (hashWorkElement.ContainsKey(wi.Id))
                                            {
                                                ele = hashWorkElement[wi.Id] as EA.Element;
                                            }
                                            if (ele == null)
                                            {
                                                ele = m_pkgSelected.Elements.AddNew(wi.Title, strEleType) as EA.Element;
                                                if (!string.IsNullOrEmpty(strStereotype))
                                                {
                                                    ele.Stereotype = strStereotype;
                                                }

                                                if (ele != null)
                                                {
                                                    // The TeamSystemWorkOrder tag holding the work item
                                                    // id is how later runs and UpdateSingleElement find
                                                    // this element.
                                                    EA.TaggedValue tv = ele.TaggedValues.AddNew("TeamSystemWorkOrder", "") as EA.TaggedValue;
                                                    tv.Value = wi.Id.ToString();
                                                    tv.Update();
                                                }

                                            }
                                            UpdateMappedFields(wi, ele, nodeFields);
                                            // Recorded only after mapping, so skipped and excluded
                                            // items are not recorded and a later query can reach
                                            // them again.
                                            aryUsedWorkItemIds.Add(wi.Id);
                                        }
                                        // Reached for newly mapped and already handled items; the
                                        // continue for excluded items passes over it, so those do
                                        // not step the bar.
                                        SetControlMethod(progBarItems, "PerformStep", null);
                                    }

                                }
                                catch (Exception excep1)
                                {
                                    // Logged through Exceptions.Error; the remaining items of this
                                    // query are not processed, and the loop goes on to the next
                                    // query.
                                    Exceptions.Error(excep1);
                                }
                            }
                        }
                        catch (Exception excep)
                        {
                            // Errors such as an unparsable GUID are shown in a message box on the
                            // UI thread, after which the loop continues with the next query.
                            this.Invoke((MethodInvoker)delegate { MessageBox.Show(this, excep.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning); });
                        }
                        TeamLink.theTeamLink.m_Repository.EnableCache = false;
                        TeamLink.theTeamLink.m_Repository.BatchAppend = false;
                        TeamLink.theTeamLink.m_Repository.RefreshModelView(m_pkgSelected.PackageID);
                        // Steps the query bar whether this query succeeded or not.
                        SetControlMethod(progBarQueries, "PerformStep", null);
                    }
                }
            }
            catch
            {
            }
            // The dialog closes on the timer's next tick, about 500 ms later at most.
            m_bHasEnded = true;
        }

        private void timerImport_Tick(object sender, EventArgs e)
        {
            if (m_bHasEnded)
            {
                timerImport.Stop();
                // Setting DialogResult closes the modal dialog with OK, including after Cancel.
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }
    }
}
