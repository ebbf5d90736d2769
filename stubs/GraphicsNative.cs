// Stand-in for the Windows libraries the game calls (gdi32, user32, kernel32 files, winmm); GL and
// WinINet are in their own files. Only the members the code calls. GDI draws with System.Drawing
// (libgdiplus) into bitmaps; files go through System.IO. A handle is a key of m_objs, never
// dereferenced (HFONT__* is the same key cast to a pointer). Colours are COLORREF 0x00BBGGRR.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using SD = System.Drawing;

internal static unsafe partial class GraphicsNative
{
    class DC
    {
        public IntPtr m_hBmp, m_hPen, m_hBrush, m_hFont;
        public SD.Graphics m_g;
        public uint m_iTextColor;
        public int m_iBkMode = 2;
        public int m_iX, m_iY;
    }

    static ConcurrentDictionary<IntPtr, object> m_objs = new ConcurrentDictionary<IntPtr, object>();
    static int m_iLast = 0x100;
    static System.Text.Encoding m_sjis = System.Text.Encoding.GetEncoding(932);
    static IntPtr m_hStockPen = newObj(new SD.Pen(SD.Color.Black));
    static IntPtr m_hStockBrush = newObj(new SD.SolidBrush(SD.Color.White));
    static IntPtr m_hStockFont = newObj(newFont(16));
    static IntPtr m_hStockBmp = newObj(new SD.Bitmap(1, 1));

    static IntPtr newObj(object o)
    {
        IntPtr h = (IntPtr)Interlocked.Increment(ref m_iLast);
        m_objs[h] = o;
        return h;
    }

    static T get<T>(IntPtr h) where T : class
    {
        object o;
        m_objs.TryGetValue(h, out o);
        return o as T;
    }

    static SD.Color toColor(uint c)
    {
        return SD.Color.FromArgb((int)(c & 255), (int)((c >> 8) & 255), (int)((c >> 16) & 255));
    }

    // fontconfig's monospace font, its cell (ascent + descent) h pixels as CreateFontA(h > 0) asks
    static SD.Font newFont(int h)
    {
        SD.FontFamily f = new SD.FontFamily("monospace");
        float em = h * f.GetEmHeight(SD.FontStyle.Regular) / (float)(f.GetCellAscent(SD.FontStyle.Regular) + f.GetCellDescent(SD.FontStyle.Regular));
        return new SD.Font(f, em > 0 ? em : 1, SD.GraphicsUnit.Pixel);
    }

    // ---- GDI ----
    public static IntPtr CreatePen(int style, int width, uint color) { return newObj(new SD.Pen(toColor(color), width < 1 ? 1 : width)); }
    public static IntPtr CreateSolidBrush(uint color) { return newObj(new SD.SolidBrush(toColor(color))); }
    /// <summary>
    /// Only the height is used: weight, width, italic and the face name are ignored, and the font
    /// is always monospace. A negative h is also taken as the cell height, whereas GDI takes a
    /// negative h as the character height without internal leading.
    /// </summary>
    public static HFONT__* CreateFontA(int h, int w, int esc, int orient, int weight, uint italic, uint underline, uint strike, uint charset, uint outPrec, uint clipPrec, uint quality, uint pitch, sbyte* face) { return (HFONT__*)newObj(newFont(h < 0 ? -h : h)); }

    public static IntPtr SelectObject(IntPtr hdc, IntPtr obj)
    {
        DC dc = get<DC>(hdc);
        object o = get<object>(obj);
        IntPtr prev = IntPtr.Zero;
        if (dc == null || o == null)
        {
            return prev;
        }

        if (o is SD.Bitmap)
        {
            prev = dc.m_hBmp;
            dc.m_hBmp = obj;
            if (dc.m_g != null)
            {
                dc.m_g.Dispose();
            }

            dc.m_g = SD.Graphics.FromImage((SD.Bitmap)o);
            dc.m_g.PixelOffsetMode = SD.Drawing2D.PixelOffsetMode.Half;
            dc.m_g.InterpolationMode = SD.Drawing2D.InterpolationMode.NearestNeighbor;
            dc.m_g.CompositingMode = SD.Drawing2D.CompositingMode.SourceCopy;
        }
        else if (o is SD.Pen)
        {
            prev = dc.m_hPen;
            dc.m_hPen = obj;
        }
        else if (o is SD.Brush)
        {
            prev = dc.m_hBrush;
            dc.m_hBrush = obj;
        }
        else if (o is SD.Font)
        {
            prev = dc.m_hFont;
            dc.m_hFont = obj;
        }

        return prev;
    }

