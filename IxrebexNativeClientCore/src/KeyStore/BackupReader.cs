/*
 * Loads a certificate backup from disk and exposes its PKCS#12 bytes and, for HTML backups, the
 * client certificate. OpenFile checks that the file exists, and the private constructor parses it
 * by extension; construction fails unless PKCS#12 bytes were found. HTML backups are scanned line
 * by line for assignments named pkcs12 and clientcertificate that hold base64. Files ending in
 * .pkcs12, .p12 or .pfx are read whole.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Ixrebex.NativeClientCore.KeyStore
{
    public class BackupReader
    {
        private readonly FileInfo fileInfo;
        public byte[] Pkcs12Bytes { get; private set; }
        public byte[] Certificate { get; private set; }

        /// <summary>
        /// Builds a new entry on every read. It needs Certificate, which only an HTML
        /// clientcertificate line sets, so for raw PKCS#12 files Certificate stays null.
        /// </summary>
        public CertificateEntry CertificateEntry { get {return AsCertificateEntry(); } }

        private CertificateEntry AsCertificateEntry()
        {
            var entry = CertificateEntry.ForCertificate(new X509Certificate2(Certificate), fileInfo);
            entry.Pkcs12 = Pkcs12Bytes;
            return entry;
        }

        public static BackupReader OpenFile(string filename)
        {
            var info = new FileInfo(filename);
            if (!info.Exists)
            {
                throw new ArgumentException("No such file: "+filename);
            }

            return new BackupReader(info);
        }

        private BackupReader(FileInfo info)
        {
            fileInfo = info;
            ParseFile();
            if (Pkcs12Bytes == null)
            {
                throw new ArgumentException("File is not in correct format.");
            }
        }

        private void ParseFile()
        {
            // The extension comparison is case-sensitive, so a file ending in .P12 reaches the
            // default branch and throws.
            switch(fileInfo.Extension)
            {
                case ".html":
                    ParseHtmlBackup();
                    break;
                case ".pkcs12":
                case ".p12":
                case ".pfx":
                    Pkcs12Bytes = File.ReadAllBytes(fileInfo.FullName);
                    break;
                default:
                    throw new ArgumentException("Don't know how to parse file " + fileInfo.FullName + " - with extension " + fileInfo.Extension);
            }
        }

        private void ParseHtmlBackup()
        {
            using (var reader = new StreamReader(fileInfo.OpenRead()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    ParseLine(line);
                }
            }
        }

        private void ParseLine(string line)
        {
            // Lines lacking either an equals sign or a double quote are skipped.
            if (!line.Contains("=") || !line.Contains("\""))
            {
                return;
            }

            // Splits at the first equals sign and strips every quote and semicolon from the value,
            // so pkcs12="<base64>"; yields the key pkcs12 and the value <base64>. Whitespace
            // before the equals sign stays in the key and stops it from matching. A later matching
            // line overwrites an earlier one.
            var index = line.IndexOf("=", StringComparison.Ordinal);
            var leftPart = line.Substring(0, index);
            var rightPart = line.Substring(index + 1);
            rightPart = rightPart.Replace("\"", "").Replace(";", "");
            if (leftPart.ToLowerInvariant().Equals("pkcs12"))
            {
                Pkcs12Bytes = Convert.FromBase64String(rightPart);
            }
            if (leftPart.ToLowerInvariant().Equals("clientcertificate"))
            {
                Certificate = Convert.FromBase64String(rightPart);
            }
        }

        public string GetSubjectCommonName()
        {
            return new X509Certificate2(Certificate).GetNameInfo(X509NameType.SimpleName, false);
        }

        public string GetP12FileName()
        {
            return fileInfo.FullName + ".p12";
        }
    }
}
