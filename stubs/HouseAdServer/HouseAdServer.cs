// Stand-in for the studio's house-ad server: serves list.json (at /<buildId>) and images/ on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace HouseAdServerStub
{
    public static class HouseAdServer
    {
        static HttpListener listener;
        static string baseUrl;

        /// <summary>Answer every request with 500.</summary>
        public static volatile bool Fail;
        /// <summary>Added to every ad's updatedEpoch in the served list.</summary>
        public static volatile int EpochBump;
        /// <summary>Paths asked for, in order (lock it to read while the server runs).</summary>
        public static readonly List<string> Requests = new List<string>();

        public static string Folder => Path.Combine(AppContext.BaseDirectory, "HouseAdServer");

        /// <summary>Listens at prefixUrl, e.g. http://127.0.0.1:8765/ ; again with the same url does nothing.</summary>
        public static void Start(string prefixUrl)
        {
            if (!prefixUrl.EndsWith("/")) prefixUrl += "/";
            if (listener != null && baseUrl == prefixUrl) return;
            Stop();
            baseUrl = prefixUrl;
            listener = new HttpListener();
            listener.Prefixes.Add(prefixUrl);
            listener.Start();
            HttpListener current = listener;
            Task.Run(() => Serve(current));
        }

        public static void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
            baseUrl = null;
        }

        public static void Reset()
        {
            Fail = false;
            EpochBump = 0;
            lock (Requests) Requests.Clear();
        }

        static async Task Serve(HttpListener current)
        {
            while (current.IsListening)
            {
                HttpListenerContext context;
                try { context = await current.GetContextAsync(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { }
                finally { context.Response.Close(); }
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            lock (Requests) Requests.Add(path);
            HttpListenerResponse response = context.Response;
            byte[] body;

            if (Fail)
            {
                response.StatusCode = 500;
                body = Encoding.UTF8.GetBytes("server error");
            }
            else if (path.StartsWith("/images/") && !path.Contains("..") && File.Exists(Path.Combine(Folder, path.Substring(1))))
            {
                response.ContentType = "image/png";
                body = File.ReadAllBytes(Path.Combine(Folder, path.Substring(1)));
            }
            else if (path.Length > 1 && path.IndexOf('/', 1) < 0)
            {
                response.ContentType = "application/json";
                body = Encoding.UTF8.GetBytes(List());
            }
            else
            {
                response.StatusCode = 404;
                body = Encoding.UTF8.GetBytes("not found");
            }
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>The list as served now: image links on this server, epochs bumped.</summary>
        public static string List()
        {
            string text = File.ReadAllText(Path.Combine(Folder, "list.json")).Replace("{base}", baseUrl);
            JsonNode list = JsonNode.Parse(text);
            foreach (JsonNode ad in list["ads"].AsArray())
            {
                ad["updatedEpoch"] = ad["updatedEpoch"].GetValue<int>() + EpochBump;
            }
            return list.ToJsonString();
        }
    }
}
