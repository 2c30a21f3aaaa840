using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NativeClientTests
{
    /// <summary>
    /// Makes the certificate backups and the frames that the tests hand to the program.
    /// </summary>
    static class Backups
    {
        public const string Password = "secret";

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a self-signed certificate with its key as an .html backup, or as a raw PKCS#12
        /// file under any other extension.
        /// </summary>
        public static X509Certificate2 Write(string path, DateTime notAfter)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + Path.GetFileNameWithoutExtension(path), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var certificate = request.CreateSelfSigned(notAfter.AddYears(-1), notAfter);
                var pkcs12 = certificate.Export(X509ContentType.Pkcs12, Password);
                if (path.EndsWith(".html"))
                {
                    File.WriteAllText(path, "<html>\npkcs12=\"" + Convert.ToBase64String(pkcs12) + "\";\nclientcertificate=\"" + Convert.ToBase64String(certificate.RawData) + "\";\n</html>\n");
                }
                else
                {
                    File.WriteAllBytes(path, pkcs12);
                }
                return certificate;
            }
        }

        public static byte[] Frame(string json)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(json);
            var frame = new byte[4 + bytes.Length];
            BitConverter.GetBytes(bytes.Length).CopyTo(frame, 0);
            bytes.CopyTo(frame, 4);
            return frame;
        }

        /// <summary>
        /// The output must be exactly one frame.
        /// </summary>
        public static JObject ReadFrame(byte[] output)
        {
            Assert.True(output.Length >= 4);
            Assert.Equal(output.Length - 4, BitConverter.ToInt32(output, 0));
            return JObject.Parse(System.Text.Encoding.UTF8.GetString(output, 4, output.Length - 4));
        }
    }
}
