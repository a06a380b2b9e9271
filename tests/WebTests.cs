/*
 * Drives the file cache, HTTP and FTP readers, Wikipedia category parsing and Retrosheet link
 * mapping against local resources instead of the web. File URIs under the temporary working
 * directory serve as HTTP roots and page URLs, an HttpListener on a free loopback port plays a
 * failing-then-succeeding server, and a pyftpdlib process started through python3 serves a scratch
 * folder for FTP. Each fact writes its own inputs with TestDirectory.Write, so the facts share no
 * files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MileTix.Tests
{
    public class WebTests
    {
        /// <summary>
        /// AbsoluteUri percent-encodes characters such as the "ñ" in a file name.
        /// </summary>
        static string FileUri(string path)
        {
            return new Uri(Path.GetFullPath(path)).AbsoluteUri;
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free loopback port, which is read back and
        /// released for a server to use.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void FileCacheDownloadsIntoTheReadCacheAndPrefersTheWriteCache()
        {
            TestDirectory.Write("fc/http/a/page.html", "first");
            // The HTTP root is a file URI over fc/http, and downloads land in fc/read while local
            // edits go to fc/write.
            var cache = new FileCache("fc/read", "fc/write", FileUri("fc/http"), false, "ftp://host/root");
            Assert.Equal("fc/read/a/page.html", cache.GetLocalReadPath(cache.HttpRoot + "/a/page.html"));
            Assert.Equal("fc/write/a/page.html", cache.GetLocalWritePath("fc/read/a/page.html"));
            // Backslashes are turned into forward slashes under the FTP root.
            Assert.Equal("ftp://host/root/a/page.html", cache.GetFtpPath("\\a\\page.html"));
            Assert.Equal(cache.HttpRoot + "/a/page.html", cache.GetHttpPath("/a/page.html"));
            // The root matches despite the uppercase scheme, and the leading slash is removed.
            Assert.Equal("teams/BOS/", FileCache.RemoveRoot("HTTP://x.example/teams/BOS/", "http://x.example"));
            // The slash on both sides is joined once, giving "r/a".
            Assert.Equal("r/a", FileCache.AddRoot("/a", "r/"));

            // The first read copies the page into the read cache.
            Assert.Equal("first", cache.ReadFile("a/page.html"));
            Assert.Equal("first", File.ReadAllText("fc/read/a/page.html"));
            File.WriteAllText("fc/http/a/page.html", "second");
            // The source now says "second", but the read cache still answers.
            Assert.Equal("first", cache.ReadFile("a/page.html"));

            // Returns the UTF-8 byte count, and the read-cache copy is deleted.
            Assert.Equal(Encoding.UTF8.GetByteCount("written"), cache.WriteFile("a/page.html", "written"));
            Assert.False(File.Exists("fc/read/a/page.html"));
            Assert.Equal("written", cache.ReadFile("a/page.html"));
            // Passing true fetches the current source, and afterwards the write-cache copy is
            // gone.
            Assert.Equal("second", cache.ReadFile("a/page.html", true));
            Assert.False(File.Exists("fc/write/a/page.html"));
            Assert.Equal(3, cache.WriteFile("b/data.bin", new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes("fc/write/b/data.bin"));
            // A missing page gives null instead of throwing.
            Assert.Null(cache.ReadOptionalFile("a/missing.html"));

            // With no write root and true as the fourth argument, writes return 0 and there is no
            // write path.
            var readOnly = new FileCache("fc/read", null, FileUri("fc/http"), true);
            Assert.Equal(0, readOnly.WriteFile("a/page.html", "lost"));
            Assert.Equal(0, readOnly.WriteFile("a/page.bin", new byte[] { 1 }));
            Assert.Null(readOnly.GetLocalWritePath("a/page.html"));
            Assert.Equal("second", readOnly.ReadFile("a/page.html"));
            TestDirectory.Write("fc/write/a/page.html", "edited");
            // Unlike the cache at 248, the forced read here leaves the "edited" write-cache file
            // in place.
            Assert.Equal("second", new FileCache("fc/read", "fc/write", FileUri("fc/http"), true).ReadFile("a/page.html", true));
            Assert.Equal("edited", File.ReadAllText("fc/write/a/page.html"));
        }

        [Fact]
        public async Task WebReadsTakeLocalFilesAndTheRetrosheetCache()
        {
            // Both the file name and the content hold non-ASCII text, checking the URI encoding
            // and UTF-8 decoding.
            var uri = FileUri(TestDirectory.Write("web/ñ.html", "Año 1962"));
            Assert.Equal("Año 1962", Http.ReadFile(uri));
            Assert.Equal(Encoding.UTF8.GetBytes("Año 1962"), Http.ReadFileBinary(uri).ToArray());
            // A missing local file surfaces as WebException.
            Assert.Throws<WebException>(() => Http.ReadFile(FileUri("web/missing.html")));
            var root = "http://127.0.0.1:" + FreePort() + "/";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(root);
                server.Start();
                // Serves one 503 and then a body, so the expected "on retry" shows Http.ReadFile
                // repeats after a failed status.
                var serving = Task.Run(() =>
                {
                    var failed = server.GetContext();
                    failed.Response.StatusCode = 503;
                    failed.Response.Close();
                    server.GetContext().Response.Close(Encoding.UTF8.GetBytes("on retry"), false);
                });
                Assert.Equal("on retry", Http.ReadFile(root + "page"));
                // Awaiting makes sure both requests were served and surfaces any server-side
                // exception.
                await serving;
            }

            var url = "http://www.retrosheet.org/boxesetc/1962/Y11962.htm";
            // The host becomes a folder under "F:\" and the path parts are joined with the
            // platform separator.
            Assert.Equal("F:\\www.retrosheet.org" + Path.DirectorySeparatorChar + "boxesetc" + Path.DirectorySeparatorChar + "1962"
                + Path.DirectorySeparatorChar + "Y11962.htm", Utils.TransformUrl(url));
            TestDirectory.Write(Utils.TransformUrl(url), "cached page");
            Assert.Equal("cached page", Utils.ReadUrl(url));

            // The nested "deep" folder does not exist, so WriteFile has to create it.
            Assert.True(Utils.WriteFile(Path.Combine("web", "deep", "out.txt"), "Núñez"));
            Assert.Equal("Núñez", Utils.ReadFile(Path.Combine("web", "deep", "out.txt")));
            Assert.Null(Utils.ReadFile(Path.Combine("web", "none.txt")));
        }

        [Fact]
        public void FtpUploadsChecksRenamesAndDeletes()
        {
            var dir = Directory.CreateDirectory(Path.Combine(TestDirectory.Root, "ftproot")).FullName;
            var port = FreePort();
            var root = "ftp://127.0.0.1:" + port + "/";
            // -w grants write access and -d serves the scratch folder; output is redirected so it
            // does not mix with the test log.
            using (var server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d " + dir)
                { RedirectStandardError = true, RedirectStandardOutput = true }))
            {
                try
                {
                    // Polls about ten seconds, 100 tries 100 ms apart, until the server accepts
                    // connections; after that the SocketException propagates.
                    for (var tries = 0; ; tries++)
                    {
                        try { using (new TcpClient("127.0.0.1", port)) break; }
                        catch (SocketException) when (tries < 100) { System.Threading.Thread.Sleep(100); }
                    }
                    var local = TestDirectory.Write("ftp/upload.txt", "to the site");
                    Assert.True(Ftp.UploadFile(local, root + "page.txt"));
                    Assert.Equal("to the site", File.ReadAllText(Path.Combine(dir, "page.txt")));
                    Assert.True(Ftp.FileExists(root + "page.txt"));
                    Assert.False(Ftp.FileExists(root + "missing.txt"));
                    Assert.True(Ftp.RenameFile(root + "page.txt", "renamed.txt"));
                    Assert.True(File.Exists(Path.Combine(dir, "renamed.txt")));
                    // The file was already renamed, so a second rename reports false rather than
                    // throwing.
                    Assert.False(Ftp.RenameFile(root + "page.txt", "again.txt"));
                    Assert.True(Ftp.DeleteFile(root + "renamed.txt"));
                    Assert.False(File.Exists(Path.Combine(dir, "renamed.txt")));
                    // Deleting the already deleted file likewise gives false.
                    Assert.False(Ftp.DeleteFile(root + "renamed.txt"));
                }
                finally
                {
                    // Runs even when an assertion fails, so the python process does not outlive
                    // the test.
                    server.Kill();
                    server.WaitForExit();
                }
            }
            // With no server there is no FTP reply, and the connection error comes through.
            Assert.Throws<WebException>(() => Ftp.FileExists(root + "page.txt"));
            Assert.Throws<WebException>(() => Ftp.RenameFile(root + "page.txt", "again.txt"));
            Assert.Throws<WebException>(() => Ftp.DeleteFile(root + "page.txt"));
        }

        /// <summary>
        /// Builds a category page in the shape the parser reads: previous and next as plain text or
        /// links, list items with underscored /wiki/ hrefs, and a footer list whose link must not
        /// count as a player.
        /// </summary>
        static string CategoryPage(string previous, string next, params string[] names)
        {
            return "<html><h2>Pages in category \"Houston Astros players\"</h2>\n(" + previous + ") (" + next + ")\n<h3>A</h3>\n<ul>"
                + string.Concat(names.Select(n => "<li><a href=\"/wiki/" + n.Replace(' ', '_') + "\" title=\"" + n + "\">" + n + "</a></li>\n"))
                + "</ul>\n<div class=\"printfooter\"><ul><li><a href=\"/wiki/Other\">Other</a></li></ul></div></html>";
        }

        [Fact]
        public void WikipediaCategoryPagesChainToTheLast()
        {
            // The next link carries a query with "&amp;" to check entity decoding in the returned
            // URL.
            TestDirectory.Write("wiki/p1.html", CategoryPage("previous page", "<a href=\"/wiki/p2.html?from=B&amp;x=1\">next page</a>", "Al Able (pitcher)", "Bo Baker"));
            TestDirectory.Write("wiki/p2.html", CategoryPage("<a href=\"/wiki/p1.html\">previous page</a>", "<a href=\"/wiki/p3.html\">next page</a>", "Cy Cole"));
            TestDirectory.Write("wiki/p3.html", CategoryPage("<a href=\"/wiki/p2.html\">previous page</a>", "next page", "Di Dean"));
            // The working directory's file URI without its trailing slash, so "/wiki/..." paths
            // append cleanly.
            var local = FileUri(".").TrimEnd('/');

            string next;
            var players = Wikipedia.ParsePlayers(local + "/wiki/p1.html", out next).ToList();
            // "(pitcher)" is dropped from the name, and the footer's "Other" link is not listed.
            Assert.Equal(new[] { "Al Able", "Bo Baker" }, players.Select(p => p.Name));
            Assert.Equal("http://en.wikipedia.org/wiki/Al_Able_(pitcher)", players[0].Url);
            // Next is rebuilt on WikipediaBaseUrl with "&amp;" decoded to "&".
            Assert.Equal("http://en.wikipedia.org/wiki/p2.html?from=B&x=1", next);

            var names = players.Select(p => p.Name).ToList();
            var pages = 1;
            while (next != null)
            {
                // The base is swapped for the local one and the query is cut off, because the
                // local files have no query. The loop stops when the last page shows "next page"
                // as plain text and next comes back null.
                names.AddRange(Wikipedia.ParsePlayers(next.Replace(Wikipedia.WikipediaBaseUrl, local).Split('?')[0], out next).Select(p => p.Name));
                pages++;
            }
            Assert.Equal(3, pages);
            Assert.Equal(new[] { "Al Able", "Bo Baker", "Cy Cole", "Di Dean" }, names);
        }

        [Fact]
        public void RetrosheetIdsAndLinksMapToTheSite()
        {
            // The folder is the id's first letter and the page name is "P" plus the id.
            Assert.Equal("http://www.retrosheet.org/boxesetc/d/Pdoej101.htm", Retrosheet.GetPlayerPageUrl("doej101"));
            Assert.Equal("doej101", Retrosheet.ParsePlayerIdFromPlayerPageUrl(Retrosheet.GetPlayerPageUrl("doej101")));
            // The cross-reference mixes CRLF and LF lines and has a name with an empty Retrosheet
            // id.
            TestDirectory.Write(Path.Combine(@"F:\www.QuaviTor.com\writecache\cgi-bin", "IdXref.txt"), "Doe_Johnny,doej101\r\nNo_Retro,\nRoe_Jake,roej001\n");
            // The player URL maps to the internal page through the cross-reference, even with an
            // uppercase folder letter.
            Assert.Equal("/players/Roe_Jake.html", Utils.SubstituteUrl("http://www.retrosheet.org/boxesetc/R/Proej001.htm"));
            // An id absent from the cross-reference leaves the URL unchanged.
            Assert.Equal("http://www.retrosheet.org/boxesetc/X/Pxxxx001.htm", Utils.SubstituteUrl("http://www.retrosheet.org/boxesetc/X/Pxxxx001.htm"));
            // Only the player link is rewritten; the year page link is kept.
            Assert.Equal("<a href=\"/players/Doe_Johnny.html\">Doe</a> <a href=\"http://www.retrosheet.org/boxesetc/1962/Y11962.htm\">1962</a>",
                Utils.SubstituteLinks("<a href=\"http://www.retrosheet.org/boxesetc/D/Pdoej101.htm\">Doe</a> <a href=\"http://www.retrosheet.org/boxesetc/1962/Y11962.htm\">1962</a>"));
        }
    }
}
