using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WELVATOR;
using WELVATOR.UGControls;
using Xunit;

namespace orui_classic.Tests
{
    public class SilentTests
    {
        /// <summary>
        /// Runs the program with arguments, as a user does; returns its exit code.
        /// </summary>
        private static int Run(out string error, params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + typeof(MainFrame).Assembly.Location + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(info))
            {
                error = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return process.ExitCode;
            }
        }

        private static string NewDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void BatchRecoversEveryFileAndSkipsOneWithoutMessages()
        {
            string input = NewDir();
            string output = NewDir();
            File.WriteAllText(Path.Combine(input, "a.mbox"), BrowseTests.Mailbox);
            File.WriteAllText(Path.Combine(input, "b.mbox"), BrowseTests.Mailbox.Replace("Personal", "Home"));
            File.WriteAllText(Path.Combine(input, "c.mbox"), "no mailbox\n");
            File.WriteAllText(Path.Combine(input, "d.txt"), BrowseTests.Mailbox);
            string error;
            Assert.Equal((int)ConsoleResult.OK, Run(out error, Path.Combine(input, "?.mbox"), output));
            Assert.Equal(new[] { "a.mbox", "b.mbox" }, Directory.GetDirectories(output).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(output, "a.mbox", "Work", "Projects"), "*.eml").Length);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(output, "b.mbox", "Home"), "*.eml").Length);
            Assert.Contains("Subject: Dinner", Directory.GetFiles(Path.Combine(output, "a.mbox", "Personal")).Select(File.ReadAllText).First(t => t.Contains("Dave")));
        }

        [Fact]
        public void RowsAndTotalsFollowTheFiles()
        {
            string input = NewDir();
            File.WriteAllText(Path.Combine(input, "a.mbox"), BrowseTests.Mailbox);
            File.WriteAllText(Path.Combine(input, "b.mbox"), "no mailbox\n");
            UGStartup.IsSilentMode = true;
            try
            {
                using (MainFrame frame = UGTestHelper.StartFrame())
                {
                    UGController controller = frame.GetTreeView().GetPublisher();
                    controller.RecoverSilent(Directory.GetFiles(input).OrderBy(f => f), NewDir());
                    UGTestHelper.WaitFor(() => !controller.is_silent_recovering);
                    UGTestHelper.Pump();
                    var rows = frame.GetTreeView().GetTree().Nodes;
                    Assert.Equal(new[] { "a.mbox", "b.mbox" }, rows.Cast<System.Windows.Forms.TreeNode>().Select(n => n.Text));
                    Assert.Equal(1, rows[0].StateImageIndex);
                    Assert.Equal(0, rows[1].StateImageIndex);
                    Assert.Equal(string.Format(UGStrings.SilentRecoveredMask, 1, 2), BrowseTests.AllControls(frame).OfType<System.Windows.Forms.StatusStrip>().Single().Items[2].Text);
                    Assert.False(frame.GetList().Parent.Visible);
                }
            }
            finally
            {
                UGStartup.IsSilentMode = false;
            }
        }

        [Fact]
        public void CancelEndsTheBatchAndMarksTheFilesLeft()
        {
            string input = NewDir();
            File.WriteAllText(Path.Combine(input, "a.mbox"), BrowseTests.Mailbox);
            File.WriteAllText(Path.Combine(input, "b.mbox"), BrowseTests.Mailbox);
            UGStartup.IsSilentMode = true;
            try
            {
                using (MainFrame frame = UGTestHelper.StartFrame())
                {
                    UGController controller = frame.GetTreeView().GetPublisher();
                    controller.RecoverSilent(Directory.GetFiles(input).OrderBy(f => f), NewDir());
                    controller.CancelOpen();
                    UGTestHelper.WaitFor(() => !controller.is_silent_recovering);
                    UGTestHelper.Pump();
                    UGTree tree = frame.GetTreeView().GetTree();
                    Assert.All(tree.Nodes.Cast<TreeNode>(), n => Assert.Equal(tree.ImageList.Images.Count, n.ImageIndex));
                }
            }
            finally
            {
                UGStartup.IsSilentMode = false;
            }
        }

        [Theory]
        [InlineData((int)ConsoleResult.BadArgsCount, "in/*.mbox")]
        [InlineData((int)ConsoleResult.FileDirNotExists, "missing/*.mbox", "out")]
        [InlineData((int)ConsoleResult.FileDirEmpty, "in/*.zzz", "out")]
        [InlineData((int)ConsoleResult.InvalidTargetDir, "in/*.mbox", "missing")]
        public void WrongUseEndsWithItsCode(int code, params string[] args)
        {
            string root = NewDir();
            Directory.CreateDirectory(Path.Combine(root, "in"));
            Directory.CreateDirectory(Path.Combine(root, "out"));
            File.WriteAllText(Path.Combine(root, "in", "a.mbox"), BrowseTests.Mailbox);
            string error;
            Assert.Equal(code, Run(out error, args.Select(a => Path.Combine(root, a)).ToArray()));
            Assert.Contains(((ConsoleResult)code).ToString(), error);
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, "out")));
        }
    }
}
