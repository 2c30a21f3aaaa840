/*
 * Signed logon answer. Signer holds the base64 DER certificate and Signature holds the base64 RSA
 * signature over Challenge and LogonTo; Signer.Sign sets both.
 */
using Newtonsoft.Json;

namespace Ixrebex.NativeClientCore.Messages
{
    public class LogonResponse
    {
        public string Challenge { get; set; }
        public string LogonTo { get; set; }
        public string Signer { get; set; }
        public string Signature { get; set; }

        public string AsString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
