/*
 * A drawing, 3D-scene, input, text-layout and I/O layer built on native calls in GraphicsNative.
 * Graphics draws 2D through device contexts; between lock and unlock it draws into an off-screen
 * bitmap, which unlock copies back to the output DC. Graphics_GL replaces these with OpenGL
 * drawing in window pixel coordinates, and Graphics3D walks Primitive and Group trees. Canvas owns
 * both painters and turns a raw key-state array into a keypad bit mask. TUGrph and TUW_Text lay
 * out and draw byte-measured, wrapped text. The stream and HttpConnection classes wrap native
 * handles.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Graphics
{
    /// <summary>
    /// Target of every drawing call: lock points it at the memory DC m_hDCC, and unlock points it
    /// back at m_hDCO.
    /// </summary>
    public IntPtr m_hDC;
    /// <summary>
    /// Memory DC that lock creates when it is first needed. Zero means none exists yet, and
    /// _deleteDCC sets it back to zero.
    /// </summary>
    public IntPtr m_hDCC;
    public IntPtr m_hDCO;
    /// <summary>
    /// Bitmap selected into m_hDCC and sized m_iSizeX by m_iSizeY; it is created and deleted
    /// together with m_hDCC.
    /// </summary>
    public IntPtr m_hBMP;
    /// <summary>
    /// Packed colour laid out as getColorOfRGB builds it, with red in the low byte and blue in bits
    /// 16 to 23.
    /// </summary>
    public int m_iColor;
    public DJFont m_font;
    public int m_iSizeY;
    public int m_iSizeX;
    /// <summary>
    /// Copies the handle values, not the GDI objects behind them, so both instances then share the
    /// same DCs, bitmap and font.
    /// </summary>
    public Graphics(Graphics obj)
    {
        this.m_hDC = obj.m_hDC;
        this.m_hDCC = obj.m_hDCC;
        this.m_hDCO = obj.m_hDCO;
        this.m_hBMP = obj.m_hBMP;
        this.m_iColor = obj.m_iColor;
        this.m_font = obj.m_font;
        this.m_iSizeY = obj.m_iSizeY;
        this.m_iSizeX = obj.m_iSizeX;
    }

    public Graphics()
    {
    }

    /// <summary>
    /// Field-by-field copy with the same sharing as the copy constructor. Deleting the DC through
    /// one instance leaves the other holding a dead handle.
    /// </summary>
    public void op_Assign(Graphics obj)
    {
        this.m_hDC = obj.m_hDC;
        this.m_hDCC = obj.m_hDCC;
        this.m_hDCO = obj.m_hDCO;
        this.m_hBMP = obj.m_hBMP;
        this.m_iColor = obj.m_iColor;
        this.m_font = obj.m_font;
        this.m_iSizeY = obj.m_iSizeY;
        this.m_iSizeX = obj.m_iSizeX;
    }

    /// <summary>
    /// Creates a one-pixel pen in the current colour for this call only, selects it, draws, then
    /// restores the old object before deleting the pen.
    /// </summary>
    public virtual void drawLine(int x1, int y1, int x2, int y2)
    {
        IntPtr hpen = GraphicsNative.CreatePen(0, 1, (uint)this.m_iColor);
        IntPtr iobj = GraphicsNative.SelectObject(this.m_hDC, hpen);
        GraphicsNative.MoveToEx(this.m_hDC, x1, y1, IntPtr.Zero);
        GraphicsNative.LineTo(this.m_hDC, x2, y2);
        GraphicsNative.SelectObject(this.m_hDC, iobj);
        GraphicsNative.DeleteObject(hpen);
        // LineTo leaves out the end point, so the end pixel is plotted separately to make the line
        // inclusive at both ends.
        this.fillRect(x2, y2, 1, 1);
    }

    /// <summary>
    /// str must be a null-terminated single-byte string, because its length comes from lstrlenA.
    /// The font in m_font is selected for the call and then swapped back.
    /// </summary>
    public virtual unsafe void drawString(sbyte* str, int x, int y)
    {
        GraphicsNative.SetTextColor(this.m_hDC, (uint)this.m_iColor);
        IntPtr iobj = GraphicsNative.SelectObject(this.m_hDC, this.m_font.m_hf);
        GraphicsNative.SetBkMode(this.m_hDC, 1);
        GraphicsNative.TextOutA(this.m_hDC, x, y, str, GraphicsNative.lstrlenA(str));
        GraphicsNative.SelectObject(this.m_hDC, iobj);
    }

    /// <summary>
    /// Each argument is cut to its low byte, so out-of-range values wrap instead of saturating.
    /// Example: r=255, g=128, b=0 gives 0x0080FF.
    /// </summary>
    public static int getColorOfRGB(int r, int g, int b)
    {
        return (byte)r | (((byte)g) << 8) | (((byte)b) << 16);
    }

    /// <summary>
    /// Builds the back buffer only when m_hDCC is zero. It then seeds the buffer with the current
    /// contents of m_hDC, so drawing after lock starts from what is already shown.
    /// </summary>
    public virtual void @lock()
    {
        if (this.m_hDCC == IntPtr.Zero)
        {
            this.m_hDCC = GraphicsNative.CreateCompatibleDC(this.m_hDCO);
            this.m_hBMP = GraphicsNative.CreateCompatibleBitmap(this.m_hDCO, this.m_iSizeX, this.m_iSizeY);
            GraphicsNative.SelectObject(this.m_hDCC, this.m_hBMP);
            GraphicsNative.BitBlt(this.m_hDCC, 0, 0, this.m_iSizeX, this.m_iSizeY, this.m_hDC, 0, 0, /* SRCCOPY */ 0x00CC0020);
        }

        // From here on, all drawing calls write into the memory DC until unlock runs.
        this.m_hDC = this.m_hDCC;
    }

    /// <summary>
    /// Copies the whole buffer to m_hDCO and restores m_hDC. The memory DC is kept for the next
    /// lock. Calling this without lock copies m_hDCO onto itself.
    /// </summary>
    public virtual void unlock(byte forced)
    {
        GraphicsNative.BitBlt(this.m_hDCO, 0, 0, this.m_iSizeX, this.m_iSizeY, this.m_hDC, 0, 0, /* SRCCOPY */ 0x00CC0020);
        this.m_hDC = this.m_hDCO;
    }

    public void setColor(int c)
    {
        this.m_iColor = c;
    }

    public virtual void setFont(DJFont f)
    {
        this.m_font = f;
    }

    /// <summary>
    /// Stores the new size and drops the back buffer, so the next lock creates one that matches the
    /// size.
    /// </summary>
    public void _wm_size(int y, int x)
    {
        this.m_iSizeY = y;
        this.m_iSizeX = x;
        this._deleteDCC();
    }

    /// <summary>
    /// Safe to call repeatedly, because the zero check skips the release once m_hDCC has been
    /// cleared. m_hBMP keeps its old value, but it is only used again after lock replaces it.
    /// </summary>
    public void _deleteDCC()
    {
        if (this.m_hDCC != IntPtr.Zero)
        {
            GraphicsNative.DeleteDC(this.m_hDCC);
            GraphicsNative.DeleteObject(this.m_hBMP);
            this.m_hDCC = IntPtr.Zero;
        }
    }
}

