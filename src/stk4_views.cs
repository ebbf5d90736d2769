/*
 * Draws the 3D views through the Graphics3D calls. putMap3D builds its ground quad and building
 * models on the first call, then picks a camera from m_sba[5] around the centre (m_sdwa[13],
 * m_sdwa[12]). It renders the map meshes around that centre one at a time. Rails, platforms and
 * cars are gathered as boxes into one int array with one colour per box, and all of them are drawn
 * as a single primitive. addBox3D appends each box as five 13-int quads, and that layout is what
 * lets face i find its colour as ic[i / 5].
 */
using System;

// The TV, QV and 3D views. One mesh is 1000 units (rail units x 10), z is up.
internal partial class MainCanvas
{
    public unsafe void putMap3D()
    {
        int[] clr = { 14535782, 11180339, 6741299, 4495701, 12630160, 11184810, 11184810, 11184810, 16777215 };
        int[] ia = new int[0];
        int[] ic = new int[0];
        // The first call builds the shared transform, the ground quad (a 4-vertex face over a
        // 1000-unit square at z 0) and models for types 9 to 32. Slots 0 to 8 stay null, because
        // those types only get a coloured ground quad.
        if (this.m_modelBuilding == null)
        {
            this.m_trans = new Transform();
            this.m_prGround = this.createPrimitive(new int[] { 4, 0, 0, 0, 1000, 0, 0, 1000, 1000, 0, 0, 1000, 0 }, 4);
            this.m_modelBuilding = new Model[33];
            for (int t = 9; t < 33; t++)
            {
                this.m_modelBuilding[t] = this.createModel(t);
            }
        }
        // the frame goes where putMap draws, under the windows
        GraphicsNative.wglMakeCurrent(this.m_g.m_hDC, (IntPtr)Module1.g_hRC);
        this.m_gl.@lock();
        Graphics3D g3 = new Graphics3D();
        int y = this.m_sdwa[12];
        int x = this.m_sdwa[13];
        // r is how many meshes are drawn on each side of the centre: 16 in perspective, otherwise
        // enough to cover the screen. For example, a 320 x 240 canvas at block size 16 gives (320
        // + 240) / 16 + 1 = 36.
        int r = 16;
        if (this.m_sba[5] == 3)
        {
            g3.setPerspectiveView(100, 100000, this.getWidth(), this.getHeight());
            this.m_trans.lookAt(new Vector3D(x + this.get3DPosX(), y + this.get3DPosY(), 4000), new Vector3D(x, y, 0), new Vector3D(0, 0, 1));
        }
        else
        {
            r = (this.getWidth() + this.getHeight()) / this.m_iBlockSize + 1;
            // The parallel view spans the canvas in world units. For example, 320 pixels at block
            // size 16 is 320 * 1000 / 16 = 20000 units, or 20 meshes.
            g3.setParallelView(this.getWidth() * 1000 / this.m_iBlockSize, this.getHeight() * 1000 / this.m_iBlockSize);
            // A value of 1 looks straight down with y up on screen. Any value other than 1 or 3
            // looks obliquely from twice the perspective offset, at height 8000.
            if (this.m_sba[5] == 1)
            {
                this.m_trans.lookAt(new Vector3D(x, y, 20000), new Vector3D(x, y, 0), new Vector3D(0, 1, 0));
            }
            else
            {
                this.m_trans.lookAt(new Vector3D(x + this.get3DPosX() * 2, y + this.get3DPosY() * 2, 8000), new Vector3D(x, y, 0), new Vector3D(0, 0, 1));
            }
        }
        for (int i = y / 1000 - r; i <= y / 1000 + r; i++)
        {
            for (int j = x / 1000 - r; j <= x / 1000 + r; j++)
            {
                int t = this.getMapTyp(i, j);
                if (t < 0)
                {
                    continue;
                }
                // The ground quad has one colour, and it is overwritten before each render. Types
                // under 9 take it from clr, and building types take a fixed grey under their
                // model.
                this.m_prGround.getColorArray()[0] = t < 9 ? clr[t] : 13421772;
                this.m_trans.translate(j * 1000, i * 1000, 0);
                g3.renderObject3D(this.m_prGround, this.m_trans);
                if (t >= 9)
                {
                    g3.renderObject3D(this.m_modelBuilding[t].m_gr, this.m_trans);
                }
            }
        }
        for (int k = 0; k < Rail.size(); k++)
        {
            if (Rail.isValid(k) != 0)
            {
                // Rail ends are in rail units, times 10 in world units. A rail whose lower end is
                // above ground gets a 200-wide support box from the ground up to its ends, then
                // its 400-wide, 40-high track box. Each box adds exactly one colour, which keeps
                // ic aligned with the boxes in ia.
                int z = Math.Min(Rail.m_iFZ[k], Rail.m_iTZ[k]) * 10;
                if (z > 0)
                {
                    ia = this.addBox3D(ia, 0, Rail.m_iFY[k] * 10, Rail.m_iFX[k] * 10, 0, Rail.m_iTY[k] * 10, Rail.m_iTX[k] * 10, 200, z);
                    ic = QUABEREXLib.arrayadd(ic, 11158562);
                }
                ia = this.addBox3D(ia, Rail.m_iFZ[k] * 10, Rail.m_iFY[k] * 10, Rail.m_iFX[k] * 10, Rail.m_iTZ[k] * 10, Rail.m_iTY[k] * 10, Rail.m_iTX[k] * 10, 400, 40);
                ic = QUABEREXLib.arrayadd(ic, Rail.isElevated(k) != 0 ? 11158562 : 7829367);
            }
        }
        for (int l = 0; l < FoBuild.size(); l++)
        {
            if (FoBuild.isValid(l) != 0)
            {
                ia = this.addBox3D(ia, FoBuild.m_fz[l] * 10, FoBuild.m_fy[l] * 10, FoBuild.m_fx[l] * 10, FoBuild.m_tz[l] * 10, FoBuild.m_ty[l] * 10, FoBuild.m_tx[l] * 10, 900, 25);
                ic = QUABEREXLib.arrayadd(ic, 13421772);
            }
        }
        for (int n = 0; n < Train.size(); n++)
        {
            // The car loop runs only while the train is arranged. Car c spans rail points 2c
            // (front) and 2c+1 (back) and is lifted 40, so it sits on top of the track box.
            for (int c = 0; Train.isArrange(n) != 0 && c < Train.m_rc[n]; c++)
            {
                int[] f = Train.getRYX(n, c * 2);
                int[] b = Train.getRYX(n, c * 2 + 1);
                ia = this.addBox3D(ia, Train.getRZ(n, c * 2) * 10 + 40, f[0] * 10, f[1] * 10, Train.getRZ(n, c * 2 + 1) * 10 + 40, b[0] * 10, b[1] * 10, 300, 300);
                ic = QUABEREXLib.arrayadd(ic, Train.m_Clr[n]);
            }
        }
        // rails, platforms and cars: one primitive in world units, five faces a box
        Primitive pr = this.createPrimitive(ia, 4);
        if (pr != null)
        {
            // Every box gives five faces, so face i belongs to box i / 5. For example, face 7 is
            // the third side of box 1 and takes ic[1].
            for (int i = 0; i < pr.size(); i++)
            {
                pr.getColorArray()[i] = ic[i / 5];
            }
            g3.renderObject3D(pr, null);
        }
        this.m_gl.unlock(0);
    }

