/*
 * A loopback TCP server stands in for every HTTP endpoint. It is created once, logs each request
 * as method, absolute URL and body, and answers through a callback that each test replaces. It
 * sets HTTP_PROXY to itself, so requests for the spread site's host also arrive here. The tests
 * step the game fixture until their async calls finish, then check the returned text, a decoded
 * texture and the exact order of the spread manager's requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JaltaBex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace JaltaBexTests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 that also serves as the HTTP proxy (HTTP_PROXY) for the
    /// spread site's fixed host, so no request leaves this machine.
    /// </summary>
    public class LibraryHttpServer
    {
        /// <summary>
        /// Created on first use of the class, so the listener and the proxy variable exist before
        /// any test sends a request.
        /// </summary>
        public static readonly LibraryHttpServer current = new LibraryHttpServer();

        public readonly int port;
        /// <summary>
        /// Written by the server thread and read and cleared by tests, so every access locks the
        /// list.
        /// </summary>
        public readonly List<string> requests = new List<string>();
        /// <summary>
        /// Called on the server thread with the method, the absolute URL and the UTF-8 body text;
        /// it returns the status code and the reply bytes.
        /// </summary>
        public Func<string, string, string, Tuple<int, byte[]>> respond;
        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        private LibraryHttpServer()
        {
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // HttpClient reads the proxy from the environment once, at its first use.
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
            // A background thread so the endless accept loop doesn't keep the test process alive.
            new Thread(serve) { IsBackground = true }.Start();
        }

        public string url(string path)
        {
            return "http://127.0.0.1:" + port + path;
        }

        /// <summary>
        /// Serves one request per connection. It reads the headers and body, logs the request,
        /// writes the reply with Connection: close, and the using blocks then close the socket.
        /// </summary>
        private void serve()
        {
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var head = new StringBuilder();
                    // Reads one byte at a time until the blank line that ends the headers, taking
                    // each byte as one character.
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                        head.Append((char)stream.ReadByte());
                    string[] lines = head.ToString().Split("\r\n");
                    string[] first = lines[0].Split(' ');
                    var headers = lines.Skip(1).Where(l => l.Contains(':'))
                        .ToDictionary(l => l.Substring(0, l.IndexOf(':')).ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
                    // A client that sent Expect waits for 100 Continue before it sends the body.
                    if (headers.ContainsKey("expect"))
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    // Without Content-Length the body is taken as empty, as for a GET.
                    var body = new byte[headers.ContainsKey("content-length") ? int.Parse(headers["content-length"]) : 0];
                    // Read may return fewer bytes than asked for, so the loop runs until the whole
                    // body is in.
                    for (int read = 0; read < body.Length;)
                        read += stream.Read(body, read, body.Length - read);
                    // A proxied request names the whole URL; a direct one only the path.
                    Uri target = new Uri(new Uri("http://" + headers["host"]), first[1]);
                    string text = Encoding.UTF8.GetString(body);
                    lock (requests)
                        requests.Add(first[0] + " " + target + (text != "" ? " " + text : ""));
                    Tuple<int, byte[]> reply = respond(first[0], target.ToString(), text);
                    // The reason phrase is a fixed placeholder. Content-Length tells the client
                    // where the reply ends.
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + reply.Item1 + " X\r\nContent-Length: " + reply.Item2.Length + "\r\nConnection: close\r\n\r\n"));
                    stream.Write(reply.Item2);
                }
            }
        }
    }

    [Collection("game")]
    public class LibraryHttpTests
    {
        private readonly GameFixture fx;
        private readonly LibraryHttpServer server = LibraryHttpServer.current;

        public LibraryHttpTests(GameFixture fx)
        {
            this.fx = fx;
            LibraryKit.settle(fx);
            // Every test starts with an empty request log, because the server and its log are
            // shared.
            lock (server.requests)
                server.requests.Clear();
        }

        private static Tuple<int, byte[]> text(string s)
        {
            return Tuple.Create(200, Encoding.UTF8.GetBytes(s));
        }

        /// <summary>A 3 x 2 PNG: top row red, bottom row blue.</summary>
        private static byte[] png()
        {
            var tex = LibraryKit.texture(3, 2, (x, y) => y == 0 ? Color.Red : Color.Blue);
            var ms = new MemoryStream();
            tex.SaveAsPng(ms, 3, 2);
            return ms.ToArray();
        }

        [Fact]
        public async Task HttpGetsAndPostsTextAndDownloadsATexture()
        {
            byte[] image = png();
            // Replies by URL: .png gets the image, /fail gets 500 with no body, and anything else
            // echoes the method plus the body, or the query when the body is empty.
            server.respond = (method, url, body) =>
                url.EndsWith(".png") ? Tuple.Create(200, image)
                : url.Contains("/fail") ? Tuple.Create(500, new byte[0])
                : text(method + " answered " + (body != "" ? body : new Uri(url).Query));
            Task<string> got = null, posted = null, failed = null;
            Task<Texture2D> downloaded = null;
            LibraryKit.runUntil(fx, () =>
            {
                got = JaltaBexHttp.get(server.url("/echo"), "a=1&b=two");
                posted = JaltaBexHttp.post(server.url("/echo"), "name=jalta");
                failed = JaltaBexHttp.get(server.url("/fail"), null);
                downloaded = JaltaBexHttp.downImage(server.url("/img.png"));
            }, () => got.IsCompleted && posted.IsCompleted && failed.IsCompleted && downloaded.IsCompleted);

            // The answer echoes "?a=1&b=two", so get sent its parameters as the query string.
            Assert.Equal("GET answered ?a=1&b=two", await got);
            Assert.Equal("POST answered name=jalta", await posted);
            // A 500 answer comes back as null rather than as an exception.
            Assert.Null(await failed);
            Texture2D tex = await downloaded;
            Assert.Equal(new[] { 3, 2 }, new[] { tex.Width, tex.Height });
            // The pixels read back in row order, top row red, so the texture was decoded the right
            // way up.
            Assert.Equal(new[] { Color.Red, Color.Red, Color.Red, Color.Blue, Color.Blue, Color.Blue }, LibraryKit.pixels(tex));
        }

        [Fact]
        public void SpreadManagerPostsTheBundleIdShowsTheAnsweredGameAndReportsAClick()
        {
            const string site = "http://www.spread-server.example/";
            // Never let a request reach the named host: it must go through the local proxy.
            Assert.Equal(new Uri("http://127.0.0.1:" + server.port + "/"), WebRequest.DefaultWebProxy.GetProxy(new Uri(site)));
            byte[] image = png();
            // request_ads.asp answers with JSON naming an image on this server, a game id and a
            // game URL. All other requests get "ok".
            server.respond = (method, url, body) =>
                url.EndsWith(".png") ? Tuple.Create(200, image)
                : url.EndsWith("request_ads.asp") ? text("{\"imageUrl\":\"" + server.url("/lib/ad.png") + "\",\"id\":\"lib_game\",\"gameUrl\":\"http://games.example/lib\"}")
                : text("ok");
            var ui = fx.scene.uiLayer.children;
            // The count taken before the request is used to spot the view the manager adds.
            int before = ui.Count;
            JaltaBexContainer view = null;
            try
            {
                LibraryKit.runUntil(fx, () => JaltaBexSpreadManager.getInstance().requestShowSpreadGame(),
                    () => server.requests.Count >= 3 && ui.Count > before);
                view = ui[ui.Count - 1] as JaltaBexContainer;
                var go = view.getChildByName("Go") as JaltaBexSprite;
                // The sprite keeps the 3:2 ratio of the served PNG whatever scale it is given.
                Assert.Equal(3f / 2f, go.width / go.height, 3);   // the answered image, scaled to the screen
                Assert.NotNull(view.getChildByName("close"));

                // Tapping Go must send a fourth request and remove the view.
                LibraryKit.runUntil(fx, () =>
                {
                    LibraryKit.touch(fx, "touch_began", go.x, go.y);
                    LibraryKit.touch(fx, "touch_ended", go.x, go.y);
                }, () => server.requests.Count >= 4);
                Assert.DoesNotContain(view, ui);
                // The first post sends the app's package name; the show and click posts send the
                // id from the JSON answer instead.
                Assert.Equal(new[] {
                    "POST " + site + "request_ads.asp bundleId=" + Game.Activity.PackageName,
                    "GET " + server.url("/lib/ad.png"),
                    "POST " + site + "show_ads.asp bundleId=lib_game",
                    "POST " + site + "click_ads.asp bundleId=lib_game" }, server.requests.ToArray());
            }
            finally
            {
                // Clears the value the manager stored under this key in the shared game data. If
                // the test failed before the tap, the view is removed here.
                JaltaBexGameData.current.setGameData("bundle_id_dict_key", null);
                if (view != null && view.parent != null)
                    view.removeFromParent(true);
            }
        }
    }
}