    public static IntPtr SelectObject(IntPtr hdc, void* obj) { return SelectObject(hdc, (IntPtr)obj); }

    public static int DeleteObject(IntPtr obj)
    {
        object o;
        if (obj == m_hStockPen || obj == m_hStockBrush || obj == m_hStockFont || obj == m_hStockBmp || !m_objs.TryRemove(obj, out o))
        {
            return 0;
        }

        ((IDisposable)o).Dispose();
        return 1;
    }

    public static int DeleteObject(void* obj) { return DeleteObject((IntPtr)obj); }

    public static int MoveToEx(IntPtr hdc, int x, int y, IntPtr pt)
    {
        DC dc = get<DC>(hdc);
        // The pt argument is ignored here. GDI's MoveToEx stores the previous position there when
        // it is not null.
        dc.m_iX = x;
        dc.m_iY = y;
        return 1;
    }

    // Bresenham from the current position, without the end point as GDI draws it
    public static int LineTo(IntPtr hdc, int x, int y)
    {
        DC dc = get<DC>(hdc);
        SD.Bitmap bmp = get<SD.Bitmap>(dc.m_hBmp);
        SD.Pen pen = get<SD.Pen>(dc.m_hPen) ?? get<SD.Pen>(m_hStockPen);
        int x0 = dc.m_iX, y0 = dc.m_iY, dx = Abs(x - x0), dy = -Abs(y - y0), sx = x0 < x ? 1 : -1, sy = y0 < y ? 1 : -1, e = dx + dy, e2;
        while (x0 != x || y0 != y)
        {
            if (x0 >= 0 && y0 >= 0 && x0 < bmp.Width && y0 < bmp.Height)
            {
                // Every line is one pixel wide in the pen's colour, whatever the pen's width or
                // style, unlike GDI, which draws with the pen's width.
                bmp.SetPixel(x0, y0, pen.Color);
            }

            e2 = 2 * e;
            if (e2 >= dy)
            {
                e += dy;
                x0 += sx;
            }

            if (e2 <= dx)
            {
                e += dx;
                y0 += sy;
            }
        }

        dc.m_iX = x;
        dc.m_iY = y;
        return 1;
    }

    static int Abs(int v) { return v < 0 ? -v : v; }

    public static int FillRect(IntPtr hdc, tagRECT* rc, IntPtr hbr)
    {
        get<DC>(hdc).m_g.FillRectangle(get<SD.Brush>(hbr), rc->left, rc->top, rc->right - rc->left, rc->bottom - rc->top);
        return 1;
    }

    public static int FrameRect(IntPtr hdc, tagRECT* rc, IntPtr hbr)
    {
        SD.Graphics g = get<DC>(hdc).m_g;
        SD.Brush br = get<SD.Brush>(hbr);
        int w = rc->right - rc->left, h = rc->bottom - rc->top;
        g.FillRectangle(br, rc->left, rc->top, w, 1);
        g.FillRectangle(br, rc->left, rc->bottom - 1, w, 1);
        g.FillRectangle(br, rc->left, rc->top, 1, h);
        g.FillRectangle(br, rc->right - 1, rc->top, 1, h);
        return 1;
    }

    public static int Polygon(IntPtr hdc, tagPOINT* pt, int n)
    {
        DC dc = get<DC>(hdc);
        SD.Point[] p = new SD.Point[n];
        for (int i = 0; i < n; i++)
        {
            p[i] = new SD.Point(pt[i].x, pt[i].y);
        }

        dc.m_g.FillPolygon(get<SD.Brush>(dc.m_hBrush) ?? get<SD.Brush>(m_hStockBrush), p);
        dc.m_g.DrawPolygon(get<SD.Pen>(dc.m_hPen) ?? get<SD.Pen>(m_hStockPen), p);
        return 1;
    }

