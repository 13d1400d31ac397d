using System.IO;
using System.Linq;
using System.Windows.Forms;
using WELVATOR;
using WELVATOR.UGControls;
using WELVATOR.UserControls;
using Xunit;

namespace orui_classic.Tests
{
    public class MarkTests
    {
        private static void PressSpace(MainFrame frame, UGTreeNode node)
        {
            UGTree tree = frame.GetTreeView().GetTree();
            tree.SelectedNode = node;
            BrowseTests.Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Space));
            UGTestHelper.Pump();
        }

        // A click on a row's check box, as Mono's list takes it: it toggles the row itself
        internal static void ClickCheck(MainFrame frame, int row)
        {
            ListViewItem item = frame.GetList().Items[row];
            item.Checked = !item.Checked;
            UGTestHelper.Pump();
        }

        private static string Marked(MainFrame frame)
        {
            return BrowseTests.AllControls(frame).OfType<StatusStrip>().Single().Items[2].Text;
        }

        [Fact]
        public void SpaceMarksAFolderItsRowsAndItsAncestors()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                UGTreeNode projects = BrowseTests.OpenProjects(frame);
                UGTreeNode work = (UGTreeNode)projects.Parent;
                PressSpace(frame, projects);
                Assert.Equal(1, projects.StateImageIndex);
                Assert.Equal(1, work.StateImageIndex);
                Assert.Equal(2, work.Parent.StateImageIndex);
                Assert.All(frame.GetList().ListItems, i => Assert.True(i.Checked));
                Assert.Equal(string.Format(UGStrings.MarkedMask, 1, 0), Marked(frame));
                PressSpace(frame, projects);
                Assert.Equal(new[] { 0, 0, 0 }, new[] { projects.StateImageIndex, work.StateImageIndex, work.Parent.StateImageIndex });
                Assert.All(frame.GetList().ListItems, i => Assert.False(i.Checked));
            }
        }

        [Fact]
        public void RowClicksMarkMessagesAndTheFolderFollows()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                UGTreeNode personal = BrowseTests.Node(frame, frame.GetTreeView().GetTree().GetRootNode().Text + "/Personal (2)");
                BrowseTests.SelectFolder(frame, personal);
                ClickCheck(frame, 0);
                Assert.True(frame.GetList().ListItems[0].Checked);
                Assert.Equal(2, personal.StateImageIndex);
                Assert.Equal(string.Format(UGStrings.MarkedMask, 0, 1), Marked(frame));
                ClickCheck(frame, 1);
                Assert.Equal(1, personal.StateImageIndex);
                ClickCheck(frame, 1);
                ClickCheck(frame, 0);
                Assert.Equal(0, personal.StateImageIndex);
                Assert.Equal(0, personal.Parent.StateImageIndex);
            }
        }

        [Fact]
        public void SaveMarkedWritesMarkedFoldersAndMessages()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                UGTreeNode projects = BrowseTests.OpenProjects(frame);
                PressSpace(frame, projects);
                UGTreeNode personal = BrowseTests.Node(frame, frame.GetTreeView().GetTree().GetRootNode().Text + "/Personal (2)");
                BrowseTests.SelectFolder(frame, personal);
                ClickCheck(frame, 1);
                string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                frame.GetTreeView().GetPublisher().RecoverChecked(dir);
                UGTestHelper.WaitFor(() => BrowseTests.StatusText(frame).StartsWith("3 messages"));
                string box = Path.Combine(dir, frame.GetTreeView().GetTree().GetRootNode().Text);
                Assert.Equal(2, Directory.GetFiles(Path.Combine(box, "Work", "Projects"), "*.eml").Length);
                string saved = File.ReadAllText(Directory.GetFiles(Path.Combine(box, "Personal")).Single());
                Assert.StartsWith("From: Erin <erin@x.org>\r\n", saved);
                Assert.Contains("Photos of the trip", saved);
            }
        }

        [Fact]
        public void ModifyTreeBoxWithNoFolderSelectedChangesNothing()
        {
            using (MainFrame frame = UGTestHelper.StartFrame())
            {
                ((UGListControl)frame.GetList().Parent).ModifyTreeBox(null);
                Assert.Null(frame.GetTreeView().GetTree().SelectedNode);
            }
        }

        [Fact]
        public void SaveWithNothingMarkedWritesNothing()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                frame.GetTreeView().GetPublisher().RecoverChecked(dir);
                UGTestHelper.Pump();
                Assert.Equal(UGStrings.NothingMarkedText, BrowseTests.StatusText(frame));
                Assert.False(Directory.Exists(dir));
            }
        }
    }
}
