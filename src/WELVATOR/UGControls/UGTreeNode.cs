using System.Windows.Forms;
using AsyncClient.DataTypes.Full;

namespace WELVATOR.UGControls
{
    /// <summary>
    /// A tree node with the engine's node, its counts and what was asked for it.
    /// </summary>
    public class UGTreeNode : TreeNode
    {
        public NodeInfo node_info;
        // placeholder or status node: never checked
        public bool IsFake;
        public int TotalNodesCount;
        public ulong TotalItemsCount;
        // items got since they were last asked for
        public ulong ItemsCount;
        public ulong CheckedItemsCount;
        public bool AllNodesGot;
        public bool ItemsCountGot;
        public bool SubnodesCountGot;
        public bool ItemsAsked;
        public bool NodesAsked;
        public bool WaitForPreview;

        public UGTreeNode(string text, NodeInfo info) : base(text)
        {
            node_info = info;
        }

        /// <summary>
        /// Counts a got item and keeps it in node_info.Items; an item already there keeps its
        /// check.
        /// </summary>
        public void AddItemInfo(ItemInfo item)
        {
            lock (node_info.Items)
            {
                if (!node_info.Items.Exists(i => i.Description.Id == item.Description.Id && i.Description.SubId == item.Description.SubId))
                {
                    node_info.Items.Add(item);
                }
                ItemsCount++;
            }
        }
    }
}
