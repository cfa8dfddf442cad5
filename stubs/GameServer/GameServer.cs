// Stand-in for the game's web server: the server check, the promo and its image, the save and screenshot uploads, the trade record and receipt validation, answered on loopback, uploads kept under the save folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using UnityEngine;

public static class GameServer
{
    static readonly object sync = new object();
    static string url;
    static byte[] promoImage;

    // Starts the server on a free loopback port (once per process) and sets GAME_SERVER unless it is set; returns the server's address.
    public static string Start()
    {
        lock (sync)
        {
            if (url == null)
            {
                promoImage = new Texture2D(64, 32).EncodeToPNG();
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                new Thread(() => Serve(listener)) { IsBackground = true }.Start();
                url = "http://127.0.0.1:" + port;
            }
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
            {
                Environment.SetEnvironmentVariable("GAME_SERVER", url);
            }
            return url;
        }
    }

    static void Serve(HttpListener listener)
    {
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            using (HttpListenerResponse response = context.Response)
            {
                byte[] answer = null;
                try
                {
                    answer = Answer(context.Request);
                }
                catch (Exception e)
                {
                    Console.WriteLine("GameServer: " + context.Request.Url + ": " + e.Message);
                }
                // Each connection serves one request: a client never reuses one the listener may already be closing.
                response.KeepAlive = false;
                response.StatusCode = answer == null ? 404 : 200;
                response.ContentLength64 = answer == null ? 0 : answer.Length;
                response.OutputStream.Write(answer ?? new byte[0]);
            }
        }
    }

    static byte[] Answer(HttpListenerRequest request)
    {
        string self = request.Url.GetLeftPart(UriPartial.Authority);
        string folder = Path.Combine(Application.persistentDataPath, "server");
        MemoryStream stream = new MemoryStream();
        request.InputStream.CopyTo(stream);
        byte[] body = stream.ToArray();
        switch (request.Url.AbsolutePath.Substring(request.Url.AbsolutePath.LastIndexOf('/') + 1))
        {
            case "check.php":
                // Time, server version, update flag, build version, "dds", the caller's address, custom-log flag, Google-required flag.
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return Text(string.Join(",", now, Definitions.BuildVersion, 0, Definitions.BuildVersion, 1, request.RemoteEndPoint.Address, 1, 1));
            case "promo.php":
                return Text("1,market://details?id=" + request.QueryString["a"] + "," + self + "/promo.png");
            case "promo.png":
                return promoImage;
            case "validation.php":
            case "xiaomivalidation.php":
                // No receipt is valid here: a reply that is not "package,uid" is read as an invalid receipt.
                return Text("invalid");
            case "screenshot.php":
                var image = Multipart(request, body)["image"];
                string name = Path.GetFileName(image.file);
                Keep(Path.Combine(folder, "screenshots", name), image.data);
                return Text(self + "/screenshots/" + Uri.EscapeDataString(name));
        }
        if (request.Url.AbsolutePath.StartsWith("/screenshots/"))
        {
            string file = Path.Combine(folder, "screenshots", Path.GetFileName(Uri.UnescapeDataString(request.Url.AbsolutePath)));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
        if (request.HttpMethod != "POST")
        {
            return null;
        }
        if ((request.ContentType ?? "").StartsWith("multipart/form-data"))
        {
            // Easy Save's raw upload: the save, named by its file name (the player's uid).
            var parts = Multipart(request, body);
            if (Field(parts, "mode") != "uploadraw")
            {
                return null;
            }
            Keep(Path.Combine(folder, "saves", Path.GetFileName(Field(parts, "webfilename"))), parts["data"].data);
            return Text("ok");
        }
        NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
        if (form["from"] == null || form["to"] == null)
        {
            return null;
        }
        // The trade record: who sold what to whom; any reply but "404" lets the seller play on.
        Directory.CreateDirectory(folder);
        File.AppendAllText(Path.Combine(folder, "trades.txt"), string.Join(",", form["from"], form["to"], form["id"], form["qty"], form["price"]) + "\n");
        return Text("ok");
    }

    static byte[] Text(string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }

    static void Keep(string path, byte[] data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    static string Field(Dictionary<string, (string file, byte[] data)> parts, string name)
    {
        return parts.ContainsKey(name) ? Encoding.UTF8.GetString(parts[name].data) : null;
    }

    // The parts of a multipart/form-data body by field name; Latin-1 keeps each byte as one char.
    static Dictionary<string, (string file, byte[] data)> Multipart(HttpListenerRequest request, byte[] body)
    {
        var parts = new Dictionary<string, (string file, byte[] data)>();
        string boundary = "--" + request.ContentType.Split("boundary=")[1].Trim('"');
        foreach (string part in Encoding.Latin1.GetString(body).Split(boundary))
        {
            int head = part.IndexOf("\r\n\r\n");
            Match name = Regex.Match(head < 0 ? "" : part.Substring(0, head), "\\bname=\"?([^\";\r]*)");
            if (name.Success)
            {
                Match file = Regex.Match(part.Substring(0, head), "\\bfilename=\"?([^\";\r]*)");
                // The content ends with the line end before the next boundary.
                string content = part.Substring(head + 4, part.Length - head - 6);
                parts[name.Groups[1].Value] = (file.Success ? file.Groups[1].Value : null, Encoding.Latin1.GetBytes(content));
            }
        }
        return parts;
    }
}
