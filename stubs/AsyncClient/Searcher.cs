// Stand-in for the engine's client library (AsyncClient): the searcher that computes the hits of
// a query over the open mailbox's messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AsyncClient.SearchSystem
{
    public class Searcher
    {
        private readonly List<MailMessage> m_messages;
        private readonly List<ObjectInfo> m_hits = new List<ObjectInfo>();
        private int m_next;

        public Searcher(List<MailMessage> messages)
        {
            m_messages = messages;
        }

        public static Dictionary<string, int> CountWords(string text)
        {
            var words = new Dictionary<string, int>();
            foreach (Match match in Regex.Matches(text.ToLowerInvariant(), @"\w+"))
            {
                int count;
                words.TryGetValue(match.Value, out count);
                words[match.Value] = count + 1;
            }
            return words;
        }

        /// <summary>
        /// Finds the messages that match every field of the query, best match first: the more
        /// often the wanted words stand in a message, the better.
        /// </summary>
        public void DoSearch(FindQuery query)
        {
            m_hits.Clear();
            m_next = 0;
            foreach (MailMessage m in m_messages)
            {
                Dictionary<string, int> words = m.Words ?? CountWords(m.Subject + " " + m.Body);
                int score = 0;
                bool match = query.FindIn.Count == 0 || query.FindIn.Exists(id => m.Folder.IsIn(id.Id));
                foreach (FindField field in query.FindFields)
                {
                    string text = field.FindString;
                    switch (field.FieldName)
                    {
                        case "HaveWords":
                            foreach (string word in CountWords(text).Keys)
                            {
                                int count;
                                match &= words.TryGetValue(word, out count);
                                score += count;
                            }
                            break;
                        case "Exclude":
                            foreach (string word in CountWords(text).Keys)
                                match &= !words.ContainsKey(word);
                            break;
                        case "From":
                            match &= Contains(m.From, text);
                            break;
                        case "To":
                            match &= Contains(m.To, text);
                            break;
                        case "Subject":
                            match &= Contains(m.Subject, text);
                            break;
                        case "DateFrom":
                            match &= m.Date.Date >= DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
                            break;
                        case "DateTo":
                            match &= m.Date.Date <= DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
                            break;
                        case "HaveAtt":
                            match &= m.HasAttachment;
                            break;
                    }
                }
                if (match)
                    m_hits.Add(new ObjectInfo { Id = m.Id, Score = score });
            }
            m_hits.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.Id.Id.CompareTo(b.Id.Id));
        }

        private static bool Contains(string header, string text)
        {
            return header.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public bool GetNextSearchValue(ref ObjectInfo hit)
        {
            if (m_next >= m_hits.Count)
                return false;
            hit = m_hits[m_next++];
            return true;
        }
    }
}
