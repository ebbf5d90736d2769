// Stand-in for opengl32/glu32 and the wgl context calls: Debian's Mesa (libOSMesa.so.8 exports
// the gl* functions, libGLU.so.1 the glu* ones). A wgl context is an OSMesa context drawing into
// its own buffer, sized to the DC's bitmap when made current; SwapBuffers copies it into that bitmap.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SD = System.Drawing;

internal static unsafe partial class GraphicsNative
{
    const string GL = "libOSMesa.so.8";
    const string GLU = "libGLU.so.1";

    // ---- wgl ----
    class GLRC
    {
        public IntPtr m_buf;
        public int m_iW, m_iH;
    }

    static Dictionary<IntPtr, GLRC> m_glrc = new Dictionary<IntPtr, GLRC>();
    static IntPtr m_hCurDC, m_hCurRC;

    [DllImport(GL)] static extern IntPtr OSMesaCreateContextExt(uint format, int depthBits, int stencilBits, int accumBits, IntPtr share);
    [DllImport(GL)] static extern byte OSMesaMakeCurrent(IntPtr ctx, IntPtr buf, uint type, int w, int h);
    [DllImport(GL)] static extern void OSMesaDestroyContext(IntPtr ctx);

    // OSMESA_RGBA, a 24-bit depth buffer
    public static IntPtr wglCreateContext(IntPtr hdc)
    {
        // This stub always creates an RGBA context with a 24-bit depth buffer and ignores the DC's
        // pixel format, whereas WGL creates the context to match the pixel format set on that DC.
        IntPtr ctx = OSMesaCreateContextExt(0x1908u, 24, 0, 0, IntPtr.Zero);
        m_glrc[ctx] = new GLRC();
        sizeBuffer(m_glrc[ctx], hdc);
        return ctx;
    }

    static void sizeBuffer(GLRC rc, IntPtr hdc)
    {
        SD.Bitmap bmp = GetDCBitmap(hdc);
        if (rc.m_iW != bmp.Width || rc.m_iH != bmp.Height)
        {
            Marshal.FreeHGlobal(rc.m_buf);
            rc.m_iW = bmp.Width;
            rc.m_iH = bmp.Height;
            rc.m_buf = Marshal.AllocHGlobal(rc.m_iW * rc.m_iH * 4);
        }
    }

    // the buffer follows the DC's bitmap when its size has changed
    public static int wglMakeCurrent(IntPtr hdc, IntPtr hglrc)
    {
        GLRC rc;
        m_hCurDC = hdc;
        m_hCurRC = hglrc;
        if (!m_glrc.TryGetValue(hglrc, out rc))
        {
            return OSMesaMakeCurrent(IntPtr.Zero, IntPtr.Zero, 0, 0, 0);
        }

        sizeBuffer(rc, hdc);
        int ok = OSMesaMakeCurrent(hglrc, rc.m_buf, 0x1401u, rc.m_iW, rc.m_iH);
        // The viewport is reset to the whole buffer on every call here. WGL sets it only the first
        // time a context is made current, so a viewport the game set earlier does not survive the
        // next wglMakeCurrent in this stub.
        glViewport(0, 0, rc.m_iW, rc.m_iH);
        return ok;
    }

    public static IntPtr wglGetCurrentDC() { return m_hCurDC; }

    public static int wglDeleteContext(IntPtr hglrc)
    {
        OSMesaDestroyContext(hglrc);
        Marshal.FreeHGlobal(m_glrc[hglrc].m_buf);
        m_glrc.Remove(hglrc);
        return 1;
    }

    // the buffer's rows are bottom-up RGBA; the bitmap's top-down BGRA
    public static int SwapBuffers(IntPtr hdc)
    {
        // This stub copies from whichever context was made current last, whatever hdc is, and sets
        // alpha to 255. Windows swaps the buffers of the window behind hdc.
        GLRC rc = m_glrc[m_hCurRC];
        SD.Bitmap bmp = GetDCBitmap(hdc);
        SD.Imaging.BitmapData bd = bmp.LockBits(new SD.Rectangle(0, 0, System.Math.Min(rc.m_iW, bmp.Width), System.Math.Min(rc.m_iH, bmp.Height)), SD.Imaging.ImageLockMode.WriteOnly, SD.Imaging.PixelFormat.Format32bppArgb);
        glFinish();
        for (int y = 0; y < bd.Height; y++)
        {
            byte* s = (byte*)rc.m_buf + (rc.m_iH - 1 - y) * rc.m_iW * 4;
            byte* d = (byte*)bd.Scan0 + y * bd.Stride;
            for (int x = 0; x < bd.Width; x++, s += 4, d += 4)
            {
                d[0] = s[2];
                d[1] = s[1];
                d[2] = s[0];
                d[3] = 255;
            }
        }

        bmp.UnlockBits(bd);
        return 1;
    }

    // ---- OpenGL / GLU (Mesa) ----
    [DllImport(GL)] public static extern void glEnable(uint cap);
    [DllImport(GL)] public static extern void glDisable(uint cap);
    [DllImport(GL)] public static extern void glCullFace(uint mode);
    [DllImport(GL)] public static extern void glClearColor(float r, float g, float b, float a);
    [DllImport(GL)] public static extern void glClearDepth(double d);
    [DllImport(GL)] public static extern void glClear(uint mask);
    [DllImport(GL)] public static extern void glMatrixMode(uint mode);
    [DllImport(GL)] public static extern void glLoadIdentity();
    [DllImport(GL)] public static extern void glOrtho(double l, double r, double b, double t, double n, double f);
    [DllImport(GL)] public static extern void glBegin(uint mode);
    [DllImport(GL)] public static extern void glEnd();
    [DllImport(GL)] public static extern void glVertex3i(int x, int y, int z);
    [DllImport(GL)] public static extern void glNormal3f(float x, float y, float z);
    [DllImport(GL)] public static extern void glColor3f(float r, float g, float b);
    [DllImport(GL)] public static extern void glPushMatrix();
    [DllImport(GL)] public static extern void glPopMatrix();
    [DllImport(GL)] public static extern void glTranslatef(float x, float y, float z);
    [DllImport(GL)] public static extern void glRotatef(float a, float x, float y, float z);
    [DllImport(GL)] public static extern void glScalef(float x, float y, float z);
    [DllImport(GL)] public static extern void glViewport(int x, int y, int w, int h);
    [DllImport(GL)] public static extern void glFinish();
    [DllImport(GLU)] public static extern void gluLookAt(double ex, double ey, double ez, double cx, double cy, double cz, double ux, double uy, double uz);
    [DllImport(GLU)] public static extern void gluPerspective(double fovy, double aspect, double zn, double zf);
}
