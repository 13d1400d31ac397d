using System;
using System.Windows.Forms;
using WELVATOR.UserControls;
using AsyncClient.DataTypes.Enums;
using AsyncClient.DataTypes.Full;
using System.Collections.Generic;
using System.Drawing;
using TAFactory.IconPack;
using WELVATOR.ServiceClasses;
using WELVATOR.SystemOperations;
using System.Runtime.InteropServices;

namespace WELVATOR.UGControls
{
    public class UGList : ListView
    {
        #region STRUCTS
        public struct LV_ITEM
        {
            public uint mask;
            public int iItem;
            public int iSubItem;
            public uint state;
            public uint stateMask;
            public string pszText;
            public int cchTextMax;
            public int iImage;
            public IntPtr lParam;
        }

        public struct HDITEM
        {
            public int mask;
            public int cxy;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszText;
            public IntPtr hbm;
            public int cchTextMax;
            public int fmt;
            public int lParam;
            public int iImage;
            public int iOrder;
        }

        #endregion

        #region LinkExternalFunctions
        // Tell the listview control to scroll horz and vert.
        private const Int32 LVM_SCROLL = 0x1014;
        private const Int32 SBS_HORZ = 0;

        public const int LVM_FIRST = 0x1000;  // Messages to the list
        public const int LVM_GETITEM = (LVM_FIRST + 5); // mostly used for getting the 
                                                        // text of the items
        public const int LVM_SETITEM = (LVM_FIRST + 6);

        public const int LVIF_TEXT = 0x0001;
        public const int LVIF_IMAGE = 0x0002;

        public const int LVIS_SELECTED = 0x0002;

        public const int LVW_FIRST = 0x1000;
        public const int LVM_SETEXTENDEDLISTVIEWSTYLE = LVW_FIRST + 54;
        public const int LVM_GETEXTENDEDLISTVIEWSTYLE = LVW_FIRST + 55;

        public const int LVS_EX_GRIDLINES = 0x0001;
        public const int LVS_EX_SUBITEMIMAGES = 0x0002;
        public const int LVS_EX_CHECKBOXES = 0x0004;
        public const int LVS_EX_TRACKSELECT = 0x0008;
        public const int LVS_EX_HEADERDRAGDROP = 0x0010;
        public const int LVS_EX_FULLROWSELECT = 0x0020;
        public const int LVS_EX_ONECLICKACTIVATE = 0x0040;
        public const int LVS_EX_DOUBLEBUFFER = 0x00010000;

        public const int HDI_FORMAT = 4;
        public const int HDF_LEFT = 0;
        public const int HDF_STRING = 0x4000;
        public const int HDF_SORTUP = 0x0400;
        public const int HDF_SORTDOWN = 0x0200;

        public const int LVM_GETHEADER = LVM_FIRST + 31;

