/*
 * Shows NodeInfo records as UGTreeNode items linked by parent ids, adding fake children (ids
 * FAKEELEM and PROCESS) while content is pending and removing them later. Checkboxes are state
 * images drawn once from the Button theme into indexes 0 unchecked, 1 checked and 2 mixed. A
 * state-icon click or Space runs SetNextState, which pushes the state down through SetChildStates
 * and reports each change via SendNodeCheckState to the UGController of the parent UGContainer. It
 * then climbs with SetParentState to the root, where checked nodes and items are recounted. Node
 * additions and text edits are marshalled through Invoke or BeginInvoke onto the control's thread.
 */
namespace WELVATOR.UGControls
{
    using AsyncClient.DataTypes.Enums;
    using AsyncClient.DataTypes.Full;
    using CustomControls.OS;
    using MyVisualStyleApp;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using WELVATOR.ServiceClasses;
    using WELVATOR.UserControls;

    public class UGTree : TreeView
    {
        /// <summary>
        /// Parameterless delegate wrapping the UI work that the methods below hand to Invoke or
        /// BeginInvoke.
        /// </summary>
        public delegate void EmptyDel();

        /// <summary>
        /// Passed by ref with TVM_HITTEST: OnClick fills pt in client coordinates and reads flags
        /// back, and the sequential layout keeps the fields in declared order for the native call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TV_HITTESTINFO
        {
            public Point pt;
            public TVHit flags;
            public IntPtr hItem;
        }

        public enum TreeViewMessages : int
        {
            TV_FIRST = 0x1100,
            TVM_HITTEST = 0x1111,

        };
        /// <summary>
        /// HideCheckBox uses these: the mask limits TVM_SETITEM to the state field, and a zero
        /// state under the state-image mask removes the node's checkbox image.
        /// </summary>
        public const int TVIF_STATE = 8;
        public const int TVIS_STATEIMAGEMASK = 0xF000;
        public const int TV_FIRST = 0x1100;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, TreeViewMessages msg, int wParam, ref TV_HITTESTINFO lParam);

        public const int TVM_SETITEM = 0x113f;

        /// <summary>
        /// Set by AddElement to the latest node whose parent id is the default ObjId; the
        /// processing-node methods do nothing while it is null.
        /// </summary>
        public UGTreeNode RootNode { get; set; }

        public bool EnableCheckBoxes { get; set; }

        /// <summary>
        /// TREE_ROOT marks a node that ControlAdd expands on arrival; PROCESS and FAKEELEM are ids
        /// for fake nodes, built by CreateObjId with only Id set, so all fake nodes of one kind
        /// share one id.
        /// </summary>
        public const ulong TREE_ROOT = 1;
        public const ulong PROCESS = 0xFFFFFFFFFFFFFFFF;
        public const ulong FAKEELEM = 0xFFFFFFFFFFFFFFFE;

        /// <summary>
        /// Set once the state images have been built from the theme, so later paint messages go to
        /// the base handler.
        /// </summary>
        private bool _ThemeOpened;
        /// <summary>
        /// Counters reset at the root by SetParentState, filled by FillCheckedElementsList and then
        /// published with FillCheckedElementsCount.
        /// </summary>
        private int _checkedNodesCount;
        private int _checkedItemsCount;

        /// <summary>
        /// Внутренний указатель, который нам нужно освободить после использования темы
        /// </summary>
        private IntPtr _Theme = IntPtr.Zero;

        /// <summary>
        /// Lowered only while SendNodeCheckState sends NodeCheckChanged and raised again
        /// afterwards, so code reading it during that notification sees false.
        /// </summary>
        public bool accept_list_checks = true;
        /// <summary>
        /// When false, SendNodeCheckState sends nothing, ControlAdd skips CheckStateInform, and
        /// SetParentState stops at the root without recounting.
        /// </summary>
        public bool RememberChecks = true;
        
        public UGTree()
        {
            // Double buffering, with all painting done in the paint message, avoids flicker while
            // nodes change.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            RootNode = null;
        }

