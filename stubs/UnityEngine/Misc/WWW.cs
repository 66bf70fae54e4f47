// Stand-in for UnityEngine.WWW. Files and mapped folders are read at once, a loopback server is asked
// on a background task; either way isDone turns true in a later frame, never the one that asked. No request leaves this machine: file:// is read directly; an http(s) address is mapped by
// WWW.Map (or env GAME_WWW_MAP) to a folder (<folder>/<host>/<path>) or to a loopback server
// (<base>/<host>/<path>?<query>); loopback addresses are fetched as they are. Without a mapping, or
// while EngineHost.Online is false, the request ends with an error.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>Host hook: the mapping for http(s) addresses; overrides env GAME_WWW_MAP when set.</summary>
        public static string Map;

        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AllowAutoRedirect = false,
            ConnectCallback = ConnectToLoopbackOnly,
        }) { Timeout = TimeSpan.FromSeconds(30) };

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private readonly int startFrame = Engine.frameCount;
        private string loadError;
        private byte[] data = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            bool online = EngineHost.Online;
            string map = Map ?? Environment.GetEnvironmentVariable("GAME_WWW_MAP");
            Task load = Load(online, map);
        }

        public string url { get; private set; }
        public bool isDone { get { return done && Engine.frameCount > startFrame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? loadError : null; } }
        public byte[] bytes { get { return isDone ? data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

        public void LoadImageIntoTexture(Texture2D texture) { ImageConversion.LoadImage(texture, bytes); }

        public void Dispose() { cancel.Cancel(); }

        private async Task Load(bool online, string map)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                    loadError = "Invalid URL: " + url;
                else if (uri.IsFile)
                    ReadFile(uri.LocalPath);
                else if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                    loadError = "Unsupported protocol: " + uri.Scheme;
                else if (!online)
                    loadError = "Cannot resolve destination host";
                else if (uri.IsLoopback)
                    await Fetch(uri);
                else if (string.IsNullOrEmpty(map))
                    loadError = "Cannot resolve destination host (no GAME_WWW_MAP mapping for " + uri.Host + ")";
                else if (map.StartsWith("http://") || map.StartsWith("https://"))
                    await Fetch(new Uri(map.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery));
                else
                    ReadFile(Path.Combine(map, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
            }
            catch (Exception e)
            {
                loadError = e is OperationCanceledException ? "Request aborted" : e.Message;
            }
            if (loadError != null)
                data = new byte[0];
            done = true;
        }

        private void ReadFile(string path)
        {
            if (File.Exists(path))
                data = File.ReadAllBytes(path);
            else
                loadError = "404 Not Found";
        }

        private async Task Fetch(Uri uri)
        {
            if (!uri.IsLoopback)
            {
                loadError = "Refused: " + uri.Host + " is not a loopback address";
                return;
            }
            using (HttpResponseMessage response = await client.GetAsync(uri, cancel.Token))
            {
                if (response.IsSuccessStatusCode)
                    data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                else
                    loadError = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        // Connects only to a loopback address, whatever the name resolves to.
        private static async ValueTask<Stream> ConnectToLoopbackOnly(SocketsHttpConnectionContext context, CancellationToken token)
        {
            IPAddress address = (await Dns.GetHostAddressesAsync(context.DnsEndPoint.Host, token)).FirstOrDefault(IPAddress.IsLoopback);
            if (address == null)
                throw new HttpRequestException(context.DnsEndPoint.Host + " is not a loopback address");
            Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try
            {
                await socket.ConnectAsync(new IPEndPoint(address, context.DnsEndPoint.Port), token);
                return new NetworkStream(socket, true);
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }
    }
}
