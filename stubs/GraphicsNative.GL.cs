// Stand-in for opengl32/glu32 and the wgl context calls: Debian's Mesa (libOSMesa.so.8 exports
// the gl* functions, libGLU.so.1 the glu* ones). SKELETON for wgl: filled in by the views work.
using System;
using System.Runtime.InteropServices;

internal static unsafe partial class GraphicsNative
{
    const string GL = "libOSMesa.so.8";
    const string GLU = "libGLU.so.1";

    // ---- wgl ----
    public static IntPtr wglGetCurrentDC() { return IntPtr.Zero; }
    public static int wglMakeCurrent(IntPtr hdc, IntPtr hglrc) { return 1; }
    public static int SwapBuffers(IntPtr hdc) { return 1; }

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
