/*
 * Runs once the Cocoa app has launched. It picks the signing certificate, either from the key
 * store by the request's thumbprint or, when there is no thumbprint, from an HTML backup file the
 * user chooses. It stores that certificate in Context.Certificate for the password check and shows
 * the main window, so Context.Request must be set first.
 */
using System;
using AppKit;
using Foundation;

using Ixrebex.NativeClientCore.Messages;
using Ixrebex.NativeClientCore.KeyStore;
using Ixrebex.NativeClientCore;

namespace nativeclientmac
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        LogonRequest request;
        CertificateEntry certificateEntry;
        public MainWindowController mainWindowController { get; set; }


        public override void DidFinishLaunching(NSNotification notification)
        {
			// Activate the application
			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);

            request = Context.Request;
            if (request.Thumbprint == null)
            {
                OpenFile();
            } else
            {
                var store = new CertificateStore();
                certificateEntry = store.GetEntry(request.Thumbprint);
                if (certificateEntry == null)
                {
                    // An unknown thumbprint stops the launch with an exception, and the window is
                    // never shown.
                    throw new Exception("Wrong thumbprint");
                }
            }
            Context.Certificate = certificateEntry;

            mainWindowController = new MainWindowController();
            mainWindowController.Window.MakeKeyAndOrderFront(this);


        }

        void OpenFile()
        {
            var dlg = NSOpenPanel.OpenPanel;
            dlg.CanChooseFiles = true;
            dlg.CanChooseDirectories = false;
            dlg.AllowedFileTypes = new string[] { "html" };
            // RunModal returns 1 when the user confirms; any other result throws USER_CANCELLED,
            // which ends the launch.
            if (dlg.RunModal () == 1) {
                var url = dlg.Urls[0];
                if (url != null) {
                    var path = url.Path;
                    certificateEntry = BackupReader.OpenFile(path).CertificateEntry;
                }
            } else
            {
                throw new Exception("USER_CANCELLED");
            }

        }

        public override void WillTerminate(NSNotification notification)
        {
        }
    }
}
