// Stand-in for the C++/CLI runtime start-up internals (msvcm's <CrtImplementationDetails>) that
// Module1 refers to. Declarations only: the game is started by Program.Main, nothing here runs.
using System;

internal class Progress
{
    internal enum State { NotStarted, Started, Completed }
}

internal struct LanguageSupport { public int unused; }
internal struct ci { public int unused; }
internal struct bh { public int unused; }
internal class ThisModule { }
internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

namespace j { }

namespace e
{
    // C++ char[16][256]
    internal unsafe struct al { public fixed sbyte v[16 * 256]; }
}

internal unsafe partial class Module1
{
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static bool tq, ts, tw;
    internal static int tt;
    internal static delegate*<void>* ue;
    internal static delegate*<void>* uf;
    internal static uint ud;
    internal static object vz() { return null; }
    internal static void vy(object o) { }
    internal static void wa() { }
    internal static void vn() { }
    internal static void vk(LanguageSupport* p) { }
    internal static void uw() { }
    internal static bool ut() { return false; }
    internal static bool uu() { return false; }
    internal static void _app_exit_callback() { }
    internal static void _exit_callback() { }
}