internal class Vector3D
{
    public float m_x;

    public float m_y;

    public float m_z;

    public Vector3D(Vector3D v)
    {
        this.m_x = v.m_x;
        this.m_y = v.m_y;
        this.m_z = v.m_z;
    }

    public Vector3D()
    {
    }

    public Vector3D(float x, float y, float z)
    {
        this.m_x = x;
        this.m_y = y;
        this.m_z = z;
    }

    public void op_Assign(Vector3D v)
    {
        this.m_x = v.m_x;
        this.m_y = v.m_y;
        this.m_z = v.m_z;
    }

    /// <summary>
    /// Replaces this vector, in place, with the cross product this × v, computed in double
    /// precision. Example: (1,0,0) × (0,1,0): m_x=0·0−0·1=0, m_y=0·0−1·0=0, m_z=1·1−0·0=1.
    /// </summary>
    public void cross(Vector3D v)
    {
        float z;
        float y;
        // The original components are saved first, because each new component depends on values
        // that earlier assignments overwrite.
        float x = this.m_x;
        y = this.m_y;
        z = this.m_z;
        this.m_x = (float)((double)y * v.m_z - (double)z * v.m_y);
        this.m_y = (float)((double)z * v.m_x - (double)x * v.m_z);
        this.m_z = (float)((double)x * v.m_y - (double)y * v.m_x);
    }

    public float getX()
    {
        return this.m_x;
    }

    public float getY()
    {
        return this.m_y;
    }

    public float getZ()
    {
        return this.m_z;
    }
}

internal class Transform
{
    public float[] m_fRotate;
    public float m_fScaleX;
    public float m_fScaleY;
    public float m_fScaleZ;
    public float m_fTranslateX;
    public float m_fTranslateY;
    public float m_fTranslateZ;

    public Transform(Transform obj)
    {
    }

    /// <summary>
    /// Sets the scales to 1 and the rotation list to empty, so a fresh transform describes no
    /// change in size.
    /// </summary>
    public Transform()
    {
        this.m_fScaleX = 1.0f;
        this.m_fScaleY = 1.0f;
        this.m_fScaleZ = 1.0f;
        this.m_fRotate = new float[0];
    }

    public void op_Assign(Transform t)
    {
    }

    /// <summary>
    /// Sends the camera straight to gluLookAt on the current matrix. Nothing is stored in this
    /// Transform.
    /// </summary>
    public void lookAt(Vector3D position, Vector3D look, Vector3D up)
    {
        GraphicsNative.gluLookAt(position.m_x, position.m_y, position.m_z, look.m_x, look.m_y, look.m_z, up.m_x,
            up.m_y, up.m_z);
    }

    /// <summary>
    /// Passes m_fRotate through arrayadd four times, in the order angle, x, y, z, so each call
    /// records one axis-angle rotation.
    /// </summary>
    public void rotate(float x, float y, float z, float angle)
    {
        this.m_fRotate = QUABEREXLib.arrayadd(this.m_fRotate, angle);
        this.m_fRotate = QUABEREXLib.arrayadd(this.m_fRotate, x);
        this.m_fRotate = QUABEREXLib.arrayadd(this.m_fRotate, y);
        this.m_fRotate = QUABEREXLib.arrayadd(this.m_fRotate, z);
    }

    /// <summary>
    /// scale and translate replace the stored values rather than combining them with earlier calls.
    /// </summary>
    public void scale(float x, float y, float z)
    {
        this.m_fScaleX = x;
        this.m_fScaleY = y;
        this.m_fScaleZ = z;
    }

    public void translate(float x, float y, float z)
    {
        this.m_fTranslateX = x;
        this.m_fTranslateY = y;
        this.m_fTranslateZ = z;
    }
}

internal class Light
{
    public static int AMBIENT;

    public static int DIRECTIONAL;

    public int m_iMode;

    public float m_fIntensity;

    /// <summary>
    /// Readonly reference, so setVector copies components into it and never keeps the caller's
    /// vector.
    /// </summary>
    public readonly Vector3D m_v = new Vector3D();

    public void op_Assign(Light obj)
    {
    }

    public void setColor(int RGB)
    {
    }

    public void setIntensity(float intensity)
    {
        this.m_fIntensity = intensity;
    }

    public void setMode(int mode)
    {
        this.m_iMode = mode;
    }

    public void setVector(Vector3D v)
    {
        this.m_v.op_Assign(v);
    }

    /// <summary>
    /// These mode values are plain integers with no range check in setMode.
    /// </summary>
    static Light()
    {
        Light.DIRECTIONAL = 129;
        Light.AMBIENT = 128;
    }
}

internal class Object3D
{
    public static int TYPE_PRIMITIVE;

    public static int TYPE_GROUP;

    /// <summary>
    /// Kind tag that renderObject3D switches on. The literals it tests, 6 and 7, equal
    /// TYPE_PRIMITIVE and TYPE_GROUP.
    /// </summary>
    public int m_iType;

