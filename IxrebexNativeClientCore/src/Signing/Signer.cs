/*
 * Signs and verifies a LogonResponse with SHA256withRSA through BouncyCastle. Sign stores the
 * base64 DER certificate in the response, signs a normalized byte string built from Challenge and
 * LogonTo, and stores the base64 signature. Verify rebuilds the same bytes and checks the
 * signature against the public key of the certificate in the response, so Signer and Signature
 * must already be set.
 */
using System;
using System.Text;
using Ixrebex.NativeClientCore.KeyStore;
using Ixrebex.NativeClientCore.Messages;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Ixrebex.NativeClientCore.Signing
{
    public class Signer
    {
        private readonly LogonResponse response;
        private readonly KeyAndCertificate keyAndCertificate;

        public Signer(KeyAndCertificate keyAndCertificate, LogonResponse response)
        {
            this.keyAndCertificate = keyAndCertificate;
            this.response = response;
        }

        public void Sign()
        {
            // Set before signing so that the response carries the certificate a verifier needs.
            response.Signer = Convert.ToBase64String(keyAndCertificate.Certificate.GetEncoded());
            var normalized = GetNormalized();
            var signer = GetSigner(true);
            signer.BlockUpdate(normalized, 0, normalized.Length);
            var signature = signer.GenerateSignature();
            response.Signature = Convert.ToBase64String(signature);
        }

        private ISigner GetSigner(bool forSigning)
        {
            var signer = SignerUtilities.GetSigner("SHA256withRSA");
            if (forSigning)
            {
                signer.Init(true, keyAndCertificate.Key);
            }
            else
            {
                var certificate = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(response.Signer));
                signer.Init(false, certificate.GetPublicKey());
            }
            return signer;
        }

        private byte[] GetNormalized()
        {
            // Concatenates labels and values with no separators, so challenge abc and target site
            // give ChallengeabcLogonTosite. A null value adds nothing.
            var builder = new StringBuilder();
            builder.Append("Challenge").Append(response.Challenge);
            builder.Append("LogonTo").Append(response.LogonTo);
            return Encoding.UTF8.GetBytes(builder.ToString());
        }

        public bool Verify()
        {
            var normalized = GetNormalized();
            var signer = GetSigner(false);
            signer.BlockUpdate(normalized, 0, normalized.Length);
            return signer.VerifySignature(Convert.FromBase64String(response.Signature));
        }
    }
}
