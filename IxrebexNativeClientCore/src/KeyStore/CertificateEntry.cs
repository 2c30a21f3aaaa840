/*
 * Describes one backed-up certificate for listing and holds its PKCS#12 bytes for later key
 * access. ForCertificate fills the JSON-visible fields from an X.509 certificate and its backup
 * file, while Pkcs12 is kept out of serialization. The password methods each open the PKCS#12 data
 * afresh with BouncyCastle and read the key or certificate under the first alias the store
 * enumerates.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Ixrebex.NativeClientCore.Signing;
using Newtonsoft.Json;
using Org.BouncyCastle.Pkcs;

namespace Ixrebex.NativeClientCore.KeyStore
{
    public class CertificateEntry
    {
        public string Thumbprint { get; set; }
        public string Name { get; set; }
        public bool Expired { get; set; }
	public string NotBefore { get; set; }
        public string NotAfter { get; set; }
        public string Subject { get; set; }
        public string Issuer { get; set; }
        public string StorePath { get; set; }
        [JsonIgnore]
        public byte[] Pkcs12 { get; set; }

        public static CertificateEntry ForCertificate(X509Certificate2 certificate, FileInfo fileInfo)
        {
            // The thumbprint is the certificate hash as hex, lowercased. CertificateStore.GetEntry
            // compares against it exactly.
            var entry = new CertificateEntry {Thumbprint = certificate.GetCertHashString().ToLower()};
            // Expired is true once NotAfter has passed.
            entry.Expired = certificate.NotAfter < DateTime.Now;

            // Joins the subject's simple name with the backup file name, e.g. Test User
            // (cert.html).
            entry.Name = certificate.GetNameInfo(X509NameType.SimpleName, false) + " ("+fileInfo.Name+")";
            entry.NotBefore = certificate.NotBefore.ToString("dd-MM-yyyy");
            entry.NotAfter = certificate.NotAfter.ToString("dd-MM-yyyy");
            entry.Subject = certificate.SubjectName.Name;
            entry.Issuer = certificate.IssuerName.Name;
            entry.StorePath = fileInfo.FullName;
            return entry;
        }

        public bool IsPasswordValid(string password)
        {
            // Any failure to open the store counts as an invalid password, including malformed
            // data.
            return GetP12(password) != null;
        }

        /// <summary>
        /// Returns null instead of throwing on any exception, such as a wrong password, corrupt
        /// bytes or a null password.
        /// </summary>
        public Pkcs12Store GetP12(string password)
        {
            try
            {
                using (var stream = new MemoryStream(Pkcs12))
                {
                    return new Pkcs12Store(stream, password.ToCharArray());
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public AsymmetricKeyEntry GetKeyEntry(string password)
        {
            var p12store = GetP12(password);
            if (p12store == null)
            {
                // A null store from GetP12 is reported as a wrong password even when the bytes
                // themselves are unreadable.
                throw new ArgumentException("Wrong password");
            }
            var aliases = p12store.Aliases.GetEnumerator();
            aliases.MoveNext();
            var alias = (string) aliases.Current;
            return p12store.GetKey(alias);
        }

        public X509CertificateEntry GetCertEntry(string password)
        {
            var p12store = GetP12(password);
            if (p12store == null)
            {
                throw new ArgumentException("Wrong password");
            }
            var aliases = p12store.Aliases.GetEnumerator();
            aliases.MoveNext();
            var alias = (string)aliases.Current;
            return p12store.GetCertificate(alias);
        }
    }
}