    static Object3D()
    {
        Object3D.TYPE_GROUP = 7;
        Object3D.TYPE_PRIMITIVE = 6;
    }
}

internal class DrawableObject3D : Object3D
{
    public static int BLEND_ADD;

    public static int BLEND_ALPHA;

    public static int BLEND_NORMAL;

    public int m_iBlendMode;

    public int m_iCnt;

    public float m_fTransparency;

    /// <summary>
    /// Flat int arrays, three ints per vertex or normal. Their lengths are set by the Primitive
    /// constructor.
    /// </summary>
    public int[] m_color;

    public int[] m_normal;

    public int[] m_vertex;

    static DrawableObject3D()
    {
        DrawableObject3D.BLEND_NORMAL = 0;
        DrawableObject3D.BLEND_ALPHA = 32;
        DrawableObject3D.BLEND_ADD = 64;
    }
}

internal class Primitive : DrawableObject3D
{
    public static int PRIMITIVE_LINES;

    public static int PRIMITIVE_TRIANGLES;

    public static int PRIMITIVE_QUADS;

    public static int COLOR_PER_PRIMITIVE;

    public static int COLOR_PER_FACE;

    public static int NORMAL_NONE;

    public static int NORMAL_PER_FACE;

    public int m_iPrimitiveType;

    /// <summary>
    /// Sizes the arrays from the type and flag bits. Example: triangles, n=10,
    /// param=NORMAL_PER_FACE|COLOR_PER_PRIMITIVE (1536) gives m_color length 1, m_vertex 90 and
    /// m_normal 30.
    /// </summary>
    public Primitive(int type, int param, int n)
    {
        this.m_iPrimitiveType = type;
        this.m_iCnt = n;
        this.m_iType = Object3D.TYPE_PRIMITIVE;
        // One shared colour when COLOR_PER_PRIMITIVE is set, otherwise one colour per element.
        if ((param & Primitive.COLOR_PER_PRIMITIVE) != 0)
        {
            this.m_color = new int[1];
        }
        else
        {
            this.m_color = new int[n];
        }

        // Lines take 2 vertices, triangles 3 and quads 4, at three ints each. Normals, one per
        // face, exist only for triangles and quads. Any other type leaves m_vertex null.
        switch (type)
        {
            case 2:
                this.m_vertex = new int[n * 6];
                break;
            case 3:
                this.m_vertex = new int[n * 9];
                if ((param & Primitive.NORMAL_PER_FACE) != 0)
                {
                    this.m_normal = new int[n * 3];
                }

                break;
            case 4:
                this.m_vertex = new int[n * 12];
                if ((param & Primitive.NORMAL_PER_FACE) != 0)
                {
                    this.m_normal = new int[n * 3];
                }

                break;
        }
    }

    public Primitive()
    {
    }

    public void op_Assign(Primitive p)
    {
    }

    public int[] getColorArray()
    {
        return this.m_color;
    }

    public int[] getNormalArray()
    {
        return this.m_normal;
    }

    public int getPrimitiveType()
    {
        return this.m_iPrimitiveType;
    }

    public int[] getVertexArray()
    {
        return this.m_vertex;
    }

    /// <summary>
    /// Rescales the three ints at index so the vector's length becomes 4096, because 16777216 is
    /// 4096². m_glNormal3iv divides by 4096 again. Example: (3,4,0) has length² 25 and factor
    /// 819.2, giving (2457,3276,0) after truncation.
    /// </summary>
    public static void normalize(int[] ary, int index)
    {
        float length;
        long z, y;
        // The components are widened to long so that squaring them cannot overflow int.
        long x = ary[index];
        y = ary[index + 1];
        z = ary[index + 2];
        length = x * x + y * y + z * z;
        length = (float)Math.Sqrt((float)(16777216.0 / length));
        ary[index] = (int)((float)x * (double)length);
        ary[index + 1] = (int)((float)y * (double)length);
        ary[index + 2] = (int)((float)z * (double)length);
    }

    public void setBlendMode(int mode)
    {
        this.m_iBlendMode = mode;
    }

    public void setTransparency(float v)
    {
        this.m_fTransparency = v;
    }

    public int size()
    {
        return this.m_iCnt;
    }

    static Primitive()
    {
        Primitive.NORMAL_PER_FACE = 512;
        Primitive.NORMAL_NONE = 0;
        Primitive.COLOR_PER_FACE = 2048;
        Primitive.COLOR_PER_PRIMITIVE = 1024;
        Primitive.PRIMITIVE_QUADS = 4;
        Primitive.PRIMITIVE_TRIANGLES = 3;
        Primitive.PRIMITIVE_LINES = 2;
    }
}

internal class Group : DrawableObject3D
{
    /// <summary>
    /// Fixed capacity of 256 children, and addElement does no bounds check. m_iNum counts how many
    /// slots are filled.
    /// </summary>
    public Object3D[] m_oa;

    public int m_iNum;

    public Group()
    {
        this.m_oa = new Object3D[256];
        this.m_iNum = 0;
        this.m_iType = Object3D.TYPE_GROUP;
    }

    public void addElement(Object3D obj)
    {
        this.m_oa[this.m_iNum] = obj;
        this.m_iNum = this.m_iNum + 1;
    }

    public Object3D getElement(int index)
    {
        return this.m_oa[index];
    }

    public int getNumElements()
    {
        return this.m_iNum;
    }
}

internal partial class Graphics3D
{
    /// <summary>
    /// Per-frame light flags and intensities; flushBuffer clears only the two flags.
    /// </summary>
    private int m_bLightAMBIENT;

    private float m_fLightAMBIENT;

    private int m_bLightDIRECTIONAL;

    private float m_fLightDIRECTIONAL;

    /// <summary>
    /// Static, so the last call to setParallelView or setPerspectiveView sets the view size for
    /// every Graphics3D.
    /// </summary>
    public static int m_iSY;

    public static int m_iSX;

    private readonly Vector3D m_vLightDIRECTIONAL = new Vector3D();