    public static uint SetTextColor(IntPtr hdc, uint color)
    {
        DC dc = get<DC>(hdc);
        uint prev = dc.m_iTextColor;
        dc.m_iTextColor = color;
        return prev;
    }

    // only TRANSPARENT (1) is used: the background is never filled
    public static int SetBkMode(IntPtr hdc, int mode)
    {
        DC dc = get<DC>(hdc);
        int prev = dc.m_iBkMode;
        dc.m_iBkMode = mode;
        return prev;
    }

    // Shift-JIS bytes; each byte is half the font height wide (as TUGrph lays text out), top-left at (x, y)
    public static int TextOutA(IntPtr hdc, int x, int y, sbyte* s, int n)
    {
        DC dc = get<DC>(hdc);
        SD.Font f = get<SD.Font>(dc.m_hFont) ?? get<SD.Font>(m_hStockFont);
        int h = (int)(f.Size * (f.FontFamily.GetCellAscent(f.Style) + f.FontFamily.GetCellDescent(f.Style)) / f.FontFamily.GetEmHeight(f.Style) + 0.5f);
        byte[] b = new byte[n];
        Marshal.Copy((IntPtr)s, b, 0, n);
        dc.m_g.CompositingMode = SD.Drawing2D.CompositingMode.SourceOver;
        using (SD.SolidBrush br = new SD.SolidBrush(toColor(dc.m_iTextColor)))
        {
            for (int i = 0, l; i < n; i += l)
            {
                l = (i + 1 < n && (b[i] >= 0x81 && b[i] <= 0x9F || b[i] >= 0xE0 && b[i] <= 0xFC)) ? 2 : 1;
                dc.m_g.DrawString(m_sjis.GetString(b, i, l), f, br, x + i * h / 2, y, SD.StringFormat.GenericTypographic);
            }
        }

        dc.m_g.CompositingMode = SD.Drawing2D.CompositingMode.SourceCopy;
        return 1;
    }

    public static int lstrlenA(sbyte* s) { int n = 0; if (s != null) while (s[n] != 0) n++; return n; }

    public static IntPtr CreateCompatibleDC(IntPtr hdc)
    {
        DC dc = new DC();
        dc.m_hPen = m_hStockPen;
        dc.m_hBrush = m_hStockBrush;
        dc.m_hFont = m_hStockFont;
        IntPtr h = newObj(dc);
        SelectObject(h, m_hStockBmp);
        return h;
    }

    public static IntPtr CreateCompatibleBitmap(IntPtr hdc, int w, int h)
    {
        SD.Bitmap bmp = new SD.Bitmap(w < 1 ? 1 : w, h < 1 ? 1 : h, SD.Imaging.PixelFormat.Format32bppArgb);
        using (SD.Graphics g = SD.Graphics.FromImage(bmp))
        {
            g.Clear(SD.Color.Black);
        }

        return newObj(bmp);
    }

    public static int BitBlt(IntPtr dst, int x, int y, int w, int h, IntPtr src, int sx, int sy, uint rop)
    {
        return StretchBlt(dst, x, y, w, h, src, sx, sy, w, h, rop);
    }

    // SRCCOPY only
    public static int StretchBlt(IntPtr dst, int x, int y, int w, int h, IntPtr src, int sx, int sy, int sw, int sh, uint rop)
    {
        DC d = get<DC>(dst);
        SD.Bitmap s = GetDCBitmap(src);
        SD.Image img = s == GetDCBitmap(dst) ? (SD.Image)s.Clone() : s;
        d.m_g.DrawImage(img, new SD.Rectangle(x, y, w, h), sx, sy, sw, sh, SD.GraphicsUnit.Pixel);
        if (img != s)
        {
            img.Dispose();
        }

        return 1;
    }

    public static int DeleteDC(IntPtr hdc)
    {
        object o;
        if (!m_objs.TryRemove(hdc, out o))
        {
            return 0;
        }

        ((DC)o).m_g.Dispose();
        return 1;
    }

    // ---- user32: the window's DC ----
    static ConcurrentDictionary<IntPtr, IntPtr> m_wndDC = new ConcurrentDictionary<IntPtr, IntPtr>();
    static ConcurrentDictionary<IntPtr, System.Windows.Forms.Control> m_wnd = new ConcurrentDictionary<IntPtr, System.Windows.Forms.Control>();

