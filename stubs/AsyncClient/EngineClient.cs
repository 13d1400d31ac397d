// Stand-in for the engine's client library (AsyncClient) and the recovery engine behind it. It is
// no recovery engine: it reads a mailbox in the mbox format and answers the user interface's
// requests on one worker thread of its own, as the real client did.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using AsyncClient.DataTypes.Enums;
using AsyncClient.DataTypes.Full;
using AsyncClient.SearchSystem;

namespace AsyncClient
{
    public delegate QueryState NodeGotDelegate(NodeInfo node);
    public delegate QueryState CountGotDelegate(ObjId obj, int count);
    public delegate QueryState ItemGotDelegate(ItemInfo item);
    public delegate QueryState ObjGotDelegate(ObjId obj);
    public delegate QueryState EmptyQueryDelegate();
    public delegate void CancelFinishedDelegate(bool stopParse, bool stopRecover);
    public delegate QueryState HierarchyGotDelegate(ObjId obj, string fullPath, List<NodeInfo> nodes);
    public delegate QueryState SearchStartedDelegate(Searcher searcher);
    public delegate QueryState IndexChangedDelegate(int indexLeft, ulong total, ulong indexed, string text);
    public delegate void NotifyGotDelegate(Notify notify);
    public delegate void DataGotDelegate(ObjId obj, string text, int itemsCount);

    /// <summary>
    /// One folder of the open mailbox; the root is named after the file.
    /// </summary>
    public class MailFolder
    {
        public ObjId Id;
        public string Name;
        public MailFolder Parent;
        public List<MailFolder> Folders = new List<MailFolder>();
        public List<MailMessage> Messages = new List<MailMessage>();

        public string Path
        {
            get { return Parent == null ? Name : System.IO.Path.Combine(Parent.Path, Name); }
        }

        public bool IsIn(ulong folderId)
        {
            return Id.Id == folderId || (Parent != null && Parent.IsIn(folderId));
        }
    }

    public class MailMessage
    {
        public ObjId Id;
        public MailFolder Folder;
        public string From = "", To = "", Subject = "", Body = "", Raw = "";
        public DateTime Date;
        public bool HasAttachment;
        // word counts of subject and body, filled by indexing
        public volatile Dictionary<string, int> Words;
    }

    public class EngineClient
    {
        public event NodeGotDelegate TreeRootGot;
        public event NodeGotDelegate NodeGot;
        public event CountGotDelegate SubCntGot;
        public event CountGotDelegate ItemsCntGot;
        public event ItemGotDelegate ItemGot;
        public event ItemGotDelegate SearchItemGot;
        public event ObjGotDelegate ReadedItems;
        public event HierarchyGotDelegate AfterGetHierarchy;
        public event SearchStartedDelegate StartedSearch;
        public event IndexChangedDelegate ChangedIndex;
        public event EmptyQueryDelegate RecoverFinished;
        public event EmptyQueryDelegate SearchEnded;
        public event CancelFinishedDelegate CancelFinished;
        public event NotifyGotDelegate NotifyGot;
        public event DataGotDelegate DataGot;

        public const ulong RootId = 1;
        private const int IndexStep = 50;

        private readonly Queue<Action> m_queue = new Queue<Action>();
        private MailFolder m_root;
        private readonly Dictionary<ulong, MailFolder> m_folders = new Dictionary<ulong, MailFolder>();
        private readonly Dictionary<ulong, MailMessage> m_messages = new Dictionary<ulong, MailMessage>();

        /// <summary>
        /// How many messages the last recovery wrote.
        /// </summary>
        public int RecoveredCount { get; private set; }

        public EngineClient()
        {
            var worker = new Thread(Run) { IsBackground = true, Name = "EngineWorker" };
            worker.Start();
        }

        private void Run()
        {
            while (true)
            {
                Action action;
                lock (m_queue)
                {
                    while (m_queue.Count == 0)
                        Monitor.Wait(m_queue);
                    action = m_queue.Dequeue();
                }
                action();
            }
        }

