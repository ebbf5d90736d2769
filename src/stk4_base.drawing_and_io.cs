/*
 * Puts small Java-style classes over native GDI, OpenGL, file and WinINet calls. Graphics draws
 * with a brush or pen made from m_iColor on each call and deletes it afterwards. Graphics3D draws
 * Primitive objects in OpenGL immediate mode. InputStream and DataInputStream read big-endian
 * values from a file handle or from the in-memory array m_ca, and OutputStream writes the same
 * layout to a handle or to a growing m_ca of which m_iLen bytes count. HttpConnection.init opens a
 * POST request, and connect then sends the bytes written to m_dos and leaves the reply in m_dis
 * for reading.
 */
using System;

internal partial class Graphics
{
    public virtual unsafe void fillRect(int x, int y, int width, int height)
    {
        // FillRect leaves out the right and bottom edge, so x + width and y + height give exactly
        // width by height pixels.
        IntPtr hbr = GraphicsNative.CreateSolidBrush((uint)this.m_iColor);
        tagRECT rc;
        rc.left = x;
        rc.top = y;
        rc.right = x + width;
        rc.bottom = y + height;
        GraphicsNative.FillRect(this.m_hDC, &rc, hbr);
        GraphicsNative.DeleteObject(hbr);
    }

    public virtual unsafe void drawRect(int x, int y, int width, int height)
    {
        IntPtr hbr = GraphicsNative.CreateSolidBrush((uint)this.m_iColor);
        tagRECT rc;
        rc.left = x;
        rc.top = y;
        // FrameRect also leaves out the right and bottom edge; the + 1 makes the outline cover
        // columns x..x + width, so x = 10, width = 5 gives right = 16 and a frame over columns 10
        // to 15.
        rc.right = x + width + 1;
        rc.bottom = y + height + 1;
        GraphicsNative.FrameRect(this.m_hDC, &rc, hbr);
        GraphicsNative.DeleteObject(hbr);
    }

    public virtual unsafe void fillPolygon(int[] xPoints, int[] yPoints, int nPoints)
    {
        // Copies the two coordinate arrays into POINT structs; nPoints must not exceed the length
        // of either array.
        tagPOINT[] pt = new tagPOINT[nPoints];
        for (int i = 0; i < nPoints; i++)
        {
            pt[i].x = xPoints[i];
            pt[i].y = yPoints[i];
        }

        IntPtr hbr = GraphicsNative.CreateSolidBrush((uint)this.m_iColor);
        IntPtr hpen = GraphicsNative.CreatePen(0, 1, (uint)this.m_iColor);
        // The brush and the pen are both selected so that Polygon fills and outlines in the same
        // color.
        IntPtr ibr = GraphicsNative.SelectObject(this.m_hDC, hbr);
        IntPtr ipen = GraphicsNative.SelectObject(this.m_hDC, hpen);
        fixed (tagPOINT* p = pt)
        {
            GraphicsNative.Polygon(this.m_hDC, p, nPoints);
        }

        // The previous objects are selected back before the new ones are deleted, because GDI
        // objects should not be deleted while a DC still has them selected.
        GraphicsNative.SelectObject(this.m_hDC, ipen);
        GraphicsNative.SelectObject(this.m_hDC, ibr);
        GraphicsNative.DeleteObject(hpen);
        GraphicsNative.DeleteObject(hbr);
    }

    public unsafe void drawString(J_String str, int x, int y)
    {
        sbyte[] b = str.getBytes();
        // The new array starts out all zero, so its last element is the terminating 0 that the
        // pointer overload of drawString reads up to.
        sbyte[] sz = new sbyte[b.Length + 1];
        Array.Copy(b, sz, b.Length);
        fixed (sbyte* p = sz)
        {
            this.drawString(p, x, y);
        }
    }
}

internal partial class Graphics3D
{
    public static void m_glColor3f(int c)
    {
        // c holds red, green and blue in bits 16-23, 8-15 and 0-7; each byte is scaled to 0..1, so
        // 0x00FF80 gives 0, 1 and 128/255, about 0.502.
        GraphicsNative.glColor3f((float)((c >> 16) & 255) / 255.0f, (float)((c >> 8) & 255) / 255.0f,
            (float)(c & 255) / 255.0f);
    }