    // a plain box for building type t: as many faces as readBuildingColor gives colours
    public Primitive createPrimitive(int t, int type)
    {
        int[] ia = new int[0];
        // Each face takes 13 ints, one face per pair of colours. For example, 12 colours give 6
        // faces, so n is 78. Two boxes give 130 ints, and the array is cut to 78: the whole first
        // box and one side of the second.
        int n = this.readBuildingColor(t).Length / 2 * 13;
        while (ia.Length < n)
        {
            // The box runs along x from 100 to 900 at y 500, and its width of 800 spans y 100 to
            // 900. Its height cycles every 12 types: t 9 gives 250, t 20 gives 3000, and t 21
            // gives 250 again.
            ia = this.addBox3D(ia, 0, 500, 100, 0, 500, 900, 800, ((t - 9) % 12 + 1) * 250);
        }
        return this.createPrimitive(QUABEREXLib.arrayresize(ia, n), type);
    }

    // ia with a box of width w and height h added over (fz,fy,fx)-(tz,ty,tx): its four sides and top
    // as quads in createPrimitive(int[],int)'s layout, counter-clockwise seen from outside
    public int[] addBox3D(int[] ia, int fz, int fy, int fx, int tz, int ty, int tx, int w, int h)
    {
        float l = QUABEREXLib.getLength_f(fy, fx, ty, tx);
        // (vy, vx) is the half-width offset at right angles to the box's axis. For example, from
        // (0,0) to (0,1000) with w 400, l is 1000, vy is 200 and vx is 0, so the corners lie at y
        // -200 and 200. Integer division happens before the float one.
        int vy = (int)((tx - fx) * w / 2 / l);
        int vx = (int)((fy - ty) * w / 2 / l);
        int[] y = { fy - vy, ty - vy, ty + vy, fy + vy };
        int[] x = { fx - vx, tx - vx, tx + vx, fx + vx };
        int[] z = { fz, tz, tz, fz };
        int[] a = new int[65];
        for (int i = 0; i < 5; i++)
        {
            a[i * 13] = 4;
            for (int j = 0; j < 4; j++)
            {
                // Side i takes the corners i, i+1, i+1, i: the first two at their end heights and
                // the last two raised by h. The top face (i = 4) takes corners 0 to 3, all raised,
                // so a sloping rail gives a sloping box.
                int c = i < 4 ? (i + (j + 1) / 2 % 2) % 4 : j;
                a[i * 13 + j * 3 + 1] = x[c];
                a[i * 13 + j * 3 + 2] = y[c];
                a[i * 13 + j * 3 + 3] = z[c] + (i < 4 && j < 2 ? 0 : h);
            }
        }
        return QUABEREXLib.arrayadd(ia, a);
    }
}
