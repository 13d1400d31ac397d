using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WELVATOR.UGControls
{
    /// <summary>
    /// Orders the list's rows by its sort column, in its Sorting order. A cell is compared as
    /// digit, time, text, then icon, by the first of these that decides.
    /// </summary>
    public class ListSorter : IComparer<UGListItem>
    {
        private static readonly int[] FieldTypes = { 16, 8, 1, 4 };
        private readonly UGList _list;

        public ListSorter(UGList list)
        {
            _list = list;
        }

        public int Compare(UGListItem x, UGListItem y)
        {
            int res = 0;
            foreach (int type in FieldTypes)
            {
                if (_list.CompareByParam(type, _list.act_sort_column, ref res, x, y) && res != 0)
                {
                    break;
                }
            }
            // CompareByParam answers for the descending order
            return _list.Sorting == SortOrder.Descending ? res : -res;
        }
    }

    /// <summary>
    /// Orders the tree's nodes: as they came (by id), or by text up or down.
    /// </summary>
    class NodeSorter : IComparer
    {
        public SortType Sort = SortType.SORT_NODE;

        public int Compare(object x, object y)
        {
            var n1 = (UGTreeNode)x;
            var n2 = (UGTreeNode)y;
            if (Sort == SortType.SORT_NODE)
            {
                return n1.node_info.Description.Id.CompareTo(n2.node_info.Description.Id);
            }
            int res = string.Compare(n1.Text, n2.Text, true);
            return Sort == SortType.SORT_ASC ? res : -res;
        }
    }
}
