using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using EclipseTS;
using EclipseTS.Properties;

namespace Vsip.EclipseIntegrate
{
    /// <summary>
    /// The add-in's one link to the team server: the repository EA handed in, the open server,
    /// its work item store and project, and the commands EA's menus call. The server address and
    /// the default project are kept for the next run under the current user's registry key.
    /// </summary>
    internal class TeamLink
    {
        internal static TeamLink theTeamLink = new TeamLink();

        private const string SettingsKey = @"Software\Soltavex Systems\EclipseIntegrate";
        private const string ServerValue = "TeamServer";
        private const string ProjectValue = "DefaultProject";

        internal EA.Repository m_Repository;
        internal TeamFoundationServer m_Server;
        internal WorkItemStore m_WorkItemStore;
        internal Project m_Project;
        internal string m_ProjectName;
        /// <summary>
        /// The element properties a work item field can be mapped to; QueryImportProgress sets each
        /// of them by this name.
        /// </summary>
        internal string[] m_aryElementFields = { "Name", "Alias", "Status", "Difficulty", "Priority",
            "Author", "KeyWords", "Phase", "Version", "Notes", "Stereotype" };

        /// <summary>
        /// Keeps the repository; the empty text tells EA that the add-in is ready.
        /// </summary>
        internal string Init(EA.Repository Repository)
        {
            m_Repository = Repository;
            return string.Empty;
        }

        internal string ProjectName
        {
            get { return m_ProjectName; }
        }

        /// <summary>
        /// The address of the open server, or null when none is open.
        /// </summary>
        internal string TeamServerName
        {
            get { return m_Server == null ? null : m_Server.Name; }
        }

        internal bool IsServerConnected()
        {
            return m_WorkItemStore != null;
        }

        internal bool IsProjectConnected()
        {
            return m_Project != null;
        }

        internal WorkItemStore GetStore()
        {
            return m_WorkItemStore;
        }

        /// <summary>
        /// The names of the open project's work item types; empty without a project.
        /// </summary>
        internal string[] WorkItemTypes()
        {
            List<string> listTypes = new List<string>();
            if (m_Project != null)
            {
                foreach (WorkItemType wit in m_Project.WorkItemTypes)
                {
                    listTypes.Add(wit.Name);
                }
            }
            return listTypes.ToArray();
        }

        internal WorkItemType GetWorkItemTypeFromName(string strName)
        {
            return m_Project == null ? null : m_Project.WorkItemTypes[strName];
        }

        internal WorkItem GetWorkItem(int nId)
        {
            return m_WorkItemStore == null ? null : m_WorkItemStore.GetWorkItem(nId);
        }

        internal bool IsValidWorkItem(int nId)
        {
            return GetWorkItem(nId) != null;
        }

        /// <summary>
        /// The registry root of the running Visual Studio, where the assembly resolvers look first.
        /// </summary>
        internal string GetDTEPath()
        {
            EnvDTE80.DTE2 dte = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE80.DTE2;
            return dte != null ? dte.RegistryRoot : @"Software\Microsoft\VisualStudio\9.0";
        }

        #region Connection

        /// <summary>
        /// Opens the kept server, asking for its address first when told to or when none is kept,
        /// and then the kept default project. The server's name and URI come back only when it
        /// opened.
        /// </summary>
        internal void AttemptToConnect(out String strServerName, out String strServerUri, bool bConnectDialog)
        {
            strServerName = string.Empty;
            strServerUri = string.Empty;
            string strUrl = ReadSetting(ServerValue);
            if (bConnectDialog || String.IsNullOrEmpty(strUrl))
            {
                frmLinkProperties frmLink = new frmLinkProperties();
                frmLink.SetServerProjectName(strUrl, ReadSetting(ProjectValue));
                if (frmLink.Prompt(Resources.ENTER_TEAM_NAME, false) != DialogResult.OK)
                {
                    return;
                }
                strUrl = frmLink.GetTFSServerURL();
            }
            if (OpenServer(strUrl, ReadSetting(ProjectValue)))
            {
                strServerName = m_Server.Name;
                strServerUri = m_Server.Uri.ToString();
            }
        }

        /// <summary>
        /// Connects with the kept settings.
        /// </summary>
        internal void Connect()
        {
            String strServerName;
            String strServerUri;
            AttemptToConnect(out strServerName, out strServerUri, false);
        }

        internal void Disconnect()
        {
            m_Server = null;
            m_WorkItemStore = null;
            m_Project = null;
            m_ProjectName = null;
        }

        /// <summary>
        /// Takes the address and project chosen in the Properties dialog, and opens them when
        /// bConnect is set.
        /// </summary>
        internal void SetServerProjectName(string strUrl, string strProject, bool bConnect)
        {
            if (bConnect)
            {
                OpenServer(strUrl, strProject);
            }
            else
            {
                WriteSetting(ServerValue, strUrl);
            }
        }

        internal void SetDefaultProject(string strProject)
        {
            WriteSetting(ProjectValue, strProject);
        }

        /// <summary>
        /// A server that can't be reached is reported, its address is no longer kept (so that the
        /// next Connect asks again), and the link stays disconnected.
        /// </summary>
        private bool OpenServer(string strUrl, string strProject)
        {
            Disconnect();
            try
            {
                TeamFoundationServer server = new TeamFoundationServer(strUrl);
                m_WorkItemStore = new WorkItemStore(server);
                m_Server = server;
            }
            catch (Exception e)
            {
                Exceptions.Warning(e);
                WriteSetting(ServerValue, string.Empty);
                MessageBox.Show(Resources.TFS_CONNECTION_NOT_AVAILABLE + Environment.NewLine + Resources.TFS_CONNECTION_CLEAR_CONFIG,
                    Resources.TFS_CONNECTION_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            WriteSetting(ServerValue, strUrl);
            if (!String.IsNullOrEmpty(strProject))
            {
                m_Project = m_WorkItemStore.Projects[strProject];
                m_ProjectName = m_Project == null ? null : m_Project.Name;
            }
            return true;
        }

        private static string ReadSetting(string strName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
            {
                return key == null ? null : key.GetValue(strName) as string;
            }
        }

        private static void WriteSetting(string strName, string strValue)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                key.SetValue(strName, strValue ?? string.Empty);
            }
        }

