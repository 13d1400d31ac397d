using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AsyncClient.DataTypes.Full;
using AsyncClient.SearchSystem;
using WELVATOR.UGControls;

namespace WELVATOR.UserControls
{
    /// <summary>
    /// A hit of the running search and its rank (1 the best match).
    /// </summary>
    public class SearchItemID
    {
        public int Range;
        public ObjectInfo ObjInfo;
    }

    /// <summary>
    /// The search results, 30 a page: a row a found message with its check, From, Subject, date
    /// and folder. A hit waits here from its delivery until its folders are in the tree.
    /// </summary>
    public class UGSearchHtmlControl : UGContainer
    {
        public enum SortType
        {
            SrtMatchA,
            SrtMatchD,
            SrtDateA,
            SrtDateD
        }

        private class FoundItem
        {
            public ItemInfo Item;
            public int Range;
            public string Folder;
        }

        public const int PageSize = 30;

        public delegate void PageChangedDelegate(int currentPage);
        public event PageChangedDelegate PageChanged;

        private readonly ListView lvResults = new ListView { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true, FullRowSelect = true, HideSelection = false };
        private readonly Label lEmpty = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Visible = false };
        // rank of each hit of the search, by message id
        private readonly Dictionary<ulong, int> _searchIds = new Dictionary<ulong, int>();
        private readonly List<ItemInfo> _waitingItems = new List<ItemInfo>();
        private readonly List<FoundItem> _foundItems = new List<FoundItem>();
        private int _currentPage;
        private bool _showAll;
        private bool _indexing;
        private bool _acceptChecks = true;
        private bool _doubleClick;

        public bool IsRunning { get; private set; }
        public SortType Sorting { get; private set; }

        public UGSearchHtmlControl()
        {
            mContainerName = "UGSearchHtmlControl";
            Sorting = SortType.SrtMatchD;
            lvResults.Columns.Add("From", 160);
            lvResults.Columns.Add("Subject", 180);
            lvResults.Columns.Add("Date", 110);
            lvResults.Columns.Add("Folder", 160);
            lvResults.ItemChecked += lvResults_ItemChecked;
            lvResults.DoubleClick += lvResults_DoubleClick;
            // a double-click opens a hit; the check that the list turns with it is turned back
            lvResults.MouseDown += (s, e) => _doubleClick = e.Clicks > 1;
            lvResults.MouseUp += (s, e) => _doubleClick = false;
            Controls.Add(lvResults);
            Controls.Add(lEmpty);
        }

        public int RealItemCount
        {
            get { return _foundItems.Count; }
        }

        public int PageCount
        {
            get { return (_foundItems.Count + PageSize - 1) / PageSize; }
        }

        /// <summary>
        /// Every hit of the search is in the results.
        /// </summary>
        public bool CanFinish
        {
            get { lock (_searchIds) return _foundItems.Count >= _searchIds.Count; }
        }

        public void SetRunning()
        {
            IsRunning = true;
        }

        public void SetNotRunning()
        {
            IsRunning = false;
        }

        public void SetIndexing(bool indexing)
        {
            _indexing = indexing;
        }

        public void ClearPages()
        {
            lock (_searchIds)
            {
                _searchIds.Clear();
                _waitingItems.Clear();
            }
            _foundItems.Clear();
            _currentPage = 0;
            _showAll = false;
            Sorting = SortType.SrtMatchD;
            ShowCurrentPage();
        }

        /// <summary>
        /// Called by the search thread for each hit.
        /// </summary>
        public void AddSearchItemId(SearchItemID id)
        {
            lock (_searchIds)
            {
                _searchIds[id.ObjInfo.Id.Id] = id.Range;
            }
        }

        public int GetSearchItemCount()
        {
            lock (_searchIds) return _searchIds.Count;
        }

        public int GetWaitingItemsCount()
        {
            lock (_searchIds) return _waitingItems.Count;
        }

        public int GetWaitingItemPos(ObjId id)
        {
            lock (_searchIds) return _waitingItems.FindIndex(i => i.Description.Id == id.Id && i.Description.SubId == id.SubId);
        }

        public ItemInfo GetWaitingItem(int pos)
        {
            lock (_searchIds) return _waitingItems[pos];
        }

        public void EraseWaitingItemAt(int pos)
        {
            lock (_searchIds) _waitingItems.RemoveAt(pos);
        }

        /// <summary>
        /// A delivered hit whose folders are now in the tree goes into the results.
        /// </summary>
        public void OnSearchItemFound(ItemInfo item)
        {
            MethodInvoker mi = delegate
            {
                int range;
                lock (_searchIds)
                {
                    if (!_searchIds.TryGetValue(item.Description.Id, out range))
                        return;
                }
                UGTreeNode folder = mPublisher.GetMainForm().GetTreeView().GetItemParentNodeById(item.Description);
                _foundItems.Add(new FoundItem { Item = item, Range = range, Folder = folder == null ? "" : folder.FullPath });
                SortFound();
                ShowCurrentPage();
            };
            if (InvokeRequired)
                Invoke(mi);
            else
                mi();
        }

        public void StopSearch(bool isForceIndexing)
        {
            lock (_searchIds)
            {
                _waitingItems.Clear();
            }
        }

