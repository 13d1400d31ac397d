// Stand-in for the engine's client library (AsyncClient): the data that the engine hands to the
// user interface. Written from the callers in src/; only the members that they use.
using System;
using System.Collections.Generic;
using AsyncClient.DataTypes.Enums;

namespace AsyncClient.DataTypes.Enums
{
    public enum QueryState { Ready, Stopped, QS_FINISH, QS_ERROR, Succeededed, qsOk }

    public enum DataState { Normal, Changed, DataAbsent }

    public enum ListMode { NoView, NodeView, TableMode, MsvView }

    /// <summary>
    /// Which count a node's label shows: none, its sub nodes or its items (total).
    /// </summary>
    public enum SubView { None = 0, SV_None = 0, SV_Sub = 1, SV_Total = 2, Items = 2, NodeAndItem = 3 }

    public enum NotifyCode { SaveState, NDRRequestCompleted, Hide }

    public enum GuiCommand { None }
}

namespace AsyncClient.DataTypes.Full
{
    /// <summary>
    /// An engine object's address. Two ids are equal when Id, RootId and SubId are.
    /// </summary>
    public class BaseId
    {
        public ulong Id;
        public ulong RootId;
        public ulong SubId;
        public int Type;

        public static bool operator ==(BaseId a, BaseId b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.Id == b.Id && a.RootId == b.RootId && a.SubId == b.SubId;
        }

        public static bool operator !=(BaseId a, BaseId b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as BaseId;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ SubId.GetHashCode();
        }
    }

    public class ObjId : BaseId
    {
        public BaseId Parent = new BaseId();
    }

    /// <summary>
    /// The description of a node or item is its own id.
    /// </summary>
    public class Description : ObjId
    {
        public DataState DataState;
        public string Alias = "";

        public ObjId obj_id
        {
            get { return this; }
            set { Id = value.Id; RootId = value.RootId; SubId = value.SubId; Type = value.Type; Parent = value.Parent; }
        }

        public BaseId base_id
        {
            get { return this; }
        }
    }

    public class NodeInfo
    {
        public string Name = "";
        public Description Description = new Description();
        public int IconId = -1;
        public SubView CountType;
        public ListMode ListMode;
        public List<ItemInfo> Items = new List<ItemInfo>();
    }

    public class ItemInfo
    {
        public Description Description = new Description();
        public List<Field> Data = new List<Field>();
        public bool Checked;
    }

    public class Field
    {
        public string Name = "";
    }

    /// <summary>
    /// A list cell. Type holds bit flags: 1 text, 4 icon, 8 time, 16 digit.
    /// </summary>
    public class SimpleField : Field
    {
        public string Text = "";
        public bool HasIcon;
        public bool HasText;
        public bool HasCheck;
        public int Icon;
        public int Type;
        public int Digit;
        public DateTime Time;
    }

    public class Notify
    {
        public NotifyCode Code;
        public string Description = "";
    }
}

namespace AsyncClient.SearchSystem
{
    using AsyncClient.DataTypes.Full;

    public class FindField
    {
        public string FieldName;
        public string FindString;
    }

    public class FindQuery
    {
        public List<FindField> FindFields = new List<FindField>();
        public List<ObjId> FindIn = new List<ObjId>();
    }

    /// <summary>
    /// A search hit: the message and how well it matched.
    /// </summary>
    public class ObjectInfo
    {
        public ObjId Id;
        public int Score;
    }

    public class IndexInfo
    {
        public ulong Total;
        public ulong Indexed;
        public int Left;
        public string Text;
    }
}