        /// <summary>
        /// Closes the theme that the first paint opened.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_Theme != IntPtr.Zero)
            {
                NativeMethods.CloseThemeData(_Theme);
                // Zeroing the handle keeps a second Dispose call from closing it again.
                _Theme = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        public UGTreeNode GetRootNode()
        {
            return RootNode;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
        }

        /// <summary>
        /// Walks the subtree depth-first: children whose id equals a fresh FAKEELEM id get the
        /// canceled text, and all other children are searched recursively, so the children of fake
        /// nodes are not visited.
        /// </summary>
        public void CancelTree(UGTreeNode node)
        {
            foreach (UGTreeNode child in node.Nodes)
            {
                if (child.node_info.Description.obj_id == CreateFakeNodeInfo(child.node_info.Description.obj_id).Description.obj_id)
                {
                    // Each iteration captures its own node, so a BeginInvoke that runs after the
                    // loop still renames the right child.
                    UGTreeNode canceledNode = child;
                    UGTree.EmptyDel method = delegate {
                        canceledNode.Text = UGStrings.NodeCanceledText;
                    };
                    if (this.InvokeRequired)
                    {
                        // BeginInvoke queues the rename without waiting, so the walk goes on while
                        // the UI thread applies it.
                        BeginInvoke(method);
                    }
                    else
                    {
                        method();
                    }
                }
                else
                {
                    CancelTree(child);
                }
            }
        }

        /// <summary>
        /// Adds a node under its parent and returns it. Without useBreadthFirst, an existing node with
        /// the same id is returned instead, so repeated deliveries do not duplicate. With
        /// useBreadthFirst there is no duplicate check and the parent is looked up breadth-first. If
        /// no parent is found, the node is returned without being added to the tree.
        /// </summary>
        public UGTreeNode AddElement(NodeInfo node, bool useBreadthFirst = false)
        {
            UGTreeNode newNode = new UGTreeNode(node.Name, node);
            // New nodes start unchecked; ControlAdd raises this to checked when the parent's state
            // image is checked.
            newNode.StateImageIndex = 0;
            if (!useBreadthFirst)
            {
                UGTreeNode existingNode = FindNode(node.Description.obj_id, Nodes);
                if (existingNode != null)
                {
                    return existingNode;
                }
            }
            // A parent equal to the default ObjId marks a top-level node, and each such node
            // replaces RootNode.
            if (node.Description.Parent == new ObjId())
            {
                ControlAdd(Nodes, newNode, false);
                RootNode = newNode;
                return newNode;
            }
            UGTreeNode parentNode = null;
            if (!useBreadthFirst)
            {
                parentNode = FindNode(node.Description.Parent, Nodes);
            }
            else
            {
                parentNode = FindElementBreadthFirst(node.Description.Parent, Nodes);
            }
            if (parentNode != null)
            {
                // A FAKEELEM child shown while the parent's content was pending is removed before
                // the first real child is added; Invoke waits, so the removal is done before
                // ControlAdd runs.
                ObjId fakeId = CreateObjId(FAKEELEM);

                UGTreeNode fake = FindNode(fakeId, parentNode.Nodes);
                if (fake != null)
                {
                    UGTree.EmptyDel method = delegate {
                        BeginUpdate();
                        fake.Remove();
                        EndUpdate();
                    };
                    Invoke(method);
                }

                // The child copies the parent's Checked flag; the checkbox image itself is
                // inherited inside ControlAdd.
                newNode.Checked = parentNode.Checked;
                ControlAdd(parentNode.Nodes, newNode, false);
                return newNode;
            }
            // With no parent found, the caller still gets a node, but it is not in the tree, so
            // later FindNode calls will not see it.
            return newNode;
        }

        /// <summary>
        /// For sub counts, first adds a fake Processing child to a childless node so it gets an
        /// expander, then appends the count to the text when the node's CountType matches the kind
        /// of count.
        /// </summary>
        public void AddSubCount(ObjId obj, int count, bool is_sub)
        {
            UGTreeNode targetNode = FindNode(obj, Nodes);
            if (targetNode != null)
            {
                if (is_sub && (count > 0) && (targetNode.Nodes.Count == 0))
                {
                    NodeInfo fakeNodeInfo = CreateFakeNodeInfo(targetNode.node_info.Description.obj_id);
                    UGTreeNode node = new UGTreeNode(UGStrings.ProcessingText, fakeNodeInfo);
                    node.IsFake = true;
                    // The FAKEELEM id keeps ControlAdd from counting this child in
                    // TotalNodesCount, and process=true keeps it from setting AllNodesGot.
                    ControlAdd(targetNode.Nodes, node, true);
                }
                if (targetNode.node_info.CountType != SubView.SV_None)
                {
                    if (is_sub && (targetNode.node_info.CountType == SubView.SV_Total))
                    {
                        return;
                    }
                    // The suffix goes onto the current text, e.g. Inbox with count 5 becomes Inbox
                    // (5); a second matching call appends another suffix.
                    string text = targetNode.Text + string.Format(" ({0})", count.ToString());
                    // SV_Sub nodes show sub counts and SV_Total nodes show totals; SV_None nodes
                    // keep their text.
                    if ((is_sub && (targetNode.node_info.CountType == SubView.SV_Sub)) || (!is_sub && (targetNode.node_info.CountType == SubView.SV_Total)))
                    {
                        ModifyNodeText(targetNode, text);
                    }
                }
            }
        }

        /// <summary>
        /// Callers use only the id, comparing it against FAKEELEM; Parent is copied from par.Parent
        /// rather than from par.
        /// </summary>
        private NodeInfo CreateFakeNodeInfo(ObjId par)
        {
            ObjId objId = CreateObjId(FAKEELEM);
            NodeInfo nodeInfo = new NodeInfo();
            nodeInfo.Description.obj_id = objId;
            nodeInfo.Description.Parent = par.Parent;
            return nodeInfo;
        }

        /// <summary>
        /// Writes each node's text and Id depth-first, indenting two more spaces per level.
        /// </summary>
        private void DumpTreeNode(StreamWriter log, TreeNodeCollection col, string tab)
        {
            string str = "  " + tab;
            string format = "Name is {0}, id is {1}";
            foreach (UGTreeNode node in col)
            {
                log.WriteLine(str + string.Format(format, node.Text, node.node_info.Description.Id));
                DumpTreeNode(log, node.Nodes, str);
            }
        }

        /// <summary>
        /// Adds a fake child under RootNode whose text reflects the status, then expands the root;
        /// with no root nothing happens.
        /// </summary>
        public void AddProcessingNode(ProcessingNodeStatus status)
        {
            if (RootNode != null)
            {
                ObjId objId = CreateObjId(PROCESS);
                NodeInfo nodeInfo = new NodeInfo();
                nodeInfo.Description.obj_id = objId;
                UGTreeNode node = null;
                if (status == ProcessingNodeStatus.Processing)
                {
                    node = new UGTreeNode(UGStrings.ProcessingText, nodeInfo);
                }
                else if (status == ProcessingNodeStatus.Ndr)
                {
                    node = new UGTreeNode(UGStrings.NdrText, nodeInfo);
                }
                else
                {
                    node = new UGTreeNode(UGStrings.NodeCanceledText, nodeInfo);
                }

                // Image indexes 0 and 1 belong to these fake nodes; ControlAdd shifts real icons
                // by 2 and leaves the indexes of PROCESS nodes alone.
                if (status == ProcessingNodeStatus.Processing)
                {
                    node.ImageIndex = 0;
                    node.SelectedImageIndex = 0;
                }
                else
                {
                    node.ImageIndex = 1;
                    node.SelectedImageIndex = 1;
                }

                node.IsFake = true;
                // process=true keeps this fake node from setting the root's AllNodesGot.
                ControlAdd(RootNode.Nodes, node, true);
                UGTree.EmptyDel method = delegate {
                    BeginUpdate();
                    RootNode.Expand();
                    EndUpdate();
                };
                Invoke(method);
            }
        }

        /// <summary>
        /// Clears the root's children only if its sole child is a FAKEELEM or PROCESS node whose
        /// text is not the Ndr text, so an Ndr message stays and real children are never removed.
        /// </summary>
        public void DeleteProcessingNode()
        {
            if (RootNode != null)
            {
                UGTree.EmptyDel method = delegate {
                    BeginUpdate();
                    if (((RootNode != null) && (RootNode.Nodes.Count == 1)) && (RootNode.Nodes[0].Text != UGStrings.NdrText))
                    {
                        UGTreeNode node = (UGTreeNode)RootNode.Nodes[0];
                        if ((node.node_info.Description.Id == FAKEELEM) || (node.node_info.Description.Id == PROCESS))
                        {
                            RootNode.Nodes.Clear();
                        }
                    }
                    EndUpdate();
                };
                Invoke(method);
            }
        }

        /// <summary>
        /// Only Id is set; every other ObjId member keeps its default value.
        /// </summary>
        public ObjId CreateObjId(ulong id)
        {
            return new ObjId { Id = id };
        }

        public bool ContainElement(ObjId id)
        {
            UGTreeNode node = FindNode(id, Nodes);
            if (node != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the whole add synchronously on the UI thread: maps the icon, inserts the node,
        /// updates the parent's counters and check image, and expands a TREE_ROOT node.
        /// </summary>
        public void ControlAdd(TreeNodeCollection col, UGTreeNode node, bool process)
        {
            UGTree.EmptyDel method = delegate {
                if ((node.node_info.Description.obj_id != CreateObjId(PROCESS)) && (node.node_info.Description.obj_id != CreateFakeNodeInfo(node.node_info.Description.obj_id).Description.obj_id))
                {
                    if (node.node_info.IconId >= 0)
                    {
                        // Image slots 0 and 1 belong to fake nodes, so IconId 3 uses image 5;
                        // IconId -10 takes the last image in the ImageList, and other negative
                        // values keep the default.
                        node.ImageIndex = node.node_info.IconId + 2;
                        node.SelectedImageIndex = node.ImageIndex;
                    }
                    else if (node.node_info.IconId == -10)
                    {
                        node.ImageIndex = this.ImageList.Images.Count - 1;
                        node.SelectedImageIndex = node.ImageIndex;
                    }
                }
                col.Add(node);
                UGTreeNode parent = node.Parent as UGTreeNode;
                // Only SV_None parents count children here, and FAKEELEM or PROCESS children
                // never; e.g. an SV_None parent with no fake child and two real ones reaches 2 of
                // 2, which sets AllNodesGot.
                if (((node.Parent != null) && (parent.node_info.CountType == SubView.SV_None)) && ((node.node_info.Description.Id != FAKEELEM) && (node.node_info.Description.Id != PROCESS)))
                {
                    parent.TotalNodesCount += 1;
                }
                // Callers passing process=true add fake nodes, which must not mark the parent
                // complete.
                if (((parent != null) && (parent.Nodes.Count == parent.TotalNodesCount)) && !process)
                {
                    parent.AllNodesGot = true;
                }
                // A child added under a checked parent is shown checked, and the controller is
                // told a check exists when RememberChecks is set.
                if ((parent != null) && (parent.StateImageIndex == 1))
                {
                    UGContainer ugContainer = Parent as UGContainer;
                    UGController publisher = ugContainer.GetPublisher();
                    if (RememberChecks)
                    {
                        publisher.Notify(UGCommand.CheckStateInform, true);
                    }
                    node.StateImageIndex = 1;
                }
                // The root expands as soon as it is added.
                if (node.node_info.Description.Id == TREE_ROOT)
                {
                    node.Expand();
                }
        
            };
            // Invoke blocks until the delegate has run, so the node is in the tree when ControlAdd
            // returns.
            Invoke(method);
        }

        public void ModifyNodeText(UGTreeNode node, string text)
        {
            // Renames on the UI thread between BeginUpdate and EndUpdate and waits for it to
            // finish.
            UGTree.EmptyDel method = delegate {
                BeginUpdate();
                node.Text = text;
                EndUpdate();
            };
            Invoke(method);
        }

        /// <summary>
        /// Depth-first preorder search matching Id, RootId and SubId of each node's base_id;
        /// returns the first match, or null after scanning the whole tree.
        /// </summary>
        public UGTreeNode FindNode(BaseId nodeId, TreeNodeCollection nodes)
        {
            foreach (UGTreeNode node in nodes)
            {
                if (node.node_info.Description.base_id.Id == nodeId.Id && node.node_info.Description.base_id.RootId == nodeId.RootId && node.node_info.Description.base_id.SubId == nodeId.SubId)
                {
                    return node;
                }
                UGTreeNode foundNode = FindNode(nodeId, node.Nodes);
                if (foundNode != null)
                {
                    return foundNode;
                }
            }
            return null;
        }

        /// <summary>
        /// breadth-first searching with queue
        /// </summary>
        public UGTreeNode FindElementBreadthFirst(BaseId id, TreeNodeCollection col)
        {
            // Uses the same three-field match as FindNode, but level by level, so a match nearer
            // the top wins over a deeper one that FindNode would reach first.
            Queue<UGTreeNode> queue = new Queue<UGTreeNode>();
            foreach (UGTreeNode elem in col)
            {
                queue.Enqueue(elem);
            }

            while (queue.Count != 0)
            {
                UGTreeNode node = queue.Dequeue();
                if (node.node_info.Description.base_id.Id == id.Id && node.node_info.Description.base_id.RootId == id.RootId && node.node_info.Description.base_id.SubId == id.SubId)
                {
                    return node;
                }

                foreach (UGTreeNode elem in node.Nodes)
                {
                    queue.Enqueue(elem);
                }
            }
            return null;

        }

        /// <summary>
        /// Depth-first search that matches only the Id of id.Parent, ignoring RootId and SubId.
        /// </summary>
        public UGTreeNode FindParentNodeById(ObjId id, TreeNodeCollection col)
        {
            foreach (UGTreeNode node in col)
            {
                if (node.node_info.Description.base_id.Id == id.Parent.Id)
                {
                    return node;
                }
                UGTreeNode foundNode = FindParentNodeById(id, node.Nodes);
                if (foundNode != null)
                {
                    return foundNode;
                }
            }
            return null;
        }

        public static ObjId GetObjId(NodeInfo node)
        {
            return node.Description.obj_id;
        }

        /// <summary>
        /// Copies the TVITEM into unmanaged memory for TVM_SETITEM; SendMessage is synchronous, so
        /// the buffer can be freed right after it returns.
        /// </summary>
        public void HideCheckBox(UGTreeNode node)
        {
            TVITEM item = new TVITEM();
            item.hItem = node.Handle;
            item.mask = TVIF_STATE;
            item.stateMask = TVIS_STATEIMAGEMASK;
            item.state = 0;
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(item));
            // false because the freshly allocated buffer holds no earlier structure to release.
            Marshal.StructureToPtr(item, buffer, false);
            SendMessage(this.Handle, TVM_SETITEM, IntPtr.Zero, buffer);
            Marshal.FreeHGlobal(buffer);
        }


        protected override void WndProc(ref System.Windows.Forms.Message messg)
        {
            if (messg.Msg == 0x14)
            {
                return;
            }

            // On this message with visual styles on, the Button theme is opened once. The first
            // time StateImageList exists, the three checkbox images are redrawn and the message
            // returns without reaching the base handler.
            if (messg.Msg == 15
                && Application.RenderWithVisualStyles)
            {

                // The handle stays in _Theme for later messages and is closed in Dispose.
                if (NativeMethods.IsThemeActive() == 1 && _Theme == IntPtr.Zero)
                    _Theme = NativeMethods.OpenThemeData(this.Handle, "Button");

                if (_Theme != IntPtr.Zero
                    && StateImageList != null
                    && !_ThemeOpened)
                {
                        
                    //Получение Bitmap и Graphics для рисования
                    Bitmap bitmap = new Bitmap(this.StateImageList.ImageSize.Width, this.StateImageList.ImageSize.Height);
                    Graphics graphics = Graphics.FromImage(bitmap);

                    RECT rect = new RECT(new Rectangle(0, 0, bitmap.Width, bitmap.Height));

                    // Clearing first puts the three new images at indexes 0, 1 and 2, the
                    // StateImageIndex values used for unchecked, checked and mixed throughout this
                    // class.
                    this.StateImageList.Images.Clear();

                    //Обработка невыбранного чекбокса
                    IntPtr hdc = graphics.GetHdc();

                    NativeMethods.DrawThemeBackground(_Theme, hdc, 3, 1, ref rect, ref rect);

                    // GetHdc and ReleaseHdc are paired around each draw, and the same bitmap is
                    // drawn over for each of the three images.
                    graphics.ReleaseHdc(hdc);

                    StateImageList.Images.Add(bitmap);

                    //Обработка выбранного чекбокса
                    hdc = graphics.GetHdc();

                    NativeMethods.DrawThemeBackground(_Theme, hdc, 3, 5, ref rect, ref rect);

                    graphics.ReleaseHdc(hdc);

                    StateImageList.Images.Add(bitmap);

                    //Обработка серого чекбокса
                    hdc = graphics.GetHdc();

                    NativeMethods.DrawThemeBackground(_Theme, hdc, 3, 9, ref rect, ref rect);

                    graphics.ReleaseHdc(hdc);

                    StateImageList.Images.Add(bitmap);
                    graphics.Dispose();
                    // Marks the rebuild done so later paints skip this block; the return keeps
                    // this one message from the base handler.
                    _ThemeOpened = true;
                    return;
                }
            }
            base.WndProc(ref messg);
        }

        /// <summary>
        /// After the base click, hit-tests the mouse position read now rather than taken from the
        /// event, and toggles the node only when its state icon was hit and the controller is not
        /// in silent mode.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            TV_HITTESTINFO tvhti = new TV_HITTESTINFO();

            tvhti.pt = PointToClient(Control.MousePosition);

            SendMessage(this.Handle, TreeViewMessages.TVM_HITTEST, 0, ref tvhti);

            if ((tvhti.flags & TVHit.OnItemStateIcon) == TVHit.OnItemStateIcon)
            {
                TreeNode node = GetNodeAt(tvhti.pt);
                var ugContainer = Parent as UGContainer;
                if (ugContainer != null)
                {
                    UGController publisher = ugContainer.GetPublisher();
                    if (node != null && !publisher.is_silent_mode)
                    {
                        SetNextState(node);
                    }
                }
            }
        }

        [Flags()]
        public enum TVHit : int
        {
            NoWhere = 0x0001,
            OnItemIcon = 0x0002,
            OnItemLabel = 0x0004,
            OnItemIndent = 0x0008,
            OnItemButton = 0x0010,
            OnItemRight = 0x0020,
            OnItemStateIcon = 0x0040,
            OnItem = (OnItemIcon | OnItemLabel | OnItemStateIcon),
            Above = 0x0100,
            Below = 0x0200,
            ToRight = 0x0400,
            ToLeft = 0x0800

        }

        /// <summary>
        /// Without a UGContainer parent no key is handled, not even by the base. Space toggles the
        /// selected node unless silent, Tab asks the controller to select the first list item, and
        /// only other keys reach the base.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            var ugContainer = Parent as UGContainer;
            if (ugContainer == null) return;
            UGController cont = ugContainer.GetPublisher();
            if (e.KeyCode == Keys.Space)
            {
                if (!cont.is_silent_mode)
                {
                    SetNextState(SelectedNode);
                }
            }
            else if (e.KeyCode == Keys.Tab)
            {
                cont.Notify(UGCommand.SelectFirstListItem, null);
            }
            else
                base.OnKeyDown(e);
        }

