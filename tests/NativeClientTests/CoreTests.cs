using System;
using System.IO;
using Ixrebex.NativeClientCore.KeyStore;
using Ixrebex.NativeClientCore.Messages;
using Ixrebex.NativeClientCore.Signing;
using Xunit;

namespace NativeClientTests
{
    public class CoreTests
    {
        private readonly string folder = Backups.NewFolder();

        [Fact]
        public void VerifyFailsOnceChallengeOrLogonToChanges()
        {
            var path = Path.Combine(folder, "a.html");
            Backups.Write(path, DateTime.Today.AddDays(30));
            var request = new LogonRequest {Challenge = "c1", LogonTo = "https://logon.test"};

            // The response is signed with the backup's certificate entry and its password, so the
            // first Verify must pass before any field is changed.
            var response = request.Sign(BackupReader.OpenFile(path).CertificateEntry, Backups.Password);

            Assert.True(new Signer(null, response).Verify());
            response.Challenge = "c2";
            Assert.False(new Signer(null, response).Verify());
            // Challenge is set back to c1 before LogonTo changes, so the last false comes from
            // LogonTo alone.
            response.Challenge = "c1";
            response.LogonTo = "https://other.test";
            Assert.False(new Signer(null, response).Verify());
        }

        [Fact]
        public void BackupReaderReadsHtmlAndRawPkcs12()
        {
            var certificate = Backups.Write(Path.Combine(folder, "a.html"), DateTime.Today.AddDays(30));
            Backups.Write(Path.Combine(folder, "b.p12"), DateTime.Today.AddDays(30));

            var html = BackupReader.OpenFile(Path.Combine(folder, "a.html"));
            var raw = BackupReader.OpenFile(Path.Combine(folder, "b.p12"));

            Assert.Equal(certificate.RawData, html.Certificate);
            Assert.True(html.CertificateEntry.IsPasswordValid(Backups.Password));
            Assert.NotNull(raw.Pkcs12Bytes);
            // Backups.Write puts clientcertificate only into .html files, so the raw file yields
            // PKCS#12 bytes but no separate certificate.
            Assert.Null(raw.Certificate);
        }

        /// <summary>
        /// The three cases are a file that is never written, a .txt file that holds pkcs12 text,
        /// and an .html file that has clientcertificate but no pkcs12; each must throw
        /// ArgumentException.
        /// </summary>
        [Theory]
        [InlineData("missing.html", null)]
        [InlineData("a.txt", "pkcs12=\"AAAA\";")]
        [InlineData("a.html", "clientcertificate=\"AAAA\";")]
        public void BackupReaderRejects(string name, string content)
        {
            var path = Path.Combine(folder, name);
            if (content != null)
            {
                File.WriteAllText(path, content);
            }

            Assert.Throws<ArgumentException>(() => BackupReader.OpenFile(path));
        }

        [Fact]
        public void ACertificatePastItsNotAfterIsExpired()
        {
            var path = Path.Combine(folder, "old.html");
            // Backups.Write sets NotBefore a year before NotAfter, so this certificate was valid
            // until one minute ago.
            Backups.Write(path, DateTime.Now.AddMinutes(-1));

            Assert.True(BackupReader.OpenFile(path).CertificateEntry.Expired);
        }

        [Fact]
        public void AMissingFolderListsNothing()
        {
            // The folder "none" is never created.
            Assert.Empty(new CertificateStore(new DirectoryInfo(Path.Combine(folder, "none"))).ListCertificates());
        }
    }
}
