// A stand-in for Xamarin.Mac's Foundation: only the members that nativeclientmac calls, with the
// attributes that the interface file loader in AppKit.cs reads.
using System;

namespace Foundation
{
    public class NSObject : IDisposable
    {
        public virtual void AwakeFromNib()
        {
        }

        /// <summary>
        /// Empty here, unlike Xamarin.Mac, which releases the native object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class NSCoder : NSObject
    {
    }

    public class NSNotification : NSObject
    {
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
    }

    public class ExportAttribute : Attribute
    {
        /// <summary>
        /// The selector is dropped, whereas Xamarin.Mac keeps it to expose the member to
        /// Objective-C.
        /// </summary>
        public ExportAttribute(string selector)
        {
        }
    }

    public class OutletAttribute : Attribute
    {
        public OutletAttribute()
        {
        }

        public OutletAttribute(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
    }

    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string selector)
        {
            Selector = selector;
        }

        internal string Selector { get; private set; }
    }
}
