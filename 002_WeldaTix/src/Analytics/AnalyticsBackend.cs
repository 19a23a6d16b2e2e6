/*
 * Buffers analytics events in memory, writes them to batch files on disk and uploads finished
 * batches over HTTP. Update serializes queued events into a temporary batch file and, once a
 * three-second real-time timer has run out or a close is forced, moves that file into the ready
 * folder. Flush reads ready files and builds a POST request for each non-empty file it reads, and
 * FlushIterator sends the first of them, deleting its file only on a 204 reply. UpdateSynchronous
 * closes the open batch and sends a request for every ready file at once without waiting for
 * replies.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using WeldaTix.MiniJSON;

using WeldaTix.Internal;

namespace WeldaTix.Analytics
{
    internal class AnalyticsBackend
    {
        /// <summary>
        /// Events queued by AddJsonEvent and not yet written to disk; Update empties it after
        /// writing.
        /// </summary>
        List<object> jsonEvents = new List<object>();
        /// <summary>
        /// Name of the batch file open in the temporary folder, reused as its name once it is moved
        /// to the ready folder.
        /// </summary>
        string currentBatch;
        FileStream fileStream;
        WaitForSecondsRealtime secondsTimeout;

        public AnalyticsBackend()
        {
            fileStream = null;
            secondsTimeout = null;
        }

        public void AddJsonEvent(object jsonObject)
        {
            jsonEvents.Add(jsonObject);
        }

        public IEnumerator UpdateIterator()
        {
            Update();
            yield return FlushIterator();
        }

        public void Update(bool forceClose = false)
        {
            if (jsonEvents.Count != 0)
            {
                if (fileStream == null)
                {
                    // A new GUID for each batch keeps batch file names from colliding.
                    currentBatch = Guid.NewGuid().ToString();
                    string path = AssetManager.CachePath + "/analytics_tmp/" + currentBatch;
                    fileStream = File.OpenWrite(path);
                }

                var binaryWriter = new BinaryWriter(fileStream);

                foreach (var jsonEvent in jsonEvents)
                {
                    string record = Json.Serialize(jsonEvent);
                    // write a magic number so we can quickly read all text blocks
                    binaryWriter.Write((uint)0xCAFEBABE);
                    // BinaryWriter.Write(string) puts a length prefix before the text, which lets
                    // Flush read each record back with ReadString right after the marker.
                    binaryWriter.Write(record);
                }

                jsonEvents.Clear();
            }


            // On the first call the timer is null, so a file opened in that same call is closed
            // and moved at once. After that, MoveNext stays true while the three seconds are
            // pending and the batch stays open to collect more events.
            if (secondsTimeout == null || !secondsTimeout.MoveNext() || forceClose)
            {
                if (fileStream != null)
                {
                    // The file is closed before the move so that Flush, which reads only the ready
                    // folder, never opens a batch that is still being written.
                    fileStream.Close();
                    File.Move(AssetManager.CachePath + "/analytics_tmp/" + currentBatch, AssetManager.CachePath + "/analytics/" + currentBatch);
                }

                fileStream = null;
                // A fresh timer starts the next batch window whether or not a file was open.
                secondsTimeout = new WaitForSecondsRealtime(3);
            }
        }

        public IEnumerator FlushIterator()
        {
            string[] sentFilePaths = null;
            UnityWebRequest[] requests = null;

            Flush(false, out sentFilePaths, out requests);

            // Only the first request is sent on each pass; files that held no records have none.
            int sendIndex = Array.FindIndex(requests, request => request != null);
            // FindIndex gives -1 when no ready file produced a request, and nothing is sent.
            if (sendIndex >= 0)
            {
                yield return requests[sendIndex].Send();
                Logging.LogInternal(String.Format("Analytics server returned {0}", requests[sendIndex].responseCode));

                // 204 No Content is the only reply treated as success; any other code leaves the
                // file in place so a later pass sends it again.
                if (requests[sendIndex].responseCode == 204)
                {
                    File.Delete(sentFilePaths[sendIndex]);
                }
                else
                {
                    Logging.LogWarningInternal("Failed to upload analytics.");
                }
            }

            yield return null;
        }

        public void UpdateSynchronous()
        {
            Update(true);

            Logging.LogInternal("Analytics synchronous flush started");

            string[] sentFilePaths = null;
            UnityWebRequest[] requests = null;
            Flush(true, out sentFilePaths, out requests);

            foreach (var req in requests)
            {
                req?.Send();
            }
        }

        public void Flush(bool flushAll, out string[] sentFilePaths, out UnityWebRequest[] requests)
        {
            string[] filePaths = Directory.GetFiles(AssetManager.CachePath + "/analytics/");
            sentFilePaths = new string[filePaths.Length];
            // The copy keeps paths at the same indices as requests, so a caller can match a sent
            // request to the file it should delete.
            filePaths.CopyTo(sentFilePaths, 0);

            requests = new UnityWebRequest[filePaths.Length];

            for (int i = 0; i < filePaths.Length; ++i)
            {
                var filePath = filePaths[i];
                requests[i] = null;

                if (filePath.Length == 0)
                    continue;

                var batchFile = File.OpenRead(filePath);
                var records = new List<string>();

                var decoder = new BinaryReader(batchFile);

                while ((batchFile.Length - batchFile.Position) > 0)
                {
                    uint magic = decoder.ReadUInt32();

                    if (magic == 0xCAFEBABE)
                    {
                        // Each record after a marker is read back with ReadString, matching how
                        // Update wrote it.
                        records.Add(decoder.ReadString());
                    }
                    else
                    {
                        Logging.LogErrorInternal("Magic is incorrect in analytics file. Aborting");
                    }
                }

                batchFile.Close();

                Logging.LogInternal(String.Format("Analytics messages count: {0}",records.Count));

                if (records.Count == 0)
                    continue;

                // Records are joined into one JSON array string, so records {a} and {b} give
                // "[{a},{b}]".
                string data = "[";

                data += records[0];

                for (var j = 1; j < records.Count; j++)
                {
                    data += "," + records[j];
                }

                data += "]";

                WWWForm form = new WWWForm();

                form.AddField("events", data);

                Manifest manifest = Singleton<AssetDeployment>.Instance.GetManifest();

                // With a manifest studio ID the form also carries that ID and goes to the studio
                // endpoint; otherwise it goes to the no-studio endpoint.
                string studio = manifest != null ? manifest.StudioID : null;

                form.AddField("apiKey", Singleton<AssetDeployment>.Instance.GetAPIKey());
                string url;

                if (studio != null)
                {
                    Logging.LogInternal("Sending Analytics Event Data to v2_pushEventsWithStudio:" + data);
                    form.AddField("studio", studio);
                    url = "https://analytics-backend.example:8081/v2_pushEventsWithStudio/";
                }
                else
                {
                    Logging.LogInternal("Sending Analytics Event Data to v2_pushEventsNoStudio:" + data);
                    url = "https://analytics-backend.example:8081/v2_pushEventsNoStudio/";
                }

                var req = UnityWebRequest.Post(url, form);
                requests[i] = req;

                // When not flushing everything, the loop stops after the first file that yields a
                // request, and later files are not read on this pass.
                if (!flushAll)
                {
                    break;
                }
            }
        }
    }
}
