// Stand-in for UnityEngine (the Unity engine): WWW — file:// read from disk, loopback http(s) through HttpClient (answered before the next frame: the host runs frames faster than real time), the game's server scripts to the address GAME_SERVER names, any other host fails at once without sending.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };

        volatile bool done;
        byte[] data;
        string err;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            Uri uri;
            Uri server;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                Finish(null, "Malformed URL");
            }
            else if (uri.IsFile)
            {
                try
                {
                    Finish(File.ReadAllBytes(uri.LocalPath), null);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Finish(null, "Couldn't open file " + uri.LocalPath);
                }
            }
            else if ((uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback)
            {
                Fetch(uri, form).Wait();
            }
            else if ((server = ToGameServer(uri)) != null)
            {
                Fetch(server, form).Wait();
            }
            else
            {
                Finish(null, "Cannot resolve destination host");
            }
        }

        // A request for one of the game's server scripts (its hosts serve the .php scripts; store pages are only opened
        // with OpenURL) goes, with its path and query, to the loopback address GAME_SERVER names, as a hosts entry
        // would; null when the setting is unset or the address is another.
        static Uri ToGameServer(Uri uri)
        {
            Uri server;
            string setting = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(setting) || !Uri.TryCreate(setting, UriKind.Absolute, out server) || !server.IsLoopback)
            {
                return null;
            }
            return uri.AbsolutePath.EndsWith(".php") ? new Uri(server, uri.PathAndQuery) : null;
        }

        async Task Fetch(Uri uri, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage r = form == null ? await client.GetAsync(uri) : await client.PostAsync(uri, form.Content()))
                {
                    byte[] body = await r.Content.ReadAsByteArrayAsync();
                    Finish(body, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
                }
            }
            catch (TaskCanceledException)
            {
                Finish(null, "Request timeout");
            }
            catch (Exception)
            {
                Finish(null, "Cannot connect to destination host");
            }
        }

        void Finish(byte[] body, string error)
        {
            data = body;
            err = error;
            done = true;
        }

        public bool isDone
        {
            get { return done; }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public string error
        {
            get { return done ? err : null; }
        }

        public byte[] bytes
        {
            get { return done && data != null ? data : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (!texture.LoadPng(bytes))
            {
                Debug.LogWarning("WWW: the data is not a PNG image; texture left unchanged");
            }
        }

        public void Dispose()
        {
        }
    }
}
