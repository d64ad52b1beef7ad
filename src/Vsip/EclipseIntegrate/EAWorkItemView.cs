/*
 * Hosts a tool window pane that wraps a WorkItemControl and forwards calls from the extensibility
 * class and from EA to it, checking first that the control was built. The constructor stores the
 * instance in a static field for GetView and hooks the app domain's AssemblyResolve event. When
 * the runtime cannot find one of four Team Foundation assemblies, the handler picks a Visual
 * Studio registry key. It bases that choice on the running DTE version, the requested major
 * version and which Team Explorer keys exist. It then reads InstallDir from that key and loads the
 * DLL from its PrivateAssemblies folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

using EA;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Vsip.EclipseIntegrate
{
    /// <summary>
    /// Imports the GUID
    /// </summary>
    [Guid("9B0EDC22-CAC5-46f4-9DE3-B133FBF0F149")]
    public class EAWorkItemView : ToolWindowPane
    {
        /// <summary>
        /// Control containing UI
        /// </summary>
        internal WorkItemControl m_Control;

		/// <summary>
		/// Object that represents this class.
		/// </summary>
		internal static EAWorkItemView m_thisObj;

        public EAWorkItemView()
			: base (null)
        {
            System.Diagnostics.Trace.WriteLine ("EAWorkItemView");
            AppDomain _domain = AppDomain.CurrentDomain;
            // The handler is registered before the control is built, so Team Foundation assemblies
            // the control depends on can be resolved when they are first needed.
            _domain.AssemblyResolve += new ResolveEventHandler(domain_AssemblyResolve);
            try
            {
                Caption = "EA Work Items";
                BitmapResourceID = 301;
                BitmapIndex = 5;

				// Set before the control is created, so GetView returns this pane even if
				// WorkItemControl construction throws and m_Control ends up null.
				m_thisObj = this;

                m_Control = new WorkItemControl();
				if (m_Control != null)
				{ 
				  m_Control.AssignInternal();
				}
			}
            catch (Exception e)
            {
				// A failed build leaves the pane without a control. The members below test
				// m_Control for null and return a default, and Window then returns null.
				m_Control = null;
				System.Diagnostics.Trace.WriteLine ("WIV_ex:" + e.Message);
			}
        }

        private static System.Reflection.Assembly domain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // A name may come without its version, e.g. a load by simple name.
            System.Reflection.AssemblyName name = new System.Reflection.AssemblyName(args.Name);
            string assemblyName = name.Name;
            Version assemblyVer = name.Version;
            System.Reflection.Assembly _rc = null;

            // Any other assembly name returns null, which lets the runtime carry on with its
            // normal failure for that load.
            switch (assemblyName)
            {
                case "Microsoft.VisualStudio.TeamFoundation":
                case "Microsoft.TeamFoundation.Client":
                case "Microsoft.TeamFoundation.WorkItemTracking.Client":
                case "Microsoft.TeamFoundation.WorkItemTracking.Controls":
                    _rc = LoadVSPrivateAssembly(assemblyName, assemblyVer);
                    break;
            }
            return _rc;
        }

        /// <summary>
        /// Loads assemblyName.dll from the PrivateAssemblies folder under the InstallDir of a
        /// chosen Visual Studio registry key. The key from GetDTEPath is used unless one of the 8.0
        /// or 9.0 redirects below applies. A missing key, a missing or non-string InstallDir, a
        /// load error or any other exception yields null.
        /// </summary>
        private static System.Reflection.Assembly LoadVSPrivateAssembly(string assemblyName, Version assemblyVer)
        {
            System.Reflection.Assembly _rc = null;
            System.Diagnostics.Trace.WriteLine("WIV - Trace");
            try
            {
                // Default key, kept whenever no version-specific redirect below applies.
                string VSRegistryBase = TeamLink.theTeamLink.GetDTEPath(); 
                bool _use2005 = false;
                bool _use2008 = false;
                // The 2005 (8.0) Team Explorer counts as present only if UseInterface exists and
                // is stored as an integer, as a DWORD is. A string value leaves the flag false.
                using (Microsoft.Win32.RegistryKey _regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Microsoft\\VisualStudio\\8.0\\InstalledProducts\\Team Explorer"))
                {
                    if (_regKey != null)
                    {
                        object _regValue = _regKey.GetValue("UseInterface");
                        if ((_regValue != null) && (_regValue is int))
                            _use2005 = true;
                    }
                }

                // The same test against the 9.0 key sets the 2008 flag.
                using (Microsoft.Win32.RegistryKey _regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Microsoft\\VisualStudio\\9.0\\InstalledProducts\\Team Explorer"))
                {
                    if (_regKey != null)
                    {
                        object _regValue = _regKey.GetValue("UseInterface");
                        if ((_regValue != null) && (_regValue is int))
                            _use2008 = true;
                    }
                }
                System.Diagnostics.Trace.WriteLine("2005=" + _use2005.ToString() + ";2008=" + _use2008.ToString());
                // GetGlobalService can return null. The else branch handles that case by choosing
                // a key from the Team Explorer flags alone.
                DTE2 _dte2 = (DTE2)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE));
                if (_dte2 != null)
                {
                    System.Diagnostics.Trace.WriteLine(_dte2.Version + "-" + assemblyVer.Major);
                    // Redirects only when the requested major version differs from the running
                    // IDE. For example, with DTE version "9.0", a request for 8.x with the 2005
                    // flag set switches to the 8.0 key. A request for 9.x in that IDE keeps the
                    // GetDTEPath key, and a mismatch with no matching flag also keeps the default.
                    if (assemblyVer.Major != Convert.ToSingle (_dte2.Version))
                    {
                        if ((assemblyVer.Major == 8) && (_use2005 == true))
                        {
                            System.Diagnostics.Trace.WriteLine("Use version 8 Assemblies");
                            VSRegistryBase = @"Software\Microsoft\VisualStudio\8.0";
                        }
                        else if (assemblyVer.Major == 9)
                        {
                            if (_use2008)
                            {
                                System.Diagnostics.Trace.WriteLine("Use version 9 Assemblies");
                                VSRegistryBase = @"Software\Microsoft\VisualStudio\9.0";
                            }
                        }
                    }
                }
                else
                {
                    // Without a DTE there is no running version to compare with, so the requested
                    // version is ignored. If both flags are set, the 8.0 key is used.
                    if (_use2005)
                    {
                        System.Diagnostics.Trace.WriteLine("Use version 8 Assemblies");
                        VSRegistryBase = @"Software\Microsoft\VisualStudio\8.0";
                    }
                    else if (_use2008)
                    {
                        System.Diagnostics.Trace.WriteLine("Use version 9 Assemblies");
                        VSRegistryBase = @"Software\Microsoft\VisualStudio\9.0";
                    }
                }
                // LocalMachine.OpenSubKey returns null for a path that does not exist, which is
                // reported below and leaves the result null.
                using (Microsoft.Win32.RegistryKey _hKey1 =
                   Microsoft.Win32.Registry.LocalMachine.OpenSubKey(VSRegistryBase))
                {
                    if (_hKey1 != null)
                    {
                        object _regValue = _hKey1.GetValue("InstallDir");
                        string _vsInstallDir;
                        if ((_regValue != null) && (_regValue is string))
                        {
                            _vsInstallDir = _regValue as string;
                            // For example, an InstallDir of C:\VS\Common7\IDE\ and the name
                            // Microsoft.TeamFoundation.Client give
                            // C:\VS\Common7\IDE\PrivateAssemblies\Microsoft.TeamFoundation.Client.dll.
                            string _vsPrivateAssemblyPath = System.IO.Path.Combine(_vsInstallDir, "PrivateAssemblies");
                            string _assemblyPath = System.IO.Path.Combine(_vsPrivateAssemblyPath, assemblyName + ".dll");

                            try
                            {
                                // LoadFile loads from this exact path without probing. The
                                // assembly is handed back through the resolve handler as the
                                // answer to the failed load.
                                _rc = System.Reflection.Assembly.LoadFile(_assemblyPath);
                                System.Diagnostics.Trace.WriteLine("Loaded Assesmbly:" + _assemblyPath);
                            }
                            catch (Exception )
                            {
                                // A load failure returns null at once. The outer catch treats
                                // registry and DTE failures the same way.
                                return null;
                            }
                        }
                        else
                        {
                            System.Diagnostics.Trace.WriteLine("VS InstallDir value is missing or invalid");
                        }
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine("Could not open VS registry key");
                    }
                }
            }
            catch
            {
                _rc = null;
            }
            return _rc;
        }

		/// <summary>
		/// Returns the most recently constructed pane, or null if none has been constructed yet.
		/// </summary>
		public static EAWorkItemView GetView()
		{
			return m_thisObj;
		}


        #region Standard IVsWindowPane Functions
        /// <summary>
        /// Return reference to the window
        /// </summary>
        public override IWin32Window Window
        {
            get
            {
                // Hands the control to the pane base as its window.
                return m_Control;
            }
		}

        /// <summary>
        /// Set/Get edit mode
        /// </summary>
        public bool IsEditMode
        {
            get
            {
				if (m_Control == null)
					return false;
				return m_Control.EditMode;
			}
            set
            {
				if (m_Control != null)
					m_Control.EditMode = value;
			}
        }

        /// <summary>
		/// Alerts the WorkItem Control if it has been modified
        /// </summary>
        public bool IsDirty()
        {
            // Reports not dirty when there is no control, so nothing is offered for saving.
            return m_Control != null && m_Control.IsDirty();
        }

        /// <summary>
		/// Forces WorkItem Control to perform a save of its WorkItem
        /// </summary>
        public bool SaveWorkItems()
        {
            // Returns true when there is no control, treating nothing to save as a successful
            // save.
            return m_Control == null || m_Control.SaveWorkItems();
        }

        /// <summary>
        /// Clean up
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only when disposing managed state, closes the hosting frame with
                // FRAMECLOSE_NoSave, so no save prompt appears, before the base class disposes the
                // pane.
                IVsWindowFrame wf = (IVsWindowFrame)base.Frame;
                if (wf != null) 
                    wf.CloseFrame((uint)__FRAMECLOSE.FRAMECLOSE_NoSave);
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Methods called from Extensibility Class


        /// <summary>
        /// Displays a list of WorkItems
        /// </summary>
        /// <param name="listItems">List of TaggedValues which contain the WorkItems</param>
        public void DisplayItems(List<TaggedValue> listItems)
        {
            if (m_Control != null)
                m_Control.SetItem(listItems);
        }

        /// <summary>
        /// Creates a new workitem
        /// </summary>
        /// <param name="strType">Type of WorkItem to create</param>
        public void CreateNewItem(string strType)
        {
            if (m_Control != null)
                m_Control.CreateNewItem(strType);
        }

        /// <summary>
        /// Alerts WorkItem user to save changes
        /// </summary>
        public bool PromptForSave()
        {
            // True when there is no control, so a caller that continues on true is not held up.
            return m_Control == null || m_Control.PromptForSave();
        }
        #endregion

        #region Methods called by EA

        /// <summary>
        /// Called by EA to notify the WorkItemView which element has been selected
        /// </summary>
        /// <param name="ElementID">ID of selected element or package</param>
        /// <param name="nEleType">Type of node selected</param>
        public void SetId(int ElementID, int nEleType)
        {
            // The integer is cast without a range check. Values outside the enum fall to the
            // default branch and are treated as element ids.
            EnumNodeType eleType = (EnumNodeType)nEleType;
            if (m_Control != null)
            {
                switch (eleType)
                {
                    // Root, view and package nodes are all passed to SetPackageId. ntDiagramNode,
                    // ntClassNode, ntOpNode, ntAtNode and any unknown value go to SetElementId.
                    case EnumNodeType.ntRootNode: //fall through
                    case EnumNodeType.ntViewNode: //fall through
                    case EnumNodeType.ntPackageNode:
                        m_Control.SetPackageId(ElementID);
                        break;

                    default:
                        // Also reached for values the enum does not define.
                        m_Control.SetElementId(ElementID);
                        break;
                }
            }
        }

        /// <summary>
        /// Called by EA to enable or disable the toolbar buttons
        /// </summary>
        /// <param name="bEnableCreate">Whether creating work items is allowed</param>
        public void EnableDisableToolbarBtns(bool bEnableCreate)
        {            
            // Ignored when the control failed to build.
            if (m_Control != null)
            {
                m_Control.EnableDisableToolbarBtns(bEnableCreate);
            }
        }
        #endregion

        /// <summary>
        /// Types of node in the model tree
        /// </summary>
        internal enum EnumNodeType
        {
            /// <summary>
            /// Numbering starts at 0 and follows declaration order, so the integer given to SetId
            /// must match it: 0 root, 1 view, 2 diagram, 3 package, and so on up to 6.
            /// </summary>
            ntRootNode = 0,
            ntViewNode,
            ntDiagramNode,
            ntPackageNode,
            ntClassNode,
            ntOpNode,
            ntAtNode
        };
    }
}
