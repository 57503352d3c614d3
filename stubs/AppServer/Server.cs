// A stand-in for the app's server, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace AppServer
{
    /// <summary>
    /// Serves the data folder over HTTP on 127.0.0.1 only; a folder's path gets its index.html. It also
    /// works as an http_proxy: a request with an absolute URI is answered by the URI's path alone,
    /// whatever its host, and so is one through a CONNECT tunnel, over TLS with the server's own
    /// certificate (data/server.pfx).
    /// </summary>
    public class Server
    {
        private readonly string _dataFolder;
        private readonly string _oauthKey;
        private readonly X509Certificate2 _certificate;
        private readonly List<string> _received = new List<string>();
        private TcpListener _listener;

        public Server(string dataFolder, string oauthKey)
        {
            _dataFolder = Path.GetFullPath(dataFolder).TrimEnd(Path.DirectorySeparatorChar);
            _oauthKey = oauthKey;
            _certificate = new X509Certificate2(Path.Combine(_dataFolder, "server.pfx"), "");
        }

        public int Port { get; private set; }

        /// <summary>A copy of the posted data values accepted with the right key, oldest first.</summary>
        public IList<string> Received
        {
            get { lock (_received) return _received.ToList(); }
        }

        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                try
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Handle(client)) { IsBackground = true }.Start();
                }
                catch (Exception)
                {
                    // One accept failed; the next one goes on.
                }
            }
        }

        /// <summary>
        /// Answers one request and closes. A CONNECT opens a tunnel in which the server speaks TLS with
        /// its own certificate and answers the one request inside as any other.
        /// </summary>
        private void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 10000;
                    if (Serve(stream) != "CONNECT")
                        return;
                    using (var tls = new SslStream(stream))
                    {
                        tls.AuthenticateAsServer(_certificate);
                        Serve(tls);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("request failed: " + e.Message);
                }
            }
        }

        /// <summary>Reads one request (request line, headers, Content-Length body), answers it and returns its method.</summary>
        private string Serve(Stream stream)
        {
            var parts = ReadLine(stream).Split(' ');
            var length = 0;
            for (var line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
            {
                if (line.StartsWith("content-length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15).Trim());
                else if (line.ToLowerInvariant().Replace(" ", "") == "expect:100-continue")
                    Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
            }
            var body = Encoding.UTF8.GetString(new BinaryReader(stream).ReadBytes(length));
            var target = parts.Length > 1 ? parts[1] : "";
            if (parts[0] == "CONNECT")
            {
                Console.WriteLine("CONNECT " + target + " 200");
                Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                return parts[0];
            }
            var path = target.StartsWith("http://") ? new Uri(target).AbsolutePath : target.Split('?')[0];
            var status = Answer(parts[0], path, body, out var content, out var type);
            Console.WriteLine(parts[0] + " " + target + " " + status);
            Write(stream, "HTTP/1.1 " + (status == 200 ? "200 OK" : "404 Not Found") + "\r\nContent-Type: " + type
                + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(content, 0, content.Length);
            return parts[0];
        }

        private int Answer(string method, string path, string body, out byte[] content, out string type)
        {
            type = "text/plain; charset=utf-8";
            content = new byte[0];
            var file = LocalPath(path);
            if (file == null)
                return 404;
            if (path.EndsWith("/index.php") && Directory.Exists(Path.GetDirectoryName(file)))
            {
                // The importer's list: every file below the folder index.php is in, sorted, '/'-separated.
                var folder = Path.GetDirectoryName(file);
                var names = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                    .Select(f => f.Substring(folder.Length + 1).Replace('\\', '/'))
                    .OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => "\"" + f.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
                content = Encoding.UTF8.GetBytes("[" + string.Join(",", names) + "]");
                type = "application/json; charset=utf-8";
                return 200;
            }
            if (method == "POST" && path == "/")
            {
                // The send queue: store `data` only when `oauth` is the server's key.
                var form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                    .ToLookup(p => Unescape(p[0]), p => p.Length > 1 ? Unescape(p[1]) : "");
                var data = form["data"].FirstOrDefault();
                var accepted = form["oauth"].FirstOrDefault() == _oauthKey && data != null;
                if (accepted)
                {
                    lock (_received)
                    {
                        _received.Add(data);
                        File.AppendAllText(Path.Combine(_dataFolder, "posted.txt"), data.Replace("\n", " ") + "\n");
                    }
                }
                content = Encoding.UTF8.GetBytes(accepted ? "1" : "0");
                return 200;
            }
            if (Directory.Exists(file))
                file = Path.Combine(file, "index.html");
            if (method != "GET" || !File.Exists(file))
                return 404;
            content = File.ReadAllBytes(file);
            type = file.EndsWith(".xml") ? "text/xml; charset=utf-8" : file.EndsWith(".html") ? "text/html; charset=utf-8" : "application/octet-stream";
            return 200;
        }

        /// <summary>The file a URL path names inside the data folder, or null when it would leave it.</summary>
        private string LocalPath(string path)
        {
            try
            {
                var full = Path.GetFullPath(Path.Combine(_dataFolder, Uri.UnescapeDataString(path).TrimStart('/')));
                return full == _dataFolder || full.StartsWith(_dataFolder + Path.DirectorySeparatorChar) ? full : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Decodes one form-urlencoded name or value.</summary>
        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            for (var b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0 || bytes.Count > 65536)
                    throw new IOException("connection closed in the request head");
                bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