        /// <summary>
        /// Shows a text in place of the results.
        /// </summary>
        public void ShowPage(string body)
        {
            lEmpty.Text = body;
            lEmpty.Visible = true;
            lEmpty.BringToFront();
        }

        public string GetEmptyBody()
        {
            return _indexing ? "No messages match the search. The messages are still being indexed." : "No messages match the search.";
        }

        public void MarkAllItems(bool mark)
        {
            foreach (FoundItem found in _foundItems)
                found.Item.Checked = mark;
            ShowCurrentPage();
        }

        /// <summary>
        /// Marks every result in the list and tree as it is marked here.
        /// </summary>
        public void SynchronizeTree()
        {
            foreach (FoundItem found in _foundItems)
                mPublisher.Notify(UGCommand.SearchItemChecked, found.Item);
        }

        public void SetHtmlCheck(ObjId id, bool check)
        {
            FoundItem found = _foundItems.Find(f => f.Item.Description.Id == id.Id && f.Item.Description.SubId == id.SubId);
            if (found == null || found.Item.Checked == check)
                return;
            found.Item.Checked = check;
            ShowCurrentPage();
            mPublisher.Notify(UGCommand.UpdateMarkAll, _foundItems.TrueForAll(f => f.Item.Checked));
        }

        public void SortByMatch()
        {
            Sorting = Sorting == SortType.SrtMatchD ? SortType.SrtMatchA : SortType.SrtMatchD;
            SortFound();
            ShowCurrentPage();
        }

        public void SortByDate()
        {
            Sorting = Sorting == SortType.SrtDateA ? SortType.SrtDateD : SortType.SrtDateA;
            SortFound();
            ShowCurrentPage();
        }

        private void SortFound()
        {
            Comparison<FoundItem> compare;
            if (Sorting == SortType.SrtDateA || Sorting == SortType.SrtDateD)
                compare = (a, b) => GetDate(a.Item).CompareTo(GetDate(b.Item));
            else
                compare = (a, b) => b.Range.CompareTo(a.Range);
            bool down = Sorting == SortType.SrtMatchD || Sorting == SortType.SrtDateD;
            _foundItems.Sort((a, b) => down ? compare(b, a) : compare(a, b));
        }

        public void GoNext()
        {
            if (_currentPage < PageCount - 1)
                _currentPage++;
            ShowCurrentPage();
        }

        public void GoPrevious()
        {
            if (_currentPage > 0)
                _currentPage--;
            ShowCurrentPage();
        }

        public void ShowAllItems()
        {
            _showAll = true;
            ShowCurrentPage();
        }

        public void ShowPages()
        {
            _showAll = false;
            ShowCurrentPage();
        }

        private void ShowCurrentPage()
        {
            _acceptChecks = false;
            lvResults.BeginUpdate();
            lvResults.Items.Clear();
            int first = _showAll ? 0 : _currentPage * PageSize;
            int count = _showAll ? _foundItems.Count : Math.Min(PageSize, _foundItems.Count - first);
            for (int i = first; i < first + count; i++)
            {
                FoundItem found = _foundItems[i];
                var row = new ListViewItem(new[] { GetText(found.Item, "From"), GetText(found.Item, "Subject"), GetText(found.Item, "Received"), found.Folder });
                row.Checked = found.Item.Checked;
                row.Tag = found.Item;
                lvResults.Items.Add(row);
            }
            lvResults.EndUpdate();
            _acceptChecks = true;
            if (_foundItems.Count > 0)
                lEmpty.Visible = false;
            if (!_showAll && PageChanged != null)
                PageChanged(_currentPage);
        }

        private static SimpleField GetField(ItemInfo item, string name)
        {
            return (SimpleField)item.Data.Find(f => f.Name == name);
        }

        private static string GetText(ItemInfo item, string name)
        {
            SimpleField field = GetField(item, name);
            return field == null ? "" : field.Text;
        }

        private static DateTime GetDate(ItemInfo item)
        {
            SimpleField field = GetField(item, "Received");
            return field == null ? DateTime.MinValue : field.Time;
        }

        private void lvResults_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!_acceptChecks)
                return;
            if (_doubleClick)
            {
                _acceptChecks = false;
                e.Item.Checked = !e.Item.Checked;
                _acceptChecks = true;
                return;
            }
            var item = (ItemInfo)e.Item.Tag;
            item.Checked = e.Item.Checked;
            mPublisher.Notify(UGCommand.SearchItemChecked, item);
            mPublisher.Notify(UGCommand.UpdateMarkAll, _foundItems.TrueForAll(f => f.Item.Checked));
        }

        private void lvResults_DoubleClick(object sender, EventArgs e)
        {
            if (lvResults.SelectedItems.Count > 0)
                mPublisher.Notify(UGCommand.SelectListItemById, ((ItemInfo)lvResults.SelectedItems[0].Tag).Description.obj_id);
        }

        public override void Notification(UGCommand command, object obj)
        {
            switch (command)
            {
                case UGCommand.GotSearchItem:
                    var item = (ItemInfo)obj;
                    lock (_searchIds)
                    {
                        if (_searchIds.ContainsKey(item.Description.Id))
                            _waitingItems.Add(item);
                    }
                    break;
                default:
                    base.Notification(command, obj);
                    break;
            }
        }
    }
}
