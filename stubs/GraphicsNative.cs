// Stand-in for the Windows libraries the game calls (gdi32, user32, opengl32/glu32 + wgl, wininet,
// kernel32 files, winmm). Only the members the code calls. SKELETON: filled in by the GDI/GL work.
using System;
using System.Runtime.InteropServices;

internal static unsafe partial class GraphicsNative
{
    // ---- GDI ----
    public static IntPtr CreatePen(int style, int width, uint color) { return IntPtr.Zero; }
    public static IntPtr CreateSolidBrush(uint color) { return IntPtr.Zero; }
    public static HFONT__* CreateFontA(int h, int w, int esc, int orient, int weight, uint italic, uint underline, uint strike, uint charset, uint outPrec, uint clipPrec, uint quality, uint pitch, sbyte* face) { return null; }
    public static IntPtr SelectObject(IntPtr hdc, IntPtr obj) { return IntPtr.Zero; }
    public static IntPtr SelectObject(IntPtr hdc, void* obj) { return SelectObject(hdc, (IntPtr)obj); }
    public static int DeleteObject(IntPtr obj) { return 1; }
    public static int DeleteObject(void* obj) { return DeleteObject((IntPtr)obj); }
    public static int MoveToEx(IntPtr hdc, int x, int y, IntPtr pt) { return 1; }
    public static int LineTo(IntPtr hdc, int x, int y) { return 1; }
    public static int FillRect(IntPtr hdc, tagRECT* rc, IntPtr hbr) { return 1; }
    public static int FrameRect(IntPtr hdc, tagRECT* rc, IntPtr hbr) { return 1; }
    public static int Polygon(IntPtr hdc, tagPOINT* pt, int n) { return 1; }
    public static uint SetTextColor(IntPtr hdc, uint color) { return 0; }
    public static int SetBkMode(IntPtr hdc, int mode) { return 0; }
    public static int TextOutA(IntPtr hdc, int x, int y, sbyte* s, int n) { return 1; }
    public static int lstrlenA(sbyte* s) { int n = 0; if (s != null) while (s[n] != 0) n++; return n; }
    public static IntPtr CreateCompatibleDC(IntPtr hdc) { return IntPtr.Zero; }
    public static IntPtr CreateCompatibleBitmap(IntPtr hdc, int w, int h) { return IntPtr.Zero; }
    public static int BitBlt(IntPtr dst, int x, int y, int w, int h, IntPtr src, int sx, int sy, uint rop) { return 1; }
    public static int StretchBlt(IntPtr dst, int x, int y, int w, int h, IntPtr src, int sx, int sy, int sw, int sh, uint rop) { return 1; }
    public static int DeleteDC(IntPtr hdc) { return 1; }
    public static int InvalidateRect(IntPtr hwnd, int rc, int erase) { return 1; }

    // ---- kernel32 / winmm ----
    public static IntPtr CreateFileA(sbyte* name, uint access, uint share, IntPtr sa, uint disposition, uint flags, IntPtr template) { return IntPtr.Zero; }
    public static int ReadFile(IntPtr h, void* buf, uint n, uint* read, _OVERLAPPED* ov) { *read = 0; return 0; }
    public static int WriteFile(IntPtr h, void* buf, uint n, uint* written, _OVERLAPPED* ov) { *written = 0; return 0; }
    public static int CloseHandle(IntPtr h) { return 1; }
    public static uint timeGetTime() { return (uint)Environment.TickCount; }

}
