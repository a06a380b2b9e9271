/*
 * Maps a relative path onto up to four roots (an HTTP root, a local read cache, an optional local
 * write cache and an optional FTP root) and serves text and bytes through them. ReadFile takes the
 * write-cache copy first unless refresh is set or the cache is read-only, then the read-cache
 * copy, and otherwise downloads through Http.ReadFile and stores the text in the read cache.
 * WriteFile stores into one of the two local caches and, when the write cache is the target,
 * deletes the read-cache copy. Every path goes through RemoveRoot then AddRoot, so callers may
 * pass a bare relative path or one that already starts with a known root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace MileTix
{
    /// <summary>
    /// Settings are fixed by the constructor; every property has a private setter and nothing else
    /// here assigns them.
    /// </summary>
    public class FileCache
    {
        public string LocalReadRoot { get; private set; }
        public string LocalWriteRoot { get; private set; }
        public string HttpRoot { get; private set; }
        public bool IsReadOnly { get; private set; }
        /// <summary>
        /// The FTP settings are only stored here; within this class only FtpRoot is read, by
        /// RemoveRoot and GetFtpPath.
        /// </summary>
        public string FtpRoot { get; private set; }
        public string FtpUserName { get; private set; }
        public string FtpPassword { get; private set; }
        public bool FtpUsePassive { get; private set; }

        public FileCache(string localReadRoot, string localWriteRoot, string httpRoot, bool isReadOnly, string ftpRoot = null, string ftpUsername = null, string ftpPassword = null, bool ftpUsePassive = true) {
            LocalReadRoot = localReadRoot;
            LocalWriteRoot = localWriteRoot;
            HttpRoot = httpRoot;
            IsReadOnly = isReadOnly;
            FtpRoot = ftpRoot;
            FtpUserName = ftpUsername;
            FtpPassword = ftpPassword;
            FtpUsePassive = ftpUsePassive;
        }

        /// <summary>
        /// Returns the file's text, or throws when the download fails, because Http.ReadFile lets
        /// its last error propagate. With a null LocalWriteRoot the write path is null and
        /// File.Exists(null) is false, so that branch is skipped.
        /// </summary>
        public string ReadFile(string relPath, bool refresh = false) {
            Debug.Assert(relPath != null);
            string result = null;
            //  look for writecache
            var localWritePath = this.GetLocalWritePath(relPath);
            // refresh overrides read cache preference
            var localReadPath = this.GetLocalReadPath(relPath);
            // refresh skips both local copies and forces a download; a read-only cache never looks
            // at the write cache at all.
            if (!refresh && !IsReadOnly && File.Exists(localWritePath)) {
                Trace.WriteLine(string.Format("Reading {0}", localWritePath));
                result = Utils.ReadFile(localWritePath);
            }
            else if (!refresh && File.Exists(localReadPath)) {
                Trace.WriteLine(string.Format("Reading {0}", localReadPath));
                result = Utils.ReadFile(localReadPath);
            }
            else {
                var httpPath = this.GetHttpPath(relPath);
                Trace.WriteLine(string.Format("Downloading {0}", httpPath));
                result = Http.ReadFile(httpPath);
                // A read-only cache still fills the read cache with downloaded text; only the
                // write cache is off-limits to it.
                if (result != null) {
                    var dirPath = Path.GetDirectoryName(localReadPath);
                    if (!Directory.Exists(dirPath)) {
                        Trace.WriteLine(string.Format("Creating directory {0}", dirPath));
                        Directory.CreateDirectory(dirPath);
                    }
                    Trace.WriteLine(string.Format("Writing {0}", localReadPath));
                    Utils.WriteFile(localReadPath, result);
                    // delete any writecache for readcache; a read-only cache leaves it alone
                    if (!IsReadOnly && File.Exists(localWritePath)) {
                        Trace.WriteLine(string.Format("Deleting {0}", localWritePath));
                        File.Delete(localWritePath);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Catches every exception, not only web errors, and returns null instead, so null stands
        /// for a missing, unreachable or unreadable file alike.
        /// </summary>
        public string ReadOptionalFile(string relPath, bool refresh = false) {
            string result = null;
            try {
                result = this.ReadFile(relPath, refresh);
            }
            catch {
                // ignore
            }
            return result;
        }

        /// <summary>
        /// Returns Utils.WriteFile's result, or 0 with nothing written on a read-only cache. The
        /// write-cache branch needs LocalWriteRoot to be set, since its path is built from that
        /// root.
        /// </summary>
        public int WriteFile(string relPath, string text, bool writeToReadCache = false, string encoding = "utf-8") {
            if (IsReadOnly) {
                return 0;
            }
            int result = 0;
            var localReadPath = GetLocalReadPath(relPath);
            // Writing the read cache leaves any write-cache copy in place, and on a writable cache
            // ReadFile keeps preferring that copy.
            if (writeToReadCache) {
                var dir = Path.GetDirectoryName(localReadPath);
                if (!Directory.Exists(dir)) {
                    Trace.WriteLine(string.Format("Creating directory {0}", dir));
                    Directory.CreateDirectory(dir);
                }
                Trace.WriteLine(string.Format("Writing {0}", localReadPath));
                result = Utils.WriteFile(localReadPath, text, false, encoding);
            }
            else {
                var localWritePath = GetLocalWritePath(relPath);
                var dir = Path.GetDirectoryName(localWritePath);
                if (!Directory.Exists(dir)) {
                    Trace.WriteLine(string.Format("Creating directory {0}", dir));
                    Directory.CreateDirectory(dir);
                }
                Trace.WriteLine(string.Format("Writing {0}", localWritePath));
                result = Utils.WriteFile(localWritePath, text, false, encoding);
                // The read-cache copy is removed only after a positive result, so a failed write
                // keeps the old readable copy.
                if (result > 0) {
                    // if succeeded writing to write-cache, need to delete readcache if exists
                    if (File.Exists(localReadPath)) {
                        Trace.WriteLine(string.Format("Deleting {0}", localReadPath));
                        Utils.DeleteFileAndNonEmptyParentDirectories(localReadPath, LocalReadRoot);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as the text overload but for raw bytes, with no encoding and no trace line for
        /// the read-cache write.
        /// </summary>
        public int WriteFile(string relPath, byte[] data, bool writeToReadCache = false) {
            if (IsReadOnly) {
                return 0;
            }
            int result = 0;
            var localReadPath = GetLocalReadPath(relPath);
            if (writeToReadCache) {
                var dir = Path.GetDirectoryName(localReadPath);
                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }
                result = Utils.WriteFile(localReadPath, data, false);
            }
            else {
                var localWritePath = GetLocalWritePath(relPath);
                var dir = Path.GetDirectoryName(localWritePath);
                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }
                Trace.WriteLine(string.Format("Writing {0}", localWritePath));
                result = Utils.WriteFile(localWritePath, data, false);
                if (result > 0) {
                    // if succeeded writing to write-cache, need to delete readcache if exists
                    if (File.Exists(localReadPath)) {
                        Trace.WriteLine(string.Format("Deleting {0}", localReadPath));
                        Utils.DeleteFileAndNonEmptyParentDirectories(localReadPath, LocalReadRoot);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The prefix match ignores case, so root "F:\Cache" strips "f:\cache\a.html" to "a.html".
        /// Only one leading separator is dropped afterwards, and a path that does not start with
        /// root is returned unchanged apart from that separator.
        /// </summary>
        public static string RemoveRoot(string relPath, string root) {
            Debug.Assert(relPath != null);
            Debug.Assert(root != null);
            // remove root and additional slashes
            if (relPath.ToLower().StartsWith(root.ToLower())) {
                relPath = relPath.Remove(0, root.Length);
            }
            if (relPath.StartsWith("/") || relPath.StartsWith("\\")) {
                relPath = relPath.Substring(1);
            }
            return relPath;
        }

        // remove any of this cache's roots
        public string RemoveRoot(string relPath) {
            Debug.Assert(relPath != null);
            // Roots are tried in this order; HttpRoot and LocalReadRoot must be non-null because
            // the static overload asserts on a null root, while the two optional roots are skipped
            // when unset.
            relPath = RemoveRoot(relPath, HttpRoot);
            relPath = RemoveRoot(relPath, LocalReadRoot);
            if (LocalWriteRoot != null) {
                relPath = RemoveRoot(relPath, LocalWriteRoot);
            }
            if (FtpRoot != null) {
                relPath = RemoveRoot(relPath, FtpRoot);
            }
            return relPath;
        }

        /// <summary>
        /// Leaves exactly one '/' at the join when each side carries at most one separator there:
        /// root "r/" and "/a/b" give "r/a/b".
        /// </summary>
        public static string AddRoot(string relPath, string root) {
            Debug.Assert(relPath != null);
            Debug.Assert(root != null);
            // strip leading slash on relPath
            if (relPath.StartsWith("/") || relPath.StartsWith("\\")) {
                relPath = relPath.Substring(1);
            }
            // strip trailing slash on root
            if (root.EndsWith("/") || root.EndsWith("\\")) {
                root = root.Substring(0, root.Length - 1);
            }
            // Always joins with '/'; the Get*Path callers then convert separators for the target,
            // giving for example LocalReadRoot + "\teams\BOS\2004.shtml" on Windows.
            return root + "/" + relPath;
        }

        public string GetHttpPath(string relPath) {
            // Backslashes become '/', so a relative path written with Windows separators still
            // yields a URL path.
            return AddRoot(this.RemoveRoot(relPath), this.HttpRoot).Replace("\\", "/");
        }

        public string GetLocalReadPath(string relPath) {
            // '/' becomes the platform separator, so URL-style relative paths map to files on
            // disk.
            return AddRoot(this.RemoveRoot(relPath), this.LocalReadRoot).Replace('/', Path.DirectorySeparatorChar);
        }

        public string GetLocalWritePath(string relPath) {
            // Null when no write root is configured; ReadFile relies on that to skip the write
            // cache.
            return this.LocalWriteRoot == null ? null : AddRoot(this.RemoveRoot(relPath), this.LocalWriteRoot).Replace('/', Path.DirectorySeparatorChar);
        }

        public string GetFtpPath(string relPath) {
            // Null when no FTP root is configured; otherwise separators are turned into '/' as for
            // HTTP.
            return this.FtpRoot == null ? null : AddRoot(this.RemoveRoot(relPath), this.FtpRoot).Replace("\\", "/");
        }
    }
}