    /// <summary>
    /// Sets up GL state: three capabilities are enabled and the cull face is chosen, the clear
    /// colour is (0.8, 0.9, 1, 0) and clear depth is 1. It clears the buffers and resets the same
    /// matrix mode that both view setters reset first.
    /// </summary>
    public Graphics3D()
    {
        GraphicsNative.glEnable(2929u);
        GraphicsNative.glEnable(2884u);
        GraphicsNative.glCullFace(1029u);
        GraphicsNative.glClearColor(0.8f, 0.9f, 1, 0f);
        GraphicsNative.glClearDepth(1);
        GraphicsNative.glEnable(16384u);
        GraphicsNative.glClear(16640u);
        GraphicsNative.glMatrixMode(5889u);
        GraphicsNative.glLoadIdentity();
    }

    public void flushBuffer()
    {
        this.m_bLightAMBIENT = 0;
        this.m_bLightDIRECTIONAL = 0;
    }

    /// <summary>
    /// Turns fixed-point normals, scaled to 4096 as normalize makes them, back into float unit
    /// vectors.
    /// </summary>
    public void m_glNormal3iv(int[] v, int i)
    {
        GraphicsNative.glNormal3f((float)((float)v[i] / 4096.0), (float)((float)v[i + 1] / 4096.0),
            (float)((float)v[i + 2] / 4096.0));
    }

    /// <summary>
    /// Sends three consecutive ints from v, starting at index i, as one vertex.
    /// </summary>
    public void m_glVertex3iv(int[] v, int i)
    {
        GraphicsNative.glVertex3i(v[i], v[i + 1], v[i + 2]);
    }

    /// <summary>
    /// Recurses depth-first through groups and passes the same transform to every child. Children
    /// must be DrawableObject3D, or the cast throws. Unknown type tags draw nothing.
    /// </summary>
    public void renderObject3D(DrawableObject3D obj, Transform transform)
    {
        int i;
        Group go = null;
        switch (obj.m_iType)
        {
            case 6:
                this.renderObject3D_Primitive((Primitive)obj, transform);
                break;
            case 7:
                go = (Group)obj;
                for (i = 0; i < go.getNumElements(); i++)
                {
                    this.renderObject3D((DrawableObject3D)go.getElement(i), transform);
                }

                break;
        }
    }

    public void setParallelView(int width, int height)
    {
        Graphics3D.m_iSY = height;
        Graphics3D.m_iSX = width;
        GraphicsNative.glMatrixMode(5889u);
        GraphicsNative.glLoadIdentity();
        // Centres the origin and uses integer halves, so an odd width of 241 gives −120..120.
        // Depth runs from 0 to 32767.
        GraphicsNative.glOrtho(-width / 2, width / 2, -height / 2, height / 2, 0, 32767);
        GraphicsNative.glMatrixMode(5888u);
        GraphicsNative.glLoadIdentity();
    }

    /// <summary>
    /// Sets up a projection with a 30 degree vertical field of view. The aspect ratio is computed
    /// in double so it is not truncated to an integer.
    /// </summary>
    public void setPerspectiveView(float zNear, float zFar, int width, int height)
    {
        Graphics3D.m_iSY = height;
        Graphics3D.m_iSX = width;
        GraphicsNative.glMatrixMode(5889u);
        GraphicsNative.glLoadIdentity();
        GraphicsNative.gluPerspective(30, (double)width / height, zNear, zFar);
        GraphicsNative.glMatrixMode(5888u);
        // Both view setters end by selecting the other matrix mode and loading identity, so later
        // vertex transforms start clean.
        GraphicsNative.glLoadIdentity();
    }

    public void setTransform(Transform t)
    {
    }
}

internal class Graphics_GL : Graphics
{
    /// <summary>
    /// Z value given to the next 2D shape. lock and unlock reset it to −200, and each line or
    /// rectangle then takes one more than the last.
    /// </summary>
    public int m_iDSCnt;

    public static uint[] m_glia = new uint[65535];

    /// <summary>
    /// Reorders a 0xRRGGBB value into 0xBBGGRR. Example: 0x112233 becomes 0x332211.
    /// </summary>
    public int toGLColor(int c)
    {
        int r, g, b, color;
        r = c >> 16;
        g = (c >> 8) & 255;
        b = c & 255;
        color = (b << 16) | (g << 8) | r;
        return color;
    }

    /// <summary>
    /// Resets both matrices to a pixel-aligned orthographic view on every call, so it does not
    /// depend on any 3D view set earlier.
    /// </summary>
    public override void drawLine(int x1, int y1, int x2, int y2)
    {
        GraphicsNative.glMatrixMode(5889u);
        GraphicsNative.glLoadIdentity();
        GraphicsNative.glOrtho(0, this.m_iSizeX - 1, 0, this.m_iSizeY - 1, 0, 32767);
        GraphicsNative.glMatrixMode(5888u);
        GraphicsNative.glLoadIdentity();
        // Flips y, so callers keep a top-left origin while GL counts upward from the bottom.
        y1 = this.m_iSizeY - y1;
        y2 = this.m_iSizeY - y2;
        Graphics3D.m_glColor3f(this.toGLColor(this.m_iColor));
        GraphicsNative.glBegin(1);
        int depth = this.m_iDSCnt++;
        GraphicsNative.glVertex3i(x1, y1, depth);
        GraphicsNative.glVertex3i(x2, y2, depth);
        GraphicsNative.glEnd();
    }

    public override void drawRect(int x, int y, int width, int height)
    {
        this.drawLine(x, y, x + width, y);
        this.drawLine(x, y, x, y + height);
        this.drawLine(x + width, y, x + width, y + height);
        this.drawLine(x, y + height, x + width, y + height);
    }

