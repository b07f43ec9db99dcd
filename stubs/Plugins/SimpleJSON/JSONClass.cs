// Stand-in for the SimpleJSON plug-in's JSONClass: a JSON object whose keys keep their order.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode, IEnumerable
    {
        private readonly OrderedDictionary<string, JSONNode> _items = new OrderedDictionary<string, JSONNode>();

        protected override bool IsNone
        {
            get { return false; }
        }

        /// <summary>
        /// Read-only here; the plug-in's key indexer can also set a value, which only Add does in
        /// this stub.
        /// </summary>
        public override JSONNode this[string key]
        {
            get
            {
                JSONNode n;
                return key != null && _items.TryGetValue(key, out n) ? n : new JSONNode();
            }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items.GetAt(index).Value : new JSONNode(); }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public void Add(string key, JSONNode item)
        {
            _items[key] = item ?? new JSONNode();
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> kv in _items)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }
}
