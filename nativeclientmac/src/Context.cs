/*
 * Static slots shared across the logon flow: the controller sets Request, the app delegate sets
 * Certificate, and the OK handler sets Response, which Logon returns.
 */
using Ixrebex.NativeClientCore.KeyStore;
using Ixrebex.NativeClientCore.Messages;

namespace nativeclientmac
{
    public class Context
    {
        public static LogonRequest Request
        {
            get; set;
        }
        public static CertificateEntry Certificate
        {
            get; set;
        }

        public static Response Response
        {
            get; set;
        }

    }
}
