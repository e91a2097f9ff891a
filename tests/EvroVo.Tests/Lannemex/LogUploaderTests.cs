/*
 * Exercises the log pipeline's store, header hashing and uploader against an in-process collector,
 * started on a free loopback port for each test. Records are written to a DatabaseStore the way
 * the agent's AddLog does. LogUploader.UploadNow then posts them to the collector, one package per
 * header hash, and the tests inspect the parsed packages the collector keeps in Stats. A failed
 * post must leave the records stored. Two more checks cover the agent build and the CRC-32C check
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Crc32C;
using EvroVo.StandIn.Server;
using Lannemex.Weldetro;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvroVo.Tests.Lannemex
{
    // The agent (QHStatAgent.Build) cannot be built here: HeaderManager needs the maker's native
    // midtest.dll (MD5-pinned). These tests join its store, header hashing and uploader as the
    // agent does (QHStatAgent.AddLog, LogUploader.UploadNow) against the in-process collector.
    public class LogUploaderTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own collector with
        /// empty Stats, stopped again in Dispose.
        /// </summary>
        private readonly StandInServer _server = new StandInServer();

        public LogUploaderTests()
        {
            _server.Start(FreePort());
        }

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// Binds to port 0 so the OS picks a free port, reads that port back, then releases it for
        /// the caller to use.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static DatabaseStore NewStore()
        {
            var store = new DatabaseStore();
            // Init runs before any record is added.
            store.Init();
            return store;
        }

        // As QHStatAgent.AddLog: the current headers with their hash, the record time, the properties.
        private static void Record(DatabaseStore store, HashHeaders headers, string eventName, Dictionary<string, object> properties)
        {
            store.AddRecord(new LogRecord
            {
                EventName = eventName,
                Headers = headers.Headers,
                HeaderHash = headers.Hash,
                RecordTime = DateTime.Now,
                Properties = properties
            });
        }

        [Fact(Timeout = 30000)]
        public async Task StoredRecordsAreUploadedOnePackagePerHeaderAndRemoved()
        {
            var store = NewStore();
            // second comes from first through Update, so its headers and hash differ and its
            // records form a separate package. The collector sees first as tt 1 and second as tt
            // 2.
            var first = new HashHeaders(new Dictionary<string, object> { ["k"] = "app", ["$persisent"] = false });
            var second = first.Update(new Dictionary<string, object> { ["u"] = "user" });
            // Properties starting with "$" become fields of the event itself ("$acc" becomes acc);
            // plain ones such as plan go under "seg". The header's "$persisent" likewise lands in
            // header.ext without its "$".
            Record(store, first, "Material_Upload", new Dictionary<string, object> { ["$acc"] = 3, ["plan"] = "p1" });
            // A "$class_error" record with crash true is sent in the package's "exception" list at
            // level "fatal", not in "event".
            Record(store, first, "$class_error", new Dictionary<string, object> { ["stacktrace"] = "at+X", ["crash"] = true });
            Record(store, second, "Install", new Dictionary<string, object> { ["$acc"] = 1 });

            // The uploader posts to this path on the collector's base address.
            var config = new Config { LogServerAddress = _server.BaseAddress + "pstat/plog.php" };
            // Awaited, so the assertions see the collector's state after the post finished.
            await new LogUploader(config, store).UploadNow(true);

            var packages = _server.Stats.Packages;
            Assert.Equal(2, packages.Count);
            Assert.Equal("app", (string)packages[0]["header"]["k"]);
            Assert.False((bool)packages[0]["header"]["ext"]["persisent"]);
            Assert.Equal(1, (int)packages[0]["header"]["tt"]);
            var evt = packages[0]["event"].Single();
            Assert.Equal("Material_Upload", (string)evt["key"]);
            Assert.Equal(3, (int)evt["acc"]);
            Assert.Equal("p1", (string)evt["seg"]["plan"]);
            var exception = packages[0]["exception"].Single();
            Assert.Equal("fatal", (string)exception["level"]);
            Assert.Equal("at+X", (string)exception["stacktrace"]);
            Assert.Equal("user", (string)packages[1]["header"]["u"]);
            Assert.Equal(2, (int)packages[1]["header"]["tt"]);
            Assert.Equal("Install", (string)packages[1]["event"].Single()["key"]);
            // Records that were uploaded are removed from the store.
            Assert.Equal(0, store.GetRecordsForUploadCount());
        }

        [Fact]
        public async Task FailedUploadKeepsTheRecords()
        {
            var store = NewStore();
            Record(store, new HashHeaders(new Dictionary<string, object> { ["k"] = "app" }), "Install", new Dictionary<string, object>());

            // Nothing listens on the freshly released port, so the post throws WebException.
            var config = new Config { LogServerAddress = "http://127.0.0.1:" + FreePort() + "/pstat/plog.php" };
            await Assert.ThrowsAsync<WebException>(() => new LogUploader(config, store).UploadNow(true));

            // The record stays stored for a later attempt, and the test's running collector
            // received nothing.
            Assert.Equal(1, store.GetRecordsForUploadCount());
            Assert.Empty(_server.Stats.Packages);
        }

        [Fact]
        public void AgentWithoutTheNativeMachineIdLibraryFailsToBuild()
        {
            // Even with a memory database and both the crash handler and app-active tracking off,
            // Build fails: a type initializer throws, with an IOException inside.
            var builder = QHStatAgent.NewBuilder("app").UsingMemoryDatabase().DisableCrashHandler().DisableAppActiveTrack();

            var e = Assert.Throws<TypeInitializationException>(() => builder.Build());
            Assert.IsAssignableFrom<IOException>(e.InnerException);
        }

        [Fact]
        public void Crc32CGivesTheStandardCheckValue()
        {
            Assert.Equal(0xE3069283u, Crc32CAlgorithm.Compute(Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
