using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WELVATOR;
using WELVATOR.UGControls;
using Xunit;

namespace orui_classic.Tests
{
    public class BrowseTests
    {
        public const string Mailbox =
            "From a@x Mon Jan 15 09:30:00 2024\nFrom: Alice <alice@x.org>\nTo: Bob <bob@x.org>\nSubject: Kickoff budget\nDate: Mon, 15 Jan 2024 09:30:00 +0100\nX-Folder: Work/Projects\n\nThe kickoff is on Friday.\nBring the budget, the budget.\n\n" +
            "From c@x Tue Feb 20 14:05:00 2024\nFrom: Carol <carol@x.org>\nTo: Bob <bob@x.org>\nSubject: Figures\nDate: Tue, 20 Feb 2024 14:05:00 +0100\nX-Folder: Work/Projects\n\nThe budget figures.\n--b1\nContent-Disposition: attachment; filename=\"a.csv\"\n\n1,2\n\n" +
            "From d@x Wed Mar 6 18:00:00 2024\nFrom: Dave <dave@y.org>\nTo: Ann <ann@x.org>\nSubject: Dinner\nDate: Wed, 6 Mar 2024 18:00:00 +0000\nX-Folder: Personal\n\nDinner on Saturday?\n>From the new place.\n\n" +
            "From e@x Thu Apr 11 08:15:00 2024\nFrom: Erin <erin@x.org>\nTo: Bob <bob@x.org>\nSubject: Photos\nDate: Thu, 11 Apr 2024 08:15:00 +0200\nX-Folder: Personal\n\nPhotos of the trip, long text here.\n\n";

        public static MainFrame OpenMailbox(string text)
        {
            MainFrame frame = UGTestHelper.StartFrame();
            frame.GetTreeView().GetPublisher().OpenFile(UGTestHelper.WriteFile(text));
            UGTree tree = frame.GetTreeView().GetTree();
            UGTestHelper.WaitFor(() => tree.EnableCheckBoxes && tree.SelectedNode != null);
            UGTestHelper.WaitFor(() => tree.GetRootNode().Nodes.Cast<UGTreeNode>().All(n => n.IsFake || n.ItemsCountGot && n.SubnodesCountGot));
            UGTestHelper.Pump(150);
            return frame;
        }

        public static UGTreeNode Node(MainFrame frame, string fullPath)
        {
            UGTree tree = frame.GetTreeView().GetTree();
            tree.PathSeparator = "/";
            return Find(tree.Nodes, fullPath);
        }

