// The start: no host runs here, so this program does the two hosts' part and no more. Like Visual
// Studio it creates the EAWorkItemView pane, and like EA it hands the control its repository
// through IWorkItemControl, shows the model as a tree and calls the control as nodes are picked.
using System;
using System.Windows.Forms;
using Vsip.EclipseIntegrate;

namespace Host
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            EA.Repository repository = new EA.Repository();
            // OpenFile is tried only with exactly one argument; a wrong count, or a file that
            // fails to open, ends with exit code 1.
            if (args.Length != 1 || !repository.OpenFile(args[0]))
            {
                Console.Error.WriteLine("usage: Host.exe MODEL.xml (an EA stand-in model)");
                return 1;
            }
            EAWorkItemView pane = new EAWorkItemView();
            IWorkItemControl control = (IWorkItemControl)pane.Window;
            // Init runs before the form exists, so the control holds the repository before any
            // node pick or command reaches it.
            control.Init(repository);
            Application.Run(new HostForm(repository, pane, control));
            return 0;
        }
    }

    /// <summary>
    /// The model tree beside the pane, and a menu with EA's commands on the picked node.
    /// </summary>
    internal class HostForm : Form
    {
        /// <summary>
        /// These kind codes are kept as the second entry of every node's Tag, after the package or
        /// element ID, and are passed with that ID to the pane and the control.
        /// </summary>
        private const int PackageNode = 3;
        private const int ElementNode = 4;
        private EA.Repository m_Repository;
        private EAWorkItemView m_Pane;
        private IWorkItemControl m_Control;
        private TreeView m_Tree = new TreeView();

        public HostForm(EA.Repository repository, EAWorkItemView pane, IWorkItemControl control)
        {
            m_Repository = repository;
            m_Pane = pane;
            m_Control = control;
            Text = "EA Work Items";
            Size = new System.Drawing.Size(900, 600);
            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            m_Tree.Dock = DockStyle.Fill;
            m_Tree.HideSelection = false;
            // Cancelling here keeps the current node picked when PromptForSave returns false, so
            // the selection moves away only once the pane allows it.
            m_Tree.BeforeSelect += delegate(object sender, TreeViewCancelEventArgs e) { e.Cancel = !m_Pane.PromptForSave(); };
            m_Tree.AfterSelect += delegate { NodeSelected(); };
            split.Panel1.Controls.Add(m_Tree);
            Control paneWindow = (Control)pane.Window;
            paneWindow.Dock = DockStyle.Fill;
            split.Panel2.Controls.Add(paneWindow);
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem commands = new ToolStripMenuItem("Commands");
            commands.DropDownItems.Add("Import Requirements", null, delegate { Run(() => m_Control.ImportRequirements(PackageId())); });
            commands.DropDownItems.Add("Manage Linked Queries", null, delegate { Run(() => m_Control.ManageLinkedQueries(PackageId())); });
            commands.DropDownItems.Add("Synchronize Package", null, delegate { Run(() => m_Control.SynchronizePackageWI(PackageId())); });
            commands.DropDownItems.Add("Synchronize Element", null, delegate { Run(() => m_Control.SynchronizeElementWI(ElementId())); });
            commands.DropDownItems.Add("Map Work Item Fields", null, delegate { Run(() => m_Control.MapWorkItemsFields()); });
            menu.Items.Add(commands);
            // The menu is added after the split, so docking gives the menu the top edge first and
            // the Fill-docked split takes the rest.
            Controls.Add(split);
            Controls.Add(menu);
            split.SplitterDistance = 260;
            MainMenuStrip = menu;
            LoadTree();
        }

        private void LoadTree()
        {
            // The picked node's tag survives the rebuild, so the same package or element is picked
            // again, which raises the select events once more. If that node is gone, FindNode
            // gives null and nothing stays picked.
            int[] picked = m_Tree.SelectedNode == null ? null : (int[])m_Tree.SelectedNode.Tag;
            m_Tree.BeginUpdate();
            m_Tree.Nodes.Clear();
            foreach (EA.Package pkg in m_Repository.Models)
            {
                m_Tree.Nodes.Add(PackageTreeNode(pkg));
            }
            m_Tree.ExpandAll();
            m_Tree.EndUpdate();
            if (picked != null)
            {
                m_Tree.SelectedNode = FindNode(m_Tree.Nodes, picked);
            }
        }

        /// <summary>
        /// The subtree is built depth first: child packages come before the package's own elements,
        /// and each element shows as its name and type, for example "Login (Requirement)".
        /// </summary>
        private static TreeNode PackageTreeNode(EA.Package pkg)
        {
            TreeNode node = new TreeNode(pkg.Name);
            node.Tag = new int[] { pkg.PackageID, PackageNode };
            foreach (EA.Package child in pkg.Packages)
            {
                node.Nodes.Add(PackageTreeNode(child));
            }
            foreach (EA.Element ele in pkg.Elements)
            {
                TreeNode eleNode = node.Nodes.Add(ele.Name + " (" + ele.Type + ")");
                eleNode.Tag = new int[] { ele.ElementID, ElementNode };
            }
            return node;
        }

        /// <summary>
        /// A node matches on both ID and kind, since a package and an element can share a number:
        /// tag {7, 4} finds element 7, not package 7. The search goes depth first and returns the
        /// first match.
        /// </summary>
        private static TreeNode FindNode(TreeNodeCollection nodes, int[] tag)
        {
            foreach (TreeNode node in nodes)
            {
                int[] nodeTag = (int[])node.Tag;
                if (nodeTag[0] == tag[0] && nodeTag[1] == tag[1])
                {
                    return node;
                }
                TreeNode found = FindNode(node.Nodes, tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private void NodeSelected()
        {
            int[] tag = (int[])m_Tree.SelectedNode.Tag;
            m_Pane.SetId(tag[0], tag[1]);
            m_Control.ContrlDisplayWorkItems(tag[0], tag[1]);
        }

        /// <summary>
        /// With no node picked this gives 0; on an element node it gives the element's package, so
        /// element 12 in package 5 gives 5.
        /// </summary>
        private int PackageId()
        {
            int[] tag = m_Tree.SelectedNode == null ? new int[] { 0, PackageNode } : (int[])m_Tree.SelectedNode.Tag;
            return tag[1] == PackageNode ? tag[0] : m_Repository.GetElementByID(tag[0]).PackageID;
        }

        /// <summary>
        /// On a package node this gives the ID of the package's own element; with no node picked it
        /// gives 0.
        /// </summary>
        private int ElementId()
        {
            int[] tag = m_Tree.SelectedNode == null ? new int[] { 0, ElementNode } : (int[])m_Tree.SelectedNode.Tag;
            return tag[1] == ElementNode ? tag[0] : m_Repository.GetPackageByID(tag[0]).Element.ElementID;
        }

        /// <summary>
        /// The tree is rebuilt after each command so that what the command changed in the model
        /// shows, with the picked node kept.
        /// </summary>
        private void Run(Action command)
        {
            command();
            LoadTree();
        }
    }
}
