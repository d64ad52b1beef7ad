// Stand-in for the team server's client library, written for this project (not the vendor's code).
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.WorkItemTracking.Controls
{
    public class WorkItemInformationBar : InformationBar { }

    // One column per field of the query's SELECT list, one row per work item in result order.
    public class WorkItemResultGrid : DataGridView
    {
        public WorkItemResultGrid() { VirtualMode = true; }

        public WorkItemCollection WorkItemCollection { get; set; }
        public bool DisplayIsDirtyColumn { get; set; }
        public int PauseBeforeFill { get; set; }
        public object ResultOptions { get; set; }
        public Color SortBackcolor { get; set; }
        public Color SortForecolor { get; set; }
        public bool StretchLastColumn { get; set; }
        public object ValueProvider { get; set; }
        public bool VirtualThumbTracking { get; set; }

        public void LoadFromWiql(WorkItemStore store, string wiql)
        {
            WorkItemCollection result = store.Query(wiql);
            Columns.Clear();   // drops the old rows while the old collection still matches them
            WorkItemCollection = result;
            foreach (FieldDefinition field in result.DisplayFields) Columns.Add(field.ReferenceName, field.Name);
            if (StretchLastColumn && ColumnCount > 0) Columns[ColumnCount - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            if (result.Count > 0) Rows.Add(result.Count);
        }

        public void RefreshGrid(bool a, bool b, bool c) { Invalidate(); }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            WorkItemCollection items = WorkItemCollection;
            if (items != null && e.RowIndex < items.Count)
            {
                FieldCollection fields = items[e.RowIndex].Fields;
                string name = Columns[e.ColumnIndex].Name;
                e.Value = fields.Contains(name) ? fields[name].Value : null;
            }
            base.OnCellValueNeeded(e);
        }
    }

    // Shows the item's fields as label + text box rows; typing writes the text into the field, and a
    // value that changes on the item (the id given on save too) is shown in its box.
    public class WorkItemFormControl : UserControl
    {
        static readonly string[] FixedFields = { "System.Id", "System.WorkItemType", "System.TeamProject" };
        WorkItem item;

        public WorkItemFormControl() { AutoScroll = true; }

        public object FormDefinition { get; set; }
        public string LayoutTargetName { get; set; }
        public bool ReadOnly { get; set; }
        public IServiceProvider ServiceProvider { get; set; }
        public Color UserActionRequiredBackColor { get; set; } = SystemColors.Info;
        public Color UserActionRequiredForeColor { get; set; } = SystemColors.InfoText;

        public WorkItem Item
        {
            get { return item; }
            set
            {
                if (item != null) item.FieldChanged -= OnFieldChanged;
                item = value;
                if (item != null) item.FieldChanged += OnFieldChanged;
                SuspendLayout();
                while (Controls.Count > 0) Controls[0].Dispose();
                AutoScrollPosition = Point.Empty;
                int y = 4;
                if (item != null)
                    foreach (Field field in item.Fields)
                    {
                        Field f = field;
                        Controls.Add(new Label { Text = f.Name + ":", Location = new Point(4, y + 3), Width = 120, AutoEllipsis = true });
                        var box = new TextBox
                        {
                            Text = Convert.ToString(f.Value),
                            Location = new Point(128, y),
                            Width = Math.Max(100, ClientSize.Width - 136),
                            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                            ReadOnly = ReadOnly || Array.IndexOf(FixedFields, f.ReferenceName) >= 0,
                            Tag = f,
                        };
                        Mark(box, f);
                        box.TextChanged += (s, e) =>
                        {
                            if (box.Text != Convert.ToString(f.Value)) f.Value = box.Text;
                            Mark(box, f);
                        };
                        Controls.Add(box);
                        y += 26;
                    }
                ResumeLayout();
            }
        }

        void OnFieldChanged(object sender, WorkItemEventArgs e)
        {
            foreach (Control box in Controls)
                if (box.Tag == e.Field && box.Text != Convert.ToString(e.Field.Value)) box.Text = Convert.ToString(e.Field.Value);
        }

        void Mark(TextBox box, Field f)
        {
            box.BackColor = f.IsValid ? (box.ReadOnly ? SystemColors.Control : SystemColors.Window) : UserActionRequiredBackColor;
            box.ForeColor = f.IsValid ? SystemColors.WindowText : UserActionRequiredForeColor;
        }
    }
}
