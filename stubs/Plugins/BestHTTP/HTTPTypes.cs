// Stand-in for the BestHTTP plug-in's small types: methods, request states, delegates and the manager.
using System.Net;
using System.Net.Http;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post
    }

    /// <summary>
    /// Queued and Aborted, which BestHTTP has, are missing here, so no request in this stub ever
    /// reaches either state.
    /// </summary>
    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        ConnectionTimedOut,
        TimedOut
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    public static class HTTPManager
    {
        private static HttpClient _client;

        // Creates the one HttpClient that every request goes through.
        public static void Setup()
        {
            if (_client == null)
            {
                SocketsHttpHandler handler = new SocketsHttpHandler
                {
                    ConnectTimeout = System.TimeSpan.FromSeconds(20),
                    AutomaticDecompression = DecompressionMethods.All,
                    UseCookies = false
                };
                _client = new HttpClient(handler) { Timeout = System.TimeSpan.FromSeconds(60) };
            }
        }

        internal static HttpClient Client
        {
            get
            {
                Setup();
                return _client;
            }
        }
    }
}
