/*
 * Tests the HTTP helpers against a real listener on the loopback address. Each test starts a
 * LocalServer, whose background thread records every request as a Seen and answers with bytes from
 * a callback. The test then calls HttpHelper, HttpUpload, WebRequestUtility or FileHandler, and
 * checks both the reply the client read and the request the server recorded. The server records
 * each request before it writes the reply, so once a client call returns, its request is already
 * in the list. Disposing the server closes the listener, which ends the thread's loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common.Feature;
using Common.UIFrame.Utils;
using Xunit;

namespace Common.Tests
{
    public class HttpTests
    {
        /// <summary>A request as the local server saw it.</summary>
        private sealed class Seen
        {
            public string Method, Path, ContentType, Cookie, Token;
            public byte[] Body;
            /// <summary>
            /// Decodes the whole body as UTF-8, which suits the text and multipart bodies; for
            /// binary parts the tests compare Body or decode it with another code page.
            /// </summary>
            public string Text => Encoding.UTF8.GetString(this.Body);
        }

        /// <summary>An HttpListener on 127.0.0.1 and a free port, answering each request with reply.</summary>
        private sealed class LocalServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Appended to only under its own lock, in the order the requests arrived.
            /// </summary>
            public readonly List<Seen> Requests = new List<Seen>();
            /// <summary>
            /// Field initializers run before the constructor, so the port is chosen before the
            /// prefix is registered; HttpListener prefixes must end in '/'.
            /// </summary>
            public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

            public LocalServer(Func<HttpListenerResponse, byte[]> reply)
            {
                this.listener.Prefixes.Add(this.Url);
                this.listener.Start();
                // One thread serves requests one at a time, so the recorded order matches the
                // order of the client calls.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // Blocks until a request arrives; once the listener is closed it
                            // throws, and that is how the loop ends.
                            var ctx = this.listener.GetContext();
                            var req = ctx.Request;
                            var body = new MemoryStream();
                            req.InputStream.CopyTo(body);
                            // The request is recorded before the reply is built, so a client that
                            // has its answer can already find its request here.
                            lock (this.Requests)
                            {
                                this.Requests.Add(new Seen { Method = req.HttpMethod, Path = req.Url.AbsolutePath, ContentType = req.ContentType, Cookie = req.Headers["Cookie"], Token = req.Headers["X-Token"], Body = body.ToArray() });
                            }
                            // The callback may set headers or the status on the response before
                            // the body is written.
                            var bytes = reply(ctx.Response);
                            // Must be set before the first write, because the headers, length
                            // included, go out with the first body bytes.
                            ctx.Response.ContentLength64 = bytes.Length;
                            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            // Closing finishes the response so the client sees the reply end.
                            ctx.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener was stopped.
                    }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Binding to port 0 lets the OS pick an unused port, and stopping the probe releases
            /// it; the last test also uses it to get a port with no listener.
            /// </summary>
            public static int FreePort()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                return port;
            }

            /// <summary>
            /// Closing the listener makes the pending GetContext throw, which ends the server
            /// thread.
            /// </summary>
            public void Dispose() => this.listener.Close();
        }

        [Fact]
        public void GetPostAndUploadSendWhatWasSetAndReadTheReply()
        {
            // Every request gets the same reply: a custom header, a cookie and a UTF-8 body with
            // non-ASCII text.
            using (var server = new LocalServer(r =>
            {
                r.AppendHeader("X-Reply", "yes");
                r.AppendHeader("Set-Cookie", "srv=1; path=/");
                return Encoding.UTF8.GetBytes("回复 ok");
            }))
            {
                // The cookie and the header added through action must reach the server as the
                // Cookie and X-Token headers.
                var get = HttpHelper.Get(server.Url + "page", cookie: new CookieCollection { new Cookie("sid", "42") },
                    action: o => o.Header.Add("X-Token", "abc"));
                var post = HttpHelper.Post(server.Url, "a=1&b=中");
                var bytes = HttpHelper.Post(server.Url, new byte[] { 1, 2, 255 }, "application/octet-stream");
                var upload = new HttpUpload();
                upload.AddField("user", "tom");
                upload.GetData();
                upload.AddFile("doc", "a.txt", Encoding.UTF8.GetBytes("file body"));
                var sent = HttpHelper.Upload(server.Url, upload);

                Assert.Equal(HttpStatusCode.OK, get.StatusCode);
                Assert.Equal("yes", get.Header["X-Reply"]);
                // CookieContent must include the cookie set by the reply.
                Assert.Contains("srv=1", get.CookieContent);
                Assert.Equal(Encoding.UTF8.GetBytes("回复 ok"), get.Bytes);
                Assert.Equal("回复 ok", get.Content);
                Assert.Equal("回复 ok", sent.Content);

                var seen = server.Requests;
                // Four calls give four requests, in call order, since the server handles them one
                // at a time.
                Assert.Equal(4, seen.Count);
                Assert.Equal(("GET", "/page", "sid=42", "abc"), (seen[0].Method, seen[0].Path, seen[0].Cookie, seen[0].Token));
                Assert.Equal(("POST", "application/x-www-form-urlencoded; charset=utf-8", "a=1&b=中"), (seen[1].Method, seen[1].ContentType, seen[1].Text));
                // The POST carries no Cookie header, so the cookie the earlier reply set is not
                // sent on later requests.
                Assert.Null(seen[1].Cookie);
                Assert.Equal("application/octet-stream", seen[2].ContentType);
                Assert.Equal(new byte[] { 1, 2, 255 }, seen[2].Body);
                Assert.Equal("multipart/form-data; boundary=" + HttpUpload.Boundary, seen[3].ContentType);
                // Each part opens with two dashes, the boundary and CRLF; its headers end with a
                // blank line and its value with CRLF.
                Assert.Contains("--" + HttpUpload.Boundary + "\r\nContent-Disposition: form-data; name=\"user\"\r\n\r\ntom\r\n", seen[3].Text);
                Assert.Contains("name=\"doc\"; filename=\"a.txt\"\r\nContent-Type: application/octet-stream\r\n\r\nfile body\r\n", seen[3].Text);
                // The closing marker is two dashes, the boundary, two dashes and CRLF, which is
                // Boundary.Length + 6 characters. Finding its first occurrence exactly that far
                // from the end shows it appears once and only as the tail; with a 10-character
                // boundary and a 200-character body the index must be 184.
                Assert.Equal(seen[3].Text.Length - HttpUpload.Boundary.Length - 6, seen[3].Text.IndexOf("--" + HttpUpload.Boundary + "--"));
                Assert.EndsWith("--" + HttpUpload.Boundary + "--\r\n", seen[3].Text);
            }
        }

        [Fact]
        public void GbkPageIsDetectedAndUnreachableUrlGivesNotFound()
        {
            var gbk = Encoding.GetEncoding("gbk");
            // The callback sets no content type, so the page's charset is named only in its meta
            // tag.
            using (var server = new LocalServer(r => gbk.GetBytes("<html><head><meta charset=\"gbk\"></head><body>中文页面</body></html>")))
            {
                // Without resultEncoding, the helper must pick up the GBK charset from the page to
                // decode the text correctly.
                Assert.Contains("中文页面", HttpHelper.Get(server.Url).Content);
                // Forcing UTF-8 on GBK bytes garbles the text, which shows the argument overrides
                // detection.
                Assert.DoesNotContain("中文页面", HttpHelper.Get(server.Url, resultEncoding: Encoding.UTF8).Content);
            }

            // Nothing listens on the released port, so the connection fails; the helper is
            // expected to return a NotFound result rather than throw.
            var failed = HttpHelper.Get("http://127.0.0.1:" + LocalServer.FreePort() + "/", timeout: 5000);
            Assert.Equal(HttpStatusCode.NotFound, failed.StatusCode);
            // The failure text is put in Content with a fixed prefix, and no bytes are kept.
            Assert.StartsWith("异常:", failed.Content);
            Assert.Null(failed.Bytes);
        }

        [Fact]
        public void MultiPartFormPostsFieldsAndBase64FileAndReturnsTheReply()
        {
            // A unique temp folder per run, removed in finally even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "HttpTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "x.bin");
                File.WriteAllBytes(file, new byte[] { 0, 1, 2, 250 });
                using (var server = new LocalServer(r => Encoding.UTF8.GetBytes("已收到")))
                {
                    var form = new WebRequestUtility.MsMultiPartFormData();
                    form.AddFormField("user", "tom");
                    form.GetFormData();
                    form.AddFile("pic", "p.png", new byte[] { 0x89, 0xFF }, "image/png");
                    // The file on disk is sent as an extra part under the field name upfile, with
                    // its own file name and its content in Base64, as checked below.
                    string reply = WebRequestUtility.PostDataServer.HttpPostData(server.Url, form, file, "upfile", 5000);

                    Assert.Equal("已收到", reply);
                    // Each reply is closed, so later requests to the host do not wait for a connection.
                    Assert.Equal("已收到", WebRequestUtility.PostDataServer.HttpPostData(server.Url, new WebRequestUtility.MsMultiPartFormData(), null, "f", 5000));
                    Assert.Equal("已收到", WebRequestUtility.PostDataServer.HttpPostData(server.Url, new WebRequestUtility.MsMultiPartFormData(), null, "f", 5000));
                    // Only the first request, the one carrying the form and the file, is
                    // inspected.
                    var seen = server.Requests[0];
                    Assert.EndsWith("boundary=" + form.Boundary, seen.ContentType);
                    Assert.StartsWith("--" + form.Boundary + "\r\nContent-Disposition: form-data; name=\"user\"\r\n\r\ntom\r\n", seen.Text);
                    // The file part is labelled multipart/form-data and holds Base64 text; for
                    // example, the bytes 0, 1, 2, 250 become "AAEC+g==".
                    Assert.Contains("--" + form.Boundary + "\r\nContent-Disposition: form-data; name=\"upfile\"; filename=\"x.bin\"\r\nContent-Type: multipart/form-data\r\n\r\n"
                        + Convert.ToBase64String(new byte[] { 0, 1, 2, 250 }) + "\r\n", seen.Text);
                    // As in the HttpHelper test, the closing marker must be exactly the last
                    // Boundary.Length + 6 characters.
                    Assert.Equal(seen.Text.Length - form.Boundary.Length - 6, seen.Text.IndexOf("--" + form.Boundary + "--"));
                    Assert.Contains("filename=\"p.png\"\r\nContent-Type: image/png\r\n\r\n\u0089\u00FF\r\n", Encoding.GetEncoding(28591).GetString(seen.Body));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DownloadFileSavesUnderTheUrlsNameCreatingTheFolder()
        {
            // The folder is not created here, so DownloadFile must create target and its parent
            // itself.
            string dir = Path.Combine(Path.GetTempPath(), "HttpTests-" + Guid.NewGuid().ToString("N"));
            try
            {
                var data = new byte[1500];
                // A fixed seed makes the payload the same on every run.
                new Random(7).NextBytes(data);
                string target = Path.Combine(dir, "sub");
                using (var server = new LocalServer(r => data))
                {
                    // The saved name is the last segment of the URL path, with the query dropped:
                    // files/pic.bin?v=2 gives pic.bin, and the server sees only /files/pic.bin.
                    string saved = FileHandler.DownloadFile(server.Url + "files/pic.bin?v=2", target);

                    Assert.Equal(Path.Combine(target, "pic.bin"), saved);
                    Assert.Equal(data, File.ReadAllBytes(saved));
                    Assert.Equal("/files/pic.bin", server.Requests[0].Path);
                }
                using (var server = new LocalServer(r => { r.StatusCode = 404; return new byte[0]; }))
                {
                    // The 404 status surfaces as a WebException, and no file is left under the
                    // requested name.
                    Assert.Throws<WebException>(() => FileHandler.DownloadFile(server.Url + "gone.bin", target));
                    Assert.False(File.Exists(Path.Combine(target, "gone.bin")));
                }
            }
            finally
            {
                // The folder exists only if a download created it.
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
