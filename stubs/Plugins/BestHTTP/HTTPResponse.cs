// Stand-in for BestHTTP's HTTPResponse: status, reason and body of a finished request.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private string _text;

        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public byte[] Data { get; private set; }

        public bool IsSuccess
        {
            // This stub counts only 200 to 299 as success, unlike BestHTTP, which also treats 304
            // Not Modified as success.
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public string DataAsText
        {
            get
            {
                if (_text == null)
                {
                    _text = Encoding.UTF8.GetString(Data);
                }
                return _text;
            }
        }

        public Texture2D DataAsTexture2D
        {
            get
            {
                Texture2D tex = new Texture2D(0, 0);
                tex.LoadImage(Data);
                return tex;
            }
        }
    }
}
