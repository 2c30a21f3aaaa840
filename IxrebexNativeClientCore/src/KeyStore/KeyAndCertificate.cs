/*
 * Opens an entry's PKCS#12 data with a password and keeps its private key and certificate as
 * BouncyCastle objects for signing.
 */
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

namespace Ixrebex.NativeClientCore.KeyStore
{
    public class KeyAndCertificate
    {
        public X509Certificate Certificate { get; set; }
        public AsymmetricKeyParameter Key { get; set; }

        public KeyAndCertificate(CertificateEntry entry, string password)
        {
            var key = entry.GetKeyEntry(password);
            // A wrong password already throws inside GetKeyEntry. This check catches a store whose
            // first alias has no key entry.
            if (key == null)
            {
                throw new ArgumentException("Wrong password for key entry");
            }
            Key = key.Key;
            Certificate = entry.GetCertEntry(password).Certificate;
        }
    }
}