    /// <summary>
    /// y is flipped and the height negated, so the quad extends down the screen from the caller's
    /// top edge. Example: m_iSizeY=240, fillRect(10,20,30,40) gives corners (10,220), (10,180),
    /// (40,180) and (40,220).
    /// </summary>
    public override void fillRect(int x, int y, int width, int height)
    {
        GraphicsNative.glMatrixMode(5889u);
        GraphicsNative.glLoadIdentity();
        GraphicsNative.glOrtho(0, this.m_iSizeX - 1, 0, this.m_iSizeY - 1, 0, 32767);
        GraphicsNative.glMatrixMode(5888u);
        GraphicsNative.glLoadIdentity();
        y = this.m_iSizeY - y;
        height = -height;
        Graphics3D.m_glColor3f(this.toGLColor(this.m_iColor));
        GraphicsNative.glBegin(7);
        int depth = this.m_iDSCnt++;
        GraphicsNative.glVertex3i(x, y, depth);
        GraphicsNative.glVertex3i(x, y + height, depth);
        GraphicsNative.glVertex3i(x + width, y + height, depth);
        GraphicsNative.glVertex3i(x + width, y, depth);
        GraphicsNative.glEnd();
    }

    /// <summary>
    /// No back buffer is built here; locking only restarts the depth sequence for the new frame.
    /// </summary>
    public override void @lock()
    {
        this.m_iDSCnt = -200;
    }

    /// <summary>
    /// Waits for GL to finish, presents the frame with SwapBuffers on the current DC, then restarts
    /// the depth counter.
    /// </summary>
    public override void unlock(byte a)
    {
        GraphicsNative.glFinish();
        GraphicsNative.SwapBuffers(GraphicsNative.wglGetCurrentDC());
        this.m_iDSCnt = -200;
    }
}

internal class Canvas
{
    public readonly Graphics m_g = new Graphics();

    public readonly Graphics_GL m_gl = new Graphics_GL();

    public IntPtr m_hWnd;
    public IntPtr m_hInstance;
    public int m_iSizeY;
    public int m_iSizeX;
    /// <summary>
    /// Key state indexed by key code; any non-zero byte counts as pressed. getKeypadState reads
    /// indices up to 336 of the 512.
    /// </summary>
    public byte[] m_btaKey;

    /// <summary>
    /// Instance that callbackIME forwards to; while it is null, IME text is dropped.
    /// </summary>
    public static Canvas m_this;

    public Canvas()
    {
        this.m_btaKey = new byte[512];
    }

    public int getWidth()
    {
        return this.m_iSizeX;
    }

    public int getHeight()
    {
        return this.m_iSizeY;
    }

    /// <summary>
    /// Marks the whole window as needing a repaint without erasing it first; the drawing itself
    /// happens later.
    /// </summary>
    public void repaint()
    {
        GraphicsNative.InvalidateRect(this.m_hWnd, 0, 0);
    }

    /// <summary>
    /// Folds selected key codes into one bit mask, and many keys accept either of two codes. Digits
    /// 0–9 are bits 0–9, asterisk bit 10, left/up/right/down bits 16–19, select bit 20, soft1 bit
    /// 21 and soft2 bit 22. Example: digit 1 and select held gives 2 + 1048576 = 1048578.
    /// </summary>
    public int getKeypadState()
    {
        int key0;
        if (this.m_btaKey[82] > 0)
        {
            key0 = 1;
        }
        else
        {
            key0 = 0;
        }

        int key1;
        if ((this.m_btaKey[79] | this.m_btaKey[59]) > 0)
        {
            key1 = 1;
        }
        else
        {
            key1 = 0;
        }

        int key2;
        if ((this.m_btaKey[80] | this.m_btaKey[60]) > 0)
        {
            key2 = 1;
        }
        else
        {
            key2 = 0;
        }

        int key3;
        if ((this.m_btaKey[81] | this.m_btaKey[61]) > 0)
        {
            key3 = 1;
        }
        else
        {
            key3 = 0;
        }

        int key4;
        if ((this.m_btaKey[75] | this.m_btaKey[62]) > 0)
        {
            key4 = 1;
        }
        else
        {
            key4 = 0;
        }

        int key5;
        if ((this.m_btaKey[76] | this.m_btaKey[63]) > 0)
        {
            key5 = 1;
        }
        else
        {
            key5 = 0;
        }

        int key6;
        if ((this.m_btaKey[77] | this.m_btaKey[64]) > 0)
        {
            key6 = 1;
        }
        else
        {
            key6 = 0;
        }

        int key7;
        if ((this.m_btaKey[71] | this.m_btaKey[65]) > 0)
        {
            key7 = 1;
        }
        else
        {
            key7 = 0;
        }

        int key8;
        if ((this.m_btaKey[72] | this.m_btaKey[66]) > 0)
        {
            key8 = 1;
        }
        else
        {
            key8 = 0;
        }

        int key9;
        if ((this.m_btaKey[73] | this.m_btaKey[67]) > 0)
        {
            key9 = 1;
        }
        else
        {
            key9 = 0;
        }

        int select;
        if ((this.m_btaKey[28] | this.m_btaKey[284]) > 0)
        {
            select = 1;
        }
        else
        {
            select = 0;
        }

        int soft1;
        if (this.m_btaKey[309] > 0)
        {
            soft1 = 1;
        }
        else
        {
            soft1 = 0;
        }

        int soft2;
        if (this.m_btaKey[74] > 0)
        {
            soft2 = 1;
        }
        else
        {
            soft2 = 0;
        }

        int asterisk;
        if ((this.m_btaKey[55] | this.m_btaKey[40]) > 0)
        {
            asterisk = 1;
        }
        else
        {
            asterisk = 0;
        }

        int keydown;
        if (this.m_btaKey[336] > 0)
        {
            keydown = 1;
        }
        else
        {
            keydown = 0;
        }

        int keyup;
        if (this.m_btaKey[328] > 0)
        {
            keyup = 1;
        }
        else
        {
            keyup = 0;
        }

        int keyleft;
        if (this.m_btaKey[331] > 0)
        {
            keyleft = 1;
        }
        else
        {
            keyleft = 0;
        }

        int keyright;
        if (this.m_btaKey[333] > 0)
        {
            keyright = 1;
        }
        else
        {
            keyright = 0;
        }

        return key0 + key1 * 2 + key2 * 4 + key3 * 8 + key4 * 16 + key5 * 32 + key6 * 64 + key7 * 128 +
               key8 * 256 + key9 * 512 + select * 1048576 + soft1 * 2097152 + soft2 * 4194304 +
               asterisk * 1024 + keydown * 524288 + keyup * 131072 + keyleft * 65536 + keyright * 262144;
    }

