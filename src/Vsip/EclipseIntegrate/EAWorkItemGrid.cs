/*
 * Extends the work item result grid so that each selection change hands the work item behind the
 * first selected row to an optional opener. Exceptions raised while opening are caught and passed
 * to Exceptions.Error, so they do not escape the selection event.
 */
using System;
using System.ComponentModel;
using EA;
using Microsoft.TeamFoundation.WorkItemTracking.Controls;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Vsip.EclipseIntegrate{
    internal class EAWorkItemGrid : WorkItemResultGrid{
        #region Interfaces

        internal interface IResultOpener{
            void Open(WorkItem item);
        }
        #endregion

        private IContainer components = null;
        /// <summary>
        /// When this is null, selection changes open nothing, because OpenItem checks it first.
        /// </summary>
        public EAWorkItemGrid.IResultOpener ResultOpener;

        #region INITIALIZE
        public EAWorkItemGrid(): base(){
            this.InitializeComponent();
        }
        #endregion

        void OpenItem(WorkItem item) {
            if (this.ResultOpener != null) {
                this.ResultOpener.Open(item);
            }
        }

        protected override void OnSelectionChanged(EventArgs e) {
            try {
                if (base.SelectedRows.Count > 0) {
                    if (base.WorkItemCollection.Count > 0) {
                        // The row index is used directly as a position in WorkItemCollection, so
                        // rows must keep the collection's order.
                        this.OpenItem(base.WorkItemCollection[base.SelectedRows[0].Index]);
                    }
                }
            }
            catch (Exception ex) {
                Exceptions.Error(ex);
            }
        }

        protected override void Dispose(bool disposing){
            // The container comes from InitializeComponent and is only released on an explicit
            // dispose.
            if (disposing && (this.components != null)){
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
