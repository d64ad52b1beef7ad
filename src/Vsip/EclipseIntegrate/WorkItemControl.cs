/*
 * Shows the Team Foundation work items linked to one selected model element or package, with a
 * grid of the linked items above a form for the selected one and a toolbar to create, save, link,
 * unlink, connect and disconnect. Links are tagged values named TagName on the element, each
 * holding one work item id; the Show and SetItem methods turn those ids into a WIQL query for the
 * grid, and the grid's first row is opened in the form. m_nCurrentId and bIsPackage hold the
 * current target, and m_bEditMode marks an unsaved new item. Repository and server access all go
 * through the shared TeamLink.theTeamLink instance. Init must run before the other members,
 * because it creates the resource manager and result opener they use. An AssemblyResolve handler
 * loads the Team Foundation assemblies from a Visual Studio PrivateAssemblies folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Controls;
using System.Resources;
using Microsoft.Win32;
using System.IO;
using System.Reflection;

namespace Vsip.EclipseIntegrate
{
   /// <summary>
   /// Exposed to COM with no generated class interface and a fixed Guid, so COM callers reach it
   /// through IWorkItemControl.
   /// </summary>
   [ClassInterface(ClassInterfaceType.None)]
   [ComVisible(true)]
   [Guid("92A521A0-1B33-48e6-8901-9295369FA4BA")]
   public class WorkItemControl : UserControl, IWorkItemControl
   {
      /// <summary>
      /// A tagged value with this name holds one linked work item id as text; most lookups here
      /// match the name ignoring case.
      /// </summary>
      internal const string TagName = "TeamSystemWorkOrder";
      internal const string TagQuery = "TeamSystemStoredQuery";
      /// <summary>
      /// Element that a new work item gets linked to when it is saved; set by CreateNewItem.
      /// </summary>
      internal EA.Element m_eleSel;
      /// <summary>
      /// True while the form holds a new, unsaved item; it makes IsDirty true and sends
      /// SaveWorkItems down its new-item path.
      /// </summary>
      internal bool m_bEditMode;
      internal WorkItem m_WorkItem;
      /// <summary>
      /// Work item type name used by New; empty until a type is chosen, and then defaulted to the
      /// first available type.
      /// </summary>
      internal string m_strLastType = string.Empty;
      /// <summary>
      /// Chooses whether m_nCurrentId is a package id, resolved to the package's element, or an
      /// element id.
      /// </summary>
      internal bool bIsPackage;
      /// <summary>
      /// Id of the current target; 0 means nothing is selected, and New refuses to run in that
      /// case.
      /// </summary>
      internal int m_nCurrentId;
      /// <summary>
      /// Created by AssignInternal during Init, so message lookups before Init have no resource
      /// manager.
      /// </summary>
      internal ResourceManager m_rm;
      internal WorkItemInternals wiInternals;
      /// <summary>
      /// Static, so WorkItemIDStore2 can reach it; each constructor clears it, and Init sets it
      /// again.
      /// </summary>
      private static EA.Repository EARepository = null;

      private System.ComponentModel.IContainer components = null;
      private EAWorkItemGrid eaWorkItemGrid1;
      private WorkItemFormControl workItemFormControl1;
      private System.Windows.Forms.Splitter splitter1;
      private System.Windows.Forms.Panel panel1;
      private WorkItemInformationBar workItemInformationBar1;
      private System.Windows.Forms.ToolStrip toolStrip1;
      private System.Windows.Forms.ToolStripButton toolStripBtnSave;
      private System.Windows.Forms.ToolStripSplitButton toolStripBtnNew;
      private System.Windows.Forms.ToolStripButton toolStripBtnProperties;
      private System.Windows.Forms.ToolStripButton toolStripBtnConnect;
      private System.Windows.Forms.ToolStripButton toolStripBtnLink;
      private System.Windows.Forms.ToolStripButton toolStripBtnUnlink;
      private System.Windows.Forms.ToolStripButton toolStripBtnDisconnect;

      public WorkItemControl()
      {
         AppDomain currentDomain = AppDomain.CurrentDomain;
         // The handler is added before InitializeComponent runs, so the Team Foundation control
         // types created there can be resolved through it.
         currentDomain.AssemblyResolve += new ResolveEventHandler(domain_AssemblyResolve);
         Trace.WriteLine("WorkItemControl");
         try
         {
            EARepository = null;
            InitializeComponent();
         }
         catch (Exception e)
         {
            System.Diagnostics.Trace.WriteLine(e.Message);
            throw e;
         }
         System.Diagnostics.Trace.WriteLine("WorkItemControl End");
         // Keeps New, Save, Link and Unlink off until a target is shown; the connection buttons
         // follow TeamLink's current state.
         EnableDisableToolbarBtns(false);

      }

      static Assembly domain_AssemblyResolve(object sender, ResolveEventArgs args)
      {
         // A name may come without its version, e.g. a load by simple name.
         AssemblyName name = new AssemblyName(args.Name);
         string assemblyName = name.Name;
         Version assemblyVer = name.Version;
         Assembly newAssembly = null;

         switch (assemblyName)
         {
            case "Microsoft.VisualStudio.TeamFoundation":
            case "Microsoft.TeamFoundation.Client":
            case "Microsoft.TeamFoundation.WorkItemTracking.Client":
            case "Microsoft.TeamFoundation.WorkItemTracking.Controls":
               newAssembly = LoadVSPrivateAssembly(assemblyName, assemblyVer);
               break;
            default:
               break;
         }

         return newAssembly;
      }


      /// <summary>
      /// Picks a Visual Studio registry key, reads its InstallDir and loads
      /// PrivateAssemblies\&lt;name&gt;.dll from that folder. The key starts as the one from
      /// GetDTEPath and is changed to the 8.0 or 9.0 key only under the conditions below. Any
      /// failure gives null.
      /// </summary>
      private static Assembly LoadVSPrivateAssembly(string assemblyName, Version assemblyVer)
      {
         Assembly newAssembly = null;
         Trace.WriteLine("WIC - Trace");

         try
         {
            // Read in the visual studio path from registry
            string rootKeyName = TeamLink.theTeamLink.GetDTEPath();
            // Each flag is set only when that version's InstalledProducts\Team Explorer key exists
            // and has an integer UseInterface value.
            bool bInstance2005 = false;
            bool bInstance2008 = false;


            using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0\InstalledProducts\Team Explorer"))
            {
               if (rootKey != null)
               {
                  object oValUseInterface = rootKey.GetValue("UseInterface");
                  if (oValUseInterface != null && oValUseInterface is int)
                  {
                     bInstance2005 = true;
                  }
               }
            }

            using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\9.0\InstalledProducts\Team Explorer"))
            {
               if (rootKey != null)
               {
                  object oValUseInterface = rootKey.GetValue("UseInterface");
                  if (oValUseInterface != null && oValUseInterface is int)
                  {
                     bInstance2008 = true;
                  }
               }
            }


            Trace.WriteLine("2005=" + bInstance2005.ToString() + ";2008=" + bInstance2008.ToString());

            // Inside a DTE host, the key is changed only when the requested major version differs
            // from the host version string converted to a number. For example, with host "9.0" and
            // a request for version 8 while the 8.0 Team Explorer is present, the 8.0 key is used;
            // a request for version 9 keeps the GetDTEPath key.
            EnvDTE80.DTE2 dte = (EnvDTE80.DTE2)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE));
            if (dte != null)
            {
               Trace.WriteLine(dte.Version + "-" + assemblyVer.Major); //code 2008 = 9

               if (assemblyVer.Major != Convert.ToSingle(dte.Version))
               {
                  if ((assemblyVer.Major == 8) && (bInstance2005 != false))
                  {
                     Trace.WriteLine("Use version 8 Assemblies");
                     rootKeyName = @"Software\Microsoft\VisualStudio\8.0";
                  }
                  else if ((assemblyVer.Major == 9) && (bInstance2008))
                  {
                     Trace.WriteLine("Use version 9 Assemblies");
                     rootKeyName = @"Software\Microsoft\VisualStudio\9.0";
                  }
               }
            }
            else
            {
               // With no host, the 8.0 installation wins when both are present.
               if (bInstance2005)
               {
                  Trace.WriteLine("Use version 8 Assemblies");
                  rootKeyName = @"Software\Microsoft\VisualStudio\8.0";
               }
               else if (bInstance2008)
               {
                  Trace.WriteLine("Use version 9 Assemblies");
                  rootKeyName = @"Software\Microsoft\VisualStudio\9.0";
               }
            }

            // The key is opened under HKEY_LOCAL_MACHINE, and InstallDir must be a string; the
            // path becomes <InstallDir>\PrivateAssemblies\<assemblyName>.dll.
            using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(rootKeyName))
            {
               if (rootKey != null)
               {
                  object oValue = rootKey.GetValue("InstallDir");
                  if (oValue != null && oValue is string)
                  {
                     string installDir = oValue as string;
                     string privateAsmPath = Path.Combine(installDir, "PrivateAssemblies");
                     string assemblyPath = Path.Combine(privateAsmPath, assemblyName + ".dll");
                     try
                     {
                        // LoadFile loads from this exact path; a failed load returns null, so
                        // resolution falls back to the default behaviour.
                        newAssembly = Assembly.LoadFile(assemblyPath);
                        Trace.WriteLine("Loaded Assesmbly:" + assemblyPath);
                     }
                     catch (Exception)
                     {
                        // return null so that we would try to load the default
                        return null;
                     }
                  }
                  else
                  {
                     Trace.WriteLine("VS InstallDir value is missing or invalid");
                  }
               }
               else
               {
                  Trace.WriteLine("Could not open VS registry key");
               }
            }
         }
         catch
         {
            // Any other failure, such as a name without a version reaching assemblyVer.Major or a
            // registry error, also yields null.
            newAssembly = null;
         }

         return newAssembly;
      }

      
      /// <summary>
      /// Returns "Repository required" for null; otherwise it stores the repository in the static
      /// field, creates m_rm and wiInternals, hides the form, and returns whatever string
      /// TeamLink.Init returns.
      /// </summary>
      public string Init(EA.Repository Repository)
      {
         if (Repository == null)
         {
            return "Repository required";
         }
         EARepository = Repository;
         AssignInternal();
         workItemFormControl1.Visible = false;
         return TeamLink.theTeamLink.Init(Repository);
      }

      internal void AssignInternal()
      {
         wiInternals = new WorkItemInternals(this);
         m_rm = new ResourceManager(this.GetType());
      }

      /// <summary>
      /// Resolves the current target to an element, for a package its Element, and keeps it in
      /// m_eleSel for the later save. It then enters edit mode, builds an unsaved WorkItem of the
      /// named type and shows it in the form. Nothing reaches the server until SaveWorkItems runs.
      /// </summary>
      internal void CreateNewItem(string strType)
      {
         EA.Element ele = null;
         if (bIsPackage)
         {
            EA.Package pack = TeamLink.theTeamLink.m_Repository.GetPackageByID(m_nCurrentId);
            if (pack != null)
               ele = pack.Element;
         }
         else
         {
            ele = TeamLink.theTeamLink.m_Repository.GetElementByID(m_nCurrentId);
         }
         m_eleSel = ele;
         m_bEditMode = true;
         WorkItemType type = TeamLink.theTeamLink.GetWorkItemTypeFromName(strType);
         m_WorkItem = new WorkItem(type);
         Open(m_WorkItem);
      }

      public bool EditMode
      {
         set { m_bEditMode = value; }
         get { return m_bEditMode; }
      }

      /// <summary>
      /// Only records the target; nothing is reloaded until a Show or Refresh call.
      /// </summary>
      public void SetElementId(int nId)
      {
         m_nCurrentId = nId;
         bIsPackage = false;
      }

      public void SetPackageId(int nId)
      {
         m_nCurrentId = nId;
         bIsPackage = true;
      }

      /// <summary>
      /// Collects this element's TagName tagged values and loads them into the grid, then records
      /// the element as the current target and enables the toolbar. If the repository is not set
      /// yet, the call does nothing.
      /// </summary>
      public void ShowElementTasks(int ElementID)
      {
         if (TeamLink.theTeamLink.m_Repository == null)
            return;
         List<EA.TaggedValue> listValues = new List<EA.TaggedValue>();
         EA.Element pElement = TeamLink.theTeamLink.m_Repository.GetElementByID(ElementID);
         if (pElement != null)
         {
            foreach (EA.TaggedValue pTag in pElement.TaggedValues)
            {
               if (StringComparer.OrdinalIgnoreCase.Compare(pTag.Name, TagName) == 0)
               {
                  listValues.Add(pTag);
               }
            }
         }
         SetItem(listValues);
         SetElementId(ElementID);
         EnableDisableToolbarBtns(true);
      }

      /// <summary>
      /// Resolves the current target the same way CreateNewItem does; returns null when the package
      /// or element is not found.
      /// </summary>
      internal EA.Element GetElement()
      {
         EA.Element ele = null;
         if (bIsPackage)
         {
            EA.Package pack = TeamLink.theTeamLink.m_Repository.GetPackageByID(m_nCurrentId);
            if (pack != null)
               ele = pack.Element;
         }
         else
         {
            ele = TeamLink.theTeamLink.m_Repository.GetElementByID(m_nCurrentId);
         }

         return ele;
      }

      /// <summary>
      /// Gives the same TagName filter as the Show methods, applied to the current target; the list
      /// is empty when the target cannot be resolved.
      /// </summary>
      internal List<EA.TaggedValue> GetCurrentElementTagVals()
      {
         List<EA.TaggedValue> listValues = new List<EA.TaggedValue>();
         EA.Element pElement = null;
         if (bIsPackage)
         {
            EA.Package pack = TeamLink.theTeamLink.m_Repository.GetPackageByID(m_nCurrentId);
            if (pack != null)
               pElement = pack.Element;
         }
         else
         {
            pElement = TeamLink.theTeamLink.m_Repository.GetElementByID(m_nCurrentId);
         }

         if (pElement != null)
         {
            foreach (EA.TaggedValue pTag in pElement.TaggedValues)
            {
               if (StringComparer.OrdinalIgnoreCase.Compare(pTag.Name, TagName) == 0)
               {
                  listValues.Add(pTag);
               }
            }
         }
         return listValues;
      }

      /// <summary>
      /// Package version of ShowElementTasks; the links are read from the package's own Element.
      /// </summary>
      public void ShowPackageTasks(int PackageID)
      {
         if (TeamLink.theTeamLink.m_Repository == null)
            return;
         List<EA.TaggedValue> listValues = new List<EA.TaggedValue>();
         EA.Package pack = TeamLink.theTeamLink.m_Repository.GetPackageByID(PackageID);
         if (pack != null)
         {
            EA.Element pElement = pack.Element;
            if (pElement != null)
            {
               foreach (EA.TaggedValue pTag in pElement.TaggedValues)
               {
                  if (StringComparer.OrdinalIgnoreCase.Compare(pTag.Name, TagName) == 0)
                  {
                     listValues.Add(pTag);
                  }
               }
            }
         }
         SetItem(listValues);
         SetPackageId(PackageID);
         EnableDisableToolbarBtns(true);
      }


      /// <summary>
      /// Builds a WIQL query with the linked ids in an "in (...)" list and loads it into the grid.
      /// Without a store it does nothing. An empty list queries id 0, which clears the rows but
      /// keeps the columns, and it hides the form. Tags whose value converts to 0 are skipped, and
      /// if all of them do, the grid is not reloaded. For example, tags "12", "0" and "40" give
      /// "... where [system.id] in (12,40)".
      /// </summary>
      internal void SetItem(List<EA.TaggedValue> listValues)
      {
         if (TeamLink.theTeamLink.GetStore() == null)
            return;
         string strQuery = string.Empty;
         if (listValues.Count == 0)
         {
            strQuery = "select [system.id], [system.workitemtype], [system.assignedto], [system.createdby], [microsoft.vsts.common.priority], [system.title], [system.description] from workitems where [system.id] in (0)";
            eaWorkItemGrid1.LoadFromWiql(TeamLink.theTeamLink.GetStore(), strQuery);
            eaWorkItemGrid1.ResultOpener = wiInternals;
            workItemFormControl1.Item = null;
            workItemFormControl1.Visible = false;
            m_bEditMode = false;
            return;
         }
         int nCurr = 0;
         string sIdList = "";
         strQuery = "select [system.id], [system.workitemtype], [system.assignedto], [system.createdby], [microsoft.vsts.common.priority], [system.title], [system.description] from workitems where [system.id] in (";
         foreach (EA.TaggedValue pTag in listValues)
         {
            // Convert.ToInt32 turns a null value into 0, which is then skipped; non-numeric text
            // throws, and nothing here catches it.
            int nId = Convert.ToInt32(pTag.Value);
            if (nId != 0)
            {
               // nCurr counts the ids already added, so a comma goes only between ids: 12, then
               // ",40".
               if (nCurr != 0)
               {
                  sIdList += ",";
               }
               sIdList += nId.ToString();
               nCurr++;
            }
         }
         if (!String.IsNullOrEmpty(sIdList))
         {
            strQuery += sIdList;
            strQuery += ")";
            eaWorkItemGrid1.LoadFromWiql(
                  TeamLink.theTeamLink.GetStore(), strQuery);
            eaWorkItemGrid1.ResultOpener = wiInternals;
            // Runs after each reload, because the new collection holds new item objects that need
            // the handler.
            HookToChangeEvents();
            // Links to items the server doesn't have or show give no row and an empty form.
            if (eaWorkItemGrid1.WorkItemCollection.Count > 0)
            {
               Open(eaWorkItemGrid1.WorkItemCollection[0]);
            }
            else
            {
               workItemFormControl1.Item = null;
               workItemFormControl1.Visible = false;
            }
            this.Show();
         }
         m_bEditMode = false;
         eaWorkItemGrid1.Visible = true;
      }

      /// <summary>
      /// Removing before adding leaves each item with exactly one subscription, even when the same
      /// collection is hooked again.
      /// </summary>
      private void HookToChangeEvents()
      {
         if (eaWorkItemGrid1.WorkItemCollection != null)
         {
            foreach (WorkItem wi in eaWorkItemGrid1.WorkItemCollection)
            {
               wi.FieldChanged -= new WorkItemFieldChangeEventHandler(wi_OnFieldChanged);
               wi.FieldChanged += new WorkItemFieldChangeEventHandler(wi_OnFieldChanged); 
            }
         }
      }

      /// <summary>
      /// A new item in edit mode counts as dirty even before any field is typed; otherwise the
      /// result is true if any item in the grid's collection is dirty.
      /// </summary>
      public bool IsDirty()
      {
         if(EditMode)
            return true;
         if (eaWorkItemGrid1 != null && eaWorkItemGrid1.WorkItemCollection != null)
         {
            foreach (WorkItem wi in eaWorkItemGrid1.WorkItemCollection)
            {
               if (wi.IsDirty)
               {
                  return true;
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Shows the name of the changed field if it is invalid. Otherwise it shows the first invalid
      /// field of the same work item, and hides the bar only when all of that item's fields are
      /// valid. Other items in the grid are not checked.
      /// </summary>
      void wi_OnFieldChanged(object sender, WorkItemEventArgs e)
      {
         if (e.Field != null)
         {
            if (!e.Field.IsValid)
            {
               workItemInformationBar1.Icon = Microsoft.TeamFoundation.Client.InformationBar.IconType.Error;
               workItemInformationBar1.Text = string.Format(m_rm.GetString("INVALID_FIELD"), e.Field.Name);
               workItemInformationBar1.Show();
            }
            else
            {
               // field could be valid, but another one could be invalid
               bool bAllClear = true;
               // When the grid has no collection, the field scan is skipped and the bar is
               // cleared.
               if (eaWorkItemGrid1.WorkItemCollection != null)
               {
                  foreach (Field oField in e.Field.WorkItem.Fields)
                  {
                     if (!oField.IsValid)
                     {
                        workItemInformationBar1.Icon = Microsoft.TeamFoundation.Client.InformationBar.IconType.Error;
                        workItemInformationBar1.Text = string.Format(m_rm.GetString("INVALID_FIELD"), oField.Name);
                        workItemInformationBar1.Show();
                        bAllClear = false;
                        break;
                     }
                  }
               }
               if (bAllClear)
               {
                  workItemInformationBar1.Icon = Microsoft.TeamFoundation.Client.InformationBar.IconType.Information;
                  workItemInformationBar1.Text = string.Empty;
                  workItemInformationBar1.Hide();  
               }
            }
         }
      }

      

      /// <summary>
      /// The bar is visible only for non-empty text; DoEvents lets it repaint before a slow save
      /// continues. Whitespace-only text is treated as empty and hidden.
      /// </summary>
      private void SetInfoText(string strText)
      {
         workItemInformationBar1.Visible = !String.IsNullOrEmpty(strText);
         workItemInformationBar1.Text = strText;
         Application.DoEvents();
         if (strText == null || strText.Trim().Length == 0)
         {
            workItemInformationBar1.Hide();
         }
         else
         {
            workItemInformationBar1.Show();
         }
      }

      /// <summary>
      /// In edit mode it validates the new item in the form, saves it, links its new id to m_eleSel
      /// and reloads the target. Otherwise it saves each dirty, valid item in the grid and
      /// refreshes the grid once. After the first invalid field, bItemsSaved stays false, so later
      /// dirty items are checked but not saved, and the result is false. Exceptions are reported
      /// and also give false.
      /// </summary>
      public bool SaveWorkItems()
      {
         try
         {
            bool bItemsSaved = true;
            if (EditMode)
            {
               if (workItemFormControl1.Item != null)
               {
                  foreach (Field f in workItemFormControl1.Item.Fields)
                  {
                     if (!f.IsValid)
                     {
                        SetInfoText(string.Format(m_rm.GetString("INVALID_FIELD"), f.Name));
                        bItemsSaved = false;
                        break;
                     }
                  }
                  if (bItemsSaved)
                  {
                     // Save has to come first, because the item's Id is 0 until the server stores
                     // it; that id is what the tagged value records.
                     workItemFormControl1.Item.Save();
                     // The new tagged value is kept only once Update is called after its Value is
                     // set.
                     EA.TaggedValue pNewT = (EA.TaggedValue)m_eleSel.TaggedValues.AddNew(TagName, "");
                     pNewT.Value = workItemFormControl1.Item.Id.ToString();
                     pNewT.Update();
                     EditMode = false;
                     SetInfoText(string.Empty);
                     if (bIsPackage)
                     {
                        ShowPackageTasks(m_nCurrentId);
                     }
                     else
                     {
                        ShowElementTasks(m_nCurrentId);
                     }
                  }
               }
            }
            else
            {
               bool bRefreshGrid = false;
               if (eaWorkItemGrid1.WorkItemCollection != null)
               {
                  using (Global.WaitCursor cursor = new Global.WaitCursor())
                  {
                     WorkItemCollection workColl = eaWorkItemGrid1.WorkItemCollection;
                     foreach (WorkItem item in workColl)
                     {
                        // An item that is not open yet is opened so that its IsDirty and Fields
                        // can be read.
                        if (!item.IsOpen)
                        {
                           item.Open();
                        }
                        if (item.IsDirty)
                        {
                           foreach (Field f in item.Fields)
                           {
                              if (!f.IsValid)
                              {
                                 SetInfoText(string.Format(m_rm.GetString("INVALID_FIELD"), f.Name));
                                 bItemsSaved = false;
                                 break;
                              }
                           }
                           if (bItemsSaved)
                           {
                              SetInfoText(string.Empty);
                              item.Save();
                              bRefreshGrid = true;
                           }
                        }
                     }
                     // Refreshes only when at least one item was saved, and only once after the
                     // loop.
                     if (bRefreshGrid)
                     {
                        eaWorkItemGrid1.RefreshGrid(true, true, true);
                     }
                  }
               }
            }
            return bItemsSaved;
         }
         catch (Exception e)
         {
            Exceptions.Error(e); 
            SetInfoText(e.Message);
         }
         return false;
      }
 
      public void Open(WorkItem item)
      {
         // Reopening the item object already shown is skipped; after a reload the new collection's
         // item with the same id replaces it.
         if (item == null || workItemFormControl1.Item == item)
         {
            return;
         }
         // An Id of 0 means the form holds an unsaved new item. The user is asked about saving it,
         // and a failed save stops the switch. After a Yes or No answer, edit mode ends and the
         // new item is dropped from the form.
         if (workItemFormControl1.Item != null && workItemFormControl1.Item.Id == 0)
         {
            if (!PromptForSave())
            {
               return;
            }
            EditMode = false;
            workItemFormControl1.Item = null;
         }
         using (Global.WaitCursor cursor = new Global.WaitCursor())
         {
            // Layout is suspended while the form is rebound, so the panel is not redrawn for each
            // step.
            panel1.SuspendLayout();
            if (!item.IsOpen)
            {
               item.Open();
            }
            workItemFormControl1.Item = item;
            workItemFormControl1.Visible = true;
            panel1.ResumeLayout();
            EnableDisableToolbarBtns(true);
         }
      }

      /// <summary>
      /// Returns true when the caller may go on: nothing is dirty, the user answers No, or the save
      /// succeeds. It returns false only when the user chose to save and the save failed.
      /// </summary>
      public bool PromptForSave()
      {
         bool bIsCanceled = true;
         if (IsDirty())
         {
            DialogResult result = MessageBox.Show(m_rm.GetString("SAVE_WORK_ITEMS"),
               m_rm.GetString("SAVE_ITEMS_HEADING"), MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
               if (!SaveWorkItems())
               {
                  MessageBox.Show(m_rm.GetString("INVALID_WORK_ITEMS"), m_rm.GetString("INVALID_WORK_ITEMS_HEADING"),
                     MessageBoxButtons.OK, MessageBoxIcon.Stop);
                  bIsCanceled = false;
               }
            }
         }
         return bIsCanceled;
      }

      /// <summary>
      /// Needs a repository and a selected target, asks about unsaved changes, and then creates an
      /// item of the last type, or of the first type when none was chosen. An exception leaves edit
      /// mode off.
      /// </summary>
      private void toolStripBtnNew_Click(object sender, System.EventArgs ea)
      {
		 try
		 {
            if (TeamLink.theTeamLink.m_Repository == null)
               return;
            if (m_nCurrentId == 0)
            {
               MessageBox.Show(m_rm.GetString("EA_ITEM_MUST_BE_SELECTED"));
               return;
            }
            if (PromptForSave())
            {
               if (String.IsNullOrEmpty(m_strLastType) && TeamLink.theTeamLink.WorkItemTypes().Length > 0)
               {
                  m_strLastType = TeamLink.theTeamLink.WorkItemTypes()[0];
               }
               CreateNewItem(m_strLastType);
            }
		 }
		 catch
		 {
			EditMode = false;
		 }
      }

      /// <summary>
      /// Rebuilds the type list each time it opens. When no project is connected, it attempts
      /// Connect and shows only a disabled hint item, so the types appear the next time the list
      /// opens. Otherwise it resets m_strLastType to the first type.
      /// </summary>
      private void toolStripBtnNew_DropDownOpening(object sender, System.EventArgs e)
      {
         try
         {
            toolStripBtnNew.DropDownItems.Clear();
            if (!TeamLink.theTeamLink.IsProjectConnected())
            {
               TeamLink.theTeamLink.Connect();

               toolStripBtnNew.DropDownItems.Add(m_rm.GetString("USE_PROP_SELECT_PRJ"));
               toolStripBtnNew.DropDownItems[0].Enabled = false;
               toolStripBtnNew.ToolTipText = m_rm.GetString("USE_PROP_SELECT_PRJ");
               return;
            }
            foreach (string strType in TeamLink.theTeamLink.WorkItemTypes())
            {
               toolStripBtnNew.DropDownItems.Add(strType);
            }
            if (TeamLink.theTeamLink.WorkItemTypes().Length > 0)
            {
               m_strLastType = TeamLink.theTeamLink.WorkItemTypes()[0];
               toolStripBtnNew.ToolTipText = m_rm.GetString("TOOLTIP_NEW") + " " + m_strLastType;
            }
         }
         catch (Exception)
         {
         }
      }

      private void toolStripBtnNew_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {
         try
         {
            // The chosen type becomes the default for later New clicks and is shown in the tooltip
            // before the item is created.
            m_strLastType = e.ClickedItem.Text;
            toolStripBtnNew.ToolTipText = m_rm.GetString("TOOLTIP_NEW") + " " + m_strLastType;

            toolStripBtnNew_Click(null, null);
         }
         catch (Exception)
         {
         }
      }

      private void toolStripBtnSave_Click(object sender, System.EventArgs e)
      {
         // A false result, whether from an invalid field or an exception, gives the same stop
         // message.
         if (!SaveWorkItems())
         {
            MessageBox.Show(m_rm.GetString("INVALID_WORK_ITEMS"), m_rm.GetString("INVALID_WORK_ITEMS_HEADING"),
               MessageBoxButtons.OK, MessageBoxIcon.Stop);
         }
      }

      private void toolStripBtnProperties_Click(object sender, System.EventArgs e)
      {
         try
         {
            frmLinkProperties frmLink = new frmLinkProperties();
            frmLink.SetServerProjectName(TeamLink.theTeamLink.TeamServerName, TeamLink.theTeamLink.ProjectName);
            // On OK it stores the chosen server URL and project, and it also makes the project the
            // default when the dialog's default option is set.
            DialogResult result = frmLink.Prompt(EclipseTS.Properties.Resources.ENTER_PROJECT_NAME, true);
            if (result == DialogResult.OK)
            {
               TeamLink.theTeamLink.SetServerProjectName(
                  frmLink.GetTFSServerURL(), frmLink.GetProjectSelected(), true);
              if (frmLink.SetDefault())
              {
                 TeamLink.theTeamLink.SetDefaultProject(frmLink.GetProjectSelected());
              }
            }
         }
         catch (Exception Ex)
         {
            Exceptions.Error(Ex); 
         }

      }

      private void toolStripBtnConnect_Click(object sender, System.EventArgs e)
      {
         try
         {
            String ServerName;
            String ServerUri;
            // Tries to connect without a dialog. When both name and URI come back, the repository
            // is told through CustomCommand with a string such as "Connect=1;TsName=S;TsUrl=U".
            TeamLink.theTeamLink.AttemptToConnect(out ServerName, out ServerUri, false);
            if (!String.IsNullOrEmpty(ServerName) && !String.IsNullOrEmpty(ServerUri) && 
               TeamLink.theTeamLink.m_Repository != null)
            {
               TeamLink.theTeamLink.m_Repository.CustomCommand("CTeamServer", "SetTeamServerConnection",
                  "Connect=1;TsName=" + ServerName + ";TsUrl=" + ServerUri);
            }
            // Once connected, the connect buttons are swapped, the toolbar is enabled, and the
            // current target is reloaded if one is set.
            if (TeamLink.theTeamLink.IsServerConnected())
            {
               toolStripBtnConnect.Enabled = false;
               toolStripBtnDisconnect.Enabled = true;
               EnableDisableToolbarBtns(true);
               if (m_nCurrentId != 0 && TeamLink.theTeamLink.m_Repository != null)
               {
                  if (bIsPackage)
                  {
                     ShowPackageTasks(m_nCurrentId);
                  }
                  else
                  {
                     ShowElementTasks(m_nCurrentId);
                  }
               }
            }
         }
         catch (System.Exception Ex)
         {
            Exceptions.Error(Ex);
         }
      }

      private void toolStripBtnLink_Click(object sender, System.EventArgs ea)
      {
         try
         {
            // For each id from the dialog, adds a TagName tagged value unless one with exactly
            // that name and value already exists, or TeamLink rejects the id. An id that fails,
            // for example one that cannot be converted to a number, is skipped silently. The view
            // is reloaded after an OK.
            LinkWorkItem2Ea dlg = new LinkWorkItem2Ea();
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
               EA.Element ele = GetElement();
               if (ele != null)
               {
                  foreach (String sId in dlg.m_aryListId)
                  {
                     try
                     {
                        bool bExist = false;
                        foreach (EA.TaggedValue pTag in ele.TaggedValues)
                        {
                           if (pTag.Name == TagName && pTag.Value == sId)
                              bExist = true;
                        }
                        if (bExist == false && TeamLink.theTeamLink.IsValidWorkItem(Convert.ToInt32(sId)))
                        {
                           EA.TaggedValue pNewT = (EA.TaggedValue)ele.TaggedValues.AddNew(TagName, "");
                           pNewT.Value = sId;
                           pNewT.Update();
                        }
                     }
                     catch { }
                  }
               }
               RefreshWorkItemView();
            }
         }
         catch (System.Exception Ex)
         {
            Exceptions.Error(Ex);
         }
      }

      private void toolStripBtnUnlink_Click(object sender, System.EventArgs ea)
      {
         try
         {
            List<EA.TaggedValue> listValues = GetCurrentElementTagVals();

            SortedList<short, short> pSelRows = new SortedList<short, short>();

            // Only with two or more links does the user pick which ones to remove, and Cancel
            // aborts. With a single link, that link is removed with no dialog.
            if (listValues.Count > 1)
            {
               WorkItemSelect dlg = new WorkItemSelect();
               dlg.SetItemList(listValues);
               DialogResult result = dlg.ShowDialog();
               if (result == DialogResult.Cancel)
               {
                  return;
               }
               listValues = dlg.GetItemList();
            }
            EA.Element ele = GetElement();
            if (ele == null)
            {
               return;
            }
            // nKey counts every tagged value, not only the TagName ones, because Delete takes a
            // position in the whole collection.
            short nKey = 0;
            foreach (EA.TaggedValue pT in ele.TaggedValues)
            {
               if (StringComparer.OrdinalIgnoreCase.Compare(pT.Name, TagName) == 0)
               {
                  foreach (EA.TaggedValue pTag in listValues)
                  {
                     if (pTag.Value == pT.Value && !pSelRows.ContainsKey(nKey))
                     {
                        pSelRows.Add(nKey, nKey);
                     }
                  }
               }
               nKey++;
            }
            // Positions are deleted from highest to lowest, so earlier positions do not shift. For
            // example, with [A, 12, B, 40] and both ids chosen, keys 1 and 3 are collected, and 3
            // is deleted before 1.
            for (int i = (pSelRows.Count - 1); i >= 0; i--)
            {
               ele.TaggedValues.Delete(pSelRows.Keys[i]);
            }
            ele.Update();
            RefreshWorkItemView();
         }
         catch (Exception e)
         {
            Exceptions.Error(e);
         }
      }

      /// <summary>
      /// Reloads the grid and form for the current target and re-enables the toolbar.
      /// </summary>
      internal void RefreshWorkItemView() 
      {
         if (bIsPackage)
         {
            SetPackageId(m_nCurrentId);
            ShowPackageTasks(m_nCurrentId);
         }
         else
         {
            SetElementId(m_nCurrentId);
            ShowElementTasks(m_nCurrentId);
         }
      }

      private void toolStripBtnDisconnect_Click(object sender, System.EventArgs e)
      {
         try
         {
            // Does nothing unless a server name is set; it tells the repository with
            // "Connect=0;TsName=...", disconnects, and disables the editing buttons.
            if (!String.IsNullOrEmpty(TeamLink.theTeamLink.TeamServerName))
            {
               TeamLink.theTeamLink.m_Repository.CustomCommand("CTeamServer", "SetTeamServerConnection",
                  "Connect=0;TsName=" + TeamLink.theTeamLink.TeamServerName);
               TeamLink.theTeamLink.Disconnect();
               toolStripBtnConnect.Enabled = true;
               toolStripBtnDisconnect.Enabled = false;
               EnableDisableToolbarBtns(false);
            }
         }
         catch (System.Exception Ex)
         {
            Exceptions.Error(Ex);
         }
      }

      /// <summary>
      /// New follows the argument alone. Save, Link and Unlink also need a connected project.
      /// Properties and Disconnect follow the server connection, and Connect is its inverse. For
      /// example, with a server connected, no project and true, New and Properties are on and Save
      /// is off. An exception leaves the buttons as they were.
      /// </summary>
      public void EnableDisableToolbarBtns(bool bEnableCreate)
      {
         try
         {
            bool isConnected = TeamLink.theTeamLink.IsServerConnected();
            bool isProjConnected = TeamLink.theTeamLink.IsProjectConnected();

            toolStripBtnNew.Enabled = bEnableCreate;
            toolStripBtnSave.Enabled = (!isProjConnected) ? false : bEnableCreate;
            toolStripBtnLink.Enabled = (!isProjConnected) ? false : bEnableCreate;
            toolStripBtnUnlink.Enabled = (!isProjConnected) ? false : bEnableCreate;
            toolStripBtnProperties.Enabled = isConnected;
            toolStripBtnConnect.Enabled = !isConnected;
            toolStripBtnDisconnect.Enabled = isConnected;
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// This member and the ones after it up to TLDisconnect forward straight to the shared
      /// TeamLink instance and keep no state of their own.
      /// </summary>
      public void ImportRequirements(int nPackageId)
      {
         TeamLink.theTeamLink.ImportRequirements(nPackageId);
      }

      public void SynchronizePackageWI(int nPackageId)
      {
         TeamLink.theTeamLink.PackageSynchronizeWI(nPackageId);
      }

      public void SynchronizeElementWI(int nElementId)
      {
         TeamLink.theTeamLink.ElementSynchronizeWI(nElementId);
      }


      public void MapWorkItemsFields()
      {
         TeamLink.theTeamLink.MapWorkItemsFields();
      }

      public void ManageLinkedQueries(int nPackageId)
      {
         TeamLink.theTeamLink.ManageLinkedQueries(nPackageId);
      }

      public bool TLIsIsServerConnected()
      {
         return TeamLink.theTeamLink.IsServerConnected();
      }

      public void TLAttemptToConnect(out String strServerName, out String strServerUri, bool bConnectDialog)
      {
         TeamLink.theTeamLink.AttemptToConnect(out strServerName, out strServerUri, bConnectDialog);
      }

      public string TLTeamServerName()
      {
         return TeamLink.theTeamLink.TeamServerName;
      }

      public void TLDisconnect()
      {
         TeamLink.theTeamLink.Disconnect();
      }

      /// <summary>
      /// Callers pass raw ints that are cast to this enum: 0 is ntRootNode, and so on up to 6 for
      /// ntAtNode. Values outside that range fall to the default branches.
      /// </summary>
      internal enum EnumNodeType2
      {
         ntRootNode = 0,
         ntViewNode,
         ntDiagramNode,
         ntPackageNode,
         ntClassNode,
         ntOpNode,
         ntAtNode
      }

      /// <summary>
      /// Root, view and package nodes become package targets; every other value, diagram and
      /// out-of-range numbers included, becomes an element target.
      /// </summary>
      public void WVSetId(int ElementID, int nEleType)
      {
         EnumNodeType2 nType = (EnumNodeType2)nEleType;
         switch (nType)
         {
            case EnumNodeType2.ntRootNode:
            case EnumNodeType2.ntViewNode:
            case EnumNodeType2.ntPackageNode:
               SetPackageId(ElementID);
               break;
            case EnumNodeType2.ntDiagramNode:
            default:
               SetElementId(ElementID);
               break;
         }
      }

      /// <summary>
      /// Runs only while a server is connected. Diagram, operation and attribute nodes get an empty
      /// list, which clears the grid, and they also leave the editing buttons disabled through
      /// CanHaveWorkItems.
      /// </summary>
      public void ContrlDisplayWorkItems(int EANodeID, int EANodeType)
      {
         if (TeamLink.theTeamLink.IsServerConnected())
         {
            List<EA.TaggedValue> list = WorkItemIDStore2.Get(EANodeID, (EnumNodeType2)EANodeType);
            if (list != null)
            {
               WVSetId(EANodeID, EANodeType);
               SetItem(list);
               EnableDisableToolbarBtns(WorkItemIDStore2.CanHaveWorkItems((EnumNodeType2)EANodeType));
            }
         }
      }

      /// <summary>
      /// The empty list makes SetItem run its id 0 query, which leaves an empty grid and a hidden
      /// form.
      /// </summary>
      public void WVDisplayDefaultWorkItems()
      {
         WVDisplayWorkItems(new List<EA.TaggedValue>());
      }

      private void WVDisplayWorkItems(List<EA.TaggedValue> listItems)
      {
         SetItem(listItems);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary>
      /// The controls are docked from the last one added to the first, which stacks them from the
      /// top as: toolbar, information bar (hidden at first), grid of height 198, splitter, and
      /// finally the panel with the form filling the rest. Disconnect starts disabled, and the grid
      /// is read-only and virtual.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkItemControl));
         System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
         this.workItemFormControl1 = new Microsoft.TeamFoundation.WorkItemTracking.Controls.WorkItemFormControl();
         this.splitter1 = new System.Windows.Forms.Splitter();
         this.panel1 = new System.Windows.Forms.Panel();
         this.workItemInformationBar1 = new Microsoft.TeamFoundation.WorkItemTracking.Controls.WorkItemInformationBar();
         this.toolStrip1 = new System.Windows.Forms.ToolStrip();
         this.toolStripBtnNew = new System.Windows.Forms.ToolStripSplitButton();
         this.toolStripBtnSave = new System.Windows.Forms.ToolStripButton();
         this.toolStripBtnLink = new System.Windows.Forms.ToolStripButton();
         this.toolStripBtnUnlink = new System.Windows.Forms.ToolStripButton();
         this.toolStripBtnProperties = new System.Windows.Forms.ToolStripButton();
         this.toolStripBtnConnect = new System.Windows.Forms.ToolStripButton();
         this.toolStripBtnDisconnect = new System.Windows.Forms.ToolStripButton();
         this.eaWorkItemGrid1 = new EAWorkItemGrid();
         this.panel1.SuspendLayout();
         this.toolStrip1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.eaWorkItemGrid1)).BeginInit();
         this.SuspendLayout();
         // 
         // workItemFormControl1
         // 
         this.workItemFormControl1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.workItemFormControl1.FormDefinition = null;
         this.workItemFormControl1.Item = null;
         this.workItemFormControl1.LayoutTargetName = "WinForms";
         this.workItemFormControl1.Location = new System.Drawing.Point(0, 0);
         this.workItemFormControl1.Name = "workItemFormControl1";
         this.workItemFormControl1.ReadOnly = false;
         this.workItemFormControl1.ServiceProvider = null;
         this.workItemFormControl1.Size = new System.Drawing.Size(489, 133);
         this.workItemFormControl1.TabIndex = 3;
         this.workItemFormControl1.UserActionRequiredBackColor = System.Drawing.SystemColors.Info;
         this.workItemFormControl1.UserActionRequiredForeColor = System.Drawing.SystemColors.InfoText;
         // 
         // splitter1
         // 
         this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
         this.splitter1.Location = new System.Drawing.Point(0, 246);
         this.splitter1.Name = "splitter1";
         this.splitter1.Size = new System.Drawing.Size(489, 3);
         this.splitter1.TabIndex = 0;
         this.splitter1.TabStop = false;
         // 
         // panel1
         // 
         this.panel1.Controls.Add(this.workItemFormControl1);
         this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.panel1.Location = new System.Drawing.Point(0, 249);
         this.panel1.Name = "panel1";
         this.panel1.Size = new System.Drawing.Size(489, 133);
         this.panel1.TabIndex = 5;
         // 
         // workItemInformationBar1
         // 
         this.workItemInformationBar1.AutoGrowMaxHeight = 0;
         this.workItemInformationBar1.BorderColor = System.Drawing.SystemColors.ControlDark;
         this.workItemInformationBar1.BorderPadding = new System.Windows.Forms.Padding(0);
         this.workItemInformationBar1.BorderSides = Microsoft.TeamFoundation.Client.BorderPanel.Sides.Left | Microsoft.TeamFoundation.Client.BorderPanel.Sides.Top | Microsoft.TeamFoundation.Client.BorderPanel.Sides.Right | Microsoft.TeamFoundation.Client.BorderPanel.Sides.Bottom;
         this.workItemInformationBar1.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
         this.workItemInformationBar1.Dock = System.Windows.Forms.DockStyle.Top;
         this.workItemInformationBar1.Icon = Microsoft.TeamFoundation.Client.InformationBar.IconType.Information;
         this.workItemInformationBar1.InnerColor = System.Drawing.SystemColors.Info;
         this.workItemInformationBar1.Location = new System.Drawing.Point(0, 25);
         this.workItemInformationBar1.MinimumSize = new System.Drawing.Size(100, 23);
         this.workItemInformationBar1.Name = "workItemInformationBar1";
         this.workItemInformationBar1.Padding = new System.Windows.Forms.Padding(1);
         this.workItemInformationBar1.ProgressBarValue = 0;
         this.workItemInformationBar1.Size = new System.Drawing.Size(489, 23);
         this.workItemInformationBar1.TabIndex = 0;
         this.workItemInformationBar1.UseInnerColor = true;
         this.workItemInformationBar1.Visible = false;
         this.workItemInformationBar1.WrapText = true;
         // 
         // toolStrip1
         // 
         this.toolStrip1.BackColor = System.Drawing.SystemColors.MenuBar;
         this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
         this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripBtnNew,
            this.toolStripBtnSave,
            this.toolStripBtnLink,
            this.toolStripBtnUnlink,
            this.toolStripBtnProperties,
            this.toolStripBtnConnect,
            this.toolStripBtnDisconnect});
         this.toolStrip1.Location = new System.Drawing.Point(0, 0);
         this.toolStrip1.Name = "toolStrip1";
         this.toolStrip1.Size = new System.Drawing.Size(489, 25);
         this.toolStrip1.TabIndex = 6;
         this.toolStrip1.Text = "toolStrip1";
         // 
         // toolStripBtnNew
         // 
         this.toolStripBtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripBtnNew.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnNew.Image")));
         this.toolStripBtnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripBtnNew.Name = "toolStripBtnNew";
         this.toolStripBtnNew.Size = new System.Drawing.Size(32, 22);
         this.toolStripBtnNew.Text = "Bug";
         this.toolStripBtnNew.ButtonClick += new System.EventHandler(this.toolStripBtnNew_Click);
         this.toolStripBtnNew.DropDownOpening += new System.EventHandler(this.toolStripBtnNew_DropDownOpening);
         this.toolStripBtnNew.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripBtnNew_DropDownItemClicked);
         // 
         // toolStripBtnSave
         // 
         this.toolStripBtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripBtnSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnSave.Image")));
         this.toolStripBtnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripBtnSave.Name = "toolStripBtnSave";
         this.toolStripBtnSave.Size = new System.Drawing.Size(23, 22);
         this.toolStripBtnSave.Text = "Save";
         this.toolStripBtnSave.Click += new System.EventHandler(this.toolStripBtnSave_Click);
         // 
         // toolStripBtnLink
         // 
         this.toolStripBtnLink.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripBtnLink.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnLink.Image")));
         this.toolStripBtnLink.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripBtnLink.Name = "toolStripBtnLink";
         this.toolStripBtnLink.Size = new System.Drawing.Size(23, 22);
         this.toolStripBtnLink.Text = "Link Work Items";
         this.toolStripBtnLink.Click += new System.EventHandler(this.toolStripBtnLink_Click);
         // 
         // toolStripBtnUnlink
         // 
         this.toolStripBtnUnlink.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripBtnUnlink.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnUnlink.Image")));
         this.toolStripBtnUnlink.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripBtnUnlink.Name = "toolStripBtnUnlink";
         this.toolStripBtnUnlink.Size = new System.Drawing.Size(23, 22);
         this.toolStripBtnUnlink.Text = "Unlink Work Items";
         this.toolStripBtnUnlink.Click += new System.EventHandler(this.toolStripBtnUnlink_Click);
         // 
         // toolStripBtnProperties
         // 
         this.toolStripBtnProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripBtnProperties.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnProperties.Image")));
         this.toolStripBtnProperties.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripBtnProperties.Name = "toolStripBtnProperties";
         this.toolStripBtnProperties.Size = new System.Drawing.Size(23, 22);
         this.toolStripBtnProperties.Text = "Properties";
         this.toolStripBtnProperties.Click += new System.EventHandler(this.toolStripBtnProperties_Click);
         // 
         // toolStripBtnConnect
         // 
         this.toolStripBtnConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripBtnConnect.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnConnect.Image")));
         this.toolStripBtnConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripBtnConnect.Name = "toolStripBtnConnect";
         this.toolStripBtnConnect.Size = new System.Drawing.Size(23, 22);
         this.toolStripBtnConnect.Text = "Connect";
         this.toolStripBtnConnect.ToolTipText = "Connect";
         this.toolStripBtnConnect.Click += new System.EventHandler(this.toolStripBtnConnect_Click);
         // 
         // toolStripBtnDisconnect
         // 
         this.toolStripBtnDisconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripBtnDisconnect.Enabled = false;
         this.toolStripBtnDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBtnDisconnect.Image")));
         this.toolStripBtnDisconnect.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripBtnDisconnect.Name = "toolStripBtnDisconnect";
         this.toolStripBtnDisconnect.Size = new System.Drawing.Size(23, 22);
         this.toolStripBtnDisconnect.Text = "Disconnect";
         this.toolStripBtnDisconnect.Click += new System.EventHandler(this.toolStripBtnDisconnect_Click);
         // 
         // eaWorkItemGrid1
         // 
         this.eaWorkItemGrid1.AllowUserToAddRows = false;
         this.eaWorkItemGrid1.AllowUserToDeleteRows = false;
         this.eaWorkItemGrid1.AllowUserToResizeRows = false;
         this.eaWorkItemGrid1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
         this.eaWorkItemGrid1.BackgroundColor = System.Drawing.SystemColors.Window;
         this.eaWorkItemGrid1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
         this.eaWorkItemGrid1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Custom;
         dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
         dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
         dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
         dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
         dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
         dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
         this.eaWorkItemGrid1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
         this.eaWorkItemGrid1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.eaWorkItemGrid1.DisplayIsDirtyColumn = true;
         this.eaWorkItemGrid1.Dock = System.Windows.Forms.DockStyle.Top;
         this.eaWorkItemGrid1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
         this.eaWorkItemGrid1.GridColor = System.Drawing.SystemColors.ButtonFace;
         this.eaWorkItemGrid1.Location = new System.Drawing.Point(0, 48);
         this.eaWorkItemGrid1.Name = "eaWorkItemGrid1";
         this.eaWorkItemGrid1.PauseBeforeFill = 500;
         this.eaWorkItemGrid1.ReadOnly = true;
         this.eaWorkItemGrid1.ResultOptions = null;
         this.eaWorkItemGrid1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Custom;
         this.eaWorkItemGrid1.RowHeadersVisible = false;
         this.eaWorkItemGrid1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
         this.eaWorkItemGrid1.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
         this.eaWorkItemGrid1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
         this.eaWorkItemGrid1.Size = new System.Drawing.Size(489, 198);
         this.eaWorkItemGrid1.SortBackcolor = System.Drawing.Color.FromArgb(247, 247, 247);
         this.eaWorkItemGrid1.SortForecolor = System.Drawing.SystemColors.ControlText;
         this.eaWorkItemGrid1.StretchLastColumn = true;
         this.eaWorkItemGrid1.TabIndex = 3;
         this.eaWorkItemGrid1.ValueProvider = null;
         this.eaWorkItemGrid1.VirtualMode = true;
         this.eaWorkItemGrid1.VirtualThumbTracking = false;
         this.eaWorkItemGrid1.WorkItemCollection = null;
         // 
         // WorkItemControl
         // 
         this.Controls.Add(this.panel1);
         this.Controls.Add(this.splitter1);
         this.Controls.Add(this.eaWorkItemGrid1);
         this.Controls.Add(this.workItemInformationBar1);
         this.Controls.Add(this.toolStrip1);
         this.Name = "WorkItemControl";
         this.Size = new System.Drawing.Size(489, 382);
         this.panel1.ResumeLayout(false);
         this.toolStrip1.ResumeLayout(false);
         this.toolStrip1.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.eaWorkItemGrid1)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      #region Internal classes for internal functionality

      /// <summary>
      /// Implements the grid's result opener, so that opening a row calls back into the owning
      /// control's Open; it is hidden from COM.
      /// </summary>
      [ComVisible(false)]
      internal class WorkItemInternals : EAWorkItemGrid.IResultOpener
      {
         internal WorkItemControl m_WIControl;
         public WorkItemInternals(WorkItemControl wiCtrl)
         {
            m_WIControl = wiCtrl;
         }

         public void Open(WorkItem item)
         {
            if (m_WIControl != null)
            {
               m_WIControl.Open(item);
            }
         }
      }

      #endregion


      #region work Items

      /// <summary>
      /// Static lookups that go through the static EARepository, so they depend on Init having run.
      /// </summary>
      internal static class WorkItemIDStore2
      {
         internal static EA.Element GetElement(int ElementID, EnumNodeType2 nType)
         {
            EA.Element ele = null;
            switch (nType)
            {
               case EnumNodeType2.ntRootNode:
               case EnumNodeType2.ntViewNode:
               case EnumNodeType2.ntPackageNode:
                  {
                     EA.Package pack = EARepository.GetPackageByID(ElementID);
                     if (pack != null)
                        ele = pack.Element;
                  }
                  break;
               case EnumNodeType2.ntDiagramNode:
               default:
                  ele = EARepository.GetElementByID(ElementID);
                  break;
            }
            return ele;
         }

         /// <summary>
         /// Returns an empty list, never null, for id 0 and for diagram, operation and attribute
         /// nodes, with no repository lookup. Other types, root and view included, are resolved
         /// through GetElement, and their TagName tagged values are collected.
         /// </summary>
         internal static List<EA.TaggedValue> Get(int ElementID, EnumNodeType2 nType)
         {
            List<EA.TaggedValue> listValues = new List<EA.TaggedValue>();
            if (ElementID == 0)
               return listValues;

            EA.Element pElement = null;

            switch (nType)
            {
               case EnumNodeType2.ntDiagramNode:
               case EnumNodeType2.ntOpNode:
               case EnumNodeType2.ntAtNode:
                  return listValues;
               case EnumNodeType2.ntPackageNode:
               case EnumNodeType2.ntClassNode:
               default:
                  pElement = GetElement(ElementID, nType);
                  if (pElement == null)
                     return listValues;
                  else
                  {
                     foreach (EA.TaggedValue pTag in pElement.TaggedValues)
                     {
                        if (StringComparer.OrdinalIgnoreCase.Compare(pTag.Name, TagName) == 0)
                        {
                           listValues.Add(pTag);
                        }
                     }
                  }
                  return listValues;
            }
         }

         /// <summary>
         /// Returns false for exactly the node types that Get answers with an empty list without
         /// any lookup.
         /// </summary>
         internal static bool CanHaveWorkItems(EnumNodeType2 nType)
         {
            switch (nType)
            {
               case EnumNodeType2.ntDiagramNode:
               case EnumNodeType2.ntOpNode:
               case EnumNodeType2.ntAtNode:
                  return false;
               case EnumNodeType2.ntPackageNode:
               case EnumNodeType2.ntClassNode:
               default:
                  return true;
            }
         }
      }
      #endregion
   }
}