    public void renderObject3D_Primitive(Primitive p, Transform t)
    {
        int i, j, nv;
        int[] v = p.getVertexArray();
        int[] n = p.getNormalArray();
        int[] c = p.getColorArray();
        nv = p.getPrimitiveType();
        // The transform is applied between push and pop, so it does not carry over to later
        // objects.
        GraphicsNative.glPushMatrix();
        if (t != null)
        {
            GraphicsNative.glTranslatef(t.m_fTranslateX, t.m_fTranslateY, t.m_fTranslateZ);
            // m_fRotate is read in groups of four (angle, x, y, z), one glRotatef per group; a
            // trailing group of fewer than four is ignored.
            for (i = 0; i + 3 < t.m_fRotate.Length; i += 4)
            {
                GraphicsNative.glRotatef(t.m_fRotate[i], t.m_fRotate[i + 1], t.m_fRotate[i + 2], t.m_fRotate[i + 3]);
            }

            GraphicsNative.glScalef(t.m_fScaleX, t.m_fScaleY, t.m_fScaleZ);
        }

        // The OpenGL modes are 1 GL_LINES, 4 GL_TRIANGLES and 7 GL_QUADS, and every other type
        // falls to quads. The type value nv also serves as the vertex count of each primitive in
        // the inner loop.
        GraphicsNative.glBegin(nv == Primitive.PRIMITIVE_LINES ? 1u : nv == Primitive.PRIMITIVE_TRIANGLES ? 4u : 7u);
        for (i = 0; i < p.size(); i++)
        {
            // A color array of length 1 colors every primitive; otherwise there is one color and,
            // when normals exist, one normal (at i * 3) per primitive.
            Graphics3D.m_glColor3f(c[c.Length == 1 ? 0 : i]);
            if (n != null)
            {
                this.m_glNormal3iv(n, i * 3);
            }

            for (j = 0; j < nv; j++)
            {
                // Vertex j of primitive i starts at (i * nv + j) * 3; for triangles (nv = 3),
                // primitive 2 vertex 1 starts at (2 * 3 + 1) * 3 = 21.
                this.m_glVertex3iv(v, (i * nv + j) * 3);
            }
        }

        GraphicsNative.glEnd();
        GraphicsNative.glPopMatrix();
    }
}

internal partial class Calendar
{
    public int get(int field)
    {
        // m_i64MS counts milliseconds from 1 January 1970, with no time zone applied. Field 2
        // gives the month from 0, so January is 0, and every field number above 6 returns the
        // millisecond.
        DateTime d = new DateTime(1970, 1, 1).AddMilliseconds(this.m_i64MS);
        switch (field)
        {
            case 1:
                return d.Year;
            case 2:
                return d.Month - 1;
            case 3:
                return d.Day;
            case 4:
                return d.Hour;
            case 5:
                return d.Minute;
            case 6:
                return d.Second;
            default:
                return d.Millisecond;
        }
    }
}

internal partial class InputStream
{
    /// <summary>
    /// A file handle is read when one is open; otherwise bytes are copied from m_ca from m_iPos on.
    /// No bytes into a non-empty buffer returns -1 as the end mark, and an empty buffer returns 0.
    /// </summary>
    public unsafe int read(sbyte[] b)
    {
        uint n = 0;
        if (this.m_h != IntPtr.Zero)
        {
            fixed (sbyte* p = b)
            {
                GraphicsNative.ReadFile(this.m_h, p, (uint)b.Length, &n, null);
            }
        }
        else if (this.m_ca != null)
        {
            for (; n < b.Length && this.m_iPos < this.m_ca.Length; n++)
            {
                b[n] = this.m_ca[this.m_iPos++];
            }
        }

        return (n == 0 && b.Length > 0) ? -1 : (int)n;
    }
}

internal partial class DataInputStream
{
    public sbyte readByte()
    {
        sbyte[] b = new sbyte[1];
        // Anything other than exactly one byte, including the -1 end mark, raises EOFException.
        if (base.read(b) != 1)
        {
            throw new EOFException();
        }

        return b[0];
    }

    public short readShort()
    {
        // C# evaluates operands left to right, so the first byte read is the high one; the byte
        // casts drop the sign, so 0x12 then 0xFE gives 0x12FE.
        return (short)(((byte)this.readByte() << 8) | (byte)this.readByte());
    }

    public int readInt()
    {
        // The ushort casts keep each half to 16 bits, so a negative low half does not fill the
        // high bits with ones; readLong does the same with uint.
        return ((ushort)this.readShort() << 16) | (ushort)this.readShort();
    }

    public long readLong()
    {
        return ((long)this.readInt() << 32) | (uint)this.readInt();
    }

    public new int read(sbyte[] b)
    {
        int i;
        // Fills the whole buffer byte by byte, so a short input raises EOFException instead of
        // returning a smaller count; the result is always b.Length.
        for (i = 0; i < b.Length; i++)
        {
            b[i] = this.readByte();
        }

        return i;
    }
}

internal partial class OutputStream
{
    /// <summary>
    /// The count of valid bytes in m_ca; the array is usually longer than this.
    /// </summary>
    public int m_iLen;

