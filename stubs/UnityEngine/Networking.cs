// Stand-in for Unity's WWW, WWWForm and UnityWebRequest. Unity itself cannot be had here:
// file:// URLs are read from disk and http(s) is sent for real. This machine has no network
// but loopback, so the stand-in behaves as an offline device for any other host, except that
// hosts under the reserved .example domain, which the project names for its servers, are sent
// to the server that the environment variable UNITY_STANDIN_SERVER names (e.g.
// http://127.0.0.1:18750), keeping their paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class StandInHttp
    {
        /// <summary>
        /// Every request here gives up after ten seconds, while a UnityWebRequest's own timeout
        /// defaults to none.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        internal static string Redirect(string url)
        {
            var uri = new Uri(url);
            string server = Environment.GetEnvironmentVariable("UNITY_STANDIN_SERVER");
            if (server != null && uri.Host.EndsWith(".example"))
                return server.TrimEnd('/') + uri.PathAndQuery;
            return url;
        }

        /// <summary>Answers (status, body, error); status 0 when nothing was reached.</summary>
        internal static Task<(long, byte[], string)> Send(string url, HttpMethod method, byte[] body, Dictionary<string, string> headers)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (url.StartsWith("file://"))
                        return (200L, File.ReadAllBytes(url.Substring("file://".Length)), (string)null);
                    var uri = new Uri(Redirect(url));
                    if (!uri.IsLoopback)
                        return (0L, (byte[])null, "Cannot resolve destination host");
                    var request = new HttpRequestMessage(method, uri);
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    foreach (var header in headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    using (HttpResponseMessage response = client.Send(request))
                    {
                        byte[] bytes = response.Content.ReadAsByteArrayAsync().Result;
                        long code = (long)response.StatusCode;
                        return (code, bytes, response.IsSuccessStatusCode ? null : code + " " + response.ReasonPhrase);
                    }
                }
                catch (Exception e)
                {
                    return (0L, (byte[])null, e.GetBaseException().Message);
                }
            });
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
        }
    }

    /// <summary>A GET started at construction; yield it, or poll isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Task<(long, byte[], string)> task;

        public WWW(string url) { task = StandInHttp.Send(url, HttpMethod.Get, null, new Dictionary<string, string>()); }

        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? task.Result.Item3 : null; } }
        public byte[] bytes { get { return isDone && task.Result.Item3 == null ? task.Result.Item2 : null; } }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Does nothing here, so the request still runs to its end; Unity's Dispose frees the
        /// request's resources.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone { get { return task.IsCompleted; } }
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly string url;
        private readonly string method;
        private readonly byte[] body;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private Task<(long, byte[], string)> task;

        private UnityWebRequest(string url, string method, byte[] body)
        {
            this.url = url;
            this.method = method;
            this.body = body;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, "POST", formData.data); }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = StandInHttp.Send(url, new HttpMethod(method), body, headers);
            return new UnityWebRequestAsyncOperation { task = task };
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public bool isDone { get { return task != null && task.IsCompleted; } }
        public long responseCode { get { return isDone ? task.Result.Item1 : 0; } }
        public string error { get { return isDone ? task.Result.Item3 : null; } }

        public void Dispose() { }
    }
}
