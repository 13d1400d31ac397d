using System;
using System.Drawing;
using System.Windows.Forms;
using AsyncClient;
using AsyncClient.DataTypes.Enums;
using AsyncClient.DataTypes.Full;
using WELVATOR.ServiceClasses;
using WELVATOR.UGControls;
using WELVATOR.UserControls;

namespace WELVATOR
{
    /// <summary>
    /// The main window: the folder tree and the search on tabs, beside them the item list above
    /// the preview, and the status bar.
    /// </summary>
    public class MainFrame : Form
    {
        // the program's icons: blank placeholders, 7 as the tree's DBICON needs
        private const int IconCount = 7;

        private readonly UGTreeControl treeControl = new UGTreeControl();
        private readonly UGListControl listControl = new UGListControl();
        private readonly UGSearchControl searchControl = new UGSearchControl();
        private readonly TabControl tabControl = new TabControl { Dock = DockStyle.Fill };
        private readonly TabPage tpFolders = new TabPage("Folders");
        private readonly TabPage tpSearch = new TabPage("Search");
        private readonly ToolStrip msvToolbar = new ToolStrip { Visible = false };
        private readonly TextBox tPreview = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private readonly ToolStripStatusLabel lStatus = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ToolStripProgressBar pbStatus = new ToolStripProgressBar { Visible = false };
        private readonly ToolStripStatusLabel lMarked = new ToolStripStatusLabel();
        private readonly UGController mController;

        public Control PrevActiveCtrl { get; set; }

        public MainFrame(EngineClient client)
        {
            Text = Application.ProductName;
            ClientSize = new Size(1260, 740);

            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open...", null, OnOpen);
            file.DropDownItems.Add("&Cancel", null, (s, e) => mController.CancelOpen());
            file.DropDownItems.Add("&Save marked...", null, OnSaveMarked);
            file.DropDownItems.Add("C&lose", null, (s, e) => mController.CloseFile());
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            menu.Items.Add(file);

            tpFolders.Controls.Add(treeControl);
            searchControl.Dock = DockStyle.Fill;
            tpSearch.Controls.Add(searchControl);
            tabControl.TabPages.Add(tpFolders);
            tabControl.TabPages.Add(tpSearch);

            var rightSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            rightSplit.Panel1.Controls.Add(listControl);
            rightSplit.Panel1.Controls.Add(msvToolbar);
            rightSplit.Panel2.Controls.Add(tPreview);
            var mainSplit = new SplitContainer { Dock = DockStyle.Fill };
            mainSplit.Panel1.Controls.Add(tabControl);
            mainSplit.Panel2.Controls.Add(rightSplit);

            var status = new StatusStrip();
            status.Items.AddRange(new ToolStripItem[] { lStatus, pbStatus, lMarked });
            Controls.Add(mainSplit);
            Controls.Add(menu);
            Controls.Add(status);
            MainMenuStrip = menu;
            mainSplit.SplitterDistance = 760;
            rightSplit.SplitterDistance = 380;

            var icons = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            for (int i = 0; i < IconCount; i++)
            {
                icons.Images.Add(new Bitmap(16, 16));
            }
            mController = new UGController(this, client, icons, treeControl, listControl, searchControl);
            // once the window exists: Mono does not show a list hidden before its window is made;
            // silent mode keeps the list hidden
            if (!UGStartup.IsSilentMode)
                Load += (s, e) => mController.Notify(UGCommand.NoItemsForPreview, null);
            // after the list's own sort: Mono repaints the sorted rows only when told
            GetList().ColumnClick += (s, e) => GetList().Invalidate();
            // A click on a row's check box: Mono's list checks the row by itself and raises no
            // MouseClick, so the list's click handler is not reached; its work is done here.
            GetList().ItemCheck += (s, e) =>
            {
                if (UGListItem.m_setting_check)
                    return;
                e.NewValue = e.CurrentValue;
                UGListItem item = GetList().ListItems[e.Index];
                item.SetChecked(!item.Checked);
                GetList().FireItemCheckedEvent(item.item_info);
            };
        }

        private void OnOpen(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { Filter = "Mailboxes (*.mbox)|*.mbox|All files (*.*)|*.*" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    mController.OpenFile(dlg.FileName);
            }
        }

        private void OnSaveMarked(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    mController.RecoverChecked(dlg.SelectedPath);
            }
        }

        /// <summary>
        /// The commands that the window itself shows: the preview, the marked totals, and the
        /// search tab once a file is parsed.
        /// </summary>
        public void Notification(UGCommand command, object obj)
        {
            MethodInvoker mi = delegate
            {
                switch (command)
                {
                    case UGCommand.ClearCtrl:
                        tPreview.Text = "";
                        lMarked.Text = "";
                        break;
                    case UGCommand.ValidatePreview:
                        tPreview.Text = (string)obj;
                        break;
                    case UGCommand.FillCheckedElementsCount:
                        var cnt = (CheckedElementsCnt)obj;
                        // silent mode counts the recovered files (items) of all (nodes)
                        lMarked.Text = UGStartup.IsSilentMode ? string.Format(UGStrings.SilentRecoveredMask, cnt.checked_itemes, cnt.checked_nodes)
                            : string.Format(UGStrings.MarkedMask, cnt.checked_nodes, cnt.checked_itemes);
                        break;
                    case UGCommand.DspchNotifyGot:
                        if (((Notify)obj).Code == NotifyCode.Hide && !tabControl.TabPages.Contains(tpSearch))
                            tabControl.TabPages.Add(tpSearch);
                        break;
                }
            };
            if (InvokeRequired)
                Invoke(mi);
            else
                mi();
        }

        public void ShowStatus(UGStatusInfo info)
        {
            MethodInvoker mi = delegate
            {
                lStatus.Text = info.Text;
                pbStatus.Visible = info.ProgressRange > 0;
                if (info.ProgressRange > 0)
                {
                    pbStatus.Maximum = info.ProgressRange;
                    pbStatus.Value = Math.Max(0, Math.Min(info.ProgressValue, info.ProgressRange));
                }
            };
            if (InvokeRequired)
                Invoke(mi);
            else
                mi();
        }

        public UGTreeControl GetTreeView()
        {
            return treeControl;
        }

        public UGList GetList()
        {
            return listControl.GetList();
        }

        public UGSearchControl GetSearchControl()
        {
            return searchControl;
        }

        public Control GetMsvToolbar()
        {
            return msvToolbar;
        }

        public TabPage GetTabPage(int index)
        {
            return tabControl.TabPages[index];
        }

        public void HideSearchTab()
        {
            tabControl.TabPages.Remove(tpSearch);
        }
    }
}
