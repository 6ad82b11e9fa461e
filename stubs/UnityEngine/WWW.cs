// Stand-in for Unity's WWW: a real HTTP request (GET, or a form POST with a WWWForm) through
// HttpClient, run in the background from the constructor on; "file://" URLs and plain absolute
// paths (what Application.streamingAssetsPath gives here) read a local file. Yielding it waits
// until it is done. error is null on success, else the HTTP status ("404 Not Found") or the
// reason the request failed; bytes and text are empty after an error.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable, IWaitable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private volatile float received;
        private byte[] data = new byte[0];
        // As in Unity, a request is not done in the frame that made it, however fast it failed.
        private readonly int frameMade = Time.frameCount;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(() => Load(form, Resolve(url)));
        }

        public string url { get; private set; }
        public bool isDone { get { return done && Time.frameCount > frameMade; } }
        public float progress { get { return done ? 1f : received; } }
        public string error { get; private set; }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        // Images are not decoded: a blank texture named after the address.
        public Texture2D texture { get { return new Texture2D { name = url }; } }

        bool IWaitable.Done { get { return isDone; } }

        public void Dispose() { cancel.Cancel(); }

        private static string Resolve(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !EngineHost.HostAddresses.TryGetValue(uri.Host, out string address)) return url;
            return address + uri.PathAndQuery;
        }

        private async Task Load(WWWForm form, string target)
        {
            try
            {
                string path = url.StartsWith("file://") ? url.Substring("file://".Length) : Path.IsPathRooted(url) ? url : null;
                if (path != null)
                {
                    if (File.Exists(path)) data = File.ReadAllBytes(path);
                    else error = "Couldn't open file " + path;
                    return;
                }
                HttpRequestMessage request = form == null
                    ? new HttpRequestMessage(HttpMethod.Get, target)
                    : new HttpRequestMessage(HttpMethod.Post, target) { Content = new FormUrlEncodedContent(form.fields) };
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    long? length = response.Content.Headers.ContentLength;
                    var buffer = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        var chunk = new byte[8192];
                        int read;
                        while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
                        {
                            buffer.Write(chunk, 0, read);
                            if (length > 0) received = (float)buffer.Length / length.Value;
                        }
                    }
                    data = buffer.ToArray();
                }
            }
            catch (Exception e)
            {
                error = e is OperationCanceledException ? "Request aborted" : "Cannot connect to destination host (" + e.Message + ")";
            }
            finally
            {
                if (error != null) data = new byte[0];
                done = true;
            }
        }
    }
}