    public unsafe void write(sbyte[] b, int off, int len)
    {
        if (this.m_h != IntPtr.Zero)
        {
            uint n;
            fixed (sbyte* p = b)
            {
                GraphicsNative.WriteFile(this.m_h, p + off, (uint)len, &n, null);
            }

            return;
        }

        // With no file handle, the bytes go to memory: a 256-byte buffer is made on first use and
        // is grown to twice the size needed, so m_iLen 250 plus len 10 resizes it to 520.
        if (this.m_ca == null)
        {
            this.m_ca = new sbyte[256];
        }

        if (this.m_ca.Length < this.m_iLen + len)
        {
            Array.Resize(ref this.m_ca, (this.m_iLen + len) * 2);
        }

        Array.Copy(b, off, this.m_ca, this.m_iLen, len);
        this.m_iLen += len;
    }

    public void writeByte(int v)
    {
        // Only the low 8 bits of v are kept.
        this.write(new sbyte[] { (sbyte)v }, 0, 1);
    }

    public void writeShort(int v)
    {
        // The high part is written first, the same big-endian order that DataInputStream reads
        // back.
        this.writeByte(v >> 8);
        this.writeByte(v);
    }

    public void writeInt(int v)
    {
        this.writeShort(v >> 16);
        this.writeShort(v);
    }

    public void writeLong(long v)
    {
        this.writeInt((int)(v >> 32));
        this.writeInt((int)v);
    }
}

internal partial class Connector
{
    public static unsafe IntPtr CreateFile_write(sbyte* s)
    {
        // GENERIC_WRITE, CREATE_ALWAYS
        return GraphicsNative.CreateFileA(s, 0x40000000u, 0u, IntPtr.Zero, 2u, 0x80u, IntPtr.Zero);
    }
}

internal partial class HttpConnection
{
    public unsafe int init(J_String url)
    {
        // The URL's bytes are read as ASCII. The host, the path with its query and the verb are
        // turned into pinned zero-terminated arrays for the native calls.
        Uri u = new Uri(System.Text.Encoding.ASCII.GetString((byte[])(Array)url.getBytes()));
        fixed (sbyte* host = MainCanvas.toSZ(u.Host), path = MainCanvas.toSZ(u.PathAndQuery), post = MainCanvas.toSZ("POST"))
        {
            this.m_hInternet = GraphicsNative.InternetOpenA(null, 0, null, null, 0);
            // INTERNET_SERVICE_HTTP
            this.m_hHttpSession = GraphicsNative.InternetConnectA(this.m_hInternet, host, (ushort)u.Port, null, null, 3, 0, 0);
            this.m_hHttpRequest = GraphicsNative.HttpOpenRequestA(this.m_hHttpSession, post, path, null, null, null, 0, 0);
        }

        // Returns 1 only when a request handle was made; connect needs that handle, so init must
        // run first.
        return this.m_hHttpRequest != IntPtr.Zero ? 1 : 0;
    }

    // sends what was written to m_dos and reads the answer into m_dis
    public unsafe void connect()
    {
        uint n;
        sbyte[] b = new sbyte[1024];
        OutputStream os = new OutputStream();
        // The body is the first m_iLen bytes of m_dos's buffer; a failed send raises IOException.
        fixed (sbyte* p = this.m_dos.m_ca, q = b)
        {
            if (GraphicsNative.HttpSendRequestA(this.m_hHttpRequest, null, 0, p, (uint)this.m_dos.m_iLen) == 0)
            {
                throw new IOException();
            }

            // The reply is read in 1024-byte chunks into a temporary OutputStream until a read
            // fails or returns no bytes.
            while (GraphicsNative.InternetReadFile(this.m_hHttpRequest, q, (uint)b.Length, &n) != 0 && n > 0)
            {
                os.write(b, 0, (int)n);
            }
        }

        // Trimming to m_iLen makes the array end with the reply, since InputStream.read stops at
        // m_ca.Length; with no reply bytes at all, Array.Resize makes an empty array.
        Array.Resize(ref os.m_ca, os.m_iLen);
        this.m_dis.m_ca = os.m_ca;
    }
}

internal partial class TUFile
{
    public static unsafe HttpConnection getHttpConnection(sbyte* s)
    {
        return new HttpConnection(s);
    }

    // the head of a post: "id=..&pass=..&apl=..&cmd=..&prm=..", a line before the data
    public static void getPostHed(ref J_String a, J_String id, J_String pass, J_String apl, J_String cmd, J_String prm)
    {
        // Keys and values pair up by position and are joined in this order.
        J_String[] v = { id, pass, apl, cmd, prm };
        string[] k = { "id=", "&pass=", "&apl=", "&cmd=", "&prm=" };
        a = new J_String();
        for (int i = 0; i < 5; i++)
        {
            a.op_AdditionAssignment(MainCanvas.toJ(k[i]));
            a.op_AdditionAssignment(v[i]);
        }

        // The head ends with byte 10, a line feed, before the data.
        a.op_AdditionAssignment((sbyte)10);
    }
}
