using System;
using System.IO;
using AppKit;
using Ixrebex.NativeClientCore.Messages;
using Ixrebex.NativeClientCore.Signing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using nativeclientmac;
using Xunit;

// The program keeps one request in static slots, as one process does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NativeClientTests
{
    /// <summary>
    /// Logs on through MessageHandler with the program's LogonControllerFactoryImpl, typing on the
    /// stand-in's keyboard.
    /// </summary>
    public class LogonTests
    {
        private readonly string home = Backups.NewFolder();
        private readonly StringWriter screen = new StringWriter();

        public LogonTests()
        {
            // The stored-certificate test writes its backup to .oces under this folder, so the
            // program must look there for stored certificates.
            Environment.SetEnvironmentVariable("HOME", home);
            // Resets the request, certificate and response left over from an earlier test in the
            // static slots.
            Context.Request = null;
            Context.Certificate = null;
            Context.Response = null;
        }

        private JObject Logon(string thumbprint, params string[] typed)
        {
            NSApplication.Keyboard = new StringReader(string.Join("\n", typed) + "\n");
            NSApplication.Screen = screen;
            var request = new LogonRequest {Thumbprint = thumbprint, Challenge = "c1", LogonTo = "https://logon.test"};
            var message = new Message {Method = "Logon", Body = request.AsString()}.AsString();
            var output = new MemoryStream();
            new MessageHandler(new LogonControllerFactoryImpl(), new MemoryStream(Backups.Frame(message)), output).HandleMessage();
            return Backups.ReadFrame(output.ToArray());
        }

        private static void AssertSigned(JObject response, byte[] certificate)
        {
            Assert.Equal("LogonResponse", (string) response["Method"]);
            var body = response["Body"].ToObject<LogonResponse>();
            Assert.Equal("c1", body.Challenge);
            Assert.Equal("https://logon.test", body.LogonTo);
            Assert.Equal(Convert.ToBase64String(certificate), body.Signer);
            // Verify checks the signature against the returned challenge and LogonTo, so a
            // response with the right fields but a bad signature still fails.
            Assert.True(new Signer(null, body).Verify());
        }

        [Fact]
        public void LogonWithAStoredCertificateSigns()
        {
            var certificate = Backups.Write(Path.Combine(home, ".oces", "stored.html"), DateTime.Today.AddDays(30));

            // The thumbprint is sent in lower case; the typed lines are the password, then the OK
            // button.
            var response = Logon(certificate.Thumbprint.ToLowerInvariant(), Backups.Password, "OK");

            AssertSigned(response, certificate.RawData);
        }

        [Fact]
        public void LogonFromABackupFileSigns()
        {
            var path = Path.Combine(home, "picked.html");
            var certificate = Backups.Write(path, DateTime.Today.AddDays(30));

            // With no thumbprint, the open panel comes first: it takes the path, then the window
            // takes the password, then OK is pressed.
            var response = Logon(null, path, Backups.Password, "OK");

            AssertSigned(response, certificate.RawData);
        }

        [Fact]
        public void AWrongPasswordShowsTheAlertAndKeepsTheWindow()
        {
            var path = Path.Combine(home, "picked.html");
            var certificate = Backups.Write(path, DateTime.Today.AddDays(30));

            // Trace: path, "wrong", OK shows the alert; "" answers the alert's [OK]; the window is
            // presented again and takes the right password, then OK.
            var response = Logon(null, path, "wrong", "OK", "", Backups.Password, "OK");

            AssertSigned(response, certificate.RawData);
            Assert.Contains("You entered a wrong password, please try again.", screen.ToString());
        }

        /// <summary>
        /// The cases are an unknown thumbprint with nothing typed, an empty line that cancels the
        /// open panel, and a valid path with password "x" followed by the Cancel button. Each gives
        /// Status 2 with the listed message.
        /// </summary>
        [Theory]
        [InlineData("0123", new string[0], "Wrong thumbprint")]
        [InlineData(null, new[] {""}, "USER_CANCELLED")]
        [InlineData(null, new[] {"PATH", "x", "Cancel"}, "USER_CANCELLED")]
        public void LogonErrors(string thumbprint, string[] typed, string error)
        {
            var path = Path.Combine(home, "picked.html");
            Backups.Write(path, DateTime.Today.AddDays(30));

            // InlineData must hold constants, so PATH is replaced here with this test's own backup
            // path.
            var response = Logon(thumbprint, Array.ConvertAll(typed, line => line.Replace("PATH", path)));

            Assert.Equal(2, (int) response["Status"]);
            Assert.Equal(error, (string) response["ErrorMessage"]);
        }
    }
}
