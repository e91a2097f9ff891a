/*
 * Serves a random 100003-byte file from a loopback HttpListener that honours single byte ranges.
 * DownloadClient then fetches it in four parts, and the test checks that the joined file matches,
 * the Finished event fired, Progress reached 1.0 and only the final file is left in the folder.
 * The server task counts ranged requests with Interlocked because it runs apart from the test
 * thread. The finally block stops the listener, which ends the server loop, and waits at most five
 * seconds for that task before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using EvroVo.Common.Utils;
using Xunit;

namespace EvroVo.Tests.Common
{
    public class DownloadClientTests
    {
        [Fact]
        public async Task SegmentsServedByRangeJoinIntoTheSameBytes()
        {
            // A length not divisible by four means the four parts cannot all be the same size.
            var content = new byte[100003];
            new Random(7).NextBytes(content);
            var ranged = 0;

            // Binding to port 0 lets the system pick a free port; the probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var server = Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    var response = context.Response;
                    response.AddHeader("Accept-Ranges", "bytes");
                    long from = 0, to = content.Length - 1;
                    var range = context.Request.Headers["Range"];
                    if (range != null)
                    {
                        // Expects the form bytes=from-to with both ends given; for bytes=0-25000
                        // it answers 206 with 25001 bytes.
                        var bounds = range.Substring("bytes=".Length).Split('-');
                        from = long.Parse(bounds[0]);
                        to = long.Parse(bounds[1]);
                        response.StatusCode = 206;
                        Interlocked.Increment(ref ranged);
                    }
                    response.ContentLength64 = to - from + 1;
                    // A HEAD request gets only the length header and no body.
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        response.OutputStream.Write(content, (int)from, (int)(to - from + 1));
                    }
                    response.Close();
                }
            });

            var folder = Path.Combine(Path.GetTempPath(), "evrovo-download-" + Guid.NewGuid().ToString("N"));
            try
            {
                var client = new DownloadClient("http://127.0.0.1:" + port + "/setup.exe", folder, 4);
                var finished = false;
                client.Finished += c => finished = true;

                client.DownloadFile();

                Assert.True(finished);
                Assert.Equal(Path.Combine(folder, "setup.exe"), client.DownloadedFile);
                Assert.Equal(content, File.ReadAllBytes(client.DownloadedFile));
                Assert.Equal(1.0, client.Progress);
                // Exactly four ranged requests show the file was fetched as four segments and not
                // in one plain request.
                Assert.Equal(4, ranged);
                Assert.Equal(new[] { "setup.exe" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            }
            finally
            {
                listener.Stop();
                listener.Close();
                await Task.WhenAny(server, Task.Delay(5000));
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
