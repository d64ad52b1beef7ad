using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.TeamFoundation.WorkItemTracking.Controls;
using Vsip.EclipseIntegrate;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Joins the add-in as its hosts do: the pane is created as Visual Studio creates it, and the
    /// sample model is handed to its control through IWorkItemControl.Init. Each test gets a fresh
    /// copy of the sample server, and no kept settings.
    /// </summary>
    public abstract class AddInTest : IDisposable
    {
        protected const int PackageNode = 3;
        protected const int ElementNode = 4;
        protected const string AllRequirements = "6f1c2a8e-3b7d-4e59-9a21-0c4d5e6f7a01";
        protected const string ActiveBugs = "6f1c2a8e-3b7d-4e59-9a21-0c4d5e6f7a02";
        protected readonly EA.Repository Model = new EA.Repository();
        protected readonly EAWorkItemView Pane;
        protected readonly WorkItemControl Window;
        protected readonly IWorkItemControl Control;
        protected readonly string ServerPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        protected readonly DialogScript Dialogs = new DialogScript();
        private readonly Form m_Host = new Form();

        protected AddInTest()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            ForgetSettings();
            File.Copy(Path.Combine(dir, "SampleServer.xml"), ServerPath);
            Assert.True(Model.OpenFile(Path.Combine(dir, "SampleModel.xml")));
            Pane = new EAWorkItemView();
            Window = (WorkItemControl)Pane.Window;
            Control = Window;
            Assert.Equal("", Control.Init(Model));
            Window.Dock = DockStyle.Fill;
            m_Host.Size = new System.Drawing.Size(600, 500);
            m_Host.Controls.Add(Window);
            m_Host.Show();
        }

        public void Dispose()
        {
            Dialogs.Dispose();
            m_Host.Dispose();
            File.Delete(ServerPath);
            ForgetSettings();
        }

        /// <summary>
        /// Disconnects, and leaves no server address or default project kept for the next run.
        /// </summary>
        private static void ForgetSettings()
        {
            TeamLink.theTeamLink.Disconnect();
            TeamLink.theTeamLink.SetServerProjectName("", null, false);
            TeamLink.theTeamLink.SetDefaultProject("");
        }

        /// <summary>
        /// Opens the sample server and its project as the Properties dialog's OK does.
        /// </summary>
        protected void Connect(string strProject = "Sample Project")
        {
            TeamLink.theTeamLink.SetServerProjectName(ServerPath, strProject, true);
            Window.EnableDisableToolbarBtns(true);
        }

        protected ToolStripItem Tool(string name)
        {
            return Window.Controls.OfType<ToolStrip>().Single().Items[name];
        }

        internal EAWorkItemGrid Grid
        {
            get { return Get<EAWorkItemGrid>(Window, "eaWorkItemGrid1"); }
        }

        protected WorkItemFormControl ItemForm
        {
            get { return Get<WorkItemFormControl>(Window, "workItemFormControl1"); }
        }

        protected static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        protected List<string> Tags(EA.Element ele, string name)
        {
            return ele.TaggedValues.Cast<EA.TaggedValue>().Where(t => t.Name == name).Select(t => t.Value).ToList();
        }

        protected List<string> Tags(int nElementId, string name = WorkItemControl.TagName)
        {
            return Tags(Model.GetElementByID(nElementId), name);
        }

        protected static void AddTag(EA.Element ele, string name, string value)
        {
            ((EA.TaggedValue)ele.TaggedValues.AddNew(name, "")).Value = value;
        }
    }

    /// <summary>
    /// Answers the dialogs a command opens: each step runs, in order, on the next modal dialog that
    /// shows (message boxes included). Steps are posted to the dialog's message loop, so a step may
    /// open a further dialog that a later step answers. Dialogs no step is left for are left to
    /// close by themselves, or closed after a while and reported.
    /// </summary>
    public sealed class DialogScript : IDisposable
    {
        private readonly Queue<Action<Form>> m_Steps = new Queue<Action<Form>>();
        private readonly Dictionary<Form, DateTime> m_Seen = new Dictionary<Form, DateTime>();
        private readonly Timer m_Timer = new Timer();
        private readonly List<Exception> m_Errors = new List<Exception>();
        public readonly List<string> Captions = new List<string>();

        public DialogScript()
        {
            m_Timer.Interval = 50;
            m_Timer.Tick += Tick;
            m_Timer.Start();
        }

        public DialogScript Then<T>(Action<T> step) where T : Form
        {
            m_Steps.Enqueue(f => step(Assert.IsAssignableFrom<T>(f)));
            return this;
        }

        /// <summary>
        /// Answers a message box with the given button.
        /// </summary>
        public DialogScript Press(DialogResult result)
        {
            m_Steps.Enqueue(f => f.DialogResult = result);
            return this;
        }

        private void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || !form.Modal)
                {
                    continue;
                }
                if (!m_Seen.ContainsKey(form))
                {
                    m_Seen[form] = DateTime.Now;
                    Captions.Add(form.Text);
                    if (m_Steps.Count > 0)
                    {
                        Action<Form> step = m_Steps.Dequeue();
                        form.BeginInvoke((Action)(() => Run(step, form)));
                    }
                }
                else if (DateTime.Now - m_Seen[form] > TimeSpan.FromSeconds(5))
                {
                    m_Errors.Add(new Exception("dialog left open: " + form.Text));
                    form.DialogResult = DialogResult.Cancel;
                }
            }
        }

        private void Run(Action<Form> step, Form form)
        {
            try
            {
                step(form);
            }
            catch (Exception e)
            {
                m_Errors.Add(e);
                form.DialogResult = DialogResult.Cancel;
            }
        }

        public void Dispose()
        {
            m_Timer.Dispose();
            Assert.Empty(m_Errors);
            Assert.Empty(m_Steps);
        }
    }
}
