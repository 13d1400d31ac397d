/*
 * A WinForms control that shows a node's items in a UGList, with two full-size overlay panels for
 * the "no items" and "getting items" states. The code switches between the list and the panels
 * only through z-order and the Visible property. Items arrive through publisher callbacks wired in
 * InitDelegates. OnGetItem marshals its work onto the UI thread with Invoke and brings the list
 * forward once 100 items have been counted; a clear resets that count. Commands arrive through the
 * Notification switch. When a list check changes, the control updates the parent tree node's item
 * records and can push check states into the search HTML control. ModifyTreeBox works out a tree
 * node's state image from its items and its child nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AsyncClient.DataTypes.Enums;
using AsyncClient.DataTypes.Full;
using WELVATOR.UGControls;
using WELVATOR.ServiceClasses;

namespace WELVATOR.UserControls
{
    public class UGListControl : UGContainer
    {
        /// <summary>
        /// Window message that WndProc drops, so the control's background is not erased before it
        /// paints.
        /// </summary>
        private const int WM_ERASEBKGND = 0x14;

        private UGList ItemList;
        private IContainer components;
        private ImageList UGListSortIm;
        private Label lNoItemsForPreview;
        private Panel pNoItems;
        private Panel pGettingItems;
        private Label lGettingNodeItems;
        /// <summary>
        /// Stays true until OnGetItem has counted 100 items and shown the list. ClearCtrl,
        /// ClearList and SetListCurNode set it back to true.
        /// </summary>
        private bool _needShowList = true;

        protected override void Dispose(bool disposing)
        {
            // components owns UGListSortIm, so the image list is released only on an explicit
            // dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ItemList, pNoItems and pGettingItems all dock to fill the control. Which one the user
        /// sees depends only on z-order and Visible, which ShowItemList and the Notification cases
        /// change later.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UGListControl));
            this.UGListSortIm = new ImageList(this.components);
            this.ItemList = new UGList();
            this.lNoItemsForPreview = new Label();
            this.pNoItems = new Panel();
            this.pGettingItems = new Panel();
            this.lGettingNodeItems = new Label();
            this.pNoItems.SuspendLayout();
            this.pGettingItems.SuspendLayout();
            this.SuspendLayout();
            // 
            // UGListSortIm
            // 
            this.UGListSortIm.ImageStream = (ImageListStreamer)resources.GetObject("UGListSortIm.ImageStream");
            this.UGListSortIm.TransparentColor = Color.Transparent;
            this.UGListSortIm.Images.SetKeyName(0, "Down.ico");
            this.UGListSortIm.Images.SetKeyName(1, "Up.ico");
            // 
            // ItemList
            // 
            this.ItemList.act_sort_column = -1;
            this.ItemList.AutoArrange = false;
            this.ItemList.CheckBoxes = true;
            this.ItemList.CurrentNodeId = null;
            this.ItemList.Dock = DockStyle.Fill;
            this.ItemList.FullRowSelect = true;
            this.ItemList.GridLines = true;
            this.ItemList.HideSelection = false;
            this.ItemList.Location = new Point(0, 0);
            this.ItemList.Name = "ItemList";
            this.ItemList.NeedRefreshPreview = false;
            this.ItemList.OwnerDraw = true;
            this.ItemList.prev_sort_column = -1;
            this.ItemList.Size = new Size(313, 263);
            this.ItemList.Sorting = SortOrder.Ascending;
            this.ItemList.TabIndex = 0;
            this.ItemList.UseCompatibleStateImageBehavior = false;
            this.ItemList.View = View.Details;
            this.ItemList.Enter += new EventHandler(this.ItemList_Enter);
            // 
            // lNoItemsForPreview
            // 
            this.lNoItemsForPreview.AutoSize = true;
            this.lNoItemsForPreview.Location = new Point(75, 116);
            this.lNoItemsForPreview.Name = "lNoItemsForPreview";
            this.lNoItemsForPreview.Size = new Size(161, 13);
            this.lNoItemsForPreview.TabIndex = 1;
            this.lNoItemsForPreview.Text = "There are no items for this object";
            // 
            // pNoItems
            // 
            this.pNoItems.Controls.Add(this.lNoItemsForPreview);
            this.pNoItems.Dock = DockStyle.Fill;
            this.pNoItems.Location = new Point(0, 0);
            this.pNoItems.Name = "pNoItems";
            this.pNoItems.Size = new Size(313, 263);
            this.pNoItems.TabIndex = 2;
            // 
            // pGettingItems
            // 
            this.pGettingItems.Controls.Add(this.lGettingNodeItems);
            this.pGettingItems.Dock = DockStyle.Fill;
            this.pGettingItems.Location = new Point(0, 0);
            this.pGettingItems.Name = "pGettingItems";
            this.pGettingItems.Size = new Size(313, 263);
            this.pGettingItems.TabIndex = 3;
            // 
            // lGettingNodeItems
            // 
            this.lGettingNodeItems.AutoSize = true;
            this.lGettingNodeItems.Location = new Point(126, 116);
            this.lGettingNodeItems.Name = "lGettingNodeItems";
            this.lGettingNodeItems.Size = new Size(95, 13);
            this.lGettingNodeItems.TabIndex = 1;
            this.lGettingNodeItems.Text = "Getting node items";
            // 
            // UGListControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pGettingItems);
            this.Controls.Add(this.ItemList);
            this.Controls.Add(this.pNoItems);
            this.Name = "UGListControl";
            this.Size = new Size(313, 263);
            this.pNoItems.ResumeLayout(false);
            this.pNoItems.PerformLayout();
            this.pGettingItems.ResumeLayout(false);
            this.pGettingItems.PerformLayout();
            this.ResumeLayout(false);
        }

        public UGListControl()
        {
            InitializeComponent();
            // Keeps both status labels centred whenever the control is resized.
            SizeChanged += UGListControl_SizeChanged;

            ItemList.UGItemChecked += ItemList_UGItemChecked;
            ItemList.ListFillCompleted += ItemList_ListFillCompleted;
            ControlFiller();
            mContainerName = "UGListControl";
            if (UGStartup.IsSilentMode)
                HideAll();
            else
                ShowAll();
            Enter += OnEnter;
            // Takes the container itself out of the tab order; ItemList can still receive focus.
            TabStop = false;
        }

        private void OnEnter(object sender, EventArgs eventArgs)
        {
            
        }

        /// <summary>
        /// Sends the publisher its notice first, then brings the list to the front whatever number
        /// of rows it holds.
        /// </summary>
        private void ItemList_ListFillCompleted()
        {
            mPublisher.Notify(UGCommand.ListFillCompleted, null);
            ShowItemList(true);
        }

        /// <summary>
        /// Copies the item's check into the parent tree node's item records. When the event asks
        /// for it, the node's subtree is also pushed into the search HTML check marks.
        /// </summary>
        private void ItemList_UGItemChecked(object sender, UGList.UGItemCheckedEventArgs e)
        {
            ItemInfo item = e.Item;
            SetNodeItemCheck(item);
            if (e.NeedSyncSearchHtml)
            {
                UGTreeNode node = mPublisher.GetMainForm().GetTreeView().GetItemParentNodeById(item.Description.obj_id);
                SynchronizeSearchHtml(node);
            }
        }

        private void UGListControl_SizeChanged(object sender, EventArgs e)
        {
            CorrectNoItemsLabelPos();
            CorrectGettingItemsLabelPos();
        }

        /// <summary>
        /// Both ItemGot and SearchItemGot go to OnGetItem, so search results and node items are
        /// added to the list the same way.
        /// </summary>
        protected override void InitDelegates()
        {
            mPublisher.ItemGot += OnGetItem;
            mPublisher.SearchItemGot += OnGetItem;
            mPublisher.ItemsCntGot += OnItemsCntGot;
            mPublisher.ReadedItems += OnReadItems;
            ItemList.LogCallback += mPublisher.Log;
        }

        /// <summary>
        /// Counts the items OnGetItem has received since the last reset. Once it reaches 100, the
        /// list is shown even before the fill completes.
        /// </summary>
        private int _itemCounter = 0;

        /// <summary>
        /// When show is false, pGettingItems is brought forward after pNoItems, so the
        /// getting-items panel ends up on top. The toolbar is raised in both branches.
        /// </summary>
        private void ShowItemList(bool show)
        {
            if (show)
            {
                mPublisher.GetMainForm().GetMsvToolbar().BringToFront();
                pGettingItems.SendToBack();
                pNoItems.SendToBack();

                ItemList.BringToFront();
                ItemList.Visible = true;
            }
            else
            {
                mPublisher.GetMainForm().GetMsvToolbar().BringToFront();
                ItemList.SendToBack();
                ItemList.Visible = false;

                pNoItems.BringToFront();
                pGettingItems.BringToFront();
            }
            
        }

        /// <summary>
        /// Makes up to three synchronous Invokes onto the UI thread. For example, the 100th call
        /// shows the list once; calls 1 to 99 leave the panels in front unless ListFillCompleted
        /// fires first.
        /// </summary>
        private QueryState OnGetItem(ItemInfo item)
        {
            QueryState qsret = QueryState.Ready;
            bool added = false;
            // The counter is incremented on the calling thread, before the first Invoke runs.
            _itemCounter++;
            this.Invoke(new MethodInvoker(delegate
            {
                if (_itemCounter >= 100 && _needShowList)
                {
                    ShowItemList(true);
                    _needShowList = false;
                }
            }));
            
            // lock(this) also guards the NodeCheckChanged case, so adding an item and bulk check
            // updates do not interleave.
            this.Invoke(new EmptyDel(delegate
            {
                lock (this)
                {
                    MainFrame mform = mPublisher.GetMainForm();
                    UGTree tree = mform.GetTreeView().GetTree();
                    // An item is placed only if its parent node exists in the tree. Otherwise
                    // qsret stays Ready and added stays false.
                    UGTreeNode node = tree.FindNode(item.Description.Parent, tree.Nodes);
                    if (node != null)
                    {
                        // Tree check processing is switched off while AddElement runs and switched
                        // back on afterwards.
                        mPublisher.Notify(UGCommand.EnableTreeCheckProcessing, false);
                        qsret = ItemList.AddElement(item, ref added, node);
                        mPublisher.Notify(UGCommand.EnableTreeCheckProcessing, true);
                    }
                }
            }));
            
            // ListItemAdded is published only for items that were really added, and not when
            // AddElement returned Stopped.
            if (qsret != QueryState.Stopped && added)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    if (ItemList.ListItems.Count > 0)
                    {
                        mPublisher.Notify(UGCommand.ListItemAdded, item);
                    }
                }));
            }
            return qsret;
        }

        /// <summary>
        /// Ignores obj and only asks for this container to be shown.
        /// </summary>
        private QueryState OnReadItems(ObjId obj)
        {
            Notification(UGCommand.ShowCtrl, mContainerName);
            return QueryState.Ready;
        }

        /// <summary>
        /// Returns a new list, so adding or removing entries in it does not change the view.
        /// </summary>
        public List<UGListItem> GetListItems()
        {
            List<UGListItem> ret = new List<UGListItem>();
            foreach (UGListItem item in ItemList.Items)
            {
                ret.Add(item);
            }
            return ret;
        }

        /// <summary>
        /// Ignores the count and returns Ready.
        /// </summary>
        public QueryState OnItemsCntGot(ObjId obj, int count)
        {
            return QueryState.Ready;
        }

        /// <summary>
        /// Some cases marshal through Invoke or BeginInvoke when InvokeRequired. The others, such
        /// as ClearList, SetListCurNode and NodeCheckChanged, touch controls directly and so must
        /// be called on the UI thread.
        /// </summary>
        public override void Notification(UGCommand command, object obj)
        {
            switch (command)
            {
                // A full reset: the per-node checked map, the current node, the rows, the
                // selection index, the counter and the show flag.
                case UGCommand.ClearCtrl:
                    EmptyDel del = delegate
                    {
                        ItemList.NodesCheckedItems.Clear();
                        ItemList.CurrentNodeId = null;
                        ItemList.ClearList();
                        ItemList.LastSelectedIndex = 0;
                        _itemCounter = 0;
                        _needShowList = true;
                        ShowItemList(false);
                    };
                    // BeginInvoke posts the reset, so a caller on another thread does not wait for
                    // it.
                    if (InvokeRequired)
                        BeginInvoke(del);
                    else
                        del();
                    break;
                // Unlike ClearCtrl, this keeps CurrentNodeId and NodesCheckedItems.
                case UGCommand.ClearList:
                    ItemList.ClearList();
                    _itemCounter = 0;
                    _needShowList = true;
                    ShowItemList(false);
                    break;
                // Builds a new 16x16, 32-bit list with the two sort arrows first, at indices 0 and
                // 1, followed by obj's images. For example, obj's image 3 ends up at index 5. The
                // large and small image lists share this one list.
                case UGCommand.SetImageList:
                    EmptyDel del2 = delegate
                    {
                        ItemList.LargeImageList = new ImageList();
                        ItemList.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
                        ItemList.LargeImageList.ImageSize = new Size(16, 16);
                        foreach (Image im in UGListSortIm.Images)
                        {
                            ItemList.LargeImageList.Images.Add(im);
                        }
                        foreach (Image im in ((ImageList) obj).Images)
                        {
                            ItemList.LargeImageList.Images.Add(im);
                        }
                        ItemList.SmallImageList = ItemList.LargeImageList;
                    };
                    if (InvokeRequired)
                        Invoke(del2);
                    else
                        del2();
                    break;
                // obj is an ObjCount. The container is shown when count is greater than 0 and
                // hidden otherwise. The list is then reset and refilled from items already
                // fetched.
                case UGCommand.SetListCurNode:
                    ObjCount oc = (ObjCount) obj;
                    if (oc.count > 0)
                    {
                        Notification(UGCommand.ShowCtrl, mContainerName);
                    }
                    else
                    {
                        Notification(UGCommand.HideCtrl, mContainerName);
                    }
                    ItemList.CurrentNodeId = oc.obj_id;
                    ItemList.m_node_state_index = oc.state;
                    ItemList.ClearList();
                    _itemCounter = 0;
                    _needShowList = true;
                    ShowItemList(false);
                    ItemList.ClearSort();
                    ItemList.FillListWithGetted();
                    ItemList.LastSelectedIndex = -1;
                    // If nothing was refilled, the getting-items panel stays in front while items
                    // load.
                    if(ItemList.ListItems.Count == 0)
                    {
                        ItemList.SendToBack();
                        ItemList.Visible = false;
                        pGettingItems.BringToFront();
                    }
                    break;
                // Partially checked states only trigger a redraw. Confirmed checks every stored
                // item of the node; any other state unchecks them. Check events fire only when
                // that node is the one currently listed.
                case UGCommand.NodeCheckChanged:
                    lock (this)
                    {
                        ObjCount oc1 = (ObjCount)obj;
                        if (oc1.state != (int)TreeStateIndex.partiallychecked)
                        {
                            if (ItemList.CurrentNodeId != null && ItemList.CurrentNodeId == oc1.obj_id)
                            {
                                ItemList.m_node_state_index = oc1.state;
                            }
                            Dictionary<string, ItemInfo> sortedList = ItemList.GetSortedList(oc1.obj_id.Id, null);
                            if (sortedList != null)
                            {
                                foreach (KeyValuePair<string, ItemInfo> kvp in sortedList)
                                {
                                    ItemInfo info = kvp.Value;
                                    info.Checked = (oc1.state == (int)TreeStateIndex.confirmed);
                                    if (ItemList.CurrentNodeId != null && ItemList.CurrentNodeId == oc1.obj_id)
                                    {
                                        ItemList.FireItemCheckedEvent(info, false);
                                    }
                                }
                            }
                        }
                        ItemList.Invalidate();
                    }
                    break;
                // Appends the ids that ItemList reports as checked under the parent to the
                // caller's checked_items. A null result adds nothing.
                case UGCommand.GetCheckedItems:
                    CheckedItems checkedItems = (CheckedItems)obj;
                    ulong lngId = checkedItems.parent.Id;
                    List<ObjId> checkedListItems = ItemList.GetCheckedItems(lngId);
                    if (checkedListItems != null)
                    {
                        foreach (ObjId objId in checkedListItems)
                        {
                            checkedItems.checked_items.Add(objId);
                        }
                    }
                    break;
                // Only a SaveState notification clears the control, through the ClearCtrl case.
                case UGCommand.DspchNotifyGot:
                    Notify notify = (Notify) obj;
                    if (notify.Code == NotifyCode.SaveState)
                    {
                        del = delegate
                        {
                            Notification(UGCommand.ClearCtrl, null);
                        };
                        if (InvokeRequired)
                            BeginInvoke(del);
                        else
                            del();
                    }
                    break;
                // Makes the whole control visible and puts the no-items panel and its label above
                // the list.
                case UGCommand.NoItemsForPreview:
                    MethodInvoker mi = delegate
                    {
                        Visible = true;
                        ItemList.SendToBack();
                        ItemList.Visible = false;
                        pNoItems.BringToFront();
                        lNoItemsForPreview.BringToFront();
                        lNoItemsForPreview.Visible = true;
                    };
                    if (InvokeRequired)
                        Invoke(mi);
                    else
                        mi();
                    break;
                // obj must convert to an int. For example, a count of 0 with no rows shows the
                // getting-items panel and asks for the MSV pages to be hidden.
                case UGCommand.GotItemsForPreview:
                    mi = delegate
                    {
                        int object_count = Convert.ToInt32(obj);
                        if (ItemList.ListItems.Count > 0 || object_count > 0)
                        {
                            ItemList.BringToFront();
                            ItemList.Visible = true;

                            mPublisher.GetMainForm().GetMsvToolbar().BringToFront();
                        }
                        else
                        {
                            ItemList.SendToBack();
                            ItemList.Visible = false;
                            pGettingItems.BringToFront();

                            mPublisher.Notify(UGCommand.HideMsvPages, null);
                        }
                    };
                    if (InvokeRequired)
                        Invoke(mi);
                    else
                        mi();
                    break;
                // Only sets the flag; no refresh happens here.
                case UGCommand.NeedRefreshPreview:
                    mi = delegate
                    {
                        ItemList.NeedRefreshPreview = true;
                    };
                    if (InvokeRequired)
                        Invoke(mi);
                    else
                        mi();
                    break;
                // Forwarded to the base handler on the UI thread through BaseNotification.
                case UGCommand.HideCtrl:
                    mi = delegate
                    {
                        BaseNotification(command, obj);
                    };
                    if (InvokeRequired)
                        Invoke(mi);
                    else
                        mi();
                    break;
                case UGCommand.ShowCtrl:
                    mi = delegate
                    {
                        BaseNotification(command, obj);
                    };
                    if (InvokeRequired)
                        Invoke(mi);
                    else
                        mi();
                    break;
                // Hides the list without resetting the counter or the show flag.
                case UGCommand.GettingNodeItems:
                    mi = delegate
                    {
                        ItemList.SendToBack();
                        ItemList.Visible = false;
                        pGettingItems.BringToFront();
                    };
                    if (InvokeRequired)
                        Invoke(mi);
                    else
                        mi();
                    break;
                case UGCommand.FocusItemList:
                    ItemList.Focus();
                    break;
                // The base handler runs first, then the same object is cast to UGController and
                // given to the list.
                case UGCommand.SetPublisher:
                    base.Notification(command, obj);
                    ItemList.SetController((UGController)obj);
                    break;
                case UGCommand.SearchItemChecked:
                    ItemList.SetItemCheck(((ItemInfo)obj));
                    break;
                // Selection of the parent node is requested before the item itself is selected.
                case UGCommand.SelectListItemById:
                    ObjId item_id = (ObjId)obj;
                    mPublisher.Notify(UGCommand.SelectNode, item_id.Parent);
                    ItemList.SelectItem(item_id);
                    break;
                // Adds the item with no tree node. The returned state is ignored and no
                // ListItemAdded is published.
                case UGCommand.GotSearchItem:
                    ItemInfo item = (ItemInfo)obj;
                    bool added = false;
                    ItemList.AddElement(item, ref added, null);
                    break;
                case UGCommand.SelectListItemByIndex:
                    int ind = Convert.ToInt32(obj);
                    ItemList.Focus();
                    ItemList.SelectItem(ind);
                    break;
                case UGCommand.SelectFirstListItem:
                    ItemList.Focus();
                    ItemList.SelectFirstItem();
                    break;
                default:
                    base.Notification(command, obj);
                    break;
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg != WM_ERASEBKGND)
                base.WndProc(ref m);
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public UGList GetList()
        {
            return ItemList;
        }

        /// <summary>
        /// Scans the parent node's items and updates every record whose Id and SubId both match.
        /// </summary>
        private void SetNodeItemCheck(ItemInfo item)
        {
            UGTreeNode par = mPublisher.GetMainForm().GetTreeView().GetItemParentNodeById(item.Description.obj_id);
            for (int i = 0; i < par.node_info.Items.Count; i++)
            {
                if (par.node_info.Items[i].Description.Id == item.Description.Id &&
                    par.node_info.Items[i].Description.SubId == item.Description.SubId)
                {
                    par.node_info.Items[i].Checked = item.Checked;
                }
            }
        }

        /// <summary>
        /// Walks hFrom, its descendants and its following siblings. Nodes whose Description.Id
        /// equals UGTree.PROCESS are skipped, but their children are still visited.
        /// </summary>
        public void SynchronizeSearchHtml(UGTreeNode hFrom)
        {
            MainFrame mform = mPublisher.GetMainForm();
            UGSearchHtmlControl htmlCtrl = mform.GetSearchControl().GetHtmlCtrl();
            do
            {
                NodeInfo info = hFrom.node_info;
                if ((info != null) && (info.Description.Id != UGTree.PROCESS))
                {
                    for (int i = 0; i < info.Items.Count; i++)
                    {
                        htmlCtrl.SetHtmlCheck(info.Items[i].Description, info.Items[i].Checked);
                    }
                }
                for (int i = 0; i < hFrom.Nodes.Count; i++)
                {
                    SynchronizeSearchHtml((UGTreeNode)hFrom.Nodes[i]);
                }
                // Moving to NextNode is what extends the walk over the siblings of the starting
                // node.
                hFrom = (UGTreeNode)hFrom.NextNode;
            } while (hFrom != null);
        }

        /// <summary>
        /// With hPar null, the tree's selected node is used. The node's state image is set to 0, 1
        /// or 2, and the state read back from the tree is then propagated by SetTreeCheckBoxes.
        /// </summary>
        public void ModifyTreeBox(UGTreeNode hPar)
        {
            MainFrame mform = mPublisher.GetMainForm();
            UGTreeNode node = null;
            if (hPar == null)
            {
                node = mform.GetTreeView().GetTree().GetSelectedNode();
            }
            else
            {
                node = hPar;
            }
            // With no items at all, allChecked stays true and oneChecked stays false, so the
            // result rests on the child nodes.
            bool allChecked = true;
            bool oneChecked = false;
                if (node != null)
                {
                    NodeInfo info = node.node_info;
                    for (int i = 0; i < info.Items.Count; i++)
                    {
                        if (!info.Items[i].Checked)
                        {
                            allChecked = false;
                        }
                        if (info.Items[i].Checked)
                        {
                            oneChecked = true;
                        }
                    }

                    // When only part of the items are loaded, "all checked" is downgraded. For
                    // example, with 50 items loaded and checked, ItemsCount 50 and TotalItemsCount
                    // 200, the node gets image 2.
                    if (((ulong)info.Items.Count < node.TotalItemsCount) && (node.ItemsCount != node.TotalItemsCount) && (info.Items.Count > 0))
                    {
                        if (allChecked)
                        {
                            allChecked = false;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < ItemList.GetItemCount(); i++)
                    {
                        if (!ItemList.Items[i].Checked)
                        {
                            allChecked = false;
                        }
                        if (ItemList.Items[i].Checked)
                        {
                            oneChecked = true;
                        }
                    }
                }
                if (node == null)
                {
                    return;
                }
                UGTreeControl ctrl = mform.GetTreeView();
                UGTree tree = ctrl.GetTree();
                UGTreeNode child = null;
                if (node.Nodes.Count > 0)
                {
                    child = (UGTreeNode) node.Nodes[0];
                }
                bool childChecked = true;
                bool childPart = false;

               // An unchecked or partial child clears childChecked; a checked or partial child
               // sets childPart. With no children, childChecked stays true.
               for (; child != null; child = (UGTreeNode)child.NextNode)
                {
                    if((tree.GetCheck(child) == (int)UGCheckBoxState.UG_UNCHECKED) ||
                        (tree.GetCheck(child) == (int)UGCheckBoxState.UG_PARTIAL))
                    {
                        childChecked = false;
                    }
                    if ((tree.GetCheck(child) == (int)UGCheckBoxState.UG_CHECKED) ||
                        (tree.GetCheck(child) == (int)UGCheckBoxState.UG_PARTIAL))
                    {
                        childPart = true;
                    }
                }
                // All items checked gives 1 when every child is checked and 2 otherwise. Some
                // items checked gives 2. No items checked gives 2 if any child is checked or
                // partial, and 0 if none is.
                if (allChecked)
                {
                    if (childChecked)
                    {
                        node.StateImageIndex = 1;
                    }
                    else
                    {
                        node.StateImageIndex = 2;
                    }
                }
                else if (oneChecked)
                {
                    node.StateImageIndex = 2;
                }
                else
                {
                    if (!childPart)
                    {
                        node.StateImageIndex = 0;
                    }
                    else
                    {
                        node.StateImageIndex = 2;
                    }
                }
                int state = tree.GetCheck(node);
                tree.SetTreeCheckBoxes(node, state, true, true);
        }

        #region ControlForChoiseAll
        private void CorrectNoItemsLabelPos()
        {
            // Integer centring. For example, a Height of 263 and a label height of 13 give Top =
            // 125.
            lNoItemsForPreview.Top = (Height - lNoItemsForPreview.Height)/2;
            lNoItemsForPreview.Left = (Width - lNoItemsForPreview.Width)/2;
        }

        private void CorrectGettingItemsLabelPos()
        {
            lGettingNodeItems.Top = (Height - lGettingNodeItems.Height) / 2;
            lGettingNodeItems.Left = (Width - lGettingNodeItems.Width) / 2;
        }

        /// <summary>
        /// Raises the selection-changed handling again for the first selected index only, since the
        /// loop breaks after one pass.
        /// </summary>
        private void ItemList_Enter(object sender, EventArgs e)
        {
            foreach (int i in ItemList.SelectedIndices)
            {
                ListViewItemSelectionChangedEventArgs args = new ListViewItemSelectionChangedEventArgs(ItemList.ListItems[i], i, true);
                ItemList.OnItemSelectionChanged(ItemList, args);
                break;
            }
        }

        /// <summary>
        /// Lets the anonymous methods in Notification reach the base class handler.
        /// </summary>
        private void BaseNotification(UGCommand command, object obj)
        {
            base.Notification(command, obj);
        }

        #endregion ControlForChoiseAll
    }
}
