/*
 * Controls the password window. It loads the MainWindow nib and checks the typed password against
 * the certificate in Context; on success it signs the request and stores a LogonResponse in
 * Context.Response. Both buttons end the run by throwing, so Cancel leads Logon to rethrow
 * USER_CANCELLED, while OK leads it to return the stored response.
 */
using System;
using Foundation;
using AppKit;
using Ixrebex.NativeClientCore.Messages;
using nativeclientmac;

namespace nativeclientmac
{
	[Register ("MainWindowController")]
	public class MainWindowController : NSWindowController
	{
		public MainWindowController (nint handle) : base (handle)
		{
		}
			
		[Export ("initWithCoder:")]
		public MainWindowController (NSCoder coder) : base (coder)
		{
		}

		public MainWindowController () : base ("MainWindow")
		{
		}
			
		public override void AwakeFromNib ()
		{
            base.AwakeFromNib();
		}

        
		//strongly typed window accessor
		public new MainWindow Window {
			get { return (MainWindow)base.Window; }
		}

        [Outlet]
        public NSButton okButton { get; private set; }


        [Outlet]
        public NSSecureTextField PasswordField { get; set; }
        
		[Action("CancelClicked:")]
		void CancelClicked(Foundation.NSObject sender)
		{
            throw new Exception("USER_CANCELLED");
		}

		[Action("OKClicked:")]
		void OKClicked(Foundation.NSObject sender)
		{
            var passwd = this.PasswordField.StringValue;
            // A wrong password shows an alert and returns, leaving the window open for another try
            // and Context.Response unset.
            if (!Context.Certificate.IsPasswordValid(passwd))
            {
                NSAlert alert = new NSAlert()
                {
                    MessageText = "Wrong passord",
					InformativeText = "You entered a wrong password, please try again."
                };
				alert.RunModal();
                return;
            }
            var response = Context.Request.Sign(Context.Certificate, passwd);
            Context.Response = new Response()
            {
                Method = "LogonResponse",
                Body = response
            };
            // The response must be stored before this throw, since Logon returns only when
            // Context.Response is non-null.
            throw new Exception("Exit");
		}



		void ReleaseDesignerOutlets()
		{
            if (this.okButton != null)
            {
                this.okButton.Dispose();
                this.okButton = null;
            }
            if (this.PasswordField != null)
            {
                this.PasswordField.Dispose();
                this.PasswordField = null;
            }

		}
	}
}
