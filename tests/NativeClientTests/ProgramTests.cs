/*
 * Runs the built nativeclientmac as a browser would: one length-prefixed frame on standard input,
 * one frame read back from standard output. HOME is redirected to a fresh folder, so the
 * certificate store and the log belong to one test. For malformed input the tests instead call
 * MessageHandler directly, as the program's entry point uses it, and still expect exactly one
 * error frame.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ixrebex.NativeClientCore.Messages;
using Newtonsoft.Json.Linq;
using nativeclientmac;
using Xunit;

namespace NativeClientTests
{
    /// <summary>
    /// Runs the program as a browser does, or its MessageHandler as MainClass joins it.
    /// </summary>
    public class ProgramTests
    {
        private readonly string home = Backups.NewFolder();

        private JObject RunProgram(byte[] input)
        {
            var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "nativeclientmac"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.Environment["HOME"] = home;
            // With XDG_DATA_HOME removed, .NET places local application data under
            // HOME/.local/share, which is where EachRunAppendsToTheLog reads the log.
            start.Environment.Remove("XDG_DATA_HOME");
            Directory.CreateDirectory(Path.Combine(home, ".local", "share"));
            using (var process = Process.Start(start))
            {
                // Standard error is drained in the background, so a full error pipe cannot stall
                // the child while this thread waits on standard output.
                var errors = process.StandardError.ReadToEndAsync();
                process.StandardInput.BaseStream.Write(input, 0, input.Length);
                // Closing standard input gives the program end of input after the one frame.
                process.StandardInput.Close();
                var output = new MemoryStream();
                process.StandardOutput.BaseStream.CopyTo(output);
                process.WaitForExit();
                errors.Wait();
                return Backups.ReadFrame(output.ToArray());
            }
        }

        [Fact]
        public void ListCertificatesListsTheReadableHtmlBackups()
        {
            var oces = Path.Combine(home, ".oces");
            // notAfter is today at 23:59:59, so the listing must show today's date and the
            // certificate is not yet expired.
            var endOfToday = DateTime.Today.AddDays(1).AddSeconds(-1);
            var first = Backups.Write(Path.Combine(oces, "first.html"), endOfToday);
            var second = Backups.Write(Path.Combine(oces, "second.html"), DateTime.Today.AddDays(30));
            // other.txt is skipped because it is not an .html file, and bad.html is skipped
            // because its pkcs12 cannot be decoded, which leaves two entries.
            Backups.Write(Path.Combine(oces, "other.txt"), endOfToday);
            File.WriteAllText(Path.Combine(oces, "bad.html"), "pkcs12=\"not base64\";\n");

            var response = RunProgram(Backups.Frame("{\"Method\":\"ListCertificates\"}"));

            Assert.Equal(0, (int) response["Status"]);
            Assert.Equal("ListCertificatesResponse", (string) response["Method"]);
            // Entries are sorted by Name because the test does not rely on the order the program
            // lists them in.
            var entries = response["Body"].OrderBy(e => (string) e["Name"]).ToList();
            Assert.Equal(2, entries.Count);
            Assert.Equal(first.Thumbprint.ToLowerInvariant(), (string) entries[0]["Thumbprint"]);
            // The name is the certificate's CN, which Backups.Write takes from the file name
            // without its extension, followed by the file name in brackets.
            Assert.Equal("first (first.html)", (string) entries[0]["Name"]);
            Assert.Equal(DateTime.Today.ToString("dd-MM-yyyy"), (string) entries[0]["NotAfter"]);
            Assert.Equal(Path.Combine(oces, "first.html"), (string) entries[0]["StorePath"]);
            Assert.Equal(second.Thumbprint.ToLowerInvariant(), (string) entries[1]["Thumbprint"]);
            Assert.All(entries, e => Assert.False((bool) e["Expired"]));
        }

        [Fact]
        public void EachRunAppendsToTheLog()
        {
            RunProgram(Backups.Frame("{\"Method\":\"ListCertificates\"}"));
            RunProgram(Backups.Frame("{\"Method\":\"ListCertificates\"}"));

            var log = File.ReadAllLines(Path.Combine(home, ".local", "share", "IXREBEX", "nativeclientmac.log"));
            // Each run logs the Initialized line once, so two matches show that the second run
            // appended to the log rather than replacing it.
            Assert.Equal(2, log.Count(line => line.Contains("nativeclientmac.MainClass - Initialized")));
        }

        /// <summary>
        /// The cases are a well-formed frame with an unknown method, a frame whose length prefix is
        /// 0, and input with no bytes at all, not even a length prefix.
        /// </summary>
        [Theory]
        [InlineData("{\"Method\":\"Sign\"}", "Unknown method")]
        [InlineData("", "Bad message size 0")]
        [InlineData(null, "Unable to read beyond the end of the stream.")]
        public void BadMessagesGiveOneErrorFrame(string message, string error)
        {
            var input = message == null ? new byte[0] : Backups.Frame(message);
            var output = new MemoryStream();

            new MessageHandler(new LogonControllerFactoryImpl(), new MemoryStream(input), output).HandleMessage();

            var response = Backups.ReadFrame(output.ToArray());
            Assert.Equal(2, (int) response["Status"]);
            Assert.Equal(error, (string) response["ErrorMessage"]);
        }
    }
}