        public const int HDM_GETITEM = 4608 + 11;
        public const int HDM_SETITEM = 4608 + 12;

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage", SetLastError = true)]
        public static extern bool SendMessageItem(IntPtr hWnd, int msg, int wParam, ref LV_ITEM lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessageHDITEM(IntPtr Handle, int msg, IntPtr wParam, ref HDITEM lParam);

        [DllImport("user32.dll")]
        private static extern Int32 GetScrollPos(IntPtr hWnd, int nBar);
        [DllImport("user32.dll")]
        private static extern Int32 SetScrollPos(IntPtr hWnd, int nBar, int nPos, bool bRedraw);

        [DllImport("user32.dll")]
        private static extern bool LockWindowUpdate(IntPtr Handle);

        #endregion

        #region Events and delegate

        public event UGItemCheckedHandler UGItemChecked;
        public delegate void UGItemCheckedHandler(object sender, UGItemCheckedEventArgs e);

        public delegate void EmptyDel();

        public class UGItemCheckedEventArgs : EventArgs
        {
            public UGItemCheckedEventArgs(ItemInfo item)
            {
                Item = item;
                NeedSyncSearchHtml = true;
            }

            public UGItemCheckedEventArgs(ItemInfo item, bool needSyncSearchHtml)
            {
                Item = item;
                NeedSyncSearchHtml = needSyncSearchHtml;
            }

            public ItemInfo Item { get; private set; }

            public bool NeedSyncSearchHtml { get; private set; }

            public ObjCount ObjCount { get; private set; }
        }

        public event MethodInvoker ListFillCompleted;

        #endregion

        public UGContainer.LogDelegate LogCallback;

        public void UpdateListview()
        {
            if (is_sorting && horzScrollPos != GetScrollPos(this.Handle, SBS_HORZ))
            {
                //Locks the control from Paint until the Unlock method is called
                LockWindowUpdate(this.Handle);
                //Restores the scrollbar to the position before rearranging the items
                SetScrollPos(this.Handle, SBS_HORZ, horzScrollPos, true);
                //Unlocks the control
                LockWindowUpdate(new IntPtr(0));
            }
        }

        #region Properties

        public int act_sort_column
        {
            get { return m_act_sort_column; }
            set { m_act_sort_column = value; }
        }

        public int prev_sort_column
        {
            get { return m_prev_sort_column; }
            set { m_prev_sort_column = value; }
        }

        public List<Field> ListColumns
        {
            get { return _columns; }
        }

        public ObjId CurrentNodeId { get; set; }

        private Dictionary<string, UGListItem> ListItemsHashTable { get; set; }

        public bool NeedRefreshPreview { get; set; }
        #endregion

        public List<UGListItem> ListItems
        {
            get { return _listItems; }
        }

        #region Variables

        public int LastSelectedIndex = -1;

        // Whether it was executed from Sort method
        private bool is_sorting;

        // This variable stores position of the scrollbar before sorting
        private int horzScrollPos;
        public readonly Dictionary<ulong, Dictionary<string, ItemInfo>> NodesItems = new Dictionary<ulong, Dictionary<string, ItemInfo>>();

        public readonly Dictionary<ulong, List<ObjId>> NodesCheckedItems = new Dictionary<ulong, List<ObjId>>();

        private int m_act_sort_column = -1;
        private int m_prev_sort_column = -1;

        private bool action;

        public int m_node_state_index;
        private List<Field> _columns = new List<Field>();

        private IntPtr _handle;
        private bool HandleRecreated;

        private const int MaxColumnWidth = 200;

        public const int ListCacheSize = 100;

        private List<UGListItem> _listItemsCache = new List<UGListItem>();
        #endregion

        private List<UGListItem> _listItems = new List<UGListItem>();

        #region Construction

        public UGList()
        {
            Sorting = SortOrder.Ascending;

            // the following methods are used for drawing icons
            // in non largeicons mode
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.EnableNotifyMessage, true);
            OwnerDraw = true;

            DrawSubItem += UGList_DrawSubItem;
            DrawColumnHeader += UGList_DrawColumnHeader;

            DrawItem += UGList_DrawItem;

            _handle = Handle;

            ListItemsHashTable = new Dictionary<string, UGListItem>();

            VirtualMode = true;
            RetrieveVirtualItem += UGList_RetrieveVirtualItem;
            MouseClick += OnMouseClick;
            MouseDoubleClick += OnMouseDoubleClick;
            ItemSelectionChanged += OnItemSelectionChanged;
            ItemCheck += OnItemCheck;
            ColumnClick += OnColumnClick;
            Enter += OnEnter;
            VisibleChanged += OnVisibleChanged;
        }
        #endregion

        UGController _controller;

        public void SetController(UGController controller)
        {
            _controller = controller;
        }

        #region Events Handlers

        private void OnVisibleChanged(object sender, EventArgs eventArgs)
        {
        }

        private void OnEnter(object sender, EventArgs eventArgs)
        {
        }

        private void OnUGItemChecked(object sender, UGItemCheckedEventArgs e)
        {
            try
            {
            }
            finally
            {
                action = false;
            }
        }

        //MouseDoubleClick - occurs when left mouse button was pressed and was 
        //pressed again when pointer was not moved after first click happened
        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            var list = (UGList)sender;
            ListViewItem clickedItem = list.GetItemAt(e.X, e.Y);

            if (clickedItem != null)
            {
                ItemInfo itemInfo = ListItems[clickedItem.Index].item_info;

                SetItemCheck(itemInfo.Description, itemInfo.Checked); // Set checked

                if (UGItemChecked != null)
                    UGItemChecked(sender, new UGItemCheckedEventArgs(itemInfo));

                list.Invalidate(clickedItem.Bounds);
            }
        }

