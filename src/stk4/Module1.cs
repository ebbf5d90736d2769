/*
 * Declares the native functions the module calls: Win32 windowing and GDI, OpenGL and GLU,
 * WinINet, file and time APIs, multimedia timers and C runtime math. It adds ANSI forwarding
 * wrappers and float math helpers on top of them. It also keeps the module's start-up and shutdown
 * state. Initialize raises an app-domain count and stores a stage message in a GCHandle-backed
 * slot, so any failure is rethrown as a module-load exception. DomainUnload and Cleanup lower that
 * count, and the last one tears down the default domain. A reference-counted lock object held
 * through a GCHandle guards exit lists of 32 encoded slots, and GC-root helpers let unmanaged
 * structs hold a string or MainCanvas.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using Microsoft.VisualC;
using Microsoft.Win32;

internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps this static at one address for its lifetime, as it does for each
	/// field below. DomainUnload sets this to 1 with Interlocked.Exchange, so only the first unload
	/// call does teardown. ResetDomainUninitialized puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int DomainUninitialized;

	/// <summary>
	/// vd resets this to Progress.State.NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State su;

	/// <summary>
	/// uz resets this to false.
	/// </summary>
	[FixedAddressValueType]
	internal static bool sz;

	/// <summary>
	/// vb resets this to Progress.State.NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State td;

	/// <summary>
	/// While this is 0, DomainUnload returns at once without touching DomainUninitialized or
	/// AppDomainCount. ResetDomainInitialized clears it.
	/// </summary>
	[FixedAddressValueType]
	internal static int DomainInitialized;

	/// <summary>
	/// va resets this to Progress.State.NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State tj;

	/// <summary>
	/// vc resets this to Progress.State.NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State tm;

	/// <summary>
	/// Slot count of the app-domain exit list. _initatexit_app_domain sets it to 32 when it
	/// allocates the list's 128-byte buffer.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit list, stored in the form returned by _encode_pointer rather
	/// than as a plain address, so reading it as an address takes _decode_pointer first.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// End of the same list. _initatexit_app_domain sets it equal to the start, so the list begins
	/// with no entries between the two.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the at-exit lock object, or null when none is stored.
	/// AtExitLockGCHandle turns a non-null value back into a GCHandle.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* AtExitLockHandle;

	/// <summary>
	/// Counts AddRefAtExitLock calls not yet matched by ReleaseAtExitLock. When ReleaseAtExitLock
	/// brings it to 0, the lock is destroyed.
	/// </summary>
	[FixedAddressValueType]
	internal static int AtExitLockRefCount;

	/// <summary>
	/// This is marked as implemented in unmanaged code and has no DllImport, so it is not looked up
	/// in an external DLL. PreserveSig returns its uint result unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern unsafe static uint _WinMainCRTStartup();

	/// <summary>
	/// The opengl32, user32, gdi32, kernel32, wininet, winmm, glu32, comdlg32 and shell32 imports
	/// use StdCall, while the msvcrt and msvcm90 ones use Cdecl. Each convention has to match the
	/// export, or the stack is left unbalanced after the call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glLoadIdentity();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int EndPaint(HWND__* p0, tagPAINTSTRUCT* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static double sin(double p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int wglDeleteContext(HGLRC__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void* LocalFree(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int DestroyWindow(HWND__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int MoveToEx(HDC__* p0, int p1, int p2, tagPOINT* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glCallList(uint p0);

	/// <summary>
	/// Returns nonzero for an ordinary message, 0 when WM_QUIT is retrieved and -1 on error. The
	/// last two parameters filter by message number, and 0 for both accepts every message.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int GetMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glColor3f(float p0, float p1, float p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("wininet.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int InternetCloseHandle(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int CloseHandle(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int BitBlt(HDC__* p0, int p1, int p2, int p3, int p4, HDC__* p5, int p6, int p7, uint p8);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int GetVersionExA(_OSVERSIONINFOA* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("comdlg32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int GetOpenFileNameA(tagOFNA* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glEnable(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static ushort RegisterClassExA(tagWNDCLASSEXA* p0);

	/// <summary>
	/// The handle it returns is the parent of the handles from InternetConnectA and
	/// HttpOpenRequestA, and each of them is closed with InternetCloseHandle.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("wininet.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void* InternetOpenA(sbyte* p0, uint p1, sbyte* p2, sbyte* p3, uint p4);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void PostQuitMessage(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void glLightfv(uint p0, uint p1, float* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("wininet.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int HttpSendRequestA(void* p0, sbyte* p1, uint p2, void* p3, uint p4);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int FillRect(HDC__* p0, tagRECT* p1, HBRUSH__* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("comdlg32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int GetSaveFileNameA(tagOFNA* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glTranslatef(float p0, float p1, float p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int LineTo(HDC__* p0, int p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static uint SetTextColor(HDC__* p0, uint p1);

	/// <summary>
	/// Reserves p0 consecutive display-list names and returns the first one, or 0 when the range
	/// cannot be reserved. glCallList then runs a list by one of those names.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static uint glGenLists(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glViewport(int p0, int p1, int p2, int p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glMatrixMode(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("winmm.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static uint timeBeginPeriod(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int DeleteDC(HDC__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int Polygon(HDC__* p0, tagPOINT* p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HICON__* LoadIconA(HINSTANCE__* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HFONT__* CreateFontA(int p0, int p1, int p2, int p3, int p4, uint p5, uint p6, uint p7, uint p8, uint p9, uint p10, uint p11, uint p12, sbyte* p13);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int StretchBlt(HDC__* p0, int p1, int p2, int p3, int p4, HDC__* p5, int p6, int p7, int p8, int p9, uint p10);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HINSTANCE__* LoadLibraryA(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glScalef(float p0, float p1, float p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int GetClientRect(HWND__* p0, tagRECT* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static double acos(double p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HWND__* SetFocus(HWND__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int SendMessageA(HWND__* p0, uint p1, uint p2, int p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glCullFace(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static uint GetLastError();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glBlendFunc(uint p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HDC__* BeginPaint(HWND__* p0, tagPAINTSTRUCT* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("wininet.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void* HttpOpenRequestA(void* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte** p5, uint p6, uint p7);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glRotatef(float p0, float p1, float p2, float p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glPushMatrix();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int SetBkMode(HDC__* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int DeleteObject(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void* SelectObject(HDC__* p0, void* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HDC__* GetDC(HWND__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int TranslateMessage(tagMSG* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glPopMatrix();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe extern static void* memset(void* p0, int p1, uint p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HDC__* CreateCompatibleDC(HDC__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int FileTimeToSystemTime(_FILETIME* p0, _SYSTEMTIME* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int GetWindowTextA(HWND__* p0, sbyte* p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int wglMakeCurrent(HDC__* p0, HGLRC__* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glColor4f(float p0, float p1, float p2, float p3);

	/// <summary>
	/// GLboolean is a single byte: 0 turns depth-buffer writes off and any nonzero value turns them
	/// on.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glDepthMask(byte p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int SetWindowLongA(HWND__* p0, int p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HDC__* wglGetCurrentDC();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int MessageBoxA(HWND__* p0, sbyte* p1, sbyte* p2, uint p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int InvalidateRect(HWND__* p0, tagRECT* p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HBITMAP__* CreateCompatibleBitmap(HDC__* p0, int p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glBegin(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glDisable(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("winmm.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static uint timeGetTime();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HWND__* CreateWindowExA(uint p0, sbyte* p1, sbyte* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int ReleaseDC(HWND__* p0, HDC__* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("winmm.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static uint timeKillEvent(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("winmm.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static uint timeEndPeriod(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("glu32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void gluLookAt(double p0, double p1, double p2, double p3, double p4, double p5, double p6, double p7, double p8);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("wininet.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int InternetReadFile(void* p0, void* p1, uint p2, uint* p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int DefWindowProcA(HWND__* p0, uint p1, uint p2, int p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe extern static int atoi(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static sbyte* GetCommandLineA();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glFinish();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static uint FormatMessageA(uint p0, void* p1, uint p2, uint p3, sbyte* p4, uint p5, sbyte** p6);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("glu32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void gluPerspective(double p0, double p1, double p2, double p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glNormal3f(float p0, float p1, float p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glEnd();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HINSTANCE__* ShellExecuteA(HWND__* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, int p5);

	/// <summary>
	/// Builds one display list per glyph: p2 characters starting at character code p1, placed at
	/// consecutive list names from base p3. p7 may receive per-glyph metrics.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int wglUseFontOutlinesA(HDC__* p0, uint p1, uint p2, uint p3, float p4, float p5, int p6, _GLYPHMETRICSFLOAT* p7);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int FrameRect(HDC__* p0, tagRECT* p1, HBRUSH__* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int DispatchMessageA(tagMSG* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glVertex3i(int p0, int p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glOrtho(double p0, double p1, double p2, double p3, double p4, double p5);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("wininet.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void* InternetConnectA(void* p0, sbyte* p1, ushort p2, sbyte* p3, sbyte* p4, uint p5, uint p6, uint p7);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static int GetSystemMetrics(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int SystemTimeToFileTime(_SYSTEMTIME* p0, _FILETIME* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HPEN__* CreatePen(int p0, int p1, uint p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int ChoosePixelFormat(HDC__* p0, tagPIXELFORMATDESCRIPTOR* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void* LoadImageA(HINSTANCE__* p0, sbyte* p1, uint p2, int p3, int p4, uint p5);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static double cos(double p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static double sqrt(double p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HICON__* LoadCursorA(HINSTANCE__* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int SetPixelFormat(HDC__* p0, int p1, tagPIXELFORMATDESCRIPTOR* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int lstrlenA(sbyte* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int GetObjectA(void* p0, int p1, void* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glClearColor(float p0, float p1, float p2, float p3);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void* GetStockObject(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int SwapBuffers(HDC__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int lstrcmpA(sbyte* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glClear(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void* CreateFileA(sbyte* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HGLRC__* wglCreateContext(HDC__* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static double atan2(double p0, double p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static HBRUSH__* CreateSolidBrush(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static void glMaterialfv(uint p0, uint p1, float* p2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("opengl32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void glClearDepth(double p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public unsafe extern static int TextOutA(HDC__* p0, int p1, int p2, sbyte* p3, int p4);

	/// <summary>
	/// Like _WinMainCRTStartup, this has no DllImport and is declared as unmanaged code returning
	/// its pointer unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern unsafe static void* _getFiberPtrId();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void __security_init_cookie();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public extern static void Sleep(uint p0);

	/// <summary>
	/// Initialize calls this with the stage message read from the string GC root and the caught
	/// exception, after any needed Cleanup.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcm90.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static void ThrowModuleLoadException(string p0, Exception p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcm90.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static void ThrowModuleLoadException(string p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcm90.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static void wl();

	/// <summary>
	/// Cleanup uses this to report a failure during teardown together with the exception that
	/// started the teardown. Either argument may be null.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcm90.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static void ThrowNestedModuleLoadException(Exception p0, Exception p1);

	/// <summary>
	/// RegisterUnloadEvents passes DomainUnload here as the handler.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcm90.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static void RegisterModuleUninitializer(EventHandler p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public extern static void _cexit();

	/// <summary>
	/// Pairs with _decode_pointer. Both exit-list start pointers are stored through this call, so a
	/// value read from them has to be decoded before use as an address.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe extern static void* _encode_pointer(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe extern static void* _decode_pointer(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe extern static void* _encoded_null();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe extern static int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// FormatMessage, GetObject, GetMessage, DispatchMessage, SendMessage and MessageBox below each
	/// pass every argument unchanged to the matching ANSI import. Text goes in and out as
	/// single-byte sbyte buffers.
	/// </summary>
	internal unsafe static uint FormatMessage(uint dwFlags, void* lpSource, uint dwMessageId, uint dwLanguageId, sbyte* lpBuffer, uint nSize, sbyte** Arguments)
	{
		return FormatMessageA(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
	}

	internal unsafe static int GetObject(void* h, int c, void* pv)
	{
		return GetObjectA(h, c, pv);
	}

	internal unsafe static int GetMessage(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
	{
		return GetMessageA(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax);
	}

	internal unsafe static int DispatchMessage(tagMSG* lpMsg)
	{
		return DispatchMessageA(lpMsg);
	}

	internal unsafe static int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
	{
		return SendMessageA(hWnd, Msg, wParam, lParam);
	}

	internal unsafe static int MessageBox(HWND__* hWnd, sbyte* lpText, sbyte* lpCaption, uint uType)
	{
		return MessageBoxA(hWnd, lpText, lpCaption, uType);
	}

	/// <summary>
	/// Widens to double, calls the msvcrt acos and narrows the result: acosf(0f) gives about
	/// 1.5707964f.
	/// </summary>
	internal static float acosf(float _X)
	{
		return (float)acos(_X);
	}

	/// <summary>
	/// Y comes first, as in the C atan2, and the quadrant follows the signs of both arguments.
	/// atan2f(1f, 1f) gives about 0.7853982f and atan2f(-1f, -1f) about -2.3561945f.
	/// </summary>
	internal static float atan2f(float _Y, float _X)
	{
		return (float)atan2(_Y, _X);
	}

	/// <summary>
	/// Widens to double for msvcrt sqrt and narrows back: sqrtf(2f) gives about 1.4142135f.
	/// </summary>
	internal static float sqrtf(float _X)
	{
		return (float)sqrt((double)_X);
	}

	/// <summary>
	/// A float argument binds to this overload, an exact match, rather than the double import, so
	/// sqrt(9f) returns 3f as a float by way of sqrtf.
	/// </summary>
	internal static float sqrt(float _X)
	{
		return sqrtf(_X);
	}

	/// <summary>
	/// Detaches the calling thread's OpenGL context, deletes g_hRC if it is set, and releases the
	/// device context back to hWnd.
	/// </summary>
	internal unsafe static void releaseOpenGL(HWND__* hWnd)
	{
		// The DC is read before the context is cleared, because with no context current
		// wglGetCurrentDC returns null and there would be nothing to release.
		HDC__* hDC = wglGetCurrentDC();
		// Making no context current comes first, so the rendering context is no longer current on
		// this thread when wglDeleteContext runs.
		wglMakeCurrent(null, null);
		if (g_hRC != null)
		{
			wglDeleteContext(g_hRC);
		}
		if (hDC != null)
		{
			// ReleaseDC pairs the DC with hWnd, so hWnd has to be the window that DC was obtained
			// from.
			ReleaseDC(hWnd, hDC);
		}
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and writes its value into the first pointer-sized
	/// slot of the struct. That lets unmanaged memory refer to a managed MainCanvas.
	/// SetMainCanvasGCRoot fills the target later, and FreeMainCanvasGCRoot releases the handle.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static MainCanvasGCRoot* InitMainCanvasGCRoot(MainCanvasGCRoot* pVoltMem)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(void**)pVoltMem = value.ToPointer();
		return pVoltMem;
	}

	/// <summary>
	/// Frees the stored handle and nulls the slot. After this, Set, Get or Deref on the same root
	/// would convert a zero value to a GCHandle and throw, so InitMainCanvasGCRoot must run again
	/// before reuse.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeMainCanvasGCRoot(MainCanvasGCRoot* root)
	{
		IntPtr value = new IntPtr(*(int*)root);
		((GCHandle)value).Free();
		*(void**)root = null;
	}

	/// <summary>
	/// GCHandle is a struct, but setting Target writes the runtime's handle entry, so changing this
	/// local copy updates what the root refers to. The same root pointer is returned so calls can
	/// be chained.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static MainCanvasGCRoot* SetMainCanvasGCRoot(MainCanvasGCRoot* root, MainCanvas target)
	{
		nint value = new IntPtr(*(int*)root);
		GCHandle handle = (GCHandle)value;
		handle.Target = target;
		return root;
	}

	/// <summary>
	/// Returns the current target cast to MainCanvas, or null when no target has been set since
	/// InitMainCanvasGCRoot.
	/// </summary>
	internal unsafe static MainCanvas GetMainCanvasGCRoot(MainCanvasGCRoot* root)
	{
		nint value = new IntPtr(*(int*)root);
		return (MainCanvas)((GCHandle)value).Target;
	}

	/// <summary>
	/// Has the same body as GetMainCanvasGCRoot, so the two are interchangeable for reading the
	/// target.
	/// </summary>
	internal unsafe static MainCanvas DerefMainCanvasGCRoot(MainCanvasGCRoot* root)
	{
		nint value = new IntPtr(*(int*)root);
		return (MainCanvas)((GCHandle)value).Target;
	}

	/// <summary>
	/// Checks the two reason fields in order. __native_dllmain_reason equal to uint.MaxValue gives
	/// true. Otherwise, __native_vcclrit_reason different from uint.MaxValue gives true. Otherwise
	/// a dllmain reason of 1 or 0 gives false and any other value, such as 2, gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeForManagedCode()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1 && __native_dllmain_reason != 0;
	}

	/// <summary>
	/// Ignores cookie and returns 0. Its void*-to-int shape matches
	/// UninitializeDefaultDomainCallback.
	/// </summary>
	internal unsafe static int DoNothing(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when the per-process part exists but is not initialized. It is also true when the
	/// native part exists, is not initialized, and its startup state is still __uninitialized. So a
	/// native part already in another startup state gives false for that half.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		return (HasPerProcess() && !InitializedPerProcess) || (HasNative() && !InitializedNative && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	/// <summary>
	/// Once this is 0, DomainUnload skips all teardown until DomainInitialized is made nonzero
	/// again.
	/// </summary>
	internal static void ResetDomainInitialized()
	{
		DomainInitialized = 0;
	}

	/// <summary>
	/// Clearing this lets a later DomainUnload pass its Interlocked.Exchange check once more.
	/// </summary>
	internal static void ResetDomainUninitialized()
	{
		DomainUninitialized = 0;
	}

	internal static void uz()
	{
		sz = false;
	}

	internal static void va()
	{
		tj = Progress.State.NotStarted;
	}

	internal static void vb()
	{
		td = Progress.State.NotStarted;
	}

	internal static void vc()
	{
		tm = Progress.State.NotStarted;
	}

	internal static void vd()
	{
		su = Progress.State.NotStarted;
	}

	/// <summary>
	/// The message is stored in the handle before the core call. If that call fails, this is the
	/// text GetStringGCRoot returns, unless a later step replaces it first.
	/// </summary>
	internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* pEHTable)
	{
		SetStringGCRoot((StringGCRoot*)pEHTable, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultAppDomainCore();
	}

	/// <summary>
	/// Sets the failure message for this stage, then hands DomainUnload to
	/// RegisterModuleUninitializer so it runs on unload.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(LanguageSupport* pEHTable)
	{
		SetStringGCRoot((StringGCRoot*)pEHTable, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(DomainUnload);
	}

	/// <summary>
	/// Runs the app-domain exit callbacks. Cleanup calls this after lowering AppDomainCount.
	/// </summary>
	internal static void UninitializeAppDomain()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the process exit callbacks and clears InitializedPerProcess. _cexit is called only when
	/// this module started the native runtime, and only then is the startup state put back to
	/// __uninitialized, so NeedsInitialization can report true again. InitializedNative is cleared
	/// in every case, and 0 is always returned.
	/// </summary>
	internal unsafe static int UninitializeDefaultDomainCallback(void* cookie)
	{
		_exit_callback();
		InitializedPerProcess = false;
		if (StartedNativeRuntime)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			StartedNativeRuntime = false;
		}
		InitializedNative = false;
		return 0;
	}

	/// <summary>
	/// Unload handler registered through RegisterUnloadEvents. Each domain runs its exit callbacks,
	/// and the domain that brings AppDomainCount to zero also tears down the default domain.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		// If DomainInitialized is 0, the Exchange is never evaluated. Otherwise only the caller
		// that swaps DomainUninitialized from 0 to 1 gets in, so a second unload call for the same
		// domain does nothing.
		if (DomainInitialized != 0 && Interlocked.Exchange(ref DomainUninitialized, 1) == 0)
		{
			// With two domains loaded, AppDomainCount goes from 2 to 1 on the first unload, so
			// only app exit callbacks run. The second unload takes it from 1 to 0 and also calls
			// UninitializeDefaultDomain.
			int num = Interlocked.Decrement(ref AppDomainCount);
			bool p = num == 0;
			_app_exit_callback();
			if (p)
			{
				UninitializeDefaultDomain();
			}
		}
	}

	/// <summary>
	/// Undoes the AppDomainCount increment from Initialize after a failed start, in the same order
	/// as DomainUnload. It is only called when Initialize's flag shows the increment happened.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void Cleanup(LanguageSupport* pEHTable, Exception innerException)
	{
		try
		{
			// Reaching 0 means no domain still counts on the module, so the default domain is torn
			// down as well, after the app-domain callbacks.
			int num = Interlocked.Decrement(ref AppDomainCount);
			bool flag = num == 0;
			UninitializeAppDomain();
			if (flag)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception innerException2)
		{
			ThrowNestedModuleLoadException(innerException, innerException2);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Raises AppDomainCount, runs InitializeCore, and turns any failure into a module-load
	/// exception carrying the current stage message. Cleanup runs first when the count was already
	/// raised.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Initialize(LanguageSupport* pEHTable)
	{
		bool flag = false;
		// Prepares the constrained region ahead of time, so the code in its finally blocks is
		// compiled before the try is entered.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetStringGCRoot((StringGCRoot*)pEHTable, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment sits in the finally of an empty try inside a constrained region.
			// Finally blocks there are not cut short by a thread abort, so the count and flag
			// always change together.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref AppDomainCount);
				flag = true;
			}
			// Any exception from here on reaches the handlers below with flag already true.
			InitializeCore(pEHTable);
		}
		catch (Exception ex)
		{
			// Cleanup runs only after the increment, so a failure while storing the first message
			// does not lower AppDomainCount below where it started.
			if (flag)
			{
				Cleanup(pEHTable, ex);
			}
			// The stored message is whatever the last stage put there, so the load exception names
			// the point where initialization stopped.
			ThrowModuleLoadException(GetStringGCRoot((StringGCRoot*)pEHTable), ex);
		}
		catch
		{
			if (flag)
			{
				Cleanup(pEHTable, null);
			}
			ThrowModuleLoadException(GetStringGCRoot((StringGCRoot*)pEHTable), null);
		}
	}

	/// <summary>
	/// The LanguageSupport block is used as a string GC root, so constructing it only allocates
	/// that handle. DestroyLanguageSupport frees it and must be the last call on the block.
	/// </summary>
	internal unsafe static LanguageSupport* ConstructLanguageSupport(LanguageSupport* pEHTable)
	{
		InitStringGCRoot((StringGCRoot*)pEHTable);
		return pEHTable;
	}

	internal unsafe static void DestroyLanguageSupport(LanguageSupport* pEHTable)
	{
		FreeStringGCRoot((StringGCRoot*)pEHTable);
	}

	/// <summary>
	/// Same pattern as InitMainCanvasGCRoot: a GCHandle with no target is written into the struct's
	/// first slot, ready for SetStringGCRoot.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static StringGCRoot* InitStringGCRoot(StringGCRoot* pEHContext)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(void**)pEHContext = value.ToPointer();
		return pEHContext;
	}

	/// <summary>
	/// Frees the handle and nulls the slot. Any Set or Get on this root afterwards would throw when
	/// converting the zero value, until InitStringGCRoot runs again.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeStringGCRoot(StringGCRoot* pEHContext)
	{
		IntPtr value = new IntPtr(*(int*)pEHContext);
		((GCHandle)value).Free();
		*(void**)pEHContext = null;
	}

	/// <summary>
	/// Updates the target through a copy of the handle. That works because Target is stored in the
	/// runtime's handle entry, not in the struct. A later message replaces the earlier one.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static StringGCRoot* SetStringGCRoot(StringGCRoot* pEHContext, string msg)
	{
		nint value = new IntPtr((void*)(*(int*)pEHContext));
		GCHandle handle = (GCHandle)value;
		handle.Target = msg;
		return pEHContext;
	}

	/// <summary>
	/// Returns the last stored message, or null when none has been set since InitStringGCRoot.
	/// </summary>
	internal unsafe static string GetStringGCRoot(StringGCRoot* pEHContext)
	{
		nint value = new IntPtr((void*)(*(int*)pEHContext));
		return (string)((GCHandle)value).Target;
	}

	/// <summary>
	/// Returns the handle boxed as ValueType, or null when AtExitLockHandle is null, so an unset
	/// lock gives null rather than a zero-valued GCHandle.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType AtExitLockGCHandle()
	{
		if (AtExitLockHandle != null)
		{
			IntPtr value = new IntPtr(AtExitLockHandle);
			return GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// True only when GetAtExitLock returns an object. The enter, exit and alloc helpers below all
	/// use this check before touching the lock.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsAtExitLockInitialized()
	{
		return GetAtExitLock() != null;
	}

	/// <summary>
	/// The first call finds no lock, creates a new object, and resets the handle and the count
	/// before incrementing, so the count starts at 1. Each later call only adds 1: three calls give
	/// 3.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void AddRefAtExitLock()
	{
		if (!IsAtExitLockInitialized())
		{
			object value = new object();
			// The handle field is cleared before SetAtExitLock stores the new object, so nothing
			// left from an earlier lock is reused.
			AtExitLockHandle = null;
			SetAtExitLock(value);
			AtExitLockRefCount = 0;
		}
		AtExitLockRefCount++;
	}

	/// <summary>
	/// Returns false without blocking when there is no lock object. ExitAtExitLock should follow
	/// only a true result, because Monitor.Exit on an object the thread does not hold throws
	/// SynchronizationLockException.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterAtExitLock()
	{
		bool result = false;
		if (IsAtExitLockInitialized())
		{
			Monitor.Enter(GetAtExitLock());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Releases the monitor taken by EnterAtExitLock. It returns false and does nothing when there
	/// is no lock object.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ExitAtExitLock()
	{
		bool result = false;
		if (IsAtExitLockInitialized())
		{
			Monitor.Exit(GetAtExitLock());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Takes a reference and reports whether a lock object now exists. Both _initatexit functions
	/// allocate their exit list only when this is true.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AllocAtExitLock()
	{
		AddRefAtExitLock();
		return IsAtExitLockInitialized();
	}

	/// <summary>
	/// Each call undoes one AddRefAtExitLock. A count of 2 drops to 1 and keeps the lock, and a
	/// count of 1 drops to 0 and destroys it.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseAtExitLock()
	{
		AtExitLockRefCount--;
		if (AtExitLockRefCount == 0)
		{
			DestroyAtExitLock();
		}
	}

	/// <summary>
	/// Returns 1 once the lock is referenced and the list is allocated, and 0 when AllocAtExitLock
	/// reports no lock, in which case nothing is allocated.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int num = 0;
		if (AllocAtExitLock())
		{
			// 128 bytes shared by the 32 slots set below gives 4 bytes per slot.
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			// The end starts equal to the encoded start, so the list holds no entries between the
			// two.
			__onexitend_m = __onexitbegin_m;
			__exit_list_size_m = 32u;
			num = 1;
		}
		return num;
	}

	/// <summary>
	/// Sets up the app-domain exit list the same way as _initatexit_m. It returns 1 whether or not
	/// the lock was allocated, and when it was not, the list fields keep their previous values.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (AllocAtExitLock())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Finds the module through the type ThisModule, so tokens resolved with this handle refer to
	/// this module's metadata.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle ThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The pointer argument is read as a metadata method token, not as an address. It is narrowed
	/// to int, resolved in this module, and the entry point from GetFunctionPointer is returned as
	/// a callable pointer.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
	{
		IntPtr intPtr = ThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
		return (delegate*<void*>)intPtr.ToPointer();
	}
}
