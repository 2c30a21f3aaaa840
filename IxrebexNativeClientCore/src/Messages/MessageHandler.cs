/*
 * Runs one request-response exchange: it reads a framed message from the input stream, passes it
 * to Service and writes the framed response to the output stream. Any exception along the way,
 * whether from reading, parsing, dispatch or signing, is logged and answered with an error
 * response instead.
 */
using System;
using System.IO;
using Ixrebex.NativeClientCore.Controller;
using Ixrebex.NativeClientCore.Logging;

namespace Ixrebex.NativeClientCore.Messages
{
    public class MessageHandler
    {
        /// <summary>
        /// Creating the logger configures log4net on first use, at the default debug level.
        /// </summary>
        private readonly log4net.ILog logger = new LoggerFactory().GetLogger(typeof(MessageHandler));
        private readonly MessageReader messageReader;
        private readonly ResponseWriter responseWriter;
        private readonly Service service;

        public MessageHandler(LogonControllerFactory factory, Stream input, Stream output)
        {
            messageReader = new MessageReader(input);
            responseWriter = new ResponseWriter(output);
            service = new Service(factory);
        }

        public void HandleMessage()
        {
            try
            {
                var request = messageReader.ReadMessage();
                logger.Debug("Got message: " + request.AsString());
                var response = service.Execute(request);
                logger.Debug("Returning response: " + response.AsString());
                responseWriter.Write(response);
            }
            catch (Exception e)
            {
                logger.Error("Failed to handle message: " + e.Message, e);
                responseWriter.Write(Response.CreateError(e));
            }
        }
    }
}