        /// <summary>
        /// Runs the Tab path of OnKeyDown directly, so it too needs a UGContainer parent.
        /// </summary>
        public void SendTab()
        {
            OnKeyDown(new KeyEventArgs(Keys.Tab));
        }

        /// <summary>
        /// A checked node adds its own id and counts as one node without visiting its children; a
        /// mixed node asks the controller to append its checked items to ids and then recurses; an
        /// unchecked node is skipped together with its subtree.
        /// </summary>
        public void FillCheckedElementsList(List<ObjId> ids, UGTreeNode node)
        {
            if (node.StateImageIndex == 1)
            {
                ids.Add(node.node_info.Description.obj_id);
                _checkedNodesCount++;
            }
            else if (node.StateImageIndex == 2)
            {
                CheckedItems items = new CheckedItems();
                items.parent = node.node_info.Description.obj_id;
                items.checked_items = ids;
                int cnt = ids.Count;
                var ugContainer = Parent as UGContainer;
                UGController publisher = ugContainer.GetPublisher();
                publisher.Notify(UGCommand.GetCheckedItems, items);
                // Counting the list before and after the notification gives the number of items
                // added, e.g. 3 ids before and 7 after adds 4.
                _checkedItemsCount += items.checked_items.Count - cnt;
                
                foreach (UGTreeNode child in node.Nodes)
                {
                    FillCheckedElementsList(ids, child);
                }
            }
        }
        /// <summary>
        /// Recomputes the parent's state from its children and item counts, reports it and recurses
        /// upward; at the root it recounts checked nodes and items instead and publishes the
        /// totals.
        /// </summary>
        public void SetParentState(TreeNode sender)
        {
            if (sender == null) return;
            if (RememberChecks && (sender.Parent == null))
            {
                var ugContainer = Parent as UGContainer;
                if (ugContainer == null) return;
                UGController publisher = ugContainer.GetPublisher();
                // Any root that is not unchecked, whether checked or mixed, triggers a full
                // recount from the root down.
                if (sender.StateImageIndex != 0)
                {
                    publisher.Notify(UGCommand.CheckStateInform, true);
                    _checkedItemsCount = 0;
                    _checkedNodesCount = 0;
                    List<ObjId> items = new List<ObjId>();
                    FillCheckedElementsList(items, sender as UGTreeNode);
                }
                else
                {
                    _checkedItemsCount = 0;
                    _checkedNodesCount = 0;
                    publisher.Notify(UGCommand.CheckStateInform, false);
                }
                CheckedElementsCnt cnt = new CheckedElementsCnt();
                cnt.checked_itemes = _checkedItemsCount;
                cnt.checked_nodes = _checkedNodesCount;
                if (!publisher.is_silent_mode)
                {
                    publisher.Notify(UGCommand.FillCheckedElementsCount, cnt);
                }
                return;
            }

            UGTreeNode parent = sender.Parent as UGTreeNode;
            if (parent == null) return;
            bool allChecked = true;
            bool atLeastOneChecked = false;
            foreach (TreeNode child in parent.Nodes)
            {
                // Any unchecked or mixed child clears allChecked; any checked or mixed child sets
                // atLeastOneChecked.
                if (child.StateImageIndex == 0 || child.StateImageIndex == 2)
                {
                    allChecked = false;
                }
                if (child.StateImageIndex != 0)
                {
                    atLeastOneChecked = true;
                }
            }
            // A childless parent with a known item count is judged from CheckedItemsCount against
            // TotalItemsCount; the state set here may still be overwritten below.
            if (parent.Nodes.Count == 0 && parent.ItemsCountGot)
            {
                if (parent.CheckedItemsCount == parent.TotalItemsCount) { allChecked = true; atLeastOneChecked = false; parent.StateImageIndex = 1; }
                else if (parent.CheckedItemsCount > 0 && parent.CheckedItemsCount < parent.TotalItemsCount) { atLeastOneChecked = true; allChecked = false; parent.StateImageIndex = 2; }
                else { atLeastOneChecked = false; allChecked = false; parent.StateImageIndex = 0; }
            }

            // A lone FAKEELEM child means content is pending, so the parent is judged as if
            // nothing were checked.
            if (parent.Nodes.Count == 1)
            {
                UGTreeNode cur_node = parent.Nodes[0] as UGTreeNode;
                if (cur_node != null && cur_node.node_info.Description.obj_id.Id == FAKEELEM)
                {
                    allChecked = false;
                    atLeastOneChecked = false;
                }
            }
            // A top-level parent uses only the child flags and skips SendNodeCheckState; the
            // recursive call then reaches the root branch above.
            if (parent.Parent == null )
            {
                if (allChecked) parent.StateImageIndex = 1;
                else if (atLeastOneChecked) parent.StateImageIndex = 2;
                else parent.StateImageIndex = 0;
                SetParentState(parent);
            }
            else
            {
                // Unchecked when no child and no item is checked; e.g. children [1,0] with
                // AllNodesGot set fail this and the next test and end up mixed in the
                // atLeastOneChecked branch.
                if ((!allChecked || parent.TotalNodesCount == 0) && (!atLeastOneChecked && parent.CheckedItemsCount == 0))
                {
                    parent.StateImageIndex = 0;
                }
                else if (allChecked || !parent.AllNodesGot)
                {
                    // Fully checked only once all children have arrived and either items were
                    // never requested or the checked items reach ItemsCount or TotalItemsCount;
                    // otherwise mixed.
                    if (parent.AllNodesGot && (!parent.ItemsAsked || parent.CheckedItemsCount >= parent.ItemsCount || parent.CheckedItemsCount == parent.TotalItemsCount))
                    {
                        parent.StateImageIndex = 1;
                    }
                    else
                    {
                        parent.StateImageIndex = 2;
                    }
                    // Reaching here without allChecked means children are still arriving, and
                    // differing item counts then force mixed.
                    if (!allChecked && parent.ItemsCount != parent.TotalItemsCount)
                    {
                        parent.StateImageIndex = 2;
                    }
                }
                else if (atLeastOneChecked || (parent.CheckedItemsCount > 0 && parent.ItemsAsked))
                {
                    parent.StateImageIndex = 2;
                }
                else
                {
                    parent.StateImageIndex = 0;
                }

                // Reports the new state before climbing; SendNodeCheckState drops mixed states.
                SendNodeCheckState(parent, parent.StateImageIndex);
                SetParentState(parent);
            }
        }

