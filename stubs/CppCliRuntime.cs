// Stand-in for the C++/CLI runtime start-up internals (msvcm's <CrtImplementationDetails>) that
// Module1 refers to. Declarations only: the game is started by Program.Main, nothing here runs.
using System;

internal class Progress
{
    internal enum State { NotStarted, Started, Completed }
}

internal struct LanguageSupport { public int unused; }
internal struct StringGCRoot { public int unused; }
internal struct MainCanvasGCRoot { public int unused; }
internal class ThisModule { }
internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

// C++ char[16][256]
internal unsafe struct CharArray16x256 { public fixed sbyte v[16 * 256]; }

internal unsafe partial class Module1
{
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static bool InitializedPerProcess, InitializedNative, StartedNativeRuntime;
    internal static int AppDomainCount;
    internal static delegate*<void>* __onexitbegin_m;
    internal static delegate*<void>* __onexitend_m;
    internal static uint __exit_list_size_m;
    /// <summary>
    /// Returns null, and SetAtExitLock discards its argument here, whereas the C++/CLI runtime's
    /// pair stores the at-exit lock object and gives that same object back.
    /// </summary>
    internal static object GetAtExitLock() { return null; }
    internal static void SetAtExitLock(object o) { }
    internal static void DestroyAtExitLock() { }
    internal static void UninitializeDefaultDomain() { }
    internal static void InitializeCore(LanguageSupport* p) { }
    internal static void InitializeDefaultAppDomainCore() { }
    internal static bool HasPerProcess() { return false; }
    internal static bool HasNative() { return false; }
    internal static void _app_exit_callback() { }
    internal static void _exit_callback() { }
}
