/*
 * Builds small recordings with ffmpeg, runs TVLister.exe under mono on a folder, then reads the
 * listing.html the program writes and checks its text. Run starts each tool from the parent of the
 * test output folder and fails the test on any non-zero exit code; Record and List only assemble
 * command lines for it. The first test checks grouping by title, ordering, HTML escaping, URL
 * encoding and which files are left out; the second checks the fallback for a folder that does not
 * exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TVLister.Tests
{
    public class ListingTests
    {
        /// <summary>
        /// The trailing separator is trimmed so that GetDirectoryName gives the parent (for example
        /// "/x/bin/" becomes "/x/bin", whose parent is "/x") and so that "In Folder: " + own
        /// matches the printed path.
        /// </summary>
        private static string own = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        private static void Run(string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments);
            info.UseShellExecute = false;
            info.WorkingDirectory = Path.GetDirectoryName(own);
            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        private static void Record(string path, string format, string tags)
        {
            // The lavfi color source makes a one-second 64x48 clip. The tags text is placed before
            // -f so its -metadata options apply to the output, and -f picks the container
            // regardless of extension, so a .dvr-ms file is written as ASF.
            Run("ffmpeg", "-loglevel error -y -f lavfi -i color=s=64x48:d=1 -c:v mpeg2video " + tags + " -f " + format + " \"" + path + "\"");
        }

        private static void List(string dir)
        {
            Run("mono", "\"" + Path.Combine(own, "TVLister.exe") + "\" \"" + dir + "\"");
        }

        [Fact]
        public void ListsRecordingsUnderTheirTitleInTitleOrder()
        {
            // A random name keeps concurrent or repeated runs from sharing files.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            string tv = " -metadata WM/WMRVEncodeTime=\"2010-05-01 20:00:00\" -metadata WM/MediaOriginalBroadcastDateTime=2009-01-02T03:04:05Z -metadata WM/WMRVHDContent=true";
            Record(Path.Combine(dir, "1.wtv"), "wtv", "-metadata title=Zed -metadata WM/SubTitleDescription=\"Last one\"");
            Record(Path.Combine(dir, "2.wtv"), "wtv", "-metadata title=\"Alpha & Omega\" -metadata WM/SubTitle=\"First <Ep>\" -metadata WM/SubTitleDescription=\"It <i>starts</i>\"" + tv);
            Record(Path.Combine(dir, "3.dvr-ms"), "asf", "-metadata title=\"Alpha & Omega\" -metadata WM/SubTitle=\"Second Ep\"" + tv);
            // The expected block holds only titled recordings directly in dir: this tagless file,
            // 5.wmv and sub/4.wtv must not appear.
            Record(Path.Combine(dir, "untitled.wtv"), "wtv", "");
            Record(Path.Combine(dir, "5.wmv"), "asf", "-metadata title=Other");
            Record(Path.Combine(dir, "sub", "4.wtv"), "wtv", "-metadata title=Hidden");

            List(dir);
            string html = File.ReadAllText(Path.Combine(dir, "listing.html"));
            // The folder is deleted before the assertions run, so a failing assertion still leaves
            // no files behind.
            Directory.Delete(dir, true);

            // "&" is escaped as &amp; in the text but encoded as %26 in the query, and "<" and ">"
            // become lowercase %3c and %3e. Zed follows Alpha & Omega even though 1.wtv sorts
            // first by name. A missing description still gives an empty desc div, and a missing
            // subtitle drops the strong line.
            Assert.Contains(string.Join(Environment.NewLine, new string[] {
                "<h2><a href='http://www.imdb.com/find?s=tt&q=Alpha+%26+Omega'>Alpha &amp; Omega</a></h2>",
                "<div class='eps'>",
                "<div class='one'>",
                "<strong><a href='http://www.imdb.com/find?s=ep&q=First+%3cEp%3e'>First &lt;Ep&gt;</a></strong><br />",
                "<em>" + Path.Combine(dir, "2.wtv") + "</em>",
                "<div class='desc'>It &lt;i&gt;starts&lt;/i&gt;</div>",
                "</div>",
                "<div class='one'>",
                "<strong><a href='http://www.imdb.com/find?s=ep&q=Second+Ep'>Second Ep</a></strong><br />",
                "<em>" + Path.Combine(dir, "3.dvr-ms") + "</em>",
                "<div class='desc'></div>",
                "</div>",
                "</div>",
                "<h2><a href='http://www.imdb.com/find?s=tt&q=Zed'>Zed</a></h2>",
                "<div class='eps'>",
                "<div class='one'>",
                "<em>" + Path.Combine(dir, "1.wtv") + "</em>",
                "<div class='desc'>Last one</div>",
                "</div>",
                "</div>" }), html);
            Assert.DoesNotContain("untitled", html);
            Assert.DoesNotContain("Other", html);
            Assert.DoesNotContain("Hidden", html);
        }

        [Fact]
        public void ListsItsOwnFolderWhenTheFolderDoesNotExist()
        {
            string listing = Path.Combine(own, "listing.html");
            // Removing any earlier listing keeps a stale file from passing the assertion.
            File.Delete(listing);
            List(Path.Combine(own, "missing"));
            Assert.Contains("In Folder: " + own + "<br />", File.ReadAllText(listing));
        }
    }
}