        /// <summary>
        /// Pushes checkState into every non-fake descendant and reports each one; fake nodes and
        /// their subtrees are left alone.
        /// </summary>
        protected void SetChildStates(TreeNode parent, int checkState)
        {
            foreach (UGTreeNode node in parent.Nodes)
            {
                if (!node.IsFake)
                {
                    node.StateImageIndex = checkState;
                    SendNodeCheckState(node, checkState);
                    SetChildStates(node, checkState);
                }
            }
        }

        /// <summary>
        /// Unchecked becomes checked, and checked or mixed becomes unchecked. Children are updated
        /// before the parents are recomputed, so SetParentState sees the new child states.
        /// </summary>
        public void SetNextState(TreeNode node)
        {
            if (EnableCheckBoxes)
            {
                if (StateImageList == null) return;
                if (node == null) return;

                int checkState = node.StateImageIndex;
                int switchTo = 1;
                if (checkState != 0) //esli cheknuli
                {
                    switchTo = 0;
                }

                node.StateImageIndex = switchTo;

                SetChildStates(node, switchTo);
                
                SendNodeCheckState(node as UGTreeNode, switchTo);
                SetParentState(node);
            }
        }

        /// <summary>
        /// Tells the controller that a node became checked or unchecked; mixed states are never
        /// sent. CheckedItemsCount is set to 0 or TotalItemsCount so that SetParentState's item
        /// comparisons agree with the new state.
        /// </summary>
        public void SendNodeCheckState(UGTreeNode node, int state)
        {
            if (!RememberChecks) return;
            if (state == 2) return;
            var ugContainer = Parent as UGContainer;
            if (ugContainer != null)
            {
                UGController publisher = ugContainer.GetPublisher();
                ObjCount pcount = new ObjCount();
                pcount.state = state;
                pcount.obj_id = node.node_info.Description.obj_id;
                if (state == 0)
                {
                    node.CheckedItemsCount = 0;
                }
                if (state == 1)
                {
                    node.CheckedItemsCount = node.TotalItemsCount;
                }
                accept_list_checks = false;
                publisher.Notify(UGCommand.NodeCheckChanged, pcount);
            }
            // Restored even when no container is found, so it is true after every call.
            accept_list_checks = true;
        }