        #endregion

        #region Commands from EA's menus

        /// <summary>
        /// Imports the items of the stored queries picked in TFSQuerySelect into the package, and
        /// links those queries to it when asked.
        /// </summary>
        internal void ImportRequirements(int nPackageId)
        {
            EA.Package pkg = GetProjectPackage(nPackageId);
            if (pkg == null)
            {
                return;
            }
            TFSQuerySelect dlg = new TFSQuerySelect();
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            if (dlg.chkLinkToPackage.Checked)
            {
                ArrayList aryLinked = GetLinkedQueries(pkg);
                foreach (string strGuid in dlg.m_arySelQueries)
                {
                    if (!aryLinked.Contains(strGuid))
                    {
                        AddLinkedQuery(pkg, strGuid);
                    }
                }
                pkg.Element.Update();
            }
            ImportQueries(pkg, dlg.m_arySelQueries);
        }

        /// <summary>
        /// Lets the user tick the queries linked to the package; on OK the package's links are
        /// exactly the ticked queries.
        /// </summary>
        internal void ManageLinkedQueries(int nPackageId)
        {
            EA.Package pkg = GetProjectPackage(nPackageId);
            if (pkg == null)
            {
                return;
            }
            TFSQuerySelect dlg = new TFSQuerySelect();
            dlg.m_arySelQueries = GetLinkedQueries(pkg);
            dlg.m_bNoValidation = true;
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // Delete takes an index into the whole collection, so the links are removed from the
            // highest index down.
            List<short> listIndex = new List<short>();
            short nKey = 0;
            foreach (EA.TaggedValue tv in pkg.Element.TaggedValues)
            {
                if (StringComparer.OrdinalIgnoreCase.Compare(tv.Name, WorkItemControl.TagQuery) == 0)
                {
                    listIndex.Insert(0, nKey);
                }
                nKey++;
            }
            foreach (short nIndex in listIndex)
            {
                pkg.Element.TaggedValues.Delete(nIndex);
            }
            foreach (string strGuid in dlg.m_arySelQueries)
            {
                AddLinkedQuery(pkg, strGuid);
            }
            pkg.Element.Update();
        }

        /// <summary>
        /// Imports again the items of the queries linked to the package.
        /// </summary>
        internal void PackageSynchronizeWI(int nPackageId)
        {
            EA.Package pkg = GetProjectPackage(nPackageId);
            if (pkg == null)
            {
                return;
            }
            ArrayList aryQueries = GetLinkedQueries(pkg);
            if (aryQueries.Count == 0)
            {
                MessageBox.Show(Resources.TFS_REQUIRE_LINKED_QUERY, Resources.TFS_NO_QUERY_TITLE,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            ImportQueries(pkg, aryQueries);
        }

        /// <summary>
        /// Updates one element from the work item it is linked to.
        /// </summary>
        internal void ElementSynchronizeWI(int nElementId)
        {
            if (!CheckProjectConnected())
            {
                return;
            }
            EA.Element ele = m_Repository.GetElementByID(nElementId);
            if (ele != null)
            {
                using (QueryImportProgress dlg = new QueryImportProgress())
                {
                    dlg.UpdateSingleElement(ele);
                }
            }
        }

        internal void MapWorkItemsFields()
        {
            if (CheckProjectConnected())
            {
                using (EclipseTS.MapWorkItemsFields dlg = new EclipseTS.MapWorkItemsFields())
                {
                    dlg.ShowDialog();
                }
            }
        }

        private bool CheckProjectConnected()
        {
            if (IsProjectConnected())
            {
                return true;
            }
            MessageBox.Show(Resources.TFS_MUST_BE_CONNECTED, Resources.TFS_NOT_CONNECTED,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private EA.Package GetProjectPackage(int nPackageId)
        {
            return CheckProjectConnected() ? m_Repository.GetPackageByID(nPackageId) : null;
        }

        /// <summary>
        /// The GUIDs of the stored queries linked to the package, each once.
        /// </summary>
        private static ArrayList GetLinkedQueries(EA.Package pkg)
        {
            ArrayList aryQueries = new ArrayList();
            foreach (EA.TaggedValue tv in pkg.Element.TaggedValues)
            {
                if (StringComparer.OrdinalIgnoreCase.Compare(tv.Name, WorkItemControl.TagQuery) == 0
                    && !aryQueries.Contains(tv.Value))
                {
                    aryQueries.Add(tv.Value);
                }
            }
            return aryQueries;
        }

        private static void AddLinkedQuery(EA.Package pkg, string strGuid)
        {
            EA.TaggedValue tv = (EA.TaggedValue)pkg.Element.TaggedValues.AddNew(WorkItemControl.TagQuery, "");
            tv.Value = strGuid;
            tv.Update();
        }

        private static void ImportQueries(EA.Package pkg, ArrayList aryQueries)
        {
            using (QueryImportProgress dlg = new QueryImportProgress())
            {
                dlg.m_pkgSelected = pkg;
                dlg.m_arySelQueries = aryQueries;
                dlg.ShowDialog();
            }
        }

        #endregion
    }
}
