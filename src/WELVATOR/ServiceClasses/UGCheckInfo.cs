using System.Collections.Generic;
using AsyncClient.DataTypes.Full;

namespace WELVATOR.ServiceClasses
{
    /// <summary>
    /// A count for an object; state is a tree state-image index.
    /// </summary>
    public class ObjCount
    {
        public ObjId obj_id;
        public ulong count;
        public int state;
    }

    /// <summary>
    /// The list appends the checked items of parent to checked_items.
    /// </summary>
    public class CheckedItems
    {
        public ObjId parent;
        public List<ObjId> checked_items;
    }

    public class CheckedElementsCnt
    {
        public int checked_itemes;
        public int checked_nodes;
    }
}