        private void Post(Action action)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(action);
                Monitor.Pulse(m_queue);
            }
        }

        private void DropPending()
        {
            lock (m_queue)
            {
                m_queue.Clear();
            }
        }

        /// <summary>
        /// Opens a mailbox: the root first, then the parse, its top folders, the end of parsing
        /// and the indexing, each a step of its own so that Cancel can drop the rest.
        /// </summary>
        public void Open(string path)
        {
            DropPending();
            Post(() =>
            {
                m_folders.Clear();
                m_messages.Clear();
                m_root = new MailFolder { Id = new ObjId { Id = RootId }, Name = System.IO.Path.GetFileName(path) };
                m_folders.Add(RootId, m_root);
                TreeRootGot?.Invoke(MakeNode(m_root));
            });
            Post(() =>
            {
                Parse(path);
                foreach (MailFolder folder in m_root.Folders)
                    NodeGot?.Invoke(MakeNode(folder));
                var notify = new Notify { Code = m_messages.Count == 0 ? NotifyCode.NDRRequestCompleted : NotifyCode.Hide };
                NotifyGot?.Invoke(notify);
                if (m_messages.Count > 0)
                    PostIndexStep(new List<MailMessage>(m_messages.Values), 0);
            });
        }

        private void PostIndexStep(List<MailMessage> messages, int from)
        {
            Post(() =>
            {
                int to = Math.Min(from + IndexStep, messages.Count);
                for (int i = from; i < to; i++)
                    messages[i].Words = Searcher.CountWords(messages[i].Subject + " " + messages[i].Body);
                ChangedIndex?.Invoke(messages.Count - to, (ulong)messages.Count, (ulong)to,
                    string.Format("Indexing messages: {0} of {1}", to, messages.Count));
                if (to < messages.Count)
                    PostIndexStep(messages, to);
            });
        }

        /// <summary>
        /// Drops the pending work of the open file and answers CancelFinished.
        /// </summary>
        public void Cancel()
        {
            DropPending();
            Post(() => CancelFinished?.Invoke(true, false));
        }

        public void Close()
        {
            DropPending();
            Post(() =>
            {
                m_root = null;
                m_folders.Clear();
                m_messages.Clear();
            });
        }

        public void GetSubLayer(ObjId id)
        {
            Post(() =>
            {
                MailFolder folder;
                if (m_folders.TryGetValue(id.Id, out folder))
                    foreach (MailFolder sub in folder.Folders)
                        NodeGot?.Invoke(MakeNode(sub));
            });
        }

        public void GetSubCnt(ObjId id)
        {
            Post(() =>
            {
                MailFolder folder;
                if (m_folders.TryGetValue(id.Id, out folder))
                    SubCntGot?.Invoke(id, folder.Folders.Count);
            });
        }

        public void GetItemsCnt(ObjId id)
        {
            Post(() =>
            {
                MailFolder folder;
                if (m_folders.TryGetValue(id.Id, out folder))
                    ItemsCntGot?.Invoke(id, folder.Messages.Count);
            });
        }

        public void GetItems(ObjId id)
        {
            Post(() =>
            {
                MailFolder folder;
                if (!m_folders.TryGetValue(id.Id, out folder))
                    return;
                foreach (MailMessage message in folder.Messages)
                    ItemGot?.Invoke(MakeItem(message));
                ReadedItems?.Invoke(id);
            });
        }

        /// <summary>
        /// Answers DataGot with the folder's name and counts, and its message count.
        /// </summary>
        public void GetDataNode(ObjId id)
        {
            Post(() =>
            {
                MailFolder folder;
                if (m_folders.TryGetValue(id.Id, out folder))
                    DataGot?.Invoke(id, string.Format("{0}\r\nFolders: {1}\r\nMessages: {2}", folder.Path,
                        folder.Folders.Count, folder.Messages.Count), folder.Messages.Count);
            });
        }

        /// <summary>
        /// Answers DataGot with the message's headers and body.
        /// </summary>
        public void GetDataItem(ObjId id)
        {
            Post(() =>
            {
                MailMessage m;
                if (m_messages.TryGetValue(id.Id, out m))
                    DataGot?.Invoke(id, string.Format("From: {0}\r\nTo: {1}\r\nSubject: {2}\r\nDate: {3}\r\n\r\n{4}",
                        m.From, m.To, m.Subject, m.Date, m.Body.Replace("\n", "\r\n")), -1);
            });
        }

        public void StartSearch()
        {
            Post(() =>
            {
                if (m_root != null)
                    StartedSearch?.Invoke(new Searcher(new List<MailMessage>(m_messages.Values)));
            });
        }

        /// <summary>
        /// Delivers a hit: the item, then the folders from its own up to the top.
        /// </summary>
        public void GetSearchItem(ObjectInfo hit)
        {
            Post(() =>
            {
                MailMessage m;
                if (!m_messages.TryGetValue(hit.Id.Id, out m))
                    return;
                SearchItemGot?.Invoke(MakeItem(m));
                var nodes = new List<NodeInfo>();
                for (MailFolder f = m.Folder; f.Parent != null; f = f.Parent)
                    nodes.Add(MakeNode(f));
                AfterGetHierarchy?.Invoke(m.Id, m.Folder.Path, nodes);
            });
        }

        public void EndSearch()
        {
            Post(() => SearchEnded?.Invoke());
        }

        /// <summary>
        /// Writes each given folder (with its subfolders) and message as .eml files under
        /// dir/&lt;folder path&gt;, then answers RecoverFinished.
        /// </summary>
        public void Recover(List<ObjId> ids, string dir)
        {
            Post(() =>
            {
                var written = new HashSet<MailMessage>();
                foreach (ObjId id in ids)
                {
                    MailFolder folder;
                    MailMessage message;
                    if (m_folders.TryGetValue(id.Id, out folder))
                        WriteFolder(folder, dir, written);
                    else if (m_messages.TryGetValue(id.Id, out message))
                        WriteMessage(message, dir, written);
                }
                RecoveredCount = written.Count;
                RecoverFinished?.Invoke();
            });
        }

        private void WriteFolder(MailFolder folder, string dir, HashSet<MailMessage> written)
        {
            Directory.CreateDirectory(System.IO.Path.Combine(dir, folder.Path));
            foreach (MailMessage message in folder.Messages)
                WriteMessage(message, dir, written);
            foreach (MailFolder sub in folder.Folders)
                WriteFolder(sub, dir, written);
        }

        private void WriteMessage(MailMessage message, string dir, HashSet<MailMessage> written)
        {
            if (!written.Add(message))
                return;
            string folder = System.IO.Path.Combine(dir, message.Folder.Path);
            Directory.CreateDirectory(folder);
            File.WriteAllText(System.IO.Path.Combine(folder, message.Id.Id + ".eml"), message.Raw);
        }

        private NodeInfo MakeNode(MailFolder folder)
        {
            var node = new NodeInfo { Name = folder.Name };
            node.Description.obj_id = folder.Id;
            if (folder.Parent == null)
            {
                node.IconId = 6;
            }
            else
            {
                node.IconId = 0;
                node.CountType = SubView.Items;
            }
            return node;
        }

        private static ItemInfo MakeItem(MailMessage m)
        {
            var item = new ItemInfo();
            item.Description.obj_id = m.Id;
            item.Data.Add(new SimpleField { Name = "From", Text = m.From, HasIcon = true, HasText = true, HasCheck = true, Icon = 1, Type = 5 });
            item.Data.Add(new SimpleField { Name = "Subject", Text = m.Subject, HasText = true, HasCheck = true, Type = 1 });
            item.Data.Add(new SimpleField { Name = "Received", Text = m.Date.ToString("dd.MM.yyyy HH:mm"), HasText = true, HasCheck = true, Type = 8, Time = m.Date });
            item.Data.Add(new SimpleField { Name = "Size", Text = m.Raw.Length.ToString(), HasText = true, HasCheck = true, Type = 16, Digit = m.Raw.Length });
            return item;
        }

        // ids are not given twice in a session: the list keeps items by id across files
        private ulong m_nextId = RootId;

        private void Parse(string path)
        {
            var lines = File.ReadAllLines(path);
            int start = -1;
            for (int i = 0; i <= lines.Length; i++)
            {
                if (i == lines.Length || lines[i].StartsWith("From "))
                {
                    if (start >= 0)
                        AddMessage(lines, start + 1, i);
                    start = i;
                }
            }
        }

        private void AddMessage(string[] lines, int from, int to)
        {
            var m = new MailMessage();
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string last = null;
            int i = from;
            for (; i < to && lines[i].Length > 0; i++)
            {
                int colon = lines[i].IndexOf(':');
                if ((lines[i][0] == ' ' || lines[i][0] == '\t') && last != null)
                    headers[last] += " " + lines[i].Trim();
                else if (colon > 0)
                    headers[last = lines[i].Substring(0, colon)] = lines[i].Substring(colon + 1).Trim();
            }
            var body = new StringBuilder();
            for (i++; i < to; i++)
                body.Append(lines[i].StartsWith(">From ") ? lines[i].Substring(1) : lines[i]).Append('\n');
            var raw = new StringBuilder();
            for (int r = from; r < to; r++)
                raw.Append(lines[r].StartsWith(">From ") ? lines[r].Substring(1) : lines[r]).Append("\r\n");

            string value;
            m.From = headers.TryGetValue("From", out value) ? value : "";
            m.To = headers.TryGetValue("To", out value) ? value : "";
            m.Subject = headers.TryGetValue("Subject", out value) ? value : "";
            m.Date = headers.TryGetValue("Date", out value) ? ParseDate(value) : DateTime.MinValue;
            m.Body = body.ToString();
            m.Raw = raw.ToString();
            m.HasAttachment = m.Raw.IndexOf("Content-Disposition: attachment", StringComparison.OrdinalIgnoreCase) >= 0;
            m.Folder = GetFolder(headers.TryGetValue("X-Folder", out value) ? value : "");
            m.Id = new ObjId { Id = ++m_nextId, Parent = m.Folder.Id };
            m.Folder.Messages.Add(m);
            m_messages.Add(m.Id.Id, m);
        }

        /// <summary>
        /// The folder of an X-Folder path, made with its parents where missing; messages without
        /// one lie in the top folder Inbox.
        /// </summary>
        private MailFolder GetFolder(string path)
        {
            MailFolder folder = m_root;
            if (path.Trim().Length == 0)
                path = "Inbox";
            foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                MailFolder sub = folder.Folders.Find(f => f.Name == name.Trim());
                if (sub == null)
                {
                    sub = new MailFolder { Id = new ObjId { Id = ++m_nextId, Parent = folder.Id }, Name = name.Trim(), Parent = folder };
                    folder.Folders.Add(sub);
                    m_folders.Add(sub.Id.Id, sub);
                }
                folder = sub;
            }
            return folder;
        }

        private static DateTime ParseDate(string text)
        {
            // "Mon, 1 Jan 2024 10:00:00 +0100 (CET)": the sender's time, without the zone
            text = System.Text.RegularExpressions.Regex.Replace(text, @"^\s*\w+,|\s+([+-]\d{4}|GMT|UTC?)\b.*$", "");
            DateTime date;
            DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out date);
            return date;
        }
    }
}
