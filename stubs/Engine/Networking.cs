// Stand-in of the engine's web requests (UnityEngine.Networking), written for this project: http(s)
// URLs go through HttpClient in the background (isDone turns true once the whole answer has come,
// so the frame loop keeps running meanwhile); file:// URLs and plain paths read the file at once.
// Failures read as the engine's do: an answer other than a success gives "HTTP/1.1 404 Not Found"
// and the like (its body still goes to the download handler), a missing file or a host that does
// not answer gives "Cannot connect to destination host", Abort gives "Request aborted". The download
// handler is done once a whole answer has come; after a failure to connect or an abort it never is.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        long received, expected;
        volatile bool done, answered;
        string failure;

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };
        }

        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref received); } }
        public float downloadProgress
        {
            get
            {
                if (done) return 1f;
                long total = Interlocked.Read(ref expected);
                return total > 0 ? (float)Interlocked.Read(ref received) / total : 0f;
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                Task.Run(() => Fetch(uri));
            else
                ReadFile(uri != null && uri.IsFile ? uri.LocalPath : url);
            return new UnityWebRequestAsyncOperation(this);
        }

        void ReadFile(string path)
        {
            string result = null;
            try
            {
                byte[] bytes = File.ReadAllBytes(path);
                answered = true;
                Deliver(bytes, bytes.Length);
            }
            catch (IOException) { result = "Cannot connect to destination host"; }
            catch (UnauthorizedAccessException) { result = "Cannot connect to destination host"; }
            Finish(result);
        }

        async Task Fetch(Uri uri)
        {
            string result = null;
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method), uri))
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    answered = true;
                    Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? 0);
                    using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        var buffer = new byte[81920];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0) Deliver(buffer, n);
                    }
                    if (!response.IsSuccessStatusCode)
                        result = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested) { result = "Request aborted"; }
            catch (HttpRequestException) { result = "Cannot connect to destination host"; }
            catch (Exception e) { result = e.Message; }
            Finish(result);
        }

        void Deliver(byte[] bytes, int count)
        {
            downloadHandler?.Receive(bytes, count);
            Interlocked.Add(ref received, count);
        }

        void Finish(string result)
        {
            failure = result;
            downloadHandler?.Complete(cancel.IsCancellationRequested || !answered);
            done = true;
        }

        public void Abort() { if (!done) cancel.Cancel(); }

        public void Dispose() { Abort(); }
    }

    /// <summary>Waited on by coroutines (yield return): done when its request is.</summary>
    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }
        public override bool isDone { get { return request.isDone; } }
    }

    /// <summary>Keeps the bytes of the answer in memory.</summary>
    public partial class DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        volatile bool finished;
        public bool isDone { get { return finished; } }
        public byte[] data { get { return buffer.ToArray(); } }
        internal virtual void Receive(byte[] bytes, int count) { buffer.Write(bytes, 0, count); }
        internal virtual void Complete(bool aborted) { finished = !aborted; }
    }

    /// <summary>Writes the answer to a file as it comes (the file is made with its first bytes).</summary>
    public partial class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        FileStream file;
        public DownloadHandlerFile(string path) { this.path = path; }
        public bool removeFileOnAbort { get; set; }
        internal override void Receive(byte[] bytes, int count)
        {
            if (file == null) file = File.Create(path);
            file.Write(bytes, 0, count);
        }
        internal override void Complete(bool aborted)
        {
            file?.Dispose();
            if (aborted && removeFileOnAbort && File.Exists(path)) File.Delete(path);
            base.Complete(aborted);
        }
    }

    /// <summary>Makes a clip named after the file; the stand-in plays no sound, so the clip holds no samples.</summary>
    public partial class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string clipName;
        internal DownloadHandlerAudioClip(string uri) { clipName = Path.GetFileNameWithoutExtension(uri); }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            return AudioClip.Create(((DownloadHandlerAudioClip)www.downloadHandler).clipName, 0, 1, 44100, false);
        }
    }

    public static partial class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip(uri) };
        }
    }
}
