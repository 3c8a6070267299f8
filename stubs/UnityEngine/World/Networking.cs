// Stand-in for the engine's UnityWebRequest and WWW: file:// reads, HttpClient for http(s), host redirects of URL prefixes; results arrive on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly Dictionary<string, string> Redirects = new Dictionary<string, string>();
        private static readonly List<UnityWebRequest> Pending = new List<UnityWebRequest>();
        private static readonly HttpClient Client = new HttpClient();

        private Task<(byte[] data, long code, string error)> _task;
        private int _sentFrame;
        private UnityWebRequestAsyncOperation _operation;

        /// <summary>
        /// Host setting: urls starting with urlPrefix go to target instead, the rest of the url appended:
        /// a local folder (read as files) or an address such as http://127.0.0.1:8080/. Cleared when the host resets.
        /// </summary>
        public static void Redirect(string urlPrefix, string target) => Redirects[urlPrefix] = target;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerBuffer() };

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => _operation != null && _operation.isDone;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes => (ulong)(downloadHandler?.data?.Length ?? 0);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            _sentFrame = Time.frameCount;
            _task = Fetch(url);
            Pending.Add(this);
            return _operation;
        }

        /// <summary>
        /// Empty here: the fetch keeps running and the request stays in the pending list, whereas
        /// Unity's Dispose releases the request's resources.
        /// </summary>
        public void Dispose()
        {
        }

        private static Task<(byte[], long, string)> Fetch(string url)
        {
            string prefix = Redirects.Keys.Where(url.StartsWith).OrderByDescending(p => p.Length).FirstOrDefault();
            if (prefix != null)
            {
                string target = Redirects[prefix], rest = url.Substring(prefix.Length);
                if (!target.StartsWith("http:") && !target.StartsWith("https:"))
                {
                    return Task.FromResult(ReadFile(Path.Combine(target, rest.Split('?')[0].TrimStart('/'))));
                }
                url = target + rest;
            }
            else if (url.StartsWith("file:"))
            {
                // Any number of slashes may follow the scheme (file:////abs/path); a drive letter keeps its own root.
                string path = url.Substring(5).TrimStart('/');
                return Task.FromResult(ReadFile(path.Length > 1 && path[1] == ':' ? path : "/" + path));
            }
            else if (!url.StartsWith("http://127.0.0.1") && !url.StartsWith("http://localhost"))
            {
                // Hosts other than this machine are never contacted here: without a redirect they
                // fail at once with this message and response code 0, where Unity would send the
                // request.
                return Task.FromResult<(byte[], long, string)>((new byte[0], 0, "Cannot resolve destination host"));
            }
            return Download(url);
        }

        private static (byte[], long, string) ReadFile(string path) =>
            File.Exists(path) ? (File.ReadAllBytes(path), 200L, null) : (new byte[0], 0L, "Cannot connect to destination host");

        private static async Task<(byte[], long, string)> Download(string url)
        {
            try
            {
                using (HttpResponseMessage response = await Client.GetAsync(url).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    int code = (int)response.StatusCode;
                    return (body, code, code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null);
                }
            }
            catch (Exception e)
            {
                return (new byte[0], 0, e.Message);
            }
        }

        /// <summary>Each frame, requests whose answer has arrived (and that were sent on an earlier frame) complete.</summary>
        private static void Poll()
        {
            foreach (UnityWebRequest r in Pending.Where(r => r._task.IsCompleted && Time.frameCount > r._sentFrame).ToList())
            {
                Pending.Remove(r);
                (byte[] data, long code, string error) = r._task.Result;
                r.responseCode = code;
                r.error = error;
                r.isNetworkError = code == 0;
                if (r.downloadHandler != null) r.downloadHandler.data = data;
                r._operation.Finish();
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Host.PreUpdate(0, Poll);
            Host.OnReset(() =>
            {
                Pending.Clear();
                Redirects.Clear();
            });
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest _request;

        public WWW(string url)
        {
            _request = UnityWebRequest.Get(url);
            _request.SendWebRequest();
        }

        public override bool keepWaiting => !_request.isDone;
        public int bytesDownloaded => (int)_request.downloadedBytes;

        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(_request.downloadHandler.data);

        /// <summary>A WAV body gives its channels, rate and length; other data a clip of no length.</summary>
        public AudioClip GetAudioClip()
        {
            byte[] d = _request.downloadHandler.data;
            int channels = 1, frequency = 44100, bits = 16, samples = 0;
            for (int at = 12; d.Length >= 12 && Encoding.ASCII.GetString(d, 8, 4) == "WAVE" && at + 8 <= d.Length; at += 8 + BitConverter.ToInt32(d, at + 4))
            {
                string chunk = Encoding.ASCII.GetString(d, at, 4);
                if (chunk == "fmt ")
                {
                    channels = BitConverter.ToInt16(d, at + 10);
                    frequency = BitConverter.ToInt32(d, at + 12);
                    bits = BitConverter.ToInt16(d, at + 22);
                }
                if (chunk == "data") samples = BitConverter.ToInt32(d, at + 4) / Math.Max(1, channels * bits / 8);
            }
            return AudioClip.Create(Path.GetFileNameWithoutExtension(_request.url), samples, channels, frequency, false);
        }

        public void Dispose() => _request.Dispose();
    }
}
