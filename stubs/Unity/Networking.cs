// Stand-in for UnityWebRequest: real HTTP through HttpClient. The request is sent when
// SendWebRequest is called and is done when it returns, so the coroutine that yields it goes on
// in the next frame with the answer. Audio requests read the clip from a file path or file:// URI.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
        public bool isDone { get; internal set; }
        internal virtual void Receive(byte[] body) { data = body; isDone = true; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public AudioClip audioClip { get; private set; }
        private readonly string _name;

        /// <summary>
        /// audioType is ignored and the body is always read as WAV; Unity decodes by the given
        /// type.
        /// </summary>
        public DownloadHandlerAudioClip(string uri, AudioType audioType) { _name = Path.GetFileNameWithoutExtension(uri); }

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            audioClip = AudioClip.FromWav(body, _name);
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly System.Collections.Generic.Dictionary<string, string> _headers = new System.Collections.Generic.Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// This value is never read: every request uses the client's fixed 30-second timeout,
        /// unlike Unity, which applies it.
        /// </summary>
        public int timeout { get; set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        /// <summary>Posts the string form-encoded, as the engine does.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public void SetRequestHeader(string name, string value) => _headers[name] = value;
        /// <summary>
        /// This always gives null, even for headers the server sent; Unity returns the response
        /// header's value.
        /// </summary>
        public string GetResponseHeader(string name) => null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            try
            {
                if (url.StartsWith("file://") || !url.Contains("://")) ReadFile(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                else Send();
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
            isDone = true;
            op.Complete();
            return op;
        }

        private void ReadFile(string path)
        {
            if (!File.Exists(path))
            {
                error = "Cannot connect to destination host";
                result = Result.ConnectionError;
                return;
            }
            downloadHandler?.Receive(File.ReadAllBytes(path));
            responseCode = 200;
            result = Result.Success;
        }

        private void Send()
        {
            var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            if (uploadHandler?.data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.data);
                string type = _headers.TryGetValue("Content-Type", out string ct) ? ct : uploadHandler.contentType ?? "application/octet-stream";
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            foreach (var h in _headers)
                if (h.Key != "Content-Type") msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
            HttpResponseMessage res = client.Send(msg);
            responseCode = (long)res.StatusCode;
            byte[] body = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            if (res.IsSuccessStatusCode)
            {
                downloadHandler?.Receive(body);
                result = Result.Success;
            }
            else
            {
                if (downloadHandler != null) downloadHandler.data = body;
                error = $"HTTP/1.1 {responseCode} {res.ReasonPhrase}";
                result = Result.ProtocolError;
            }
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }
}
