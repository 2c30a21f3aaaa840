/*
 * Carries a logon request's thumbprint, challenge and target, and can sign it. Sign copies
 * Challenge and LogonTo into a new LogonResponse, loads the key with the password and lets Signer
 * fill in the certificate and signature. Thumbprint is not used here.
 */
using Ixrebex.NativeClientCore.KeyStore;
using Ixrebex.NativeClientCore.Signing;
using Newtonsoft.Json;

namespace Ixrebex.NativeClientCore.Messages
{
    public class LogonRequest
    {
        public string Thumbprint { get; set; }
        public string Challenge { get; set; }
        public string LogonTo { get; set; }

        public LogonResponse Sign(CertificateEntry entry, string password)
        {
            var response = new LogonResponse {LogonTo = LogonTo, Challenge = Challenge};
            var signer = new Signer(new KeyAndCertificate(entry, password), response);
            signer.Sign();
            return response;
        }

        public string AsString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
