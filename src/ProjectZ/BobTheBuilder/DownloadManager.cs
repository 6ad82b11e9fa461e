/*
 * Downloads a URL to a file path in the background and reports progress through IAsyncOperation.
 * Each DownloadFile call builds an operation whose constructor starts its coroutine at once on the
 * CoroutineScheduler singleton; callers poll Progress and Done. Bytes are written to a randomly
 * named file in the cache directory before replacing the target. Done becomes true on success,
 * skip, timeout and error alike, so Done alone does not mean the file exists.
 */
using System;
using System.Collections;
using System.IO;

using UnityEngine;

using Cynora.Behaviours;
using Cynora.Helpers;
using Cynora.Utils;

namespace Cynora.ProjectZ.BobTheBuilder
{
    public class DownloadManager
    {
        /// <summary>
        /// The cache directory is created here so that temp files can be written there later.
        /// </summary>
        public DownloadManager(string cacheDirectory)
        {
            this.cacheDirectory = cacheDirectory;
            EnsureCacheDirectoryExists();
        }

        public static DownloadManager CreateDefault() {
            return new DownloadManager(DefaultCacheDirectory);
        }

        public static string DefaultCacheDirectory {
            get {
                return FileSystemHelper.Combine(Application.persistentDataPath,
                                                 "DownloadCache");
            }
        }

        /// <summary>
        /// The timeout is a stall limit in seconds, not a cap on total time; see the loop in
        /// Download. With overwrite false and an existing file, no request is made.
        /// </summary>
        public IAsyncOperation DownloadFile(string url,
                                            string filePath,
                                            float timeout=15.0f,
                                            bool overwrite=true) {
            DownloadManagerAsyncOperation operation = 
                new DownloadManagerAsyncOperation(url, filePath,
                                                  cacheDirectory,
                                                  timeout, overwrite);
            return operation;
        }

        private void EnsureCacheDirectoryExists() {
            if (!Directory.Exists(cacheDirectory)) {
                Directory.CreateDirectory(cacheDirectory);
            }
        }

        private string cacheDirectory;

        private class DownloadManagerAsyncOperation : IAsyncOperation {
            public DownloadManagerAsyncOperation(string url,
                                                 string filePath,
                                                 string cacheDirectory,
                                                 float timeout,
                                                 bool overwrite) {
                this.timeout = timeout;
                Progress = 0f;
                Done = false; 
                stopwatch = new Stopwatch();
                stopwatch.Start(0f);
                UnityPersistentSingleton<CoroutineScheduler>.Instance
                    .StartCoroutine(Download(url, filePath,
                                             cacheDirectory, overwrite)); 
            }

            public float Progress { get; private set; }
            public bool Done { get; private set; } 

            private IEnumerator Download(string url,
                                         string filePath,
                                         string cacheDirectory,
                                         bool overwrite) {
                if (!overwrite && File.Exists(filePath)) {
                    Progress = 1f;
                    Done = true;
                    yield break;
                }
                using (WWW www = new WWW(url)) {
                    float lastUpdatedProgress = Progress;
                    bool timedout = false;
                    // Each time the stopwatch reaches the timeout, progress is compared with its
                    // value at the previous check. If it has not moved, the download counts as
                    // timed out; otherwise the window restarts. Example with timeout 15: progress
                    // 0.3 at 15 s continues, but still 0.3 at the next check means timed out.
                    while (!www.isDone) {
                        if (stopwatch.ElapsedTime >= timeout) {
                            if (Mathf.Approximately(lastUpdatedProgress, Progress)) {
                                timedout = true;
                                break;
                            } else {
                                lastUpdatedProgress = Progress;
                                stopwatch.Restart();
                            }
                        }
                        // Progress is capped at 0.98 while downloading, so 1 is reached only after
                        // saving or giving up.
                        Progress = www.progress * 0.98f;
                        yield return null;
                    }
                    // On error or timeout nothing is written. Progress still goes to 1 and Done to
                    // true, so the logged error is the only trace.
                    if (!String.IsNullOrEmpty(www.error) || timedout) {
                        string errorReason = timedout ? "Download timed out" : www.error;
                        Debug.LogError(String.Format("Error downloading {0} : {1}",
                                                 url,
                                                 errorReason));
                        Progress = 1f;
                        Done = true;
                        yield break;
                    }
                    // Writing to a temp file first means the target is deleted and replaced only
                    // after all bytes are on disk. A failed write leaves the target untouched.
                    string tempFile = FileSystemHelper.Combine(cacheDirectory,
                                                Path.GetRandomFileName());
                    try {
                        File.WriteAllBytes(tempFile, www.bytes);
                        if (File.Exists(filePath)) {
                            File.Delete(filePath);
                        }
                        File.Move(tempFile, filePath);
                    } catch (Exception e) {
                        Debug.LogError(String.Format("Error saving {0} : {1}",
                                                 filePath,
                                                 e.Message));
                        try {
                            if (File.Exists(tempFile)) {
                                File.Delete(tempFile);
                            }
                        } catch (Exception) {
                        }
                    }
                    Progress = 1f;
                    Done = true;
                }
            }

            private float timeout;
            private Stopwatch stopwatch;
        }
    }
}
