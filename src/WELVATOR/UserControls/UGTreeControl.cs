/*
 * Shows a hierarchy of nodes fetched from a publisher in a checkable tree, and keeps each node's
 * check state and counts in step with the list and search views. In normal mode, publisher
 * callbacks add the root, then nodes and their sub and item counts, while selecting or expanding a
 * node asks the publisher for more data. In silent mode, the tree instead holds one row per file,
 * and root, recover, NDR and cancel callbacks advance a shared file index and mark rows in turn.
 * Callbacks that touch the tree from another thread are marshalled onto the UI thread. The same
 * control can also be moved into a modal dialog to pick nodes for searching, with its check states
 * saved before and restored after.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WELVATOR.UGControls;
using AsyncClient.DataTypes.Enums;
using AsyncClient.DataTypes.Full;
using WELVATOR.ServiceClasses;
using WELVATOR.SystemOperations;
using System.Collections.Generic;

namespace WELVATOR.UserControls
{
    /// <summary>
    /// Tree view container whose state image indices mean 0 unchecked, 1 checked and 2 partly
    /// checked, as the check logic below reads them.
    /// </summary>
    public class UGTreeControl : UGContainer
    {
        /// <summary>
        /// Row of the silent file now being handled; it stays -1 until the first root arrives, then
        /// moves forward one row per root or cancel.
        /// </summary>
        protected int m_cur_silent_file_index = -1;
        /// <summary>
        /// Silent files finished either by recovery or by an NDR; when it reaches the row count,
        /// silent recovering is switched off.
        /// </summary>
        protected int m_silent_rec_files = 0;
        /// <summary>
        /// Silent files recovered successfully, sent to the publisher as the checked item count.
        /// </summary>
        protected int m_success_rec_files = 0;
        /// <summary>
        /// Set once the SetImageList notification has built the image list; silent preparation
        /// waits on it before adding rows.
        /// </summary>
        protected bool im_list_getted = false;
        /// <summary>
        /// Object of the latest silent root, the only element handed back for recovery in silent
        /// mode.
        /// </summary>
        protected ObjId m_root_obj = new ObjId();
        /// <summary>
        /// Image index set on a silent file row when its root arrives.
        /// </summary>
        private const int DBICON = 8;
        /// <summary>
        /// Cleared only while GetNodeData moves focus, so the focus handler does not send a second
        /// request for the same node.
        /// </summary>
        private bool _needGetNode = true;
        /// <summary>
        /// GetNodeData does nothing within 100 ms of this time.
        /// </summary>
        private DateTime _prevGetNodeDataTime = DateTime.Now;

        /// <summary>
        /// While false, Notification ignores every command; it is off while the tree dialog is
        /// open.
        /// </summary>
        private bool AcceptNotify = true;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two image lists are loaded from resources in key order, so the state list's indices
        /// 0, 1 and 2 match the check states used throughout.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UGTreeControl));
            this.NodeTree = new WELVATOR.UGControls.UGTree();
            this.CheckBoxStateList = new System.Windows.Forms.ImageList(this.components);
            this.ProcessImagelist = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // NodeTree
            // 
            this.NodeTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NodeTree.EnableCheckBoxes = false;
            this.NodeTree.HideSelection = false;
            this.NodeTree.Location = new System.Drawing.Point(0, 0);
            this.NodeTree.Name = "NodeTree";
            this.NodeTree.Size = new System.Drawing.Size(282, 285);
            this.NodeTree.TabIndex = 0;
            // 
            // CheckBoxStateList
            // 
            this.CheckBoxStateList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("CheckBoxStateList.ImageStream")));
            this.CheckBoxStateList.TransparentColor = System.Drawing.Color.Transparent;
            this.CheckBoxStateList.Images.SetKeyName(0, "defCheck0.ico");
            this.CheckBoxStateList.Images.SetKeyName(1, "defCheck1.ico");
            this.CheckBoxStateList.Images.SetKeyName(2, "defCheck2.ico");
            // 
            // ProcessImagelist
            // 
            this.ProcessImagelist.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ProcessImagelist.ImageStream")));
            this.ProcessImagelist.TransparentColor = System.Drawing.Color.Transparent;
            this.ProcessImagelist.Images.SetKeyName(0, "hourglass.png");
            this.ProcessImagelist.Images.SetKeyName(1, "button_cancel.png");
            // 
            // UGTreeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.NodeTree);
            this.DoubleBuffered = true;
            this.Name = "UGTreeControl";
            this.Size = new System.Drawing.Size(282, 285);
            this.ResumeLayout(false);
        }

        private IContainer components;

        private UGTree NodeTree;
        private ImageList CheckBoxStateList;
        private ImageList ProcessImagelist;

        /// <summary>
        /// Text of the last OK'd dialog selection, built by CollectNames.
        /// </summary>
        private string SelectedString = "";
        /// <summary>
        /// Nodes chosen in the dialog, kept so the next dialog opens with the same ticks.
        /// </summary>
        private List<UGTreeNode> SelectedNodes = new List<UGTreeNode>();
        /// <summary>
        /// Check state of each node before the dialog opened, written back by RestoreNodesChecks
        /// afterwards.
        /// </summary>
        private Dictionary<UGTreeNode, int> OriginalNodesChecks = new Dictionary<UGTreeNode, int>();

        /// <summary>
        /// Events are wired after InitializeComponent because NodeTree is created there; the sorter
        /// is set after ControlFiller.
        /// </summary>
        public UGTreeControl()
        {
            mContainerName = "UGTreeControl";
            InitializeComponent();

            NodeTree.AfterExpand += new TreeViewEventHandler(NodeTree_AfterExpand);
            NodeTree.BeforeSelect += new TreeViewCancelEventHandler(NodeTree_BeforeSelect);
            NodeTree.AfterSelect += new TreeViewEventHandler(NodeTree_AfterSelect);
            NodeTree.GotFocus += NodeTree_GotFocus;

            ControlFiller();
            NodeTree.TreeViewNodeSorter = new NodeSorter();

        }

        /// <summary>
        /// When the tree regains focus, asks again for the preview and data of the selected node,
        /// unless the flag is cleared or the node is a fake placeholder.
        /// </summary>
        private void NodeTree_GotFocus(object sender, EventArgs e)
        {
            if (_needGetNode)
            {
                if (mPublisher != null)
                {
                    UGTreeNode node = (UGTreeNode)NodeTree.SelectedNode;
                    if (node != null)
                    {
                        if (node.IsFake)
                        {
                            return;
                        }
                        mPublisher.GetMainForm().PrevActiveCtrl = this;
                        mPublisher.SetFilter(node.node_info.Description.obj_id.Id);
                        node.WaitForPreview = true;
                        mPublisher.Notify(UGCommand.GettingPreviewNode, node.node_info.Description.obj_id);
                        mPublisher.Notify(UGCommand.NeedRefreshPreview, null);
                        mPublisher.GetDataNode(node.node_info.Description.obj_id);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to the publisher's events; each handler returns qsOk whatever it did with the
        /// data.
        /// </summary>
        protected override void InitDelegates()
        {
            mPublisher.NodeGot += OnGetNode;

            mPublisher.TreeRootGot += OnTreeRootGot;
            mPublisher.SubCntGot += OnSubCntGot;
            mPublisher.ItemsCntGot += OnItemsCntGot;
            mPublisher.CancelFinished += OnCancelFinished;
            mPublisher.RecoverFinished += OnRecoverFinished;
            mPublisher.SilentNdrGot += OnSilentNdrGot;
            mPublisher.AfterGetHierarchy += AfterGetHierarchy;
            mPublisher.ItemGot += OnItemGot;
        }

        /// <summary>
        /// Marks the current silent row as finished without recovery by hiding its checkbox, and
        /// counts it among finished files.
        /// </summary>
        private QueryState OnSilentNdrGot()
        {
            var del = new EmptyDel(() =>
            {
                if (m_silent_mode)
                {
                    var node = NodeTree.Nodes[m_cur_silent_file_index] as UGTreeNode;
                    NodeTree.HideCheckBox(node);
                }
                m_silent_rec_files++;
                if (m_silent_rec_files == NodeTree.Nodes.Count)
                    mPublisher.is_silent_recovering = false;
            });
            // The publisher may call from a worker thread, so tree updates are queued to the UI
            // thread with BeginInvoke, and run at once otherwise.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(del);
            }
            else
            {
                del();
            }

            return QueryState.qsOk;
        }

        /// <summary>
        /// Adds a received item to its parent node, if that node is already in the tree and the
        /// item's data is not absent.
        /// </summary>
        private QueryState OnItemGot(ItemInfo inf)
        {
            var node = NodeTree.FindNode(inf.Description.obj_id.Parent, NodeTree.Nodes);
            if (node != null && (inf.Description.DataState != DataState.DataAbsent))
            {
                node.AddItemInfo(inf);
            }
            return QueryState.qsOk;
        }

        /// <summary>
        /// In silent mode, marks the current file row checked, raises the success count and reports
        /// success count against row count; for example, with 4 rows, the second success sends 2 of
        /// 4.
        /// </summary>
        private QueryState OnRecoverFinished()
        {
            if (m_silent_mode)
            {
                var del = new EmptyDel(() =>
                {
                    m_silent_rec_files++;
                    // The index can already be past the last row, for example after a cancel
                    // walked to the end, so the row is read only while it is in range.
                    if (m_cur_silent_file_index < NodeTree.Nodes.Count)
                    {
                        var node = NodeTree.Nodes[m_cur_silent_file_index] as UGTreeNode;
                        node.StateImageIndex = 1;

                        CheckedElementsCnt cnt = new CheckedElementsCnt();
                        cnt.checked_itemes = ++m_success_rec_files;
                        cnt.checked_nodes = NodeTree.Nodes.Count;
                        mPublisher.Notify(UGCommand.FillCheckedElementsCount, cnt);
                        if (m_silent_rec_files == NodeTree.Nodes.Count)
                            mPublisher.is_silent_recovering = false;
                    }
                });
                // if we are inside another thread
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(del);
                }
                else
                {
                    del();
                }

            }

            return QueryState.qsOk;
        }

        /// <summary>
        /// Reacts to a finished cancel only when parsing was stopped; normal mode reworks the
        /// root's children, silent mode marks every file row not yet reached.
        /// </summary>
        public void OnCancelFinished(bool stopParse, bool stopRecover)
        {
            if (stopParse)
            {
                if (!m_silent_mode)
                {
                    ObjId id = NodeTree.CreateObjId(UGTree.PROCESS);
                    UGTreeNode rootNode = NodeTree.GetRootNode();
                    if (rootNode != null)
                    {
                        // If real children are loaded and no processing placeholder exists, the
                        // tree cancels its own branches; otherwise the root's children are
                        // replaced by a single Canceled placeholder.
                        if (rootNode.Nodes.Count > 0 && !NodeTree.ContainElement(id))
                        {
                            NodeTree.CancelTree(rootNode);
                        }
                        else
                        {
                            var del = new EmptyDel(() =>
                            {
                                rootNode.Nodes.Clear();
                                rootNode.StateImageIndex = 0;
                                NodeTree.SetParentState(rootNode);
                                NodeTree.AddProcessingNode(ProcessingNodeStatus.Canceled);
                                // Checkboxes are hidden on the root and its direct children, so a
                                // cancelled tree offers nothing to tick.
                                if (NodeTree.Nodes.Count > 0)
                                {
                                    NodeTree.HideCheckBox(rootNode);
                                    foreach (UGTreeNode node in rootNode.Nodes)
                                    {
                                        NodeTree.HideCheckBox(node);
                                    }
                                }
                            });
                            // if we are inside another thread
                            if (this.InvokeRequired)
                            {
                                this.BeginInvoke(del);
                            }
                            else
                            {
                                del();
                            }
                        }
                    }
                }
                else
                {
                    var del = new EmptyDel(() =>
                    {
                        // before the first root arrived the first file is the current one
                        m_cur_silent_file_index = Math.Max(m_cur_silent_file_index, 0);
                        // Each remaining row, from the current one to the end, gets an image index
                        // equal to the image count, which is one past the last stored image.
                        while (m_cur_silent_file_index < NodeTree.Nodes.Count)
                        {
                            var node = NodeTree.Nodes[m_cur_silent_file_index++] as UGTreeNode;
                            node.ImageIndex = NodeTree.ImageList.Images.Count;
                            node.SelectedImageIndex = NodeTree.ImageList.Images.Count;
                        }
                    });
                    // if we are inside another thread
                    if (this.InvokeRequired)
                    {
                        this.BeginInvoke(del);
                    }
                    else
                    {
                        del();
                    }

                }
            }
        }

        /// <summary>
        /// Needs the image list first, because row icons are counted from its end, so it pumps UI
        /// messages until the SetImageList notification has set im_list_getted.
        /// </summary>
        protected override void DoSilentStatusPreparations()
        {
            if (m_silent_mode)
            {
                var files = mPublisher.GetSilentFiles();

                while (!im_list_getted)
                {
                    Application.DoEvents();
                }

                // Rows get ids 1, 2, 3 and so on in file order, and their names are the file names
                // without folders.
                ulong ID = 0;
                foreach (string file in files)
                {
                    var node = new NodeInfo();
                    node.Description.Id = ++ID;
                    node.Name = System.IO.Path.GetFileName(file);
                    // The icon index is the image count minus two; with 20 images, for example,
                    // rows use index 18.
                    node.IconId = NodeTree.ImageList.Images.Count - 2;
                    NodeTree.AddElement(node, false);
                }

                // Starts the progress count at 0 recovered out of the number of rows.
                CheckedElementsCnt cnt = new CheckedElementsCnt();
                cnt.checked_itemes = 0;
                cnt.checked_nodes = NodeTree.Nodes.Count;
                mPublisher.Notify(UGCommand.FillCheckedElementsCount, cnt);
            }
        }

        /// <summary>
        /// Adds one node sent by the publisher in normal mode, then asks for its counts; the
        /// replies come back through OnItemsCntGot and OnSubCntGot.
        /// </summary>
        public QueryState OnGetNode(NodeInfo node)
        {
            if (m_silent_mode)
            {
                return QueryState.qsOk;
            }
            ObjId id = NodeTree.CreateObjId(UGTree.PROCESS);
            // The first real node replaces the processing placeholder that OnTreeRootGot put under
            // the root.
            if (NodeTree.ContainElement(id))
            {
                NodeTree.DeleteProcessingNode();
            }
            // For product "ar", a node counted as NodeAndItem is shown as NodeView, and AddElement
            // gets true as its second argument.
            if ((mPublisher.Inst.CurrentProduct.ToLower() == "ar") && (node.CountType == SubView.NodeAndItem))
            {
                node.ListMode = ListMode.NodeView;
            }
            NodeTree.AddElement(node, mPublisher.Inst.CurrentProduct.ToLower() == "ar");
            // Item counts are not asked for product "sar"; sub counts are always asked.
            if (mPublisher.Inst.CurrentProduct.ToLower() != "sar")
            {
                mPublisher.GetItemsCnt(UGTree.GetObjId(node));
            }
            mPublisher.GetSubCnt(UGTree.GetObjId(node));

            return QueryState.qsOk;
        }

        /// <summary>
        /// Stores a node's subnode total unless its count type is None, and adds the count to the
        /// tree only on the first reply, so a repeated reply does not add it twice.
        /// </summary>
        public QueryState OnSubCntGot(ObjId obj, int count)
        {
            if (m_silent_mode)
            {
                return QueryState.qsOk;
            }
            UGTreeNode node = NodeTree.FindNode(obj, NodeTree.Nodes);
            if (node != null)
            {
                if (node.node_info.CountType != SubView.None)
                {
                    node.TotalNodesCount = count;
                }
                if (!node.SubnodesCountGot)
                {
                    NodeTree.AddSubCount(obj, count, true);
                }
                node.SubnodesCountGot = true;
            }
            return QueryState.qsOk;
        }

        /// <summary>
        /// Same pattern as OnSubCntGot for items; the count is shown on the node only when its
        /// count type is Items, and only once.
        /// </summary>
        public QueryState OnItemsCntGot(ObjId obj, int count)
        {
            if (m_silent_mode)
            {
                return QueryState.qsOk;
            }
            UGTreeNode node = NodeTree.FindNode(obj, NodeTree.Nodes);
            if (node != null)
            {
                if (node.node_info.CountType != SubView.None)
                {
                    node.TotalItemsCount = (ulong)count;
                }
                if (node.node_info.CountType == SubView.Items)
                {
                    if (!node.ItemsCountGot)
                    {
                        NodeTree.AddSubCount(obj, count, false);
                    }
                }

                node.ItemsCountGot = true;
            }
            return QueryState.qsOk;
        }

        /// <summary>
        /// In silent mode, each root moves the file index to the next row and marks it; in normal
        /// mode, only the first root is added, followed by a processing placeholder.
        /// </summary>
        public QueryState OnTreeRootGot(NodeInfo root)
        {
            if (m_silent_mode)
            {
                var del = new EmptyDel(() =>
                {
                    // on the UI thread, in turn with the row marks that read it
                    ++m_cur_silent_file_index;
                    if (m_cur_silent_file_index < NodeTree.Nodes.Count)
                    {
                        var node = NodeTree.Nodes[m_cur_silent_file_index] as UGTreeNode;
                        if (node != null)
                        {
                            node.ImageIndex = DBICON;
                            node.SelectedImageIndex = DBICON;
                        }
                    }
                });
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(del);
                }
                else
                {
                    del();
                }


                // Stored on the calling thread at once, while the row marking waits on the UI
                // queue.
                m_root_obj = root.Description.obj_id;

                return QueryState.qsOk;
            }

            var rootNode = NodeTree.GetRootNode();
            if (rootNode != null)
            {
                return QueryState.qsOk;
            }
            NodeTree.AddElement(root, false);
            NodeTree.AddProcessingNode(ProcessingNodeStatus.Processing);
            return QueryState.qsOk;
        }

        /// <summary>
        /// Clears the list selection and announces that items are being fetched before loading the
        /// new node's data.
        /// </summary>
        protected void NodeTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (m_silent_mode)
            {
                return;
            }

            mPublisher.GetMainForm().GetList().SelectedIndices.Clear();
            mPublisher.Notify(UGCommand.GettingNodeItems, null);
            UGTreeNode node = e.Node as UGTreeNode;
            GetNodeData(node);
        }

        /// <summary>
        /// Loads a selected node's data: sets the filter, points the list at the node, asks for
        /// items only when some are still missing, then asks for preview data.
        /// </summary>
        private void GetNodeData(UGTreeNode node)
        {
            if (node == null) return;
            if ((DateTime.Now - _prevGetNodeDataTime).TotalMilliseconds < 100)
                return;

            if (node.IsFake)
            {
                return;
            }

            ObjId id = UGTree.GetObjId(node.node_info);
            ObjCount cnt = new ObjCount();
            cnt.obj_id = id;
            mPublisher.SetFilter(id.Id);
            // NodeView nodes only send the node to the list; other modes also send check state and
            // item total so the list can show progress.
            if (node.node_info.ListMode == ListMode.NodeView)
            {
                mPublisher.Notify(UGCommand.SetListCurNode, cnt);
            }
            else
            {
                cnt.state = node.StateImageIndex;
                cnt.count = node.TotalItemsCount;
                // A known total sets progress from 0 to that total, for example 0 to 250; with no
                // total, -1 and -1 are passed.
                if (node.TotalItemsCount > 0)
                {
                    mPublisher.SetStatus(StatusMessagePriority.MP_GETITEMS,
                                         UGStrings.StGetItemsText, 0, (int)node.TotalItemsCount);
                }
                else
                {
                    mPublisher.SetStatus(StatusMessagePriority.MP_GETITEMS,
                                         UGStrings.StGetItemsText, -1, -1);
                }
                mPublisher.Notify(UGCommand.SetListCurNode, cnt);
                // Items are fetched again only when the loaded count differs from the total;
                // MsvView nodes are skipped here and get a first page below instead.
                if (node.ItemsCount != node.TotalItemsCount)
                {
                    if (node.node_info.ListMode != ListMode.MsvView)
                    {
                        node.ItemsCount = 0;
                        node.ItemsAsked = true;
                        mPublisher.GetItems(id);
                    }
                }
            }
            mPublisher.Notify(UGCommand.GettingPreviewNode, id);
            node.WaitForPreview = true;
            mPublisher.GetDataNode(id);

            // Focusing the control can raise NodeTree's GotFocus, so the flag is cleared around
            // Focus to stop a repeated request for the same node.
            _needGetNode = false;
            this.Focus();
            _needGetNode = true;
            // MsvView nodes hide the list, reset and show the page controls, and load the first
            // page; any other mode hides the page controls.
            if (node.node_info.ListMode == ListMode.MsvView)
            {
                mPublisher.Notify(UGCommand.ClearList, null);
                mPublisher.Notify(UGCommand.HideCtrl, "UGListControl");
                mPublisher.Notify(UGCommand.GetCheckedTreeNode, id);
                mPublisher.Notify(UGCommand.ResetMsvPages, null);
                mPublisher.Notify(UGCommand.DisableMsvPages, null);
                mPublisher.Notify(UGCommand.ShowMsvPages, null);
                mPublisher.GetItemsFirstPage(cnt.obj_id);
            }
            else
            {
                mPublisher.Notify(UGCommand.HideMsvPages, null);
            }
        }


        /// <summary>
        /// Asks for a node's children once on its first expand; the flag keeps later expands from
        /// asking again, and the tree root id never asks.
        /// </summary>
        protected void NodeTree_AfterExpand(object sender, TreeViewEventArgs e)
        {
            UGTreeNode node = e.Node as UGTreeNode;
            if (node != null)
            {
                ObjId id = UGTree.GetObjId(node.node_info);
                if (id.Id != UGTree.TREE_ROOT && !node.NodesAsked)
                {
                    node.NodesAsked = true;
                    mPublisher.GetSubLayer(id);
                }
            }
        }

        /// <summary>
        /// Handles commands broadcast by the publisher; unknown commands go to the base class, and
        /// all of them are dropped while the dialog is open.
        /// </summary>
        public override void Notification(UGCommand command, object obj)
        {
            if (!AcceptNotify)
                return;

            switch (command)
            {
                case UGCommand.ClearCtrl:
                    {
                        var del = new EmptyDel(() =>
                        {
                            // A new list is made rather than cleared, and the root reference is
                            // dropped along with the nodes, so the next root is treated as the
                            // first one.
                            this.SelectedNodes = new List<UGTreeNode>();
                            NodeTree.Nodes.Clear();
                            NodeTree.RootNode = null;
                            mPublisher.Notify(UGCommand.CheckStateInform, false);
                        });

                        if (this.InvokeRequired)
                        {
                            this.BeginInvoke(del);
                        }
                        else
                        {
                            del();
                        }
                    }
                    break;
                // Invoke, not BeginInvoke, is used here so the image list is complete before the
                // sender goes on; silent preparation waits on im_list_getted.
                case UGCommand.SetImageList:
                    {
                        var del = new EmptyDel(() =>
                            {
                                // Image order is: the two process images, the images passed in, a
                                // transparent icon, then the folder icon when the helper returns
                                // one.
                                this.NodeTree.StateImageList = this.CheckBoxStateList;
                                this.NodeTree.ImageList = this.ProcessImagelist;
                                NodeTree.ImageList.ColorDepth = ColorDepth.Depth32Bit;
                                // On OS version 5.0, the list is rebuilt at 16-bit depth, and the
                                // process images are copied in first so their indices stay 0 and
                                // 1.
                                if ((Environment.OSVersion.Version.Major == 5) && (Environment.OSVersion.Version.Minor == 0))
                                {
                                    NodeTree.ImageList = new ImageList();
                                    NodeTree.ImageList.ColorDepth = ColorDepth.Depth16Bit;
                                    foreach (Image im in ProcessImagelist.Images)
                                    {
                                        NodeTree.ImageList.Images.Add(im);
                                    }
                                }
                                foreach (Image im in ((ImageList)obj).Images)
                                {
                                    NodeTree.ImageList.Images.Add(im);
                                }
                                NodeTree.ImageList.Images.Add(CreateTransparentIcon());
                                Icon icon = TAFactory.IconPack.IconHelper.GetAssociatedFolderIcon("1", TAFactory.IconPack.IconFlags.Icon);
                                if (icon != null)
                                {
                                    NodeTree.ImageList.Images.Add(icon);
                                }
                                im_list_getted = true;
                            });
                        if (this.InvokeRequired)
                        {
                            this.Invoke(del);
                        }
                        else
                        {
                            del();
                        }
                    }
                    break;
                case UGCommand.ListItemAdded:
                    {
                        ItemInfo item = (ItemInfo)obj;
                        UGTreeNode parentTreeNode = NodeTree.FindNode(item.Description.obj_id.Parent, NodeTree.Nodes);
                        // Updates the status for an item added to the list, only when its parent
                        // node is in the tree and its data is not absent.
                        if ((parentTreeNode != null) && (item.Description.DataState != DataState.DataAbsent))
                        {
                            mPublisher.SetStatus(StatusMessagePriority.MP_GETITEMS,
                                                 UGStrings.StGetItemsText, -1, -4);
                        }
                    }
                    break;
                case UGCommand.DspchNotifyGot:
                    {
                        var notify = (Notify)obj;
                        // When an NDR request completes in normal mode, the root's children are
                        // replaced by an Ndr placeholder and checkboxes are turned off.
                        if (notify.Code == NotifyCode.NDRRequestCompleted)
                        {
                            var del = new MethodInvoker(() =>
                                {
                                    try
                                    {
                                        if (!m_silent_mode)
                                        {
                                            var rootNode = NodeTree.GetRootNode();
                                            if (rootNode != null)
                                            {
                                                // The swap happens for any description but
                                                // "Internal"; for "Internal", only when the root
                                                // still holds just the processing placeholder.
                                                if ((notify.Description != "Internal") ||
                                                    ((rootNode.Nodes.Count == 1) &&
                                                     (rootNode.Nodes[0].Text == UGStrings.ProcessingText)))
                                                {
                                                    rootNode.Nodes.Clear();
                                                    rootNode.StateImageIndex = 0;
                                                    NodeTree.AddProcessingNode(ProcessingNodeStatus.Ndr);

                                                    NodeTree.HideCheckBox(rootNode);
                                                    foreach (UGTreeNode node in rootNode.Nodes)
                                                    {
                                                        NodeTree.HideCheckBox(node);
                                                    }
                                                    NodeTree.EnableCheckBoxes = false;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        mPublisher.Log(LogType.error, String.Format("Exception was raised. Message: {0};\nStack: {1}", ex.Message, ex.StackTrace));
                                    }
                                }
                                );

                            if (this.InvokeRequired)
                            {
                                this.BeginInvoke(del);
                            }
                            else
                            {
                                del();
                            }
                        }

                        // On Hide, product "msr" drops the processing node, then the root is
                        // selected, which goes through AfterSelect; Invoke waits for this.
                        if (notify.Code == NotifyCode.Hide)
                        {
                            var del1 = new MethodInvoker(() =>
                            {
                                if (mPublisher.Inst.CurrentProduct.ToLower() == "msr")
                                    NodeTree.DeleteProcessingNode();
                                NodeTree.SelectedNode = NodeTree.GetRootNode();
                            });
                            this.Invoke(del1);
                        }
                        break;
                    }

                case UGCommand.ItemCheckChanged:
                    {
                        // Works out a node's check state from its children and its checked item
                        // count, only while list checks are accepted.
                        if (NodeTree.accept_list_checks)
                        {
                            ObjCount cnt = (ObjCount)obj;
                            ulong cntToCount = cnt.count;
                            UGTreeNode treeItem = NodeTree.FindNode(cnt.obj_id, NodeTree.Nodes);

                            if (treeItem != null)
                            {
                                treeItem.CheckedItemsCount = cntToCount;

                                bool allChecked = true;
                                bool atLeastOneChecked = false;
                                // allChecked stays true only if every child is in state 1;
                                // atLeastOneChecked becomes true if any child is in state 1 or 2;
                                // with no children, allChecked stays true.
                                foreach (TreeNode node in treeItem.Nodes)
                                {
                                    if (node.StateImageIndex == 0 || node.StateImageIndex == 2)
                                        allChecked = false;
                                    if (node.StateImageIndex != 0)
                                        atLeastOneChecked = true;
                                }

                                // A lone fake child under a node not fully loaded counts as
                                // nothing checked.
                                if (treeItem.Nodes.Count == 1 && !treeItem.AllNodesGot)
                                {
                                    var singleChildNode = treeItem.Nodes[0] as UGTreeNode;
                                    if (singleChildNode != null && singleChildNode.node_info.Description.obj_id.Id == UGTree.FAKEELEM) //empty/processing cases
                                    {
                                        allChecked = false;
                                        atLeastOneChecked = false;
                                    }
                                }

                                // Example with TotalItemsCount 10 and three children in state 1,
                                // all loaded: a count of 10 gives 1 and a count of 4 gives 2; no
                                // checked children and a count of 0 gives 0.
                                if ((!allChecked || treeItem.TotalNodesCount == 0) && (!atLeastOneChecked) && (cntToCount == 0))
                                {
                                    treeItem.StateImageIndex = 0;
                                }
                                else
                                {
                                    if ((allChecked || !treeItem.AllNodesGot) && (cntToCount >= treeItem.TotalItemsCount))
                                    {
                                        treeItem.StateImageIndex = 1;
                                    }
                                    else if (atLeastOneChecked || (cntToCount > 0))
                                    {
                                        treeItem.StateImageIndex = 2;
                                    }
                                    else
                                    {
                                        treeItem.StateImageIndex = 0;
                                    }

                                    // A node that ends unchecked also has its checked item count
                                    // reset to 0.
                                    if (treeItem.StateImageIndex == 0)
                                    {
                                        treeItem.CheckedItemsCount = 0;
                                    }
                                }
                                // The new state is passed to SetParentState after every
                                // evaluation.
                                NodeTree.SetParentState(treeItem);
                            }
                        }
                    }
                    break;
                case UGCommand.GetCheckedElementsForRecover:
                    {
                        // The caller passes in a list to fill; silent mode adds only the last
                        // root, while normal mode asks the tree to collect checked elements from
                        // the root.
                        List<ObjId> list = (List<ObjId>)obj;
                        if (m_silent_mode)
                        {
                            list.Add(m_root_obj);
                        }
                        else
                        {
                            if (NodeTree.GetRootNode() != null)
                            {
                                NodeTree.FillCheckedElementsList(list, NodeTree.GetRootNode());
                            }
                        }
                    }
                    break;
                case UGCommand.DeleteProcessing:
                    NodeTree.DeleteProcessingNode();
                    break;
                case UGCommand.TreeCheckRoot:
                    {
                        var del = new EmptyDel(() =>
                        {
                            UGTreeNode node = NodeTree.GetRootNode();
                            if (node != null)
                            {
                                if (mPublisher.Inst.CurrentProduct.ToLower() == "msr")
                                    NodeTree.DeleteProcessingNode();
                                // The root is set to 0 before SetNextState, so the result does not
                                // depend on its earlier state.
                                node.StateImageIndex = 0;
                                NodeTree.SetNextState(node);
                            }
                        });
                        if (this.InvokeRequired)
                        {
                            this.BeginInvoke(del);
                        }
                        else
                        {
                            del();
                        }
                    }
                    break;

                case UGCommand.EnableTreeCheckBoxes:
                    {
                        MethodInvoker del =
                            () =>
                                {
                                    NodeTree.EnableCheckBoxes = (bool)obj;
                                    // Turning checkboxes off hides them on the root and its direct
                                    // children only.
                                    if (!((bool)obj))
                                    {
                                        UGTreeNode node = NodeTree.GetRootNode();
                                        if (node != null)
                                        {
                                            NodeTree.HideCheckBox(node);
                                            foreach (UGTreeNode child in node.Nodes)
                                            {
                                                NodeTree.HideCheckBox(child);
                                            }
                                        }
                                    }
                                };
                        
                        if (this.InvokeRequired)
                        {
                            this.BeginInvoke(del);
                        }
                        else
                        {
                            del();
                        }

                    }
                    break;


                case UGCommand.GotSearchItem:
                    {
                        this.AddItemToNode((ItemInfo)obj);
                    }
                    break;

                case UGCommand.SearchItemChecked:
                    {
                        CheckElement((ItemInfo)obj);
                    }
                    break;

                case UGCommand.EnableTreeCheckProcessing:
                    {
                        // Switches whether ItemCheckChanged commands are processed.
                        NodeTree.accept_list_checks = (bool)obj;
                    }
                    break;

                case UGCommand.SelectNode:
                    {
                        BaseId nodeId = (BaseId)obj;
                        // Invoke waits until the node is selected before Notification returns.
                        MethodInvoker mi = delegate { NodeTree.SelectNode(nodeId); };
                        if (this.InvokeRequired)
                        {
                            this.Invoke(mi);
                        }
                        else
                        {
                            mi();
                        }
                    }
                    break;

                case UGCommand.ListFillCompleted:

                    var node1 = (UGTreeNode)NodeTree.SelectedNode;
                    // Clears the progress display once every item of the selected node is loaded.
                    if (node1.ItemsCount == node1.TotalItemsCount)
                    {
                        mPublisher.SetStatus(StatusMessagePriority.MP_GETITEMS,
                            UGStrings.StGetItemsText, -1, -1);
                    }
                    
                    break;

                case UGCommand.AddProcessingNode:
                    {
                        MethodInvoker mi = new MethodInvoker(() =>
                        {
                            // A processing node is added only when the tree has exactly one
                            // top-level node, and checkboxes are hidden on all of the root's
                            // children.
                            if (NodeTree.Nodes.Count == 1)
                            {
                                NodeTree.AddProcessingNode(ProcessingNodeStatus.Processing);
                                foreach (UGTreeNode node in NodeTree.RootNode.Nodes)
                                {
                                    NodeTree.HideCheckBox(node);
                                }
                            }
                        });

                        if (this.InvokeRequired)
                        {
                            this.Invoke(mi);
                        }
                        else
                        {
                            mi();
                        }
                    }

                    break;
                default:
                    base.Notification(command, obj);
                    break;
            }
        }

        /// <summary>
        /// Copies the checked flag onto the matching item of its parent node, matched by Id and
        /// SubId, and stops at the first match.
        /// </summary>
        private void CheckElement(ItemInfo itemInfo)
        {
            var node = GetItemParentNodeById(itemInfo.Description);
            if (node != null)
            {
                var nodeInfo = node.node_info;
                for (int i = 0; i < nodeInfo.Items.Count; ++i)
                {
                    if (
                        nodeInfo.Items[i].Description.Id == itemInfo.Description.Id &&
                        nodeInfo.Items[i].Description.SubId == itemInfo.Description.SubId
                    )
                    {
                        nodeInfo.Items[i].Checked = itemInfo.Checked;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a found search item to its parent node, but only for NoView nodes and only when the
        /// node is the item's direct parent.
        /// </summary>
        private void AddItemToNode(ItemInfo item)
        {
            var node = GetItemParentNodeById(item.Description);
            if (node == null) 
                return;

            var nodeInfo = node.node_info;
            if (nodeInfo == null || nodeInfo.ListMode != ListMode.NoView)
                return;

            // The item takes the node's check: state 1 gives true, while 0 and partial 2 give
            // false.
            int nodeCheck = NodeTree.GetCheck(node);
            if (nodeCheck == 2)
            {
                nodeCheck = 0;
            }

            item.Checked = Convert.ToBoolean(nodeCheck);
            if (item.Description.obj_id.Parent.Id == nodeInfo.Description.obj_id.Id)
            {
                node.AddItemInfo(item);
            }
        }

        /// <summary>
        /// In silent mode, selection is refused, so the file rows cannot be selected.
        /// </summary>
        private void NodeTree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (m_silent_mode)
            {
                e.Cancel = true;
            }
        }

        public UGTreeNode GetItemParentNodeById(ObjId objId)
        {
            return NodeTree.FindParentNodeById(objId, NodeTree.Nodes);
        }
        internal UGTreeNode GetParentItem(UGTreeNode node)
        {
            if (node != null)
            {
                if (node.Parent != null)
                {
                    return (UGTreeNode)node.Parent;
                }
            }
            return null;
        }
        public UGTreeNode GetRootItem()
        {
            return NodeTree.GetRootNode();
        }

        public UGTree GetTree()
        {
            return NodeTree;
        }

        /// <summary>
        /// Adds each node of a fetched path through OnGetNode, from the last entry to the first,
        /// then shows the search item that was waiting for this object and removes it from the
        /// waiting list.
        /// </summary>
        private QueryState AfterGetHierarchy(ObjId obj, string fullPath, List<NodeInfo> nodes)
        {
            for (int i = nodes.Count - 1; i >= 0; --i)
            {
                this.OnGetNode(nodes[i]);
            }
            int pos = mPublisher.GetMainForm().GetSearchControl().GetHtmlCtrl().GetWaitingItemPos(obj);
            if (pos != -1)
            {
                ItemInfo item = mPublisher.GetMainForm().GetSearchControl().GetHtmlCtrl().GetWaitingItem(pos);
                mPublisher.GetMainForm().GetSearchControl().GetHtmlCtrl().OnSearchItemFound(item);
                mPublisher.GetMainForm().GetSearchControl().GetHtmlCtrl().EraseWaitingItemAt(pos);
            }
            mPublisher.GetMainForm().GetSearchControl().ProcessButtons();
            return QueryState.qsOk;
        }

        /// <summary>
        /// Moves this control into a modal dialog to pick search nodes, then moves it back to the
        /// first tab page and restores the checks it had before.
        /// </summary>
        public void ShowTreeDialog()
        {
            Form dlg = new Form();
            CreateTreeDialogAppearance(dlg);

            // AfterSelect is detached during the dialog so ticking and selecting there do not load
            // node data.
            NodeTree.AfterSelect -= new TreeViewEventHandler(NodeTree_AfterSelect);

            // A new dictionary is needed because SaveNodesCheckState uses Add, which would throw
            // on nodes saved by an earlier dialog.
            OriginalNodesChecks = new Dictionary<UGTreeNode, int>();
            SaveNodesCheckState(GetRootItem());
            ResetNodesCheckState(GetRootItem());

            NodeTree.RememberChecks = false;

            if (SelectedNodes != null)
                SetSelectedNodes(this.SelectedNodes);

            // Commands are ignored while the modal dialog runs.
            this.AcceptNotify = false;
            DialogResult result = dlg.ShowDialog();

            
            // The selection is rebuilt even on Cancel, so the next dialog opens with the ticks
            // left in this one, but only OK sends them to the search control.
            SelectedNodes.Clear();

            GetSelectedNodes(GetRootItem(), ref SelectedNodes);

            if (result == DialogResult.OK)
            {
                SelectedString = CollectNames();

                mPublisher.GetMainForm().GetSearchControl().SetSearchInText(SelectedString);
                mPublisher.GetMainForm().GetSearchControl().SetSelectedNodes(SelectedNodes);
            }
            this.AcceptNotify = true;

            // The control is re-parented before the dialog is disposed; otherwise it would be
            // disposed along with the form.
            mPublisher.GetMainForm().GetTabPage(0).Controls.Add(this);
            dlg.Dispose();
            NodeTree.RememberChecks = true;
            // All states are cleared first, then the saved ones are written back, and checked
            // parents spread 1 down to their children.
            ResetNodesCheckState(GetRootItem());
            RestoreNodesChecks();

            NodeTree.AfterSelect += new TreeViewEventHandler(NodeTree_AfterSelect);

            if (GetRootItem() != null)
            {
                GetRootItem().Expand();
            }

            // Placed at -1,-1 and one pixel larger than the tab page, and anchored on all sides so
            // it resizes with it.
            this.Dock = DockStyle.None;
            this.Left = -1;
            this.Top = -1;
            this.Width = mPublisher.GetMainForm().GetTabPage(0).Width + 1;
            this.Height = mPublisher.GetMainForm().GetTabPage(0).Height + 1;
            this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        }

        /// <summary>
        /// Lays out the 550x480 dialog: the tree is docked at the top, 480-45-6-23 = 406 high, with
        /// Cancel at left 550-6-75-15 = 454 and top 480-20-23-20 = 417, and OK at left 454-6-75 =
        /// 373.
        /// </summary>
        private void CreateTreeDialogAppearance(Form dlg)
        {
            dlg.Height = 480;
            dlg.Width = 550;
            dlg.Text = "Search in: ";
            dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.ShowInTaskbar = false;
            dlg.MaximizeBox = false;
            dlg.MinimizeBox = false;

            // Adding this control to the dialog takes it out of its current parent.
            dlg.Controls.Add(this);
            this.Height = dlg.Height - 45 - 6 - 23;
            this.Dock = DockStyle.Top;

            Button bOk = new Button();
            bOk.Text = "&OK";
            bOk.Click += new EventHandler(TreeDlg_bOk_Click);
            bOk.Height = 23;
            bOk.Width = 75;
            Button bCancel = new Button();
            bCancel.Text = "&Cancel";
            bCancel.Click += new EventHandler(TreeDlg_bCancel_Click);
            bCancel.Height = 23;
            bCancel.Width = 75;
            dlg.Controls.Add(bCancel);
            dlg.Controls.Add(bOk);
            bCancel.Left = dlg.Width - 6 - bCancel.Width - 15;
            bCancel.Top = dlg.Height - 20 - bCancel.Height - 20;
            bOk.Left = bCancel.Left - 6 - bOk.Width;
            bOk.Top = bCancel.Top;

            dlg.AcceptButton = bOk;
            dlg.CancelButton = bCancel;
        }
        /// <summary>
        /// Re-ticks each saved node found by base id, spreads the tick to its descendants and
        /// passes it to SetParentState; with no saved nodes, every check is cleared.
        /// </summary>
        private void SetSelectedNodes(List<UGTreeNode> SelectedNodes)
        {
            foreach (UGTreeNode node in SelectedNodes)
            {
                UGTreeNode foundNode = NodeTree.FindNode(node.node_info.Description.base_id, NodeTree.Nodes);
                if (foundNode != null)
                {
                    foundNode.StateImageIndex = 1;
                    SetChildStates(foundNode, foundNode.StateImageIndex);
                    NodeTree.SetParentState(foundNode);
                }
            }
            if (SelectedNodes.Count == 0)
            {
                ResetNodesCheckState(NodeTree.GetRootNode());
            }
        }

        /// <summary>
        /// Both buttons close their parent form with a result that ShowDialog returns to
        /// ShowTreeDialog.
        /// </summary>
        void TreeDlg_bOk_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            Form f = (Form)b.Parent;
            f.DialogResult = DialogResult.OK;
            f.Close();
        }

        void TreeDlg_bCancel_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            Form f = (Form)b.Parent;
            f.DialogResult = DialogResult.Cancel;
            f.Close();
        }

        /// <summary>
        /// Builds the search scope text: no selection, or a selected root, gives the whole-database
        /// text; otherwise each node's full path is followed by "; ", skipping processing and fake
        /// nodes, for example "Db\A; Db\B; ".
        /// </summary>
        private string CollectNames()
        {
            string nameStr = "";
            if (SelectedNodes.Count == 0)
            {
                return UGStrings.EntireDbText;
            }

            foreach (UGTreeNode node in SelectedNodes)
            {
                // A root in the list replaces any names gathered so far and ends the loop.
                if (node.Parent == null)
                {
                    nameStr = UGStrings.EntireDbText;
                    break;
                }
                if ((node.node_info.Description.Id != UGTree.PROCESS) && (node.node_info.Description.Id != UGTree.FAKEELEM))
                {
                    nameStr += node.FullPath + "; ";
                }
            }
            return nameStr;
        }

        /// <summary>
        /// Collects the top-level nodes of each fully checked branch: a checked node is added
        /// without going into it, a partial node is walked into, and the root is added only if it
        /// is top-level and checked.
        /// </summary>
        private void GetSelectedNodes(UGTreeNode root, ref List<UGTreeNode> list)
        {
            if (root == null) return;
            if ((root.Parent == null) && (root.StateImageIndex == 1))
            {
                list.Add(root);
            }
            foreach (UGTreeNode node in root.Nodes)
            {
                if (node.StateImageIndex == 1)
                {
                    list.Add(node);
                }
                if (node.StateImageIndex == 2)
                {
                    GetSelectedNodes(node, ref list);
                }
            }
        }

        /// <summary>
        /// Saves the state of a top-level node and of every descendant; Add throws if a node is
        /// already in the dictionary.
        /// </summary>
        private void SaveNodesCheckState(UGTreeNode node)
        {
            if (node == null) return;
            if (node.Parent == null)
            {
                OriginalNodesChecks.Add(node, node.StateImageIndex);
            }
            foreach (UGTreeNode nd in node.Nodes)
            {
                OriginalNodesChecks.Add(nd, nd.StateImageIndex);
                SaveNodesCheckState(nd);
            }
        }

        /// <summary>
        /// Sets the node and all its descendants to unchecked.
        /// </summary>
        public void ResetNodesCheckState(UGTreeNode node)
        {
            if (node == null) return;
            node.StateImageIndex = 0;
            foreach (UGTreeNode nd in node.Nodes)
            {
                ResetNodesCheckState(nd);
            }
        }

        /// <summary>
        /// Finds each saved node by base id, writes its saved state back, and spreads a checked
        /// state to its children.
        /// </summary>
        private void RestoreNodesChecks()
        {
            foreach (KeyValuePair<UGTreeNode, int> pair in OriginalNodesChecks)
            {
                UGTreeNode foundNode = NodeTree.FindNode(pair.Key.node_info.Description.base_id, NodeTree.Nodes);
                if (foundNode != null)
                {
                    foundNode.StateImageIndex = pair.Value;
                    SetChildStates(foundNode, foundNode.StateImageIndex);
                }
            }
        }

        /// <summary>
        /// Only a checked state spreads down, to all descendants; other states leave the children
        /// as they are.
        /// </summary>
        private void SetChildStates(UGTreeNode node, int state)
        {
            if (state == 1)
            {
                foreach (UGTreeNode child in node.Nodes)
                {
                    child.StateImageIndex = state;
                    SetChildStates(child, state);
                }
            }
        }
    }
}
