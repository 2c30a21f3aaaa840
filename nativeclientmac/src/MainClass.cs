/*
 * Entry point that hands standard input and output to the core MessageHandler, which creates a
 * logon controller through the factory. The process exits with code 0 after one HandleMessage call
 * returns, or 1 if any exception escapes.
 */
using System;
using AppKit;
using Ixrebex.NativeClientCore.Controller;
using Ixrebex.NativeClientCore.Logging;
using Ixrebex.NativeClientCore.Messages;

namespace nativeclientmac
{
	static class MainClass
	{
		static void Main (string[] args)
		{
            var logger = new LoggerFactory(true).GetLogger(typeof(MainClass));
            logger.Debug("Initialized");

            try
            {
                // Wire up the input and output streams
                new MessageHandler(new LogonControllerFactoryImpl(), Console.OpenStandardInput(), Console.OpenStandardOutput()).HandleMessage();
                Environment.Exit(0);
            } catch(Exception)
            {
                Environment.Exit(1);
            }
		}
	}
}