        //Occurs when the list was clicked
        private void OnMouseClick(object sender, MouseEventArgs e)
        {
            var list = (UGList)sender;
            var clickedItem = (UGListItem)list.GetItemAt(e.X, e.Y);

            if (clickedItem != null)
            {
                if (e.X < clickedItem.Bounds.Left + 16)
                {
                    // changes state

                    clickedItem.SetChecked(!clickedItem.Checked);
                    SetItemCheck(clickedItem.item_info.Description, clickedItem.item_info.Checked); // Set checked

                    if (UGItemChecked != null)
                    {
                        UGItemChecked(sender, new UGItemCheckedEventArgs(clickedItem.item_info));
                    }  
  
                    list.Invalidate(clickedItem.Bounds);
                }
            }
        }

        /// <summary>
        /// Draws item
        /// </summary>
        private void UGList_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // Customize the drawing
            e.DrawDefault = false;
            var item = (UGListItem) e.Item;
            // to refresh state icon; Mono draws it from the item, and a check changed here would
            // repaint the item for ever
            if (Type.GetType("Mono.Runtime") == null)
            {
                item.SetChecked(!item.item_info.Checked);
                item.SetChecked(!item.item_info.Checked);
            }
        }

        private void UGList_RetrieveVirtualItem(object sender,
                                                RetrieveVirtualItemEventArgs e)
        {
            // Is there enough in the cache for this request?
            if (ListItems.Count > e.ItemIndex)
                e.Item = ListItems[e.ItemIndex];

            else
            {
                // Nope, manufacture a default item and works down from there
                var item = new UGListItem();

                for (int count = 0; count < Columns.Count; count++)
                    item.SubItems.Add("");

                e.Item = item;
            }
        }

        private void UGList_DrawColumnHeader(object sender,
                                             DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;

            e.DrawBackground();

            if (Application.RenderWithVisualStyles)
                e.DrawText();
        }

        private void UGList_DrawSubItem(object sender,
                                        DrawListViewSubItemEventArgs e)
        {
            bool drawed = false;
            UGListItem ugItem = (UGListItem)e.Item;

            if (ugItem.item_info == null)
                return;

            for (int count = 0; count < e.Item.SubItems.Count; count++)
            {
                var field = ugItem.item_info.Data[count];
                ListViewItem.ListViewSubItem subitem = e.Item.SubItems[count];

                if (((SimpleField)field).HasIcon && subitem == e.SubItem && count != 0)
                {
                    #region Non columns with icons

                    int x;
                    
                    x = subitem.Bounds.Location.X + subitem.Bounds.Width / 2 - 16 / 2;
                    if (((SimpleField)field).HasText)
                        x = subitem.Bounds.Location.X ;

                    var point = new PointF(x, subitem.Bounds.Location.Y);

                    // removing the rectangle around the icons when they are focused
                    if (ugItem.Focused)
                    {
                        if (ugItem.Selected && ugItem.ListView.Focused)
                        {
                            using (var br = new SolidBrush(SystemColors.Highlight))
                                e.Graphics.FillRectangle(br, e.Bounds);
                        }
                        else
                        {
                            using (var br = new SolidBrush(SystemColors.Control))
                                e.Graphics.FillRectangle(br, e.Bounds);
                        }
                    }
                    else
                        e.DrawBackground();
                    e.Graphics.DrawImage(SmallImageList.Images[GetItemImageIndex(field, ugItem.item_info)], point);

                    e.DrawText();

                    drawed = true;

                    #endregion
                }
            }

            if (!drawed)
                e.DrawDefault = true;
        }
        #endregion

        protected override void OnNotifyMessage(Message m)
        {
            if (m.Msg != 0x14)
                base.OnNotifyMessage(m);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Restore previously scrolled position
            SendMessage(this.Handle, LVM_SCROLL, new IntPtr(horzScrollPos), IntPtr.Zero);

            _handle = Handle;
        }

        #region Methods

        public void ClearList()
        {
            lock (NodesItems)
            {
                // Mono refuses Clear() on a list in virtual mode
                VirtualMode = false;
                Clear();
                VirtualMode = true;

                BeginUpdate();

                ListColumns.Clear();

                VirtualListSize = 0;
                ListItems.Clear();

                _listItemsCache.Clear();

                ListItemsHashTable.Clear();

                Columns.Clear();

                EndUpdate();
            }
        }

        protected void SetColumns(ItemInfo inf)
        {
            var set = new MethodInvoker(delegate
                {
                    BeginUpdate();

                    foreach (Field field in inf.Data)
                    {
                        if (!ListColumns.Contains(field))
                        {
                            ListColumns.Add(field);

                            ColumnHeader columnHeader = Columns.Add(field.Name);
                            columnHeader.TextAlign = HorizontalAlignment.Left;
                        }

                        VirtualMode = false;
                        CheckBoxes = ((SimpleField)field).HasCheck;
                        VirtualMode = true;
                    }

                    ResizeColumns(null);

                    EndUpdate();
                });

            if (InvokeRequired)
                Invoke(set);
            else
                set();
        }

        

        private void ResizeColumns(UGListItem item)
        {
            var set = new MethodInvoker(delegate
                                            {
                                                Graphics graphics = CreateGraphics();
                                                if (item == null)
                                                {
                                                    foreach (ColumnHeader column in Columns)
                                                        column.Width = 42;
                                                }
                                                else
                                                {
                                                    for (int i = 0; i < Columns.Count; i++)
                                                    {
                                                        SizeF fontSizeHeader = graphics.MeasureString(Columns[i].Text,
                                                                                                        Font);
                                                        SizeF fontSizeItem =
                                                            graphics.MeasureString(item.SubItems[i].Text,
                                                                                    Font);
                                                        int preferredWidth = fontSizeHeader.Width > fontSizeItem.Width
                                                                                ? (int) fontSizeHeader.Width
                                                                                : (int) fontSizeItem.Width;
                                                        preferredWidth += 12;
                                                        int currentWidth = Columns[i].Width;

                                                        if (preferredWidth > currentWidth)
                                                        {
                                                            if (preferredWidth > MaxColumnWidth)
                                                                preferredWidth = MaxColumnWidth;

                                                            currentWidth = preferredWidth;
                                                        }

                                                        if (currentWidth != Columns[i].Width)
                                                            Columns[i].Width = currentWidth;
                                                    }
                                                }

                                                graphics.Dispose();
                                            });

            if (InvokeRequired)
                Invoke(set);
            else
                set();
        }

        /// <summary>
        ///  Creates item for list
        /// </summary>
        private UGListItem CreateListItem(ItemInfo info)
        {
            var result = new UGListItem(info);
            result.SubItems.Clear();

            bool first = true;
            foreach (Field field in info.Data)
            {
                if (first)
                {
                    first = false;

                    result.SubItems[0].Text = ((SimpleField)field).Text;
                    result.ImageIndex = GetItemImageIndex(field, info);
                }
                else
                    result.SubItems.Add(((SimpleField)field).Text);
            }

            result.Checked = info.Checked;

            return result;
        }

        /// <summary>
        /// Add new element to list
        /// </summary>
        public QueryState AddElement(ItemInfo inf, ref bool added, UGTreeNode currentNode)
        {
            lock (NodesItems)
            {
                try
                {
                    if (CurrentNodeId == null)
                    {
                        throw new NullReferenceException();
                    }
                    else if (inf.Description.obj_id.Parent == CurrentNodeId)
                    {
                        added = true;

                        if (ListColumns.Count != inf.Data.Count)
                            SetColumns(inf);

                        UGListItem create = CreateListItem(inf);

                        string itemKey = GetItemKey(inf);

                        UGListItem item = null;
                        ListItemsHashTable.TryGetValue(itemKey, out item);
                        if (item != null)
                        {
                            if (item.item_info.Description.DataState == DataState.Changed)
                            {
                                item.item_info = create.item_info;

                                for (int q = 0; q < create.SubItems.Count; q++)
                                {
                                    item.SubItems[q].Text = create.SubItems[q].Text;
                                }
                                item.ImageIndex = create.ImageIndex;

                                if (m_node_state_index == (int)CheckedMode.UNCHECKED)
                                    item.SetChecked(false);
                                else if (m_node_state_index == (int)CheckedMode.CHECKED)
                                    item.SetChecked(true);

                                SetItemCheck(item.item_info);
                            }
                        }
                        else
                        {
                            create.m_internal_checked = true;

                            if (m_node_state_index == (int)CheckedMode.UNCHECKED)
                                create.SetChecked(false);
                            else if (m_node_state_index == (int)CheckedMode.CHECKED)
                                create.SetChecked(true);
                            else if (m_node_state_index == (int)CheckedMode.REMEMBER)
                                create.SetChecked(inf.Checked);

                            SetItemCheck(create.item_info);

                            create.Name = GetItemKey(inf);
                            
                            UGListItem check_item = null;
                            ListItemsHashTable.TryGetValue(create.Name, out check_item);
                            if (check_item == null)
                            {
                                ListItemsHashTable.Add(create.Name, create);

                                _listItemsCache.Add(create);
                                //Insert Item to _listItems, to sorted position
                                InsertItemIntoSortedList(create);

                                if (_listItemsCache.Count >= ListCacheSize || currentNode != null && currentNode.node_info.ListMode == ListMode.TableMode)
                                {
                                    FlushItemCache();
                                }

                                if (currentNode != null && (ulong)(_listItemsCache.Count + _listItems.Count) >= currentNode.TotalItemsCount)
                                {
                                    FlushItemCache();
                                    ListFillCompleted();
                                }
                            }

                            create.m_internal_checked = false;

                            ResizeColumns(create);
                        }
                    }
                    else
                    {
                        UGListItem create = CreateListItem(inf);
                        create.Name = GetItemKey(inf);
                        InsertItemIntoSortedList(create);
                    }

                    if (inf.Description.DataState == DataState.Changed)
                        return QueryState.QS_FINISH;

                    return QueryState.QS_ERROR;
                }
                catch (Exception)
                {
                    return QueryState.QS_FINISH;
                }
            }
            
        }

        private string GetItemKey(ItemInfo info)
        {
            return info.Description.obj_id.Id.ToString("X") + info.Description.obj_id.SubId.ToString("X");
        }
        public string GetItemKey(ObjId objId)
        {
            return objId.Id.ToString("X") + objId.SubId.ToString("X");
        }

        private void FlushItemCache()
        {
            VirtualListSize = ListItemsHashTable.Count;
            ListItems.AddRange(_listItemsCache);
            _listItemsCache.Clear();
        }

        private int GetItemImageIndex(Field f, ItemInfo inf)
        {
            // Get image index
            int index = ((SimpleField)f).Icon + 2;

            if (((SimpleField)f).HasIcon)
            {
                if (((SimpleField)f).Icon == -20)
                {
                    string file_name = ((SimpleField)f).Text;

                    if (inf.Description.Alias == "files" && inf.Data.Count > 2)
                    {
                        file_name = ((SimpleField)inf.Data[1]).Text;
                    }

                    int ext_pos = file_name.LastIndexOf(".");

                    string extension = "";

                    if (ext_pos != -1)
                    {
                        extension = file_name.Substring(ext_pos);
                    }

                    if (extension == "")
                        extension = "no extension";

                    if (!SmallImageList.Images.ContainsKey(extension))
                    {
                        Icon img = IconHelper.GetAssociatedFileIcon(file_name, IconFlags.Icon, true);
                        if (img != null)
                            SmallImageList.Images.Add(extension, img);
                    }

                    index = SmallImageList.Images.IndexOfKey(extension);
                }
            }
            else // No icon
            {
                index = -1;
                SmallImageList = null;

                // Recreate handle to ignore self owner-drawn icons
                if (!HandleRecreated)
                {
                    RecreateHandle();
                    HandleRecreated = true;
                }
            }

            return index;
        }

        public void FillListWithGetted()
        {
            lock (NodesItems)
            {
                ClearList();
                
                Dictionary<string, ItemInfo> gettedItems = GetSortedList(CurrentNodeId.Id, null);

                VirtualListSize = gettedItems.Count;

                foreach (var info in gettedItems)
                {
                    ItemInfo itemInfo = info.Value;

                        if (ListColumns.Count != itemInfo.Data.Count)
                            SetColumns(itemInfo);
                        if (m_node_state_index == (int)CheckedMode.UNCHECKED)
                            itemInfo.Checked = false;
                        else if (m_node_state_index == (int)CheckedMode.CHECKED)
                            itemInfo.Checked = true;

                        if (_controller != null)
                        {
                            _controller.SetStatus(StatusMessagePriority.MP_GETITEMS, UGStrings.StGetItemsText, -1, -4);
                        }

                        UGListItem ugItem = CreateListItem(itemInfo);
                    
                        ListItemsHashTable.Add(GetItemKey(itemInfo), ugItem);

                        ResizeColumns(ugItem);
                } 

                // the rows shown are the ones that the hash table finds by key
                UGListItem[] ugListItems = new List<UGListItem>(ListItemsHashTable.Values).ToArray();

                if (_controller != null)
                {
                    _controller.SetStatus(StatusMessagePriority.MP_GETITEMS, UGStrings.StGetItemsText, -1, -4);
                }
                ListItems.AddRange(ugListItems);

                if (ListItems.Count > 0)
                    ListFillCompleted();

                Invalidate();
            }
        }

        /// <summary>
        /// Inserts item to sorted dictionary list
        /// </summary>
        private void InsertItemIntoSortedList(UGListItem item)
        {
            //Get sorted Dictionary of child nodes of the item's parent
            Dictionary<string, ItemInfo> list = GetSortedList(item.item_info.Description.Parent.Id, item);

            if (list == null)
                throw new NullReferenceException("Sorted list is null.");

            bool exists = false;

            string key = GetItemKey(item.item_info);

            ItemInfo foundItem = null;
            list.TryGetValue(key, out foundItem);
            if (foundItem != null)
            {
                exists = true;
                if (foundItem.Description.DataState == DataState.Changed)
                {
                    list.Remove(key);
                    list.Add(key, item.item_info);
                }
            }

            if (!exists)
                list.Add(key, item.item_info);
        }

        /// <summary>
        /// Returns sorted dictionary list of child nodes  
        /// </summary>
        public Dictionary<string, ItemInfo> GetSortedList(ulong id, UGListItem item)
        {
            try
            {
                if (!NodesItems.ContainsKey(id))
                {
                    var tempList = new Dictionary<string, ItemInfo>();
                    if (item != null)
                    {
                        string key = GetItemKey(item.item_info);
                        tempList.Add(key, item.item_info);
                    }
                    NodesItems.Add(id, tempList);
                }
                return NodesItems[id];
            }
            catch (Exception)
            {
                return null;
            }
        }

        private int CompareDigit(int n1, int n2)
        {
            if (n1 < n2)
                return 1;
            if (n1 == n2)
                return 0;
            return -1;
        }

        private int CompareDateTime(DateTime n1, DateTime n2)
        {
            if (n1 < n2)
                return 1;
            if (n1 == n2)
                return 0;
            return -1;
        }

        public bool CompareByParam(int nParam, int nCol, ref int nRes, UGListItem li1, UGListItem li2)
        {
            bool bLi1_type = false;
            bool bLi2_type = false;

            if ((((SimpleField)li1.item_info.Data[nCol]).Type & nParam) != 0)
                bLi1_type = true;
            if ((((SimpleField)li2.item_info.Data[nCol]).Type & nParam) != 0)
                bLi2_type = true;

            if (nParam == 16)
            {
                if (bLi1_type && bLi2_type)
                {
                    int nDigit1 = ((SimpleField)li1.item_info.Data[nCol]).Digit;
                    int nDigit2 = ((SimpleField)li2.item_info.Data[nCol]).Digit;
                    nRes = CompareDigit(nDigit1, nDigit2);
                }
                else if (!bLi1_type && bLi2_type)
                    nRes = 1;
                else if (bLi1_type && !bLi2_type)
                    nRes = -1;
                else
                    return false;

                return true;
            }
            if (nParam == 8)
            {
                if (bLi1_type && bLi2_type)
                {
                    DateTime dtDigit1 = ((SimpleField)li1.item_info.Data[nCol]).Time;
                    DateTime dtDigit2 = ((SimpleField)li2.item_info.Data[nCol]).Time;

                    nRes = CompareDateTime(dtDigit1, dtDigit2);
                }
                else if (!bLi1_type && bLi2_type)
                    nRes = 1;
                else if (bLi1_type && !bLi2_type)
                    nRes = -1;
                else
                    return false;

                return true;
            }
            if (nParam == 4)
            {
                if (bLi1_type && bLi2_type)
                {
                    int nIconId1 = ((SimpleField)li1.item_info.Data[nCol]).Icon;
                    int nIconId2 = ((SimpleField)li2.item_info.Data[nCol]).Icon;
                    nRes = CompareDigit(nIconId1, nIconId2);
                }
                else if (!bLi1_type && bLi2_type)
                    nRes = 1;
                else if (bLi1_type && !bLi2_type)
                    nRes = -1;
                else
                    return false;

                return true;
            }
            if (nParam == 1)
            {
                if (bLi1_type && bLi2_type)
                {
                    string sName1 = ((SimpleField)li1.item_info.Data[nCol]).Text;
                    string sName2 = ((SimpleField)li2.item_info.Data[nCol]).Text;

                    nRes = -String.Compare(sName1, sName2, true);
                }
                else if (!bLi1_type && bLi2_type)
                    nRes = 1;
                else if (bLi1_type && !bLi2_type)
                    nRes = -1;
                else
                    return false;

                return true;
            }

            return false;
        }

        public static void SetSortIcons(ListView listview1, ref int previouslySortedColumn, int newSortColumn)
        {
            IntPtr columnHeader = SendMessage(listview1.Handle, UGList.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
            IntPtr wparam = new IntPtr(newSortColumn);
            IntPtr prevwparam = new IntPtr(previouslySortedColumn);

            if (previouslySortedColumn != -1 && previouslySortedColumn != newSortColumn)
            {
                var hditem = new UGList.HDITEM()
                    {
                        mask = UGList.HDI_FORMAT
                    };
                SendMessageHDITEM(columnHeader, UGList.HDM_GETITEM, prevwparam, ref hditem);
                hditem.fmt = hditem.fmt & ~(UGList.HDF_SORTUP | UGList.HDF_SORTDOWN);
                SendMessageHDITEM(columnHeader, UGList.HDM_SETITEM, prevwparam, ref hditem);
            }

            var item = new UGList.HDITEM()
                {
                    mask = UGList.HDI_FORMAT
                };
            SendMessageHDITEM(columnHeader, UGList.HDM_GETITEM, wparam, ref item);
            if (listview1.Sorting == SortOrder.Ascending)
            {
                item.fmt = (item.fmt & ~UGList.HDF_SORTDOWN) | UGList.HDF_SORTUP;
            }
            else
            {
                item.fmt = (item.fmt & ~UGList.HDF_SORTUP) | UGList.HDF_SORTDOWN;
            }
            SendMessageHDITEM(columnHeader, UGList.HDM_SETITEM, wparam, ref item);

            previouslySortedColumn = newSortColumn;
        }

        public List<ObjId> GetCheckedItems(ulong parent)
        {
            List<ObjId> retnList; NodesCheckedItems.TryGetValue(parent, out retnList);
            return retnList;
        }

        private void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            lock (NodesItems)
            {
                try
                {
                    horzScrollPos = GetScrollPos(Handle, SBS_HORZ);

                    if (action)
                        return;

                    action = true;

                    m_act_sort_column = e.Column;

                    if (m_act_sort_column != m_prev_sort_column && m_prev_sort_column != -1)
                        Sorting = SortOrder.Ascending;
                    else if (Sorting == SortOrder.Ascending)
                        Sorting = SortOrder.Descending;
                    else Sorting = SortOrder.Ascending;

                    UGList.SetSortIcons(this, ref m_prev_sort_column, m_act_sort_column);
                    m_prev_sort_column = m_act_sort_column;

                    is_sorting = true;

                    SortListItems(Sorting);

                    UpdateListview();

                    is_sorting = false;
                }
                finally
                {
                    action = false;
                }
            }
        }

        // Sorting procedure
        void SortListItems(SortOrder order)
        {
            var sorter = new ListSorter(this);
            lock (ListItems)
            {
                ListItems.Sort(sorter);
            }

        }

        public void OnItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            lock (NodesItems)
            {
                try
                {
                    if (action)
                    {
                        return;
                    }
                    action = true;

                    var ugSender = sender as UGList;

                    if (ugSender == null)
                        return;

                    NeedRefreshPreview = false;

                    var ugContainer = Parent as UGContainer;

                    if (ugContainer != null)
                    {
                        UGController publisher = ugContainer.GetPublisher();

                        var item = (UGListItem)e.Item;
                        if ((!e.IsSelected || !e.Item.Equals(ugSender.FocusedItem)) && !NeedRefreshPreview || item.item_info == null)
                            return;

                        publisher.GetMainForm().PrevActiveCtrl = this;

                        LastSelectedIndex = e.ItemIndex;

                        publisher.Notify(UGCommand.GettingPreviewItem, item.item_info.Description.obj_id);

                        this.Focus();

                        publisher.GetDataItem(item.item_info.Description.obj_id);
                    }
                    NeedRefreshPreview = false;
                }
                catch (Exception ex)
                {
                    Log(LogType.error, String.Format("Exception was raised. Message: {0};\nStack: {1}", ex.Message, ex.StackTrace));
                    throw;
                }
                finally
                {
                    action = false;
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x14)
            {
                m.Msg = 0x0;
            }
            if (m.Msg == 276)
                horzScrollPos = GetScrollPos(Handle, SBS_HORZ);

            base.WndProc(ref m);
        }

        public void OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (ModifierKeys == Keys.Shift)
                e.NewValue = e.CurrentValue;
        }

        public int GetItemCount()
        {
            return Items.Count;
        }

        public bool SelectItem(int index)
        {
            if (index >= 0 && index < ListItems.Count)
            {
                SelectedIndices.Clear();
                SelectedIndices.Add(index);
                EnsureVisible(index);
                return true;
            }

            return false;
        }

        public bool SelectItem(ObjId itemId)
        {
            Dictionary<string, ItemInfo> itemsInfo;
            NodesItems.TryGetValue(itemId.Parent.Id, out itemsInfo);

            if (itemsInfo != null)
            {
                ItemInfo itemInfo;
                string itemKey = GetItemKey(itemId);
                itemsInfo.TryGetValue(itemKey, out itemInfo);
                if (itemInfo != null)
                {
                    int index = -1;
                    foreach (var item in ListItems)
                    {
                        index++;
                        string key = GetItemKey(item.item_info);
                        if (String.Equals(itemKey, key, StringComparison.OrdinalIgnoreCase))
                        {
                            SelectItem(index);
                            break;
                        }
                    }
                }
            }

            return false;
        }

        public void SetItemCheck(ObjId objId, bool isChecked)
        {

            try
            {
                ulong parent_id = objId.Parent.Id;

                if (!NodesCheckedItems.ContainsKey(parent_id))
                {
                    NodesCheckedItems.Add(parent_id, new List<ObjId>());
                }
                List<ObjId> retIds = NodesCheckedItems[parent_id];

                int find_index = -1;

                for (int i = 0; i < retIds.Count; i++)
                    if (retIds[i].Id == objId.Id && retIds[i].SubId == objId.SubId)
                    {
                        find_index = i;
                        break;
                    }
                if (find_index != -1)
                {
                    if (!isChecked)
                        retIds.RemoveAt(find_index);
                }
                else
                {
                    if (isChecked)
                        retIds.Add(objId);
                }

                //Change UGListItem Checked property
                string item_key = GetItemKey(objId);
                UGListItem searchItem = null;
                ListItemsHashTable.TryGetValue(item_key, out searchItem);

                if (searchItem != null)
                {
                    searchItem.SetChecked(isChecked);
                }
                else//If UGListItem not exists we change Checked property in NodesItems dictionary
                {
                    Dictionary<string, ItemInfo> item_info_lst;
                    NodesItems.TryGetValue(objId.Parent.Id, out item_info_lst);
                    if (item_info_lst != null)
                    {
                        ItemInfo foundItemInfo;
                        item_info_lst.TryGetValue(item_key, out foundItemInfo);
                        if (foundItemInfo != null)
                            foundItemInfo.Checked = isChecked;
                    }
                }

                var oCount = new ObjCount();
                oCount.obj_id = new ObjId();
                oCount.obj_id.Id = objId.Parent.Id;
                oCount.obj_id.RootId = objId.Parent.RootId;
                oCount.obj_id.SubId = objId.Parent.SubId;
                oCount.obj_id.Type = objId.Parent.Type;
                oCount.count = (ulong)retIds.Count;

                if (_controller != null)
                    _controller.Notify(UGCommand.ItemCheckChanged, oCount);
            }
            catch (Exception)
            {
                
            }
            finally
            {
                action = false;
            }
        }

        public void SetItemCheck(ItemInfo itemInfo)
        {
            SetItemCheck(itemInfo.Description, itemInfo.Checked);
        }

        public bool SelectFirstItem()
        {
            if (ListItems.Count > 0)
            {
                foreach (UGListItem item in ListItems)
                    if (item.Index != -1 && SelectedIndices.Contains(item.Index))
                        return false;

                SelectedIndices.Clear();
                SelectedIndices.Add(0);

                return true;
            }
            else if (_controller != null)
                _controller.Notify(UGCommand.SelectPreviewTabByIndex, 0);

            return false;
        }

        public void ClearSort()
        {
            act_sort_column = -1;
            prev_sort_column = -1;
            Sorting = SortOrder.Ascending;
        }

        public void FireItemCheckedEvent(ItemInfo item)
        {
            FireItemCheckedEvent(item, true);
        }

        public void FireItemCheckedEvent(ItemInfo item, bool needSyncSearchHtml)
        {
            SetItemCheck(item);

            if (UGItemChecked != null)
                UGItemChecked(this, new UGItemCheckedEventArgs(item, needSyncSearchHtml));
        }
        #endregion

        private void Log(LogType type, string message)
        {
            if (LogCallback != null)
                LogCallback(type, String.Format("[UGList]{0}", message));
        }
    }
}
