/*
 * Server copies the shipped deployment folders to a temp folder, can replace deployment.json, and
 * runs DeploymentServer.dll with dotnet on a free loopback port. ServerTests then drive sync,
 * fallback, manifest retry, cached restart and upload through the SDK and read back what the
 * server stored in received.jsonl. Dispose must run, so the process is killed,
 * UNITY_STANDIN_SERVER cleared and the copy deleted before the next test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityStandIn;
using WeldaTix;
using WeldaTix.Internal;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the deployment server stand-in on a free loopback port over a copy of its shipped
    /// deployments (or with another deployment.json for them), and points the engine stand-in at it.
    /// </summary>
    public sealed class Server : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the copies of two servers apart.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid());
        /// <summary>
        /// Tests overwrite or delete this served database to make the server answer wrongly or not
        /// at all.
        /// </summary>
        public string Metagame { get { return Path.Combine(Folder, "YOUR_SYVIDOR_DEBUG_API_KEY", "main", "metagame.json"); } }
        private readonly Process process;

        public Server(string deployment = null)
        {
            // Copies every file, keeping its path relative to the deployments folder.
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "deployments"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Folder, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "deployments"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // Written after the copy, so the given manifest replaces the shipped one before the
            // server starts.
            if (deployment != null) File.WriteAllText(Path.Combine(Path.GetDirectoryName(Metagame), "deployment.json"), deployment);
            int port = FreePort();
            process = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "DeploymentServer.dll"), "--port", port.ToString(), "--deployments", Folder, "--received", Path.Combine(Folder, "received.jsonl") },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Stderr is read and thrown away so a full pipe cannot stall the server.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            // Blocks until the server's first stdout line says it is listening, so no request goes
            // out before it is ready.
            Assert.StartsWith("listening", process.StandardOutput.ReadLine());
            Environment.SetEnvironmentVariable("UNITY_STANDIN_SERVER", "http://127.0.0.1:" + port);
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the server
            // can bind it.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        public List<JObject> Received()
        {
            string file = Path.Combine(Folder, "received.jsonl");
            // No file yet means nothing was uploaded; each line is one stored upload as JSON.
            return File.Exists(file) ? File.ReadAllLines(file).Select(JObject.Parse).ToList() : new List<JObject>();
        }

        /// <summary>Steps frames until the server has kept an upload holding an event of this type.</summary>
        public JObject WaitForUpload(string type)
        {
            JObject found = null;
            // Each frame rereads the file and searches each upload's events array, for up to 20.
            Assert.True(Engine.RunUntil(() => (found = Received().FirstOrDefault(r => r["events"].Any(e => (string)e["event"]["type"] == type))) != null, 20f));
            return found;
        }

        public void Stop()
        {
            // Kills only a running process, so Stop can run again from Dispose after a test has
            // stopped the server.
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
            Environment.SetEnvironmentVariable("UNITY_STANDIN_SERVER", null);
            // Deletes the copied deployments, received.jsonl included.
            Directory.Delete(Folder, true);
        }
    }

    [Collection("engine")]
    public class ServerTests
    {
        private static Api.CallbackEvent? Sync(string fallback = null, bool fresh = true)
        {
            // With fresh false only the engine is reset and the cache is kept, which the restart
            // test needs.
            if (fresh) Batches.Fresh();
            else Engine.Reset();
            // Verbose logging makes the SDK print the cache message checked in the restart test.
            Api.Initialise("YOUR_SYVIDOR_DEBUG_API_KEY", "secret", new Api.Configuration { loggingLevel = Api.LoggingLevel.LOGGING_VERBOSE });
            Api.CallbackEvent? status = null;
            // The fallback path is the local file loaded when the server's database cannot be
            // used.
            Api.SyncGameData(s => status = s, fallback);
            Engine.RunUntil(() => status != null, 20f);
            return status;
        }

        [Fact]
        public void SyncGameDataDownloadsChecksAndLoadsTheDatabase()
        {
            using (var server = new Server())
            {
                Assert.Equal(Api.CallbackEvent.DB_READY, Sync());

                Assert.True(Api.GetEntity("test").GetFlag("testProp"));
                // The cached copy is named by the lowercase hex SHA-256 of the served file; equal
                // bytes show the download was stored unchanged.
                string hash = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(server.Metagame))).ToLowerInvariant();
                Assert.Equal(File.ReadAllBytes(server.Metagame), File.ReadAllBytes(AssetManager.GetCachedPathForFile(hash)));
                JObject upload = server.WaitForUpload("gw_downloadComplete");
                Assert.Equal("syvidor-studio", (string)upload["studio"]);
                Assert.Equal("YOUR_SYVIDOR_DEBUG_API_KEY", (string)upload["apiKey"]);
            }
        }

        [Fact]
        public void ACorruptOrMissingDatabaseFallsBackOrFails()
        {
            using (var server = new Server())
            {
                // Replaces the served file, so its hash no longer matches the manifest.
                File.WriteAllText(server.Metagame, "{\"served\": \"not what the manifest hashed\"}");

                // With a fallback the failed check still ends in DB_READY from the local file,
                // whose hero has 3 lives.
                Assert.Equal(Api.CallbackEvent.DB_READY, Sync("TestData/metagame.json"));
                Assert.Equal(3, (int)Api.GetEntity("hero").GetNumber("lives"));
                server.WaitForUpload("gw_downloadFailed");

                // Without a fallback the same download fails.
                Assert.Equal(Api.CallbackEvent.DB_LOAD_FAILED, Sync());
            }
            // A manifest that lists no database.
            using (var server = new Server("{ \"manifest_revision\": 1, \"project_id\": \"p\" }"))
            {
                Assert.Equal(Api.CallbackEvent.DB_READY, Sync("TestData/metagame.json"));
                Assert.Equal(3, (int)Api.GetEntity("hero").GetNumber("lives"));

                Assert.Equal(Api.CallbackEvent.DB_LOAD_FAILED, Sync());
            }
        }

        [Fact]
        public void AManifestThatDoesNotParseIsPassedOverAndCheckedAgain()
        {
            // asked counts manifest requests and is incremented on the listener thread with
            // Interlocked.
            int port = Server.FreePort(), asked = 0;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Answers every request with a manifest header line followed by HTML, a body that does
            // not parse as a manifest.
            new Thread(() =>
            {
                // Closing the listener in finally makes GetContext throw HttpListenerException,
                // which ends the loop and the thread.
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        if (context.Request.Url.AbsolutePath.EndsWith("_manifest")) Interlocked.Increment(ref asked);
                        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("WeldaTix-Manifest 1\n<html>busy</html>"));
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException) { }
            }) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("UNITY_STANDIN_SERVER", "http://127.0.0.1:" + port);
            try
            {
                Batches.Fresh();
                Api.Initialise("YOUR_SYVIDOR_DEBUG_API_KEY", "secret");
                Api.SyncGameData(status => { }, null);
                // The first sync asks for the manifest once; the second asks again instead of
                // reusing the reply that did not parse.
                Assert.True(Engine.RunUntil(() => asked == 1));
                Api.SyncGameData(status => { }, null);
                Assert.True(Engine.RunUntil(() => asked == 2, 5f));
            }
            finally
            {
                listener.Close();
                Environment.SetEnvironmentVariable("UNITY_STANDIN_SERVER", null);
            }
        }

        [Fact]
        public void ARestartReadsTheCachedManifestAndAssets()
        {
            using (var server = new Server())
            {
                Assert.Equal(Api.CallbackEvent.DB_READY, Sync());
                // With the served file gone, a successful second sync can only come from the
                // cache.
                File.Delete(server.Metagame);

                TextWriter console = Console.Error;
                var log = new StringWriter();
                // The SDK's log goes to stderr, which is captured here and restored in finally.
                Console.SetError(log);
                try
                {
                    Assert.Equal(Api.CallbackEvent.DB_READY, Sync(fresh: false));
                }
                finally
                {
                    Console.SetError(console);
                }
                // The deployment version 1 comes from the cached manifest.
                Assert.Equal(1, AssetDeployment.GetDeploymentVersion());
                Assert.Contains("Loading cached metagame database file", log.ToString());
                Assert.True(Api.GetEntity("test").GetFlag("testProp"));
            }
        }

        [Fact]
        public void BatchesAreDeletedOnlyOnceTheBackendTakesThem()
        {
            var server = new Server();
            try
            {
                Batches.Fresh();
                // A key without a studio is sent to the no-studio endpoint.
                Api.Initialise("upload-key", "secret");
                Api.SendAnalyticsEvent("Uploaded");
                JObject upload = server.WaitForUpload("Uploaded");
                Assert.Equal("v2_pushEventsNoStudio", (string)upload["endpoint"]);
                Assert.Equal("upload-key", (string)upload["apiKey"]);
                // The batch files go only after the server has stored the upload.
                Assert.True(Engine.RunUntil(() => Batches.Read("analytics/").Count == 0));

                // With the server stopped the upload cannot go through, so the sealed batch
                // holding Kept is still on disk after 2 more seconds.
                server.Stop();
                Api.SendAnalyticsEvent("Kept");
                Batches.WaitFor("Kept");
                Engine.Run(2f);
                Assert.Contains(Batches.Read("analytics/"), e => (string)e["event"]["type"] == "Kept");
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}
