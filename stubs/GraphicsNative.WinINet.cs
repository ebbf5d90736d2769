// Stand-in for wininet.dll over System.Net. SKELETON: filled in by the login/send work.
using System;

internal static unsafe partial class GraphicsNative
{
    public static int InternetCloseHandle(IntPtr h) { return 1; }
}
