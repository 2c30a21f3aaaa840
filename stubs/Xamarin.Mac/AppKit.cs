// A stand-in for Xamarin.Mac's AppKit: only the members that nativeclientmac calls. It runs the
// program's interface files on a terminal instead of a screen: windows, alerts and open panels are
// written to NSApplication.Screen and answered a line at a time from NSApplication.Keyboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
    /// <summary>
    /// NSApplication.Init in Xamarin.Mac sets up the native runtime and AppKit; this stub only
    /// creates SharedApplication, so Main and MakeKeyAndOrderFront need it to have run first.
    /// </summary>
    public class NSApplication : NSObject
    {
        private static TextReader keyboard;
        private static TextWriter screen;

        public static NSApplication SharedApplication { get; private set; }

        [Outlet("delegate")]
        public NSApplicationDelegate Delegate { get; set; }

        internal NSWindow KeyWindow { get; set; }

        /// <summary>
        /// The terminal, /dev/tty unless a test sets another; standard input and output carry the
        /// program's frames.
        /// </summary>
        public static TextReader Keyboard
        {
            get { return keyboard ?? (keyboard = new StreamReader(new FileStream("/dev/tty", FileMode.Open, FileAccess.Read))); }
            set { keyboard = value; }
        }

        public static TextWriter Screen
        {
            get { return screen ?? (screen = new StreamWriter(new FileStream("/dev/tty", FileMode.Open, FileAccess.Write)) {AutoFlush = true}); }
            set { screen = value; }
        }

        public static void Init()
        {
            SharedApplication = new NSApplication();
        }

        /// <summary>
        /// Empty here, whereas Xamarin.Mac brings the application to the front.
        /// </summary>
        public void ActivateIgnoringOtherApps(bool flag)
        {
        }

        /// <summary>
        /// Loads the main interface file that Info.plist names, starts the delegate, then presents
        /// the key window until an exception ends the run loop.
        /// </summary>
        public static void Main(string[] args)
        {
            // Xamarin.Mac's NSApplication.Main runs the Cocoa event loop until the application
            // terminates; this stub instead reads Info.plist and the interface file itself, then
            // presents the key window on the terminal over and over.
            var info = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Info.plist"));
            var mainNib = info.Descendants("key").First(key => key.Value == "NSMainNibFile").ElementsAfterSelf().First().Value;
            NibLoader.Load(mainNib, SharedApplication);
            SharedApplication.Delegate?.DidFinishLaunching(new NSNotification());
            while (SharedApplication.KeyWindow != null)
            {
                SharedApplication.KeyWindow.Present();
            }
        }

        internal static string ReadLine()
        {
            var line = Keyboard.ReadLine();
            if (line == null)
            {
                throw new IOException("The keyboard has no more input");
            }
            return line;
        }
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        public virtual void WillTerminate(NSNotification notification)
        {
        }
    }

    public class NSWindow : NSObject
    {
        internal string Title { get; set; }
        internal List<NSObject> Subviews { get; } = new List<NSObject>();

        /// <summary>
        /// The handle is ignored, whereas in Xamarin.Mac it binds the managed window to an existing
        /// native one.
        /// </summary>
        public NSWindow(IntPtr handle)
        {
        }

        /// <summary>
        /// The coder is ignored, whereas in Xamarin.Mac it restores the window from the archived
        /// interface.
        /// </summary>
        public NSWindow(NSCoder coder)
        {
        }

        /// <summary>
        /// Only records the window as key; unlike Xamarin.Mac, nothing is shown until Main's loop
        /// presents it.
        /// </summary>
        public void MakeKeyAndOrderFront(NSObject sender)
        {
            NSApplication.SharedApplication.KeyWindow = this;
        }

        /// <summary>
        /// Writes the title and labels, reads a line into each editable field, then reads the title
        /// of the button to press.
        /// </summary>
        internal void Present()
        {
            NSApplication.Screen.WriteLine(Title);
            foreach (var field in Subviews.OfType<NSTextField>())
            {
                if (field.Editable || field is NSSecureTextField)
                {
                    field.StringValue = NSApplication.ReadLine();
                }
                else
                {
                    NSApplication.Screen.WriteLine(field.StringValue);
                }
            }
            var buttons = Subviews.OfType<NSButton>().ToList();
            NSButton pressed = null;
            while (pressed == null)
            {
                NSApplication.Screen.WriteLine(string.Join(" ", buttons.Select(button => "[" + button.Title + "]")));
                var answer = NSApplication.ReadLine();
                pressed = buttons.FirstOrDefault(button => button.Title == answer);
            }
            pressed.Pressed();
        }
    }

    public class NSWindowController : NSObject
    {
        private readonly string windowNibName;
        private bool loaded;
        private NSWindow window;

        /// <summary>
        /// The handle is ignored; Xamarin.Mac binds the controller to an existing native object.
        /// </summary>
        public NSWindowController(IntPtr handle)
        {
        }

        public NSWindowController(NSCoder coder)
        {
        }

        public NSWindowController(string windowNibName)
        {
            this.windowNibName = windowNibName;
        }

        [Outlet("window")]
        public NSWindow Window
        {
            get
            {
                if (!loaded && windowNibName != null)
                {
                    loaded = true;
                    NibLoader.Load(windowNibName, this);
                }
                return window;
            }
            private set { window = value; }
        }
    }

    public class NSButton : NSObject
    {
        internal string Title { get; set; }
        internal Action Pressed { get; set; } = () => { };
    }

    public class NSTextField : NSObject
    {
        public string StringValue { get; set; }
        internal bool Editable { get; set; }
    }

    public class NSSecureTextField : NSTextField
    {
    }

    public class NSAlert : NSObject
    {
        public string MessageText { get; set; }
        public string InformativeText { get; set; }

        /// <summary>
        /// Whatever line is typed, this stub always returns the same value, whereas a real alert
        /// returns a code that depends on which button was clicked.
        /// </summary>
        public nint RunModal()
        {
            NSApplication.Screen.WriteLine(MessageText);
            NSApplication.Screen.WriteLine(InformativeText);
            NSApplication.Screen.WriteLine("[OK]");
            NSApplication.ReadLine();
            return 1000;
        }
    }

    public class NSOpenPanel : NSObject
    {
        public static NSOpenPanel OpenPanel
        {
            get { return new NSOpenPanel(); }
        }

        public bool CanChooseFiles { get; set; }
        public bool CanChooseDirectories { get; set; }
        public string[] AllowedFileTypes { get; set; }
        public NSUrl[] Urls { get; private set; }

        /// <summary>
        /// Reads a path with an allowed extension and returns 1, or an empty line and returns 0.
        /// </summary>
        public nint RunModal()
        {
            // CanChooseFiles and CanChooseDirectories are ignored here, unlike the real panel,
            // which uses them to decide what can be picked.
            while (true)
            {
                NSApplication.Screen.WriteLine("Choose a file of type " + string.Join(", ", AllowedFileTypes) + ":");
                var path = NSApplication.ReadLine();
                if (path.Length == 0)
                {
                    return 0;
                }
                if (AllowedFileTypes.Contains(Path.GetExtension(path).TrimStart('.')))
                {
                    Urls = new[] {new NSUrl(Path.GetFullPath(path))};
                    return 1;
                }
            }
        }
    }

    /// <summary>
    /// Loads an interface file, &lt;name&gt;.xib beside the program, with the object handed in as
    /// File's Owner.
    /// </summary>
    internal static class NibLoader
    {
        internal static void Load(string name, NSObject owner)
        {
            var document = XDocument.Load(Path.Combine(AppContext.BaseDirectory, name + ".xib"));
            var objects = new Dictionary<XElement, NSObject>();
            var made = new List<NSObject>();
            foreach (var element in document.Descendants())
            {
                var obj = Make(element, owner);
                if (obj == null)
                {
                    continue;
                }
                objects[element] = obj;
                if (obj != owner && obj != NSApplication.SharedApplication)
                {
                    made.Add(obj);
                    var window = element.Ancestors("window").FirstOrDefault();
                    if (window != null)
                    {
                        ((NSWindow) objects[window]).Subviews.Add(obj);
                    }
                }
            }

            var byId = objects.ToDictionary(pair => (string) pair.Key.Attribute("id"), pair => pair.Value);
            foreach (var pair in objects)
            {
                var holder = pair.Value;
                foreach (var outlet in pair.Key.Elements("connections").Elements("outlet"))
                {
                    var property = Members(holder).OfType<PropertyInfo>()
                        .First(p => p.GetCustomAttribute<OutletAttribute>() != null && (p.GetCustomAttribute<OutletAttribute>().Name ?? p.Name) == (string) outlet.Attribute("property"));
                    property.SetValue(holder, byId[(string) outlet.Attribute("destination")]);
                }
                foreach (var action in pair.Key.Elements("connections").Elements("action"))
                {
                    var target = byId[(string) action.Attribute("target")];
                    var method = Members(target).OfType<MethodInfo>()
                        .First(m => m.GetCustomAttribute<ActionAttribute>()?.Selector == (string) action.Attribute("selector"));
                    ((NSButton) holder).Pressed = () => method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] {holder}, null);
                }
            }
            foreach (var obj in made)
            {
                obj.AwakeFromNib();
            }
        }

        /// <summary>
        /// id -1 (First Responder) is skipped, -2 is File's Owner and -3 the application; a
        /// customClass is the [Register] name of a class in the loaded assemblies.
        /// </summary>
        private static NSObject Make(XElement element, NSObject owner)
        {
            switch ((string) element.Attribute("id"))
            {
                case "-1":
                    return null;
                case "-2":
                    return owner;
                case "-3":
                    return NSApplication.SharedApplication;
            }
            var cell = element.Elements().FirstOrDefault(e => (string) e.Attribute("key") == "cell");
            var customClass = (string) element.Attribute("customClass");
            NSObject obj;
            if (customClass != null)
            {
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Xamarin.Mac"))
                    .SelectMany(a => a.GetTypes())
                    .First(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == customClass);
                obj = element.Name == "window"
                    ? (NSObject) Activator.CreateInstance(type, new NSCoder())
                    : (NSObject) Activator.CreateInstance(type, true);
            }
            else
            {
                switch (element.Name.LocalName)
                {
                    case "window":
                        obj = new NSWindow(new NSCoder());
                        break;
                    case "textField":
                        obj = new NSTextField();
                        break;
                    case "secureTextField":
                        obj = new NSSecureTextField();
                        break;
                    case "button":
                        obj = new NSButton();
                        break;
                    default:
                        return null;
                }
            }
            if (obj is NSWindow)
            {
                ((NSWindow) obj).Title = (string) element.Attribute("title");
            }
            if (obj is NSTextField)
            {
                ((NSTextField) obj).StringValue = (string) cell?.Attribute("title");
                ((NSTextField) obj).Editable = (string) cell?.Attribute("editable") == "YES";
            }
            if (obj is NSButton)
            {
                ((NSButton) obj).Title = (string) cell?.Attribute("title");
            }
            return obj;
        }

        /// <summary>
        /// Instance members of the type and its bases, private ones included, the most derived
        /// first.
        /// </summary>
        private static IEnumerable<MemberInfo> Members(NSObject obj)
        {
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                foreach (var member in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return member;
                }
            }
        }
    }
}
