// Stand-in for the SimpleJSON plug-in's JSONNode: a JSON value; a bare node is "no value" (a missing key or a JSON null).
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        // A bare JSONNode holds no value: reading a missing key or index gives one, and it compares equal to null.
        protected virtual bool IsNone
        {
            get { return true; }
        }

        /// <summary>
        /// In the plug-in these base indexers give null, so indexing a plain value and then
        /// indexing again throws; here a bare node comes back and the chain goes on.
        /// </summary>
        public virtual JSONNode this[int index]
        {
            get { return new JSONNode(); }
        }

        public virtual JSONNode this[string key]
        {
            get { return new JSONNode(); }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public int AsInt
        {
            get
            {
                int v;
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }

        public float AsFloat
        {
            get
            {
                float v;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
            }
        }

        /// <summary>
        /// The text 0 or any other text that is not a bool gives false here, while the plug-in
        /// gives true for any such text that is not empty.
        /// </summary>
        public bool AsBool
        {
            get
            {
                bool v;
                if (bool.TryParse(Value, out v))
                {
                    return v;
                }
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0;
            }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public static JSONNode Parse(string json)
        {
            return JSONParser.Parse(json);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal virtual void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b is null)
            {
                return a is null || a.IsNone;
            }
            if (a is null)
            {
                return b is JSONNode n && n.IsNone;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return JSONParser.Parse(json);
        }
    }
}
