// Stand-in for Mono.Android types and namespaces that the project's files import and use nothing
// from: one type each, so those using lines (and using static lines) stay.
namespace Android.Runtime
{
    /// <summary>Keeps a member from being trimmed; nothing is trimmed here.</summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class PreserveAttribute : System.Attribute
    {
    }
}

namespace Android.Hardware.Usb
{
    public class UsbManager
    {
    }
}

namespace Android.Preferences
{
    public class PreferenceManager
    {
    }
}

namespace Android.Provider
{
    public static class DocumentsContract
    {
    }
}

namespace Android.Security.Identity
{
    public class IdentityCredentialStore
    {
    }
}

namespace Android.App
{
    public class ActivityManager
    {
    }
}

namespace Java.Util.Jar
{
    public class Attributes
    {
    }
}

namespace Java.Nio
{
    public sealed class ByteOrder
    {
    }
}
