/*
 * Runs the Cocoa logon window as a LogonController. The factory builds one controller per request,
 * and the constructor publishes that request in Context. Logon then starts the app and returns
 * whatever response the window left in Context.
 */
using System;
using AppKit;
using Ixrebex.NativeClientCore.Controller;
using Ixrebex.NativeClientCore.Logging;
using Ixrebex.NativeClientCore.Messages;
using log4net;

namespace nativeclientmac
{
    class LogonControllerFactoryImpl : LogonControllerFactory
    {
        public LogonController CreateController(LogonRequest request)
        {
            return new LogonControllerImpl(request);
        }
    }

    class LogonControllerImpl : LogonController
    {
        private readonly ILog logger = new LoggerFactory(true).GetLogger(typeof(LogonControllerImpl));

        public LogonControllerImpl(LogonRequest request)
        {
            Context.Request = request;
        }


        void RunApp()
        {
        }

        public Response Logon()
        {
            logger.Info("Launching app");

            try
            {
                NSApplication.Init();
                logger.Info("Init done");

                NSApplication.Main(new string[0]);
            } catch (Exception e)
            {
                // Leaving NSApplication.Main by an exception is how the window ends the run. It
                // counts as success only if a Response was already stored; otherwise the exception
                // is rethrown.
                if (Context.Response == null)
                {
                    throw e;
                }
            }
            logger.Info("Returning response");
            return Context.Response;
        }
    }
}