    /// <summary>
    /// Empty hook that subclasses override to receive IME text.
    /// </summary>
    public virtual unsafe void processIMEEvent(sbyte* s)
    {
    }

    public static unsafe void callbackIME(sbyte* s)
    {
        if (Canvas.m_this != null)
        {
            Canvas.m_this.processIMEEvent(s);
        }
    }

    /// <summary>
    /// Keeps the canvas, the GDI painter and the GL painter the same size. The GDI painter also
    /// drops its back buffer.
    /// </summary>
    public void _wm_size(int y, int x)
    {
        this.m_iSizeY = y;
        this.m_iSizeX = x;
        this.m_g._wm_size(y, x);
        this.m_gl._wm_size(y, x);
    }
}

internal partial class Calendar
{
    public static int YEAR;

    public static int MONTH;

    public static int DATE;

    public static int HOUR_OF_DAY;

    public static int MINUTE;

    public static int SECOND;

    public static int MILLISECOND;

    /// <summary>
    /// Time value set by setTimeInMillis; nothing else shown here reads it.
    /// </summary>
    public long m_i64MS;

    public Calendar(Calendar obj)
    {
    }

    public Calendar()
    {
    }

    public static Calendar getInstance()
    {
        return new Calendar();
    }

    public void setTimeInMillis(long millis)
    {
        this.m_i64MS = millis;
    }

    static Calendar()
    {
        Calendar.MILLISECOND = 7;
        Calendar.SECOND = 6;
        Calendar.MINUTE = 5;
        Calendar.HOUR_OF_DAY = 4;
        Calendar.DATE = 3;
        Calendar.MONTH = 2;
        Calendar.YEAR = 1;
    }
}

internal class Exception : System.Exception, IDisposable
{
    public Exception()
    {
    }

    private void destroy()
    {
    }

