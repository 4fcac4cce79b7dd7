// Part of the servers' stand-ins (no real server): a minimal HTTP/1.1 server over a TcpListener bound to
// 127.0.0.1 only, on a given port or on any free one (port 0), answering each request on a thread-pool task
// through a handler. Enough of HTTP for the game's clients (HttpClient, UnityWebRequest's stand-in, the
// NakamaClient package): Content-Length and chunked bodies, keep-alive, query strings with repeated keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.Servers
{
    public class HttpRequestData
    {
        public string Method;
        /// <summary>The path without the query string, percent-decoded.</summary>
        public string Path;
        public string RawTarget;
        public readonly Dictionary<string, List<string>> Query = new Dictionary<string, List<string>>();
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string BodyText { get { return Encoding.UTF8.GetString(Body); } }

        public string QueryValue(string key)
        {
            List<string> values;
            return Query.TryGetValue(key, out values) && values.Count > 0 ? values[0] : null;
        }

        public List<string> QueryValues(string key)
        {
            List<string> values;
            return Query.TryGetValue(key, out values) ? values : new List<string>();
        }

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }
    }

    public class HttpResponseData
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static HttpResponseData Text(int status, string text, string contentType = "application/json")
        {
            return new HttpResponseData { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text ?? "") };
        }

        public static HttpResponseData Bytes(int status, byte[] body, string contentType)
        {
            return new HttpResponseData { Status = status, ContentType = contentType, Body = body ?? new byte[0] };
        }
    }

    public delegate HttpResponseData HttpHandler(HttpRequestData request);

    public sealed class MiniHttpServer : IDisposable
    {
        readonly TcpListener m_Listener;
        readonly HttpHandler m_Handler;
        readonly CancellationTokenSource m_Stop = new CancellationTokenSource();

        /// <summary>Called with each request and its answer (for logs and tests); may be null.</summary>
        public Action<HttpRequestData, HttpResponseData> OnExchange;

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

        public MiniHttpServer(HttpHandler handler, int port = 0)
        {
            m_Handler = handler;
            m_Listener = new TcpListener(IPAddress.Loopback, port);
        }

        public MiniHttpServer Start()
        {
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
            return this;
        }

        public void Dispose()
        {
            m_Stop.Cancel();
            try { m_Listener.Stop(); } catch (SocketException) { }
        }

        async Task AcceptLoop()
        {
            while (!m_Stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await m_Listener.AcceptTcpClientAsync(); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { return; }
                catch (InvalidOperationException) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (!m_Stop.IsCancellationRequested)
                    {
                        HttpRequestData request = await ReadRequest(stream);
                        if (request == null) return;
                        HttpResponseData response;
                        try { response = m_Handler(request) ?? HttpResponseData.Text(404, "{\"error\":\"not found\"}"); }
                        catch (Exception e) { response = HttpResponseData.Text(500, "{\"error\":" + Newtonsoft.Json.JsonConvert.ToString(e.Message) + "}"); }
                        try { if (OnExchange != null) OnExchange(request, response); }
                        catch (Exception e) { Console.WriteLine("[MiniHttpServer] OnExchange failed: " + e.Message); }
                        bool close = string.Equals(request.Header("Connection"), "close", StringComparison.OrdinalIgnoreCase);
                        await WriteResponse(stream, request.Method == "HEAD", response, close);
                        if (close) return;
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        static async Task<HttpRequestData> ReadRequest(Stream stream)
        {
            string requestLine = await ReadLine(stream);
            while (requestLine != null && requestLine.Length == 0) requestLine = await ReadLine(stream);
            if (requestLine == null) return null;
            string[] parts = requestLine.Split(' ');
            if (parts.Length < 2) return null;
            var request = new HttpRequestData { Method = parts[0].ToUpperInvariant(), RawTarget = parts[1] };
            for (string line = await ReadLine(stream); !string.IsNullOrEmpty(line); line = await ReadLine(stream))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string target = request.RawTarget;
            int q = target.IndexOf('?');
            request.Path = WebUtility.UrlDecode(q < 0 ? target : target.Substring(0, q).Replace("+", "%2B"));
            if (q >= 0)
            {
                foreach (string pair in target.Substring(q + 1).Split('&'))
                {
                    if (pair.Length == 0) continue;
                    int eq = pair.IndexOf('=');
                    string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                    List<string> values;
                    if (!request.Query.TryGetValue(key, out values)) request.Query[key] = values = new List<string>();
                    values.Add(value);
                }
            }
            string length = request.Header("Content-Length");
            if (string.Equals(request.Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                var body = new MemoryStream();
                while (true)
                {
                    string sizeLine = await ReadLine(stream);
                    int size = Convert.ToInt32(sizeLine.Split(';')[0].Trim(), 16);
                    if (size == 0) { while (!string.IsNullOrEmpty(await ReadLine(stream))) { } break; }
                    byte[] chunk = await ReadExactly(stream, size);
                    body.Write(chunk, 0, chunk.Length);
                    await ReadLine(stream);
                }
                request.Body = body.ToArray();
            }
            else if (!string.IsNullOrEmpty(length) && int.Parse(length) > 0)
            {
                request.Body = await ReadExactly(stream, int.Parse(length));
            }
            return request;
        }

        static async Task<string> ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                int n = await stream.ReadAsync(one, 0, 1);
                if (n == 0) return bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
                if (one[0] == '\n') break;
                if (one[0] != '\r') bytes.Add(one[0]);
            }
            return Encoding.ASCII.GetString(bytes.ToArray());
        }

        static async Task<byte[]> ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = await stream.ReadAsync(buffer, read, count - read);
                if (n == 0) throw new IOException("connection closed inside a body");
                read += n;
            }
            return buffer;
        }

        static async Task WriteResponse(Stream stream, bool head, HttpResponseData response, bool close)
        {
            var sb = new StringBuilder();
            sb.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
            sb.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
            sb.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
            foreach (KeyValuePair<string, string> h in response.Headers) sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            if (close) sb.Append("Connection: close\r\n");
            sb.Append("\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(sb.ToString());
            await stream.WriteAsync(headBytes, 0, headBytes.Length);
            if (!head) await stream.WriteAsync(response.Body, 0, response.Body.Length);
            await stream.FlushAsync();
        }

        static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 409: return "Conflict";
                default: return status >= 500 ? "Internal Server Error" : "Status";
            }
        }
    }
}
