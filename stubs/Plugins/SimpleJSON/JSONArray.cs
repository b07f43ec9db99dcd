// Stand-in for the SimpleJSON plug-in's JSONArray: a JSON array.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        protected override bool IsNone
        {
            get { return false; }
        }

        /// <summary>
        /// Read-only here; the plug-in's JSONArray indexer also has a setter that stores an item.
        /// </summary>
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : new JSONNode(); }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public void Add(JSONNode item)
        {
            _items.Add(item ?? new JSONNode());
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                _items[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