    // the same DC for the same window (IntPtr.Zero is a headless window); its bitmap has the client size
    public static IntPtr GetDC(IntPtr hWnd)
    {
        return m_wndDC.GetOrAdd(hWnd, w =>
        {
            IntPtr hdc = CreateCompatibleDC(IntPtr.Zero);
            System.Windows.Forms.Control c;
            SD.Size sz = m_wnd.TryGetValue(w, out c) ? c.ClientSize : new SD.Size(1, 1);
            SelectObject(hdc, CreateCompatibleBitmap(hdc, sz.Width, sz.Height));
            return hdc;
        });
    }

    public static int InvalidateRect(IntPtr hwnd, int rc, int erase)
    {
        System.Windows.Forms.Control c;
        if (m_wnd.TryGetValue(hwnd, out c))
        {
            // The rect and erase arguments are ignored, and the whole control is repainted,
            // whereas Windows invalidates only the given rectangle.
            c.Invalidate();
        }

        return 1;
    }

    // Stand-in hooks, not Win32: the start sizes the window's bitmap, paints it, and names the
    // control that InvalidateRect repaints; the GL stand-in copies its frame into a DC's bitmap.
    public static void SetWindowSize(IntPtr hWnd, int width, int height)
    {
        IntPtr hdc = GetDC(hWnd);
        DeleteObject(SelectObject(hdc, CreateCompatibleBitmap(hdc, width, height)));
    }

    public static SD.Bitmap GetWindowBitmap(IntPtr hWnd) { return GetDCBitmap(GetDC(hWnd)); }

    public static void RegisterWindow(IntPtr hWnd, System.Windows.Forms.Control c) { m_wnd[hWnd] = c; }

    internal static SD.Bitmap GetDCBitmap(IntPtr hdc) { return get<SD.Bitmap>(get<DC>(hdc).m_hBmp); }

    // ---- kernel32 files / winmm ----
    public static IntPtr CreateFileA(sbyte* name, uint access, uint share, IntPtr sa, uint disposition, uint flags, IntPtr template)
    {
        try
        {
            // CREATE_NEW..TRUNCATE_EXISTING (1..5) are FileMode's values, FILE_SHARE_READ/WRITE FileShare's
            FileAccess a = (FileAccess)(((access & 0x80000000u) != 0 ? 1 : 0) | ((access & 0x40000000u) != 0 ? 2 : 0));
            return newObj(new FileStream(new string(name, 0, lstrlenA(name), m_sjis), (FileMode)disposition, a, (FileShare)(share & 3)));
        }
        catch (System.Exception)
        {
            // A failure only gives the invalid handle here. Unlike Windows, this stub does not set
            // the last error.
            return (IntPtr)(-1);
        }
    }

    public static int ReadFile(IntPtr h, void* buf, uint n, uint* read, _OVERLAPPED* ov)
    {
        FileStream fs = get<FileStream>(h);
        *read = 0;
        if (fs == null)
        {
            return 0;
        }

        byte[] b = new byte[n];
        int r = fs.Read(b, 0, (int)n);
        Marshal.Copy(b, 0, (IntPtr)buf, r);
        *read = (uint)r;
        return 1;
    }

    public static int WriteFile(IntPtr h, void* buf, uint n, uint* written, _OVERLAPPED* ov)
    {
        FileStream fs = get<FileStream>(h);
        *written = 0;
        if (fs == null)
        {
            return 0;
        }

        // an empty array is pinned as a null pointer: 0 bytes are written as Win32 does
        byte[] b = new byte[n];
        if (n != 0)
        {
            Marshal.Copy((IntPtr)buf, b, 0, (int)n);
        }

        fs.Write(b, 0, (int)n);
        *written = n;
        return 1;
    }

    public static int CloseHandle(IntPtr h)
    {
        object o;
        if (get<FileStream>(h) == null || !m_objs.TryRemove(h, out o))
        {
            return 0;
        }

        ((FileStream)o).Dispose();
        return 1;
    }

    public static uint timeGetTime() { return (uint)Environment.TickCount; }
}
