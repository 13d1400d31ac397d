using System.Collections.Generic;
using AsyncClient.DataTypes.Full;
using AsyncClient.SearchSystem;

namespace WELVATOR.UserControls
{
    public class SearchItemID
    {
        public int Range;
        public ObjectInfo ObjInfo;
    }

    public class UGSearchHtmlControl : UGContainer
    {
        public enum SortType { SrtMatchA, SrtMatchD, SrtDateA, SrtDateD }
        public delegate void PageChangedDelegate(int page);
        public event PageChangedDelegate PageChanged;
        public int RealItemCount { get { return 0; } }
        public int PageCount { get { return 0; } }
        public bool IsRunning { get; private set; }
        public bool CanFinish { get { return true; } }
        public SortType Sorting { get; private set; }
        public void SetRunning() { IsRunning = true; }
        public void SetNotRunning() { IsRunning = false; }
        public void ClearPages() { }
        public void AddSearchItemId(SearchItemID id) { }
        public int GetSearchItemCount() { return 0; }
        public int GetWaitingItemsCount() { return 0; }
        public int GetWaitingItemPos(ObjId id) { return -1; }
        public ItemInfo GetWaitingItem(int pos) { return null; }
        public void EraseWaitingItemAt(int pos) { }
        public void OnSearchItemFound(ItemInfo item) { }
        public void StopSearch(bool force) { }
        public void ShowPage(string body) { }
        public string GetEmptyBody() { return ""; }
        public void SetIndexing(bool indexing) { }
        public void MarkAllItems(bool mark) { }
        public void SynchronizeTree() { }
        public void SortByMatch() { }
        public void SortByDate() { }
        public void GoNext() { }
        public void GoPrevious() { }
        public void ShowAllItems() { }
        public void ShowPages() { }
        public void SetHtmlCheck(ObjId id, bool check) { }
    }

    public class UGMessageControl : UGContainer
    {
    }
}
