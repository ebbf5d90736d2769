// Stand-in for the Win32 SDK's handle and struct types (windef.h, winuser.h, wingdi.h, winbase.h)
// that the C++/CLI module names in its signatures. Handles are opaque; nothing reads their fields here.
internal struct HDC__ { public int unused; }
internal struct HWND__ { public int unused; }
internal struct HFONT__ { public int unused; }
internal struct HBITMAP__ { public int unused; }
internal struct HPEN__ { public int unused; }
internal struct HBRUSH__ { public int unused; }
internal struct HGLRC__ { public int unused; }
internal struct HINSTANCE__ { public int unused; }
internal struct HICON__ { public int unused; }
internal struct HMENU__ { public int unused; }
internal struct tagMSG { }
internal struct tagRECT { public int left, top, right, bottom; }
internal struct tagPOINT { public int x, y; }
internal struct tagPAINTSTRUCT { }
internal struct tagPIXELFORMATDESCRIPTOR { }
internal struct tagWNDCLASSEXA { }
internal struct tagOFNA { }
internal struct _OVERLAPPED { }
internal struct _FILETIME { }
internal struct _SYSTEMTIME { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct _OSVERSIONINFOA { }
internal struct _GLYPHMETRICSFLOAT { }
internal struct _EXCEPTION_POINTERS { }
