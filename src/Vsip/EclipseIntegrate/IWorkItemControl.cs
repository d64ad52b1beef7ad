/*
 * Declares the dispatch-only COM contract through which an outside host drives a work item
 * control: starting it with a repository, pointing it at packages or elements, syncing, importing,
 * displaying, saving work items and checking the server connection.
 */
using System;
using System.Runtime.InteropServices;

namespace Vsip.EclipseIntegrate
{
    /// <summary>
    /// Late-bound callers reach each member through IDispatch by its DispId, so the Guid and the
    /// DispId numbers must stay fixed for callers that already bind to them.
    /// </summary>
    [ComVisible(true), Guid("81C2F535-20A8-4adb-B8C5-8E0F8F765476"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWorkItemControl
    {
        /// <summary>
        /// Takes the repository object and returns a string result.
        /// </summary>
        [DispId(1)]
        string Init(EA.Repository Repository);
        [DispId(2)]
        void EnableDisableToolbarBtns(bool bEnableCreate);
        [DispId(3)]
        void ImportRequirements(int nPackageId);
        [DispId(4)]
        bool IsDirty();
        [DispId(5)]
        void ManageLinkedQueries(int nPackageId);
        [DispId(6)]
        void MapWorkItemsFields();
        [DispId(7)]
        void Open(Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItem item);
        [DispId(8)]
        bool PromptForSave();
        [DispId(9)]
        bool SaveWorkItems();
        [DispId(10)]
        void SetElementId(int nId);
        [DispId(11)]
        void SetPackageId(int nId);
        [DispId(12)]
        void ShowElementTasks(int ElementID);
        [DispId(13)]
        void ShowPackageTasks(int PackageID);
        [DispId(14)]
        void SynchronizeElementWI(int nElementId);
        [DispId(15)]
        void SynchronizePackageWI(int nPackageId);
        [DispId(16)]
        bool TLIsIsServerConnected();
        [DispId(17)]
        void WVSetId(int ElementID, int nEleType);
        [DispId(18)]
        void ContrlDisplayWorkItems(int EANodeID, int EANodeType);
        [DispId(19)]
        void WVDisplayDefaultWorkItems();
    };
}
