/*
 * Serves HTTP on a free loopback port and hands each request to a handler the test supplies. The
 * handler gets the service itself, so it can inspect the current request through Path, Query,
 * Body, Part and Text. Requests are handled one at a time on a background task, and each one
 * overwrites the recorded values, so they describe the latest request.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace JallaTia.Tests
{
    /// <summary>
    /// A small web service on 127.0.0.1: each request is recorded and answered by the test's
    /// handler. Url is a free port's address; after Dispose nothing listens there.
    /// </summary>
    public class FakeWebService : IDisposable
    {
        /// <summary>
        /// ISO-8859-1 maps each byte 0–255 to one character and back, so a binary body survives
        /// being held as a string, and Part depends on that.
        /// </summary>
        private static readonly Encoding Bytes = Encoding.GetEncoding("ISO-8859-1");
        private readonly HttpListener listener = new HttpListener();

        public string Url { get; }
        public string Path { get; private set; }
        public string Query { get; private set; }
        /// <summary>The request body, one character per byte.</summary>
        public string Body { get; private set; }

        public FakeWebService(Func<FakeWebService, Tuple<int, string>> answer)
        {
            // Binding port 0 lets the system pick a free port; the probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    // Waits for the next request; after Dispose closes the listener, this wait
                    // fails and the loop ends.
                    var context = listener.GetContext();
                    Path = context.Request.Url.AbsolutePath;
                    Query = WebUtility.UrlDecode(context.Request.Url.Query);
                    using (var body = new StreamReader(context.Request.InputStream, Bytes))
                        Body = body.ReadToEnd();
                    // The request is recorded before the handler runs, so a handler such as the
                    // MD5 echo can read the part it hashes.
                    var reply = answer(this);
                    context.Response.StatusCode = reply.Item1;
                    context.Response.ContentType = "application/json; charset=utf-8";
                    var content = Encoding.UTF8.GetBytes(reply.Item2);
                    context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                }
            });
        }

        /// <summary>The content of the multipart form part with this name, as bytes.</summary>
        public byte[] Part(string name)
        {
            // Finds the part's name header, then skips the blank line that ends the part headers;
            // the content runs up to the next CRLF followed by the boundary dashes.
            var start = Body.IndexOf("\r\n\r\n", Body.IndexOf("name=\"" + name + "\"")) + 4;
            return Bytes.GetBytes(Body.Substring(start, Body.IndexOf("\r\n--", start) - start));
        }

        public string Text(string name)
        {
            // Decodes the part's raw bytes as UTF-8 text.
            return Encoding.UTF8.GetString(Part(name));
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
