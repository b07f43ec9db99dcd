// Stand-in for BestHTTP.Forms: the fields and binary parts a request sends as its form.
using System;
using System.Collections.Generic;

namespace BestHTTP.Forms
{
    public class HTTPFieldData : IDisposable
    {
        internal string Name;
        internal string Text;
        internal byte[] Binary;
        internal string FileName;
        internal string MimeType;
        internal bool IsBinary;

        public void Dispose()
        {
            Binary = null;
        }
    }

    public class HTTPForm
    {
        public List<HTTPFieldData> Fields = new List<HTTPFieldData>();

        public bool HasBinary
        {
            get { return Fields.Exists(f => f.IsBinary); }
        }
    }
}
