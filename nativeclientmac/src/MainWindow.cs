/*
 * NSWindow subclass registered as MainWindow so the nib can create it; it adds no behavior beyond
 * the base constructors and AwakeFromNib.
 */
using AppKit;
using System;
using Foundation;
using Ixrebex.NativeClientCore.Messages;

namespace nativeclientmac
{
	[Register ("MainWindow")]
	public class MainWindow : NSWindow
	{
		public MainWindow (nint handle) : base (handle)
		{
		}
			
		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
}
