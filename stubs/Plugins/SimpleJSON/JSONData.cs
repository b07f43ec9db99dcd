// Stand-in for the SimpleJSON plug-in's JSONData: a string, number, bool or null value kept as its text.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        internal enum Kind
        {
            String,
            Number,
            Bool,
            Null
        }

        private readonly string _value;
        private readonly Kind _kind;

        public JSONData(string value)
        {
            _value = value ?? "";
            _kind = Kind.String;
        }

        public JSONData(int value)
        {
            _value = value.ToString(CultureInfo.InvariantCulture);
            _kind = Kind.Number;
        }

        public JSONData(float value)
        {
            _value = value.ToString("R", CultureInfo.InvariantCulture);
            _kind = float.IsFinite(value) ? Kind.Number : Kind.String;
        }

        internal JSONData(string text, Kind kind)
        {
            _value = text;
            _kind = kind;
        }

        protected override bool IsNone
        {
            get { return _kind == Kind.Null; }
        }

        public override string Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Numbers and bools are written bare here, while the plug-in's JSONData always writes its
        /// text in quotes.
        /// </summary>
        internal override void WriteTo(StringBuilder sb)
        {
            if (_kind == Kind.String)
            {
                WriteString(sb, _value);
            }
            else
            {
                sb.Append(_value);
            }
        }
    }
}
