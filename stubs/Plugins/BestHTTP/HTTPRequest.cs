// Stand-in for BestHTTP's HTTPRequest: sends for real through HttpClient; the callback runs on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BestHTTP.Forms;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPRequest
    {
        private readonly HTTPMethods _method;
        private readonly OnRequestFinishedDelegate _callback;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private HTTPForm _form;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        /// <summary>
        /// The isKeepAlive argument is ignored in this stub, unlike BestHTTP, which keeps it as the
        /// request's keep-alive setting; every request here uses the shared HttpClient's own
        /// connection reuse.
        /// </summary>
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback, bool isKeepAlive)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            _method = methodType;
            _callback = callback;
            State = HTTPRequestStates.Initial;
        }

        /// <summary>
        /// isKeepAlive is ignored here as well, while BestHTTP stores it on the request.
        /// </summary>
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback, bool isKeepAlive)
            : this(uri, methodType, callback)
        {
        }

        public Uri Uri { get; private set; }

        // The app's own addition: any object the caller carries along with the request.
        public object args { get; set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        public byte[] RawData { get; set; }

        public OnDownloadProgressDelegate OnProgress { get; set; }

        public HTTPForm FormImplGet
        {
            get { return _form; }
        }

        public void AddField(string fieldName, string value)
        {
            Form().Fields.Add(new HTTPFieldData { Name = fieldName, Text = value ?? "" });
        }

        public void AddBinaryData(string fieldName, byte[] content, string fileName, string mimeType = null)
        {
            Form().Fields.Add(new HTTPFieldData
            {
                Name = fieldName,
                Binary = content ?? new byte[0],
                FileName = fileName,
                MimeType = mimeType,
                IsBinary = true
            });
        }

        public void AddHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetHeader(string name, string value)
        {
            _headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        // Starts the request; its callback is posted to the frame loop when it ends (unless the engine was reset meanwhile).
        public void Send()
        {
            State = HTTPRequestStates.Processing;
            Exception = null;
            HttpClient client = HTTPManager.Client;
            HttpRequestMessage message = BuildMessage();
            int run = EngineLoop.Run;
            Task.Run(async () =>
            {
                Outcome outcome = await Perform(client, message);
                EngineLoop.Post(() =>
                {
                    if (run == EngineLoop.Run)
                    {
                        Finish(outcome);
                    }
                });
            });
        }

        // Performs the request on the calling thread and runs the callback before returning.
        public void SendSync()
        {
            State = HTTPRequestStates.Processing;
            Exception = null;
            HttpClient client = HTTPManager.Client;
            HttpRequestMessage message = BuildMessage();
            Outcome outcome = Task.Run(() => Perform(client, message)).GetAwaiter().GetResult();
            Finish(outcome);
        }

        private HTTPForm Form()
        {
            if (_form == null)
            {
                _form = new HTTPForm();
            }
            return _form;
        }

        private HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(_method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            else if (_form != null && _form.HasBinary)
            {
                MultipartFormDataContent multipart = new MultipartFormDataContent();
                foreach (HTTPFieldData f in _form.Fields)
                {
                    if (f.IsBinary)
                    {
                        ByteArrayContent part = new ByteArrayContent(f.Binary ?? new byte[0]);
                        part.Headers.ContentType = new MediaTypeHeaderValue(f.MimeType ?? "application/octet-stream");
                        part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                        {
                            Name = Quote(f.Name),
                            FileName = Quote(f.FileName ?? f.Name)
                        };
                        multipart.Add(part);
                    }
                    else
                    {
                        StringContent part = new StringContent(f.Text);
                        part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = Quote(f.Name) };
                        multipart.Add(part);
                    }
                }
                message.Content = multipart;
            }
            else if (_form != null && _form.Fields.Count > 0)
            {
                List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
                foreach (HTTPFieldData f in _form.Fields)
                {
                    pairs.Add(new KeyValuePair<string, string>(f.Name, f.Text));
                }
                message.Content = new FormUrlEncodedContent(pairs);
            }

            foreach (KeyValuePair<string, string> h in _headers)
            {
                if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content != null)
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return message;
        }

        private static string Quote(string s)
        {
            return "\"" + s.Replace("\"", "\\\"") + "\"";
        }

        private sealed class Outcome
        {
            public HTTPResponse Response;
            public Exception Error;
            public HTTPRequestStates State;
        }

        private static async Task<Outcome> Perform(HttpClient client, HttpRequestMessage message)
        {
            Outcome outcome = new Outcome();
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                using (message)
                using (HttpResponseMessage reply = await client.SendAsync(message))
                {
                    byte[] data = await reply.Content.ReadAsByteArrayAsync();
                    outcome.Response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase ?? "", data);
                    outcome.State = HTTPRequestStates.Finished;
                }
            }
            catch (TaskCanceledException e) when (e.InnerException is TimeoutException)
            {
                // The connect timeout is shorter than the whole request's timeout.
                outcome.Error = e;
                outcome.State = watch.Elapsed < client.Timeout ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.TimedOut;
            }
            catch (Exception e)
            {
                outcome.Error = e;
                outcome.State = HTTPRequestStates.Error;
            }
            return outcome;
        }

        private void Finish(Outcome outcome)
        {
            State = outcome.State;
            Exception = outcome.Error;
            // In this stub, progress is reported once, with the full length as both downloaded and
            // total, and only after the whole body has been read. BestHTTP instead reports
            // progress repeatedly while data arrives.
            if (outcome.Response != null && OnProgress != null)
            {
                int length = outcome.Response.Data.Length;
                OnProgress(this, length, length);
            }
            if (_callback != null)
            {
                _callback(this, outcome.Response);
            }
        }
    }
}