        public int GetCheck(UGTreeNode node)
        {
            return node.StateImageIndex;
        }

        public NodeInfo GetItemData(UGTreeNode node)
        {
            if (node != null) return node.node_info;
            else return null;
        }

        public void SelectNode(UGTreeNode node)
        {
            SelectedNode = node;
        }

        public void TestFunc(string text)
        {
        }

        public void SelectNode(BaseId nodeId)
        {
            UGTreeNode node = FindNode(nodeId, Nodes);
            if (node != null)
            {
                SelectedNode = node;
            }
        }

        public UGTreeNode GetSelectedNode()
        {

            UGTreeNode res = null;

            // Reads SelectedNode on the UI thread; Invoke waits, so res is filled before the
            // method returns.
            MethodInvoker method = delegate {
                res = (UGTreeNode)SelectedNode;
            };
            Invoke(method);

            return res;
        }



        /// <summary>
        /// Acts only when nRoot is true and hItem has a parent. It merges the states of hItem's
        /// children and the parent's NodeInfo Items into anyChecked and allChecked, sets the parent
        /// to mixed or to Checked=allChecked, and then runs SetParentState from hItem.
        /// </summary>
        public void SetTreeCheckBoxes(UGTreeNode hItem, int nCurS, bool nRoot, bool bFromList)
        {
            UGTreeNode parentNode;
            bool anyChecked;
            bool allChecked;
            if (hItem != null)
            {
                if (nRoot && (hItem.Parent != null))
                {
                    allChecked = true;
                    anyChecked = false;
                    foreach (UGTreeNode child in hItem.Nodes)
                    {
                        // With bFromList the loop only counts checked children.
                        if (bFromList)
                        {
                            if (!child.Checked)
                            {
                                allChecked = false;
                            }
                            if (child.Checked)
                            {
                                anyChecked = true;
                            }
                            continue;
                        }
                        if ((!child.Checked && (hItem != child)) || (child.Checked && (hItem == child)))
                        {
                            allChecked = false;
                        }
                        if ((!child.Checked && (hItem == child)) || (child.Checked && (hItem != child)))
                        {
                            anyChecked = true;
                        }
                    }
                    if ((hItem.Parent != null) && ((parentNode = hItem.Parent as UGTreeNode) != null) && (parentNode.node_info != null))
                    {
                        // Each checked entry in the parent's Items sets anyChecked and each
                        // unchecked one clears allChecked; e.g. no children and Items [checked,
                        // unchecked] make the parent mixed.
                        for (int i = 0; i < parentNode.node_info.Items.Count; i++)
                        {
                            if (parentNode.node_info.Items[i].Checked)
                            {
                                anyChecked = true;
                            }
                            else
                            {
                                allChecked = false;
                            }
                        }
                    }
                    if (anyChecked && !allChecked)
                    {
                        hItem.Parent.StateImageIndex = 2;
                    }
                    else
                    {
                        hItem.Parent.Checked = allChecked;
                    }
                    SetParentState(hItem);
                }
            }
        }

        /// <summary>
        /// Reporting Tab as an input key sends it to OnKeyDown instead of moving focus to the next
        /// control.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Tab)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Item layout for TVM_SETITEM; HideCheckBox fills only mask, hItem, state and stateMask,
        /// and lpszText is marshalled as a platform string pointer.
        /// </summary>
        public struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }
    }
}
