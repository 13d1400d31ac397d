using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WELVATOR;
using WELVATOR.UGControls;
using WELVATOR.UserControls;
using Xunit;

namespace orui_classic.Tests
{
    public class SearchTests
    {
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        // the search tab in front, as the user has it: its buttons click only then
        private static UGSearchControl ShowSearch(MainFrame frame)
        {
            UGSearchControl search = frame.GetSearchControl();
            ((TabControl)frame.GetTabPage(0).Parent).SelectedTab = (TabPage)search.Parent;
            return search;
        }

        private static void Search(MainFrame frame, params string[] fields)
        {
            UGSearchControl search = ShowSearch(frame);
            for (int i = 0; i < fields.Length; i += 2)
                Find<Control>(search, fields[i]).Text = fields[i + 1];
            search.GetStartButton().PerformClick();
            UGTestHelper.WaitFor(() => search.GetStartButton().Text == UGStrings.bStartNewSearchText);
            UGTestHelper.Pump(100);
        }

        private static string[] Hits(MainFrame frame)
        {
            ListView results = BrowseTests.AllControls(frame.GetSearchControl().GetHtmlCtrl()).OfType<ListView>().Single();
            return results.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
        }

        /// <summary>
        /// Answers the next dialog that opens over the window: returns its text.
        /// </summary>
        private static Func<string> AnswerDialog(Action<Form> answer)
        {
            string text = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null)
                    return;
                timer.Stop();
                text = dialog.Text + ": " + string.Join(" ", BrowseTests.AllControls(dialog).Select(c => c.Text));
                answer(dialog);
            };
            timer.Start();
            return () => text;
        }

        private static string Many()
        {
            var text = new StringBuilder();
            for (int i = 1; i <= 35; i++)
                text.AppendFormat("From x@x Mon Jan 1 00:00:00 2024\nFrom: Sender{0} <s{0}@x.org>\nSubject: Alpha {0}\nDate: {1:ddd, d MMM yyyy} 10:00:00 +0000\nX-Folder: Box\n\nalpha {2}\n\n",
                    i, new DateTime(2024, 1, 1).AddDays(i), string.Join(" ", Enumerable.Repeat("alpha", i % 7)));
            return text.ToString();
        }

        [Fact]
        public void HitsArePagedSortedAndCounted()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(Many()))
            {
                UGSearchControl search = ShowSearch(frame);
                UGSearchHtmlControl html = search.GetHtmlCtrl();
                Find<Control>(search, "tHasWords").Text = "alpha";
                search.GetStartButton().PerformClick();
                Assert.Equal(UGStrings.bStopSearchText, search.GetStartButton().Text);
                UGTestHelper.WaitFor(() => search.GetStartButton().Text == UGStrings.bStartNewSearchText);
                Assert.Equal(35, html.RealItemCount);
                Assert.Equal(30, Hits(frame).Length);
                Assert.Equal("Matches 1 to 30 of 35", Find<Label>(search, "lCurrentItems").Text);
                // best match first: most "alpha" in the body
                Assert.StartsWith("Alpha 6", Hits(frame)[0]);
                html.GoNext();
                Assert.Equal("Matches 31 to 35 of 35", Find<Label>(search, "lCurrentItems").Text);
                Assert.Equal(5, Hits(frame).Length);
                html.GoPrevious();
                Find<CheckBox>(search, "cbShowAll").Checked = true;
                Assert.Equal(35, Hits(frame).Length);
                Assert.Equal("Found 35 matches", Find<Label>(search, "lCurrentItems").Text);
                Find<CheckBox>(search, "cbShowAll").Checked = false;
                Find<ComboBox>(search, "cbSort").SelectedIndex = 1;
                Find<Button>(search, "bSort").PerformClick();
                Assert.Equal(UGSearchHtmlControl.SortType.SrtDateA, html.Sorting);
                Assert.Equal("Alpha 1", Hits(frame)[0]);
                Find<Button>(search, "bSort").PerformClick();
                Assert.Equal("Alpha 35", Hits(frame)[0]);
                Find<ComboBox>(search, "cbSort").SelectedIndex = 0;
                Find<Button>(search, "bSort").PerformClick();
                Assert.Equal(UGSearchHtmlControl.SortType.SrtMatchD, html.Sorting);
                Find<Button>(search, "bSort").PerformClick();
                Assert.Equal(UGSearchHtmlControl.SortType.SrtMatchA, html.Sorting);
                Assert.EndsWith(" 35", Hits(frame)[0]);
            }
        }

        [Theory]
        [InlineData("tHasWords", "budget", "Kickoff budget|Figures")]
        [InlineData("tHasWords", "budget kickoff", "Kickoff budget")]
        [InlineData("tDoesntHave", "budget", "Dinner|Photos")]
        [InlineData("tFrom", "Y.ORG", "Dinner")]
        [InlineData("tTo", "ann@", "Dinner")]
        [InlineData("tSubject", "photo", "Photos")]
        [InlineData("cbHasAttach", "x", "Figures")]
        [InlineData("tDateFrom", "01.03.2024", "Dinner|Photos")]
        public void FieldsSelectTheirMessages(string field, string value, string subjects)
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                UGSearchControl search = ShowSearch(frame);
                if (field == "cbHasAttach")
                    Find<CheckBox>(search, field).Checked = true;
                else
                    Find<Control>(search, field).Text = value;
                if (field == "tDateFrom")
                    Find<Control>(search, "tDateTo").Text = "31.12.2024";
                Search(frame);
                Assert.Equal(subjects.Split('|').OrderBy(s => s), Hits(frame).OrderBy(s => s));
            }
        }

        [Fact]
        public void WrongOrSingleDateShowsTheErrorAndDoesNotSearch()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                UGSearchControl search = ShowSearch(frame);
                Find<Control>(search, "tDateFrom").Text = "2024-01-01";
                Find<Control>(search, "tDateTo").Text = "31.12.2024";
                Func<string> shown = AnswerDialog(d => d.Close());
                search.GetStartButton().PerformClick();
                // Mono's message box draws its text: its title tells it
                Assert.StartsWith("Error:", shown());
                Find<Control>(search, "tDateFrom").Text = "";
                shown = AnswerDialog(d => d.Close());
                search.GetStartButton().PerformClick();
                Assert.StartsWith("Error:", shown());
                Assert.Equal(UGStrings.bStartSearchText, search.GetStartButton().Text);
            }
        }

        [Fact]
        public void NoHitShowsTheEmptyPage()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                Search(frame, "tHasWords", "zebra");
                UGSearchHtmlControl html = frame.GetSearchControl().GetHtmlCtrl();
                Assert.True(BrowseTests.AllControls(html).OfType<Label>().Single(l => l.Text == html.GetEmptyBody()).Visible);
            }
        }

        [Fact]
        public void MarksGoBetweenHitsListAndTree()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                UGTreeNode projects = BrowseTests.OpenProjects(frame);
                Search(frame, "tHasWords", "budget");
                UGSearchControl search = frame.GetSearchControl();
                Find<CheckBox>(search, "cbMarkAll").Checked = true;
                UGTestHelper.Pump();
                Assert.Equal(1, projects.StateImageIndex);
                Assert.Equal(2, projects.Parent.Parent.StateImageIndex);
                UGList list = frame.GetList();
                Assert.All(list.ListItems, i => Assert.True(i.Checked));
                // unmark one message in the list: its hit follows, and Mark all
                UGListItem row = list.ListItems.First(i => i.SubItems[1].Text == "Figures");
                MarkTests.ClickCheck(frame, list.ListItems.IndexOf(row));
                ListView results = BrowseTests.AllControls(search.GetHtmlCtrl()).OfType<ListView>().Single();
                Assert.False(results.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "Figures").Checked);
                Assert.False(Find<CheckBox>(search, "cbMarkAll").Checked);
                Assert.Equal(2, projects.StateImageIndex);
                // a hit's own box marks its message
                results.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "Figures").Checked = true;
                UGTestHelper.Pump();
                Assert.True(row.Checked);
                Assert.True(Find<CheckBox>(search, "cbMarkAll").Checked);
                Assert.Equal(1, projects.StateImageIndex);
            }
        }

        [Fact]
        public void DoubleClickAHitSelectsItsFolderAndRow()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                UGTreeNode personal = BrowseTests.Node(frame, frame.GetTreeView().GetTree().GetRootNode().Text + "/Personal (2)");
                BrowseTests.SelectFolder(frame, personal);
                frame.GetTreeView().GetTree().SelectedNode = personal.Parent;
                Search(frame, "tSubject", "photos");
                ListView results = BrowseTests.AllControls(frame.GetSearchControl().GetHtmlCtrl()).OfType<ListView>().Single();
                results.Items[0].Selected = true;
                // a double-click as Mono's list takes it: it turns the check too
                BrowseTests.Raise(results, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, 100, 5, 0));
                results.Items[0].Checked = true;
                BrowseTests.Raise(results, "OnDoubleClick", EventArgs.Empty);
                BrowseTests.Raise(results, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 2, 100, 5, 0));
                UGTestHelper.Pump();
                Assert.False(results.Items[0].Checked);
                UGTree tree = frame.GetTreeView().GetTree();
                Assert.Equal("Personal (2)", tree.SelectedNode.Text);
                UGList list = frame.GetList();
                Assert.Equal("Photos", list.ListItems[list.SelectedIndices[0]].SubItems[1].Text);
                Assert.All(list.ListItems, i => Assert.False(i.Checked));
            }
        }

        [Fact]
        public void SearchInLimitsTheFolders()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                UGSearchControl search = ShowSearch(frame);
                UGTree tree = frame.GetTreeView().GetTree();
                UGTreeNode personal = BrowseTests.Node(frame, tree.GetRootNode().Text + "/Personal (2)");
                AnswerDialog(d =>
                {
                    tree.SelectedNode = personal;
                    BrowseTests.Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Space));
                    d.AcceptButton.PerformClick();
                });
                Find<Button>(search, "bSearchIn").PerformClick();
                Assert.Equal(personal.FullPath + "; ", Find<Control>(search, "tSearchIn").Text);
                Assert.Same(frame.GetTabPage(0), frame.GetTreeView().Parent);
                // the dialog's checks choose folders; the marks stay as they were
                Assert.Equal(0, personal.StateImageIndex);
                Assert.Equal("", BrowseTests.AllControls(frame).OfType<StatusStrip>().Single().Items[2].Text);
                Search(frame, "tFrom", "@");
                Assert.Equal(new[] { "Dinner", "Photos" }, Hits(frame).OrderBy(s => s));
                AnswerDialog(d => d.CancelButton.PerformClick());
                Find<Button>(search, "bSearchIn").PerformClick();
                Assert.Equal(personal.FullPath + "; ", Find<Control>(search, "tSearchIn").Text);
            }
        }

        [Fact]
        public void SearchInBeforeAnyFileReturnsTheTreeToItsTab()
        {
            using (MainFrame frame = UGTestHelper.StartFrame())
            {
                UGSearchControl search = ShowSearch(frame);
                AnswerDialog(d => d.CancelButton.PerformClick());
                Find<Button>(search, "bSearchIn").PerformClick();
                Assert.Same(frame.GetTabPage(0), frame.GetTreeView().Parent);
                Assert.Equal(frame.GetTabPage(0).Width + 1, frame.GetTreeView().Width);
            }
        }

        [Fact]
        public void IndexingShowsItsMessageAndAsksBeforeSearching()
        {
            var text = new StringBuilder();
            for (int i = 0; i < 3000; i++)
                text.Append("From x@x Mon Jan 1 00:00:00 2024\nSubject: m\n\nsome words to index here\n\n");
            using (MainFrame frame = UGTestHelper.StartFrame())
            {
                frame.GetTreeView().GetPublisher().OpenFile(UGTestHelper.WriteFile(text.ToString()));
                UGTestHelper.WaitFor(() => frame.GetTreeView().GetTree().EnableCheckBoxes);
                UGSearchControl search = ShowSearch(frame);
                Control message = BrowseTests.AllControls(search).OfType<UGMessageControl>().Single();
                UGTestHelper.WaitFor(() => message.Visible);
                Assert.StartsWith("Indexing messages", message.Controls[0].Text);
                Func<string> asked = AnswerDialog(d => ((Button)d.CancelButton).PerformClick());
                search.GetStartButton().PerformClick();
                Assert.Contains(UGStrings.IndexingInProgress, asked());
                Assert.Equal(UGStrings.bStartSearchText, search.GetStartButton().Text);
                UGTestHelper.WaitFor(() => !message.Visible);
            }
        }

        [Fact]
        public void CloseResetsTheSearchPane()
        {
            using (MainFrame frame = BrowseTests.OpenMailbox(BrowseTests.Mailbox))
            {
                Search(frame, "tHasWords", "budget");
                frame.GetTreeView().GetPublisher().CloseFile();
                UGTestHelper.Pump();
                UGSearchControl search = frame.GetSearchControl();
                Assert.Equal(0, search.GetHtmlCtrl().RealItemCount);
                Assert.Equal("", Find<Control>(search, "tHasWords").Text);
                Assert.Equal(UGStrings.EntireDbText, Find<Control>(search, "tSearchIn").Text);
                Assert.Equal(UGStrings.bStartSearchText, search.GetStartButton().Text);
                Assert.Single(frame.GetTabPage(0).Parent.Controls);
            }
        }
    }
}