        private static UGTreeNode Find(TreeNodeCollection nodes, string fullPath)
        {
            foreach (UGTreeNode node in nodes)
            {
                if (node.FullPath == fullPath)
                    return node;
                UGTreeNode found = Find(node.Nodes, fullPath);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal static void SelectFolder(MainFrame frame, UGTreeNode node)
        {
            frame.GetTreeView().GetTree().SelectedNode = node;
            UGTestHelper.WaitFor(() => frame.GetList().ListItems.Count == (int)node.TotalItemsCount);
            UGTestHelper.Pump();
        }

        internal static void Raise(Control control, string method, object args)
        {
            MethodInfo m = control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null);
            m.Invoke(control, new[] { args });
        }

        [Fact]
        public void OpenShowsRootTopFoldersWithCountsAndChecks()
        {
            using (MainFrame frame = OpenMailbox(Mailbox))
            {
                UGTree tree = frame.GetTreeView().GetTree();
                UGTreeNode root = tree.GetRootNode();
                Assert.EndsWith(".mbox", root.Text);
                Assert.Same(root, tree.SelectedNode);
                UGTestHelper.Pump();
                Assert.Equal(new[] { "Work (0)", "Personal (2)" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Work has a subfolder: a placeholder child until it is expanded
                Assert.Equal(UGStrings.ProcessingText, Node(frame, root.Text + "/Work (0)").Nodes[0].Text);
            }
        }

        [Fact]
        public void ExpandGetsTheSubfolders()
        {
            using (MainFrame frame = OpenMailbox(Mailbox))
            {
                UGTreeNode work = Node(frame, frame.GetTreeView().GetTree().GetRootNode().Text + "/Work (0)");
                work.Expand();
                UGTestHelper.WaitFor(() => work.Nodes.Count == 1 && work.Nodes[0].Text == "Projects (2)");
                Assert.True(work.AllNodesGot);
            }
        }

        [Fact]
        public void SelectFolderListsItsMessagesAndClearsTheStatus()
        {
            using (MainFrame frame = OpenMailbox(Mailbox))
            {
                UGTreeNode personal = Node(frame, frame.GetTreeView().GetTree().GetRootNode().Text + "/Personal (2)");
                SelectFolder(frame, personal);
                UGList list = frame.GetList();
                Assert.Equal(new[] { "From", "Subject", "Received", "Size" }, list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
                Assert.Equal(new[] { "Dave <dave@y.org>", "Erin <erin@x.org>" }, list.ListItems.Select(i => i.Text));
                Assert.True(list.Visible);
                Assert.Equal("", StatusText(frame));
            }
        }

        [Fact]
        public void EmptyFolderShowsTheNoItemsPanel()
        {
            using (MainFrame frame = OpenMailbox(Mailbox))
            {
                UGTreeNode work = Node(frame, frame.GetTreeView().GetTree().GetRootNode().Text + "/Work (0)");
                frame.GetTreeView().GetTree().SelectedNode = work;
                UGTestHelper.WaitFor(() => PreviewText(frame).Contains("Messages: 0"));
                UGTestHelper.Pump();
                Assert.False(frame.GetList().Visible);
                Assert.True(AllControls(frame).Single(c => c.Name == "lNoItemsForPreview").Visible);
            }
        }

        [Fact]
        public void SelectMessageOrFolderShowsItsPreview()
        {
            using (MainFrame frame = OpenMailbox(Mailbox))
            {
                OpenProjects(frame);
                Assert.Contains("Work/Projects\r\nFolders: 0\r\nMessages: 2", PreviewText(frame).Replace(Path.DirectorySeparatorChar, '/'));
                UGList list = frame.GetList();
                list.Focus();
                list.FocusedItem = list.Items[1];
                list.Items[1].Selected = true;
                UGTestHelper.WaitFor(() => PreviewText(frame).StartsWith("From: Carol"));
                Assert.Contains("Subject: Figures", PreviewText(frame));
                Assert.Contains("The budget figures.", PreviewText(frame));
            }
        }

        [Fact]
        public void FileWithoutMessagesShowsTheNdrNode()
        {
            using (MainFrame frame = UGTestHelper.StartFrame())
            {
                frame.GetTreeView().GetPublisher().OpenFile(UGTestHelper.WriteFile("no mailbox here\n"));
                UGTree tree = frame.GetTreeView().GetTree();
                UGTestHelper.WaitFor(() => tree.GetRootNode() != null && tree.GetRootNode().Nodes.Count == 1 && tree.GetRootNode().Nodes[0].Text == UGStrings.NdrText);
                UGTestHelper.Pump();
                Assert.False(tree.EnableCheckBoxes);
                frame.GetTreeView().GetPublisher().OpenFile(UGTestHelper.WriteFile(Mailbox));
                UGTestHelper.WaitFor(() => tree.EnableCheckBoxes);
            }
        }

        [Fact]
        public void CancelMarksThePendingPlaceholders()
        {
            using (MainFrame frame = OpenMailbox(Mailbox))
            {
                UGTreeNode work = Node(frame, frame.GetTreeView().GetTree().GetRootNode().Text + "/Work (0)");
                frame.GetTreeView().GetPublisher().CancelOpen();
                UGTestHelper.WaitFor(() => work.Nodes[0].Text == UGStrings.NodeCanceledText);
            }
        }

        [Fact]
        public void CloseAndOpenAnotherClearTheWindow()
        {
            using (MainFrame frame = OpenMailbox(Mailbox))
            {
                OpenProjects(frame);
                UGController controller = frame.GetTreeView().GetPublisher();
                controller.CloseFile();
                UGTestHelper.Pump();
                Assert.Empty(frame.GetTreeView().GetTree().Nodes);
                Assert.Empty(frame.GetList().ListItems);
                Assert.Equal("", PreviewText(frame));
                Assert.Single(frame.GetTabPage(0).Parent.Controls);
                controller.OpenFile(UGTestHelper.WriteFile(Mailbox.Replace("Personal", "Home").Replace("Figures", "Numbers")));
                UGTestHelper.WaitFor(() => frame.GetTreeView().GetTree().EnableCheckBoxes);
                UGTestHelper.Pump();
                Assert.Equal(new[] { "Work (0)", "Home (2)" }, frame.GetTreeView().GetTree().GetRootNode().Nodes.Cast<TreeNode>().Select(n => n.Text));
                OpenProjects(frame);
                Assert.Equal(new[] { "Kickoff budget", "Numbers" }, frame.GetList().ListItems.Select(i => i.SubItems[1].Text).OrderBy(t => t));
                Assert.Equal(2, frame.GetTabPage(0).Parent.Controls.Count);
            }
        }

        [Fact]
        public void ColumnClickSortsBothWays()
        {
            using (MainFrame frame = OpenMailbox(Mailbox))
            {
                UGTreeNode projects = OpenProjects(frame);
                UGList list = frame.GetList();
                Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "Kickoff budget", "Figures" }, list.ListItems.Select(i => i.SubItems[1].Text));
                Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "Figures", "Kickoff budget" }, list.ListItems.Select(i => i.SubItems[1].Text));
            }
        }

        public static UGTreeNode OpenProjects(MainFrame frame)
        {
            UGTreeNode work = Node(frame, frame.GetTreeView().GetTree().GetRootNode().Text + "/Work (0)");
            work.Expand();
            UGTestHelper.WaitFor(() => work.Nodes.Count == 1 && ((UGTreeNode)work.Nodes[0]).ItemsCountGot);
            UGTestHelper.Pump(150);
            SelectFolder(frame, (UGTreeNode)work.Nodes[0]);
            return (UGTreeNode)work.Nodes[0];
        }

        public static string StatusText(MainFrame frame)
        {
            return AllControls(frame).OfType<StatusStrip>().Single().Items[0].Text;
        }

        public static string PreviewText(MainFrame frame)
        {
            return AllControls(frame).OfType<TextBox>().First(t => t.ReadOnly && t.Multiline).Text;
        }

        public static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }
    }
}
