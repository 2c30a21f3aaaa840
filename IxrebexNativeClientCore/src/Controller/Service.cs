/*
 * Dispatches a decoded Message to a handler chosen by its Method name. ListCertificates reads the
 * default certificate folder and wraps the list in a response named ListCertificatesResponse.
 * Logon deserializes the body as a LogonRequest and hands it to a controller made by the injected
 * factory, and that controller builds the whole response.
 */
using System;
using Ixrebex.NativeClientCore.KeyStore;
using Ixrebex.NativeClientCore.Messages;

namespace Ixrebex.NativeClientCore.Controller
{
    public class Service
    {
        private readonly LogonControllerFactory factory;

        public Service(LogonControllerFactory factory)
        {
            this.factory = factory;
        }

        public Response Execute(Message message)
        {
            switch (message.Method)
            {
                case "ListCertificates":
                    return ListCertificates();
                case "Logon":
                    return Logon(message);
                default:
                    // Method matching is case-sensitive. This exception reaches MessageHandler,
                    // which turns it into an error response.
                    throw new ArgumentException("Unknown method");
            }
        }

        private Response ListCertificates()
        {
            var response = new Response();
            response.Method = "ListCertificatesResponse";
            response.Body = new CertificateStore().ListCertificates();
            return response;
        }

        private Response Logon(Message message)
        {
            var request = message.DeserializeBody<LogonRequest>();
            var controller = factory.CreateController(request);
            return controller.Logon();
        }
    }
}