    /// <summary>
    /// Standard dispose pattern: destroy runs only for an explicit Dispose, and Dispose then
    /// suppresses finalization.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
    {
        if (a)
        {
            this.destroy();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}

internal class EOFException : Exception
{
    public EOFException()
    {
    }
}

/// <summary>
/// Derives from System.Exception, not from the local Exception class. HttpConnection throws it when
/// init fails.
/// </summary>
internal class IOException : System.Exception, IDisposable
{
    public IOException()
    {
    }

    private void destroy()
    {
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
    {
        if (a)
        {
            this.destroy();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}

internal partial class InputStream
{
    /// <summary>
    /// Native handle, byte buffer and read position. Data streams copy the handle and the buffer
    /// reference, so they share one buffer.
    /// </summary>
    public IntPtr m_h;
    public sbyte[] m_ca;
    public int m_iPos;

    public InputStream(InputStream obj)
    {
    }

    public InputStream()
    {
    }

    public void close()
    {
    }
}

internal partial class OutputStream
{
    public IntPtr m_h;
    public sbyte[] m_ca;

    public OutputStream(OutputStream obj)
    {
    }

    public OutputStream()
    {
    }

    /// <summary>
    /// Writes the whole array through the three-argument overload. A null array throws when its
    /// Length is read.
    /// </summary>
    public void write(sbyte[] b)
    {
        this.write(b, 0, b.Length);
    }

    public void close()
    {
    }
}

internal partial class DataInputStream : InputStream
{
    public DataInputStream(DataInputStream obj)
    {
        this.m_h = obj.m_h;
        this.m_ca = obj.m_ca;
    }

    /// <summary>
    /// Wraps another stream by sharing its handle and buffer, so closing either one closes the same
    /// handle.
    /// </summary>
    public DataInputStream(InputStream @in)
    {
        this.m_h = @in.m_h;
        this.m_ca = @in.m_ca;
    }

    public DataInputStream()
    {
    }

    /// <summary>
    /// Closes the handle but keeps its value in m_h, unlike DataOutputStream.close, which clears
    /// it.
    /// </summary>
    public void close()
    {
        GraphicsNative.CloseHandle(this.m_h);
    }
}

internal class DataOutputStream : OutputStream
{
    public DataOutputStream(DataOutputStream obj)
    {
        this.m_h = obj.m_h;
        this.m_ca = obj.m_ca;
    }

    public DataOutputStream()
    {
    }

    public void close()
    {
        GraphicsNative.CloseHandle(this.m_h);
        // Clearing the handle keeps a later close from passing the same value to CloseHandle.
        this.m_h = IntPtr.Zero;
    }
}

internal partial class HttpConnection
{
    public IntPtr m_hInternet;
    public IntPtr m_hHttpSession;
    public IntPtr m_hHttpRequest;
    public readonly DataOutputStream m_dos = new DataOutputStream();
    public readonly DataInputStream m_dis = new DataInputStream();

    public static int POST = 0;

    /// <summary>
    /// init returns 0 on failure, so a constructed connection has passed init.
    /// </summary>
    public HttpConnection(J_String url)
    {
        J_String s = new J_String(url);
        if (this.init(s) == 0)
        {
            throw new IOException();
        }
    }

    public unsafe HttpConnection(sbyte* url)
    {
        J_String s = new J_String(url);

        if (this.init(s) == 0)
        {
            throw new IOException();
        }
    }

    public void setRequestMethod(int a)
    {
    }

    public unsafe void setRequestProperty(sbyte* a, sbyte* b)
    {
    }

    /// <summary>
    /// Every call returns the same shared input stream. openDataInputStream instead returns a new
    /// wrapper around its handle and buffer.
    /// </summary>
    public InputStream openInputStream()
    {
        return this.m_dis;
    }

    /// <summary>
    /// Both output openers return the same m_dos, so writes through either one go to a single
    /// stream.
    /// </summary>
    public OutputStream openOutputStream()
    {
        return this.m_dos;
    }

    public DataInputStream openDataInputStream()
    {
        return new DataInputStream(this.m_dis);
    }

    public DataOutputStream openDataOutputStream()
    {
        return this.m_dos;
    }

    /// <summary>
    /// Closes the request, then the session, then the root handle, releasing child handles before
    /// their parents.
    /// </summary>
    public void close()
    {
        GraphicsNative.InternetCloseHandle(this.m_hHttpRequest);
        GraphicsNative.InternetCloseHandle(this.m_hHttpSession);
        GraphicsNative.InternetCloseHandle(this.m_hInternet);
    }
}

internal partial class Connector
{
    public static int READ_WRITE = 0;

    public static unsafe HttpConnection open(sbyte* url, int a, byte b)
    {
        return new HttpConnection(url);
    }

    /// <summary>
    /// The file name is taken from the string starting 20 bytes past s; the first 20 bytes are
    /// skipped.
    /// </summary>
    public static unsafe DataOutputStream openDataOutputStream(sbyte* s)
    {
        DataOutputStream dos = new DataOutputStream();
        dos.m_h = Connector.CreateFile_write(s + 20);
        return dos;
    }
}

internal class IApplication
{
    public static int LAUNCH_BROWSER = 1;

    /// <summary>
    /// Returns a new object on every call, so two calls never give the same instance.
    /// </summary>
    public static IApplication getCurrentApp()
    {
        return new IApplication();
    }
}

internal partial class TUFile
{
    /// <summary>
    /// The request body is written before connect is called.
    /// </summary>
    public static unsafe HttpConnection connectHttp(sbyte* s, sbyte[] b)
    {
        HttpConnection hc = TUFile.getHttpConnection(s);
        TUFile.write(hc, b);
        hc.connect();
        return hc;
    }

    public static void write(HttpConnection hc, sbyte[] b)
    {
        OutputStream os = hc.openOutputStream();
        os.write(b);
        os.close();
    }
}

internal class TUGrph
{
    public Graphics m_g;
    public Graphics3D m_g3;
    public DJFont m_f;
    public int m_iAscent;

    public TUGrph(TUGrph obj)
    {
        this.m_g = obj.m_g;
        this.m_g3 = obj.m_g3;
        this.m_f = obj.m_f;
        this.m_iAscent = obj.m_iAscent;
    }

    public TUGrph()
    {
        this.m_g3 = new Graphics3D();
    }

    /// <summary>
    /// The endpoints are passed in y, x order, and the polygon that comes back holds interleaved
    /// (y, x) pairs for fillPolygon.
    /// </summary>
    public void drawLineD(int x1, int y1, int x2, int y2, int d)
    {
        this.fillPolygon(QUABEREXLib.getPolygon_LineD(y1, x1, y2, x2, d));
    }

    /// <summary>
    /// Splits interleaved (y, x) pairs. Example: {10,20,30,40} gives ys={10,30}, xs={20,40}, n=2. A
    /// trailing odd value is ignored and null draws nothing.
    /// </summary>
    public void fillPolygon(int[] a)
    {
        int i, n;
        int[] xs, ys;
        if (a == null)
        {
            return;
        }

        n = a.Length / 2;
        ys = new int[n];
        xs = new int[n];
        for (i = 0; i < n; i++)
        {
            ys[i] = a[i * 2];
            xs[i] = a[i * 2 + 1];
        }

        this.m_g.fillPolygon(xs, ys, n);
    }

    /// <summary>
    /// Swaps the last two size arguments: this method's w becomes drawStringDecorated's v, and its
    /// v becomes w.
    /// </summary>
    public void drawStringEx(J_String str, int x, int y, int v, int w, int iFC, int iBC)
    {
        this.drawStringDecorated(str, x, y, w, v, iFC, iBC);
    }

    /// <summary>
    /// The background value picks a mode. Values of 16777216 or more draw a shadow in the low 24
    /// bits, offset by max(1, height/16) pixels. −1 draws no background. Any other value fills a
    /// box first.
    /// </summary>
    public void drawStringDecorated(J_String str, int x, int y, int v, int w, int iFC, int iBC)
    {
        int f = this.m_f.getHeight();
        if (iBC >= 16777216)
        {
            int i = ((1 > f / 16) ? 1 : (f / 16));
            this.setColor(iBC & 16777215);
            this.drawStringML(str, x + i, y + this.m_iAscent + i, v, w);
        }
        else if (iBC != -1)
        {
            this.setColor(iBC);
            // The box width assumes each byte is half the font height wide. Example: 6 bytes at
            // height 16 gives 48 pixels.
            this.m_g.fillRect(x, y, f * str.getBytes().Length / 2, f);
        }

        this.setColor(iFC);
        this.drawStringML(str, x, y + this.m_iAscent, v, w);
    }

    /// <summary>
    /// v is the wrap width in pixels (0 means no wrap) and w is the height budget. Text wider than
    /// v is split into lines of up to v·2/height byte columns.
    /// </summary>
    public void drawStringML(J_String str, int x, int y, int v, int w)
    {
        int i, length, x_limit;
        sbyte[] sb = str.getBytes();
        J_String s = default;
        if (v == 0 || sb.Length * this.m_f.getHeight() / 2 <= v)
        {
            this.m_g.drawString(str, x, y);
        }
        else
        {
            // Example: height 16 and v=80 allow 10 byte columns per line.
            x_limit = v * 2 / this.m_f.getHeight();
            for (i = 0; i < str.length(); i += length)
            {
                length = this.getCountOfByte(str, i, x_limit);
                str.substring(ref s, i, i + length);
                this.m_g.drawString(s, x, y);
                y += this.m_f.getHeight();
                // The budget is checked after each line is drawn, so at least one line is always
                // drawn. Example: w=40 at height 16 leaves 24 after line one and 8 after line two,
                // so drawing stops there.
                w -= this.m_f.getHeight();
                if (w < this.m_f.getHeight())
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Counts the characters from sc that fit in nb byte columns, where characters of 256 or more
    /// take two. A wide character that would cross the limit is left out. Example: "ab"+wide+wide
    /// with nb=5 returns 3.
    /// </summary>
    public int getCountOfByte(J_String str, int sc, int nb)
    {
        int i;
        int count;
        count = 0;
        for (i = 0; sc < str.length() && i < nb; sc++, count++, i++)
        {
            if (str.charAt(sc) >= 256)
            {
                i++;
                if (i == nb)
                {
                    count--;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Expects 0xRRGGBB and converts it to the red-low layout that Graphics stores.
    /// </summary>
    public void setColor(int c)
    {
        this.m_g.setColor(Graphics.getColorOfRGB(c >> 16, (c >> 8) & 255, c & 255));
    }

    /// <summary>
    /// The ascent is reset to 0, so text y values become top offsets until m_iAscent is set again.
    /// </summary>
    public void setFont(DJFont f)
    {
        this.m_f = f;
        this.m_g.setFont(f);
        this.m_iAscent = 0;
    }
}

/// <summary>
/// Static table of up to 1024 text entries kept in parallel arrays. A slot is free while its
/// foreground colour is −1. init must run and m_tug must be set before add or put is used.
/// </summary>
internal class TUW_Text
{
    public static int[] m_iaY;
    public static int[] m_iaX;
    public static int[] m_iaW;
    public static int[] m_iaV;
    public static int[] m_iaFC;
    public static int[] m_iaBC;
    public static J_String[] m_sa;

    public static TUGrph m_tug;

    public static void init()
    {
        TUW_Text.m_iaY = new int[1024];
        TUW_Text.m_iaX = new int[1024];
        TUW_Text.m_iaW = new int[1024];
        TUW_Text.m_iaV = new int[1024];
        TUW_Text.m_iaFC = new int[1024];
        TUW_Text.m_iaBC = new int[1024];
        TUW_Text.m_sa = new J_String[1024];
        int i;
        for (i = 0; i < 1024; i++)
        {
            TUW_Text.m_iaFC[i] = -1;
        }
    }

    /// <summary>
    /// Fills the first free slot and returns its index, or −1 when all 1024 are in use. An entry
    /// added with fc = −1 still counts as free.
    /// </summary>
    public static int add(int y, int x, int w, int v, int fc, int bc, J_String s)
    {
        int i;
        for (i = 0; i < 1024 && TUW_Text.m_iaFC[i] != -1; i++)
        {
        }

        if (i == 1024)
        {
            return -1;
        }
        else
        {
            TUW_Text.m_iaY[i] = y;
            TUW_Text.m_iaX[i] = x;
            TUW_Text.m_iaW[i] = w;
            TUW_Text.m_iaV[i] = v;
            TUW_Text.m_iaFC[i] = fc;
            TUW_Text.m_iaBC[i] = bc;
            TUW_Text.m_sa[i] = s;
            return i;
        }
    }

    /// <summary>
    /// Draws entry n offset by (x, y), and ignores negative n such as add's −1. Bit 25 of either
    /// colour draws an underline. Bit 24 of the background draws shadow copies; otherwise the
    /// background is a filled box.
    /// </summary>
    public static void put(int n, int y, int x)
    {
        int i, h, w, l;
        if (n < 0)
        {
            return;
        }

        y += TUW_Text.m_iaY[n];
        x += TUW_Text.m_iaX[n];
        // i is the text baseline, which drawStringML uses; y stays the top edge for lines and
        // boxes.
        i = y + TUW_Text.m_tug.m_iAscent;
        h = TUW_Text.m_tug.m_f.getHeight();
        // Width estimate of half the font height per byte, the same one drawStringDecorated uses.
        l = h * TUW_Text.m_sa[n].getBytes().Length / 2;
        if (TUW_Text.m_iaBC[n] != -1 && (TUW_Text.m_iaBC[n] & 33554432) != 0)
        {
            TUW_Text.m_tug.setColor(TUW_Text.m_iaBC[n] & 16777215);
            TUW_Text.m_tug.m_g.drawLine(x + 1, y + h - 1, x + l, y + h - 1);
        }

        if ((TUW_Text.m_iaFC[n] & 33554432) != 0)
        {
            TUW_Text.m_tug.setColor(TUW_Text.m_iaFC[n] & 16777215);
            TUW_Text.m_tug.m_g.drawLine(x, y + h - 2, x + l - 1, y + h - 2);
        }

        if (TUW_Text.m_iaBC[n] != -1)
        {
            TUW_Text.m_tug.setColor(TUW_Text.m_iaBC[n] & 16777215);
            if ((TUW_Text.m_iaBC[n] & 16777216) != 0)
            {
                // Three copies offset right, down and diagonally by max(1, height/24) pixels make
                // a shadow behind the foreground text.
                w = ((1 > h / 24) ? 1 : (h / 24));
                TUW_Text.m_tug.drawStringML(TUW_Text.m_sa[n], x + w, i + w, TUW_Text.m_iaV[n], TUW_Text.m_iaW[n]);
                TUW_Text.m_tug.drawStringML(TUW_Text.m_sa[n], x, i + w, TUW_Text.m_iaV[n], TUW_Text.m_iaW[n]);
                TUW_Text.m_tug.drawStringML(TUW_Text.m_sa[n], x + w, i, TUW_Text.m_iaV[n], TUW_Text.m_iaW[n]);
            }
            else
            {
                TUW_Text.m_tug.m_g.fillRect(x, y, l, h);
            }
        }

        // The foreground text is drawn last so it stays on top of the underline, box or shadow.
        TUW_Text.m_tug.setColor(TUW_Text.m_iaFC[n] & 16777215);
        TUW_Text.m_tug.drawStringML(TUW_Text.m_sa[n], x, i, TUW_Text.m_iaV[n], TUW_Text.m_iaW[n]);
    }

    public static void setBC(int n, int c)
    {
        TUW_Text.m_iaBC[n] = c;
    }

    public static void setFC(int n, int c)
    {
        TUW_Text.m_iaFC[n] = c;
    }

    public static void setX(int n, int x)
    {
        TUW_Text.m_iaX[n] = x;
    }

    /// <summary>
    /// If the background is −1, the swap leaves the foreground at −1, and add will then reuse the
    /// slot.
    /// </summary>
    public static void swapColor(int n)
    {
        int s = TUW_Text.m_iaFC[n];
        TUW_Text.m_iaFC[n] = TUW_Text.m_iaBC[n];
        TUW_Text.m_iaBC[n] = s;
    }

    static TUW_Text()
    {
    }
}
