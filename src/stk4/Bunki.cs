/// <summary>
/// Keeps a growable pool of point records in parallel static arrays, where a slot whose m_y is -1
/// is free and any other slot is live. init sets the cap and must run before any other call, since
/// size() reads m_y.Length. add claims a slot through addIndex, stores the point and derives a
/// coarse cell from the rails that meet there. isSet decides whether a point may take a new record,
/// the search methods find records by exact coordinates, and remove or removeM free them. Each
/// record owns 18 bytes of m_sbaDia, read as 144 bits by isStraight.
/// </summary>
internal class Bunki {
    public static int m_max;
    public static sbyte[] m_sbaDia;
    public static short[] m_z;
    public static int[] m_y;
    public static int[] m_x;
    public static short[] m_my;
    public static short[] m_mx;

    public static int add(int z, int y, int x, int d) {
        int i;
        int[] zyx = null;
        int angle;
        int n;

        // A result of -1 means the pool is full at m_max, and nothing is written.
        i = addIndex();
        if (i == -1) {
            return -1;
        }
        m_z[i] = (short)z;
        m_y[i] = y;
        m_x[i] = x;
        // The record's 18-byte block is cleared so that a reused slot reads as straight for every
        // bit.
        for(n = 0;n<18;n++) {
            m_sbaDia[i * 18 + n] = 0;
        }

        zyx = Rail.getAll_RZYX(z, y, x);
        // If one rail's direction matches d modulo 180, the other rail's direction is used, and if
        // neither matches, d itself is used. The cell is the point plus half of 100 along that
        // angle, divided by 100 and truncated, so y=250 with a zero sine term gives m_my=2.
        if((Rail.getAngleYX360(zyx[0], y, x) % 180) == (d % 180)) {
            angle = Rail.getAngleYX360(zyx[1], y, x);
        } else if((Rail.getAngleYX360(zyx[1], y, x) % 180) == (d % 180)) {
            angle = Rail.getAngleYX360(zyx[0], y, x);
        } else {
            angle = d;
        }
        m_my[i] = (short)(((float)y + FastMath.sin(angle) * 100.0 / 2) / 100.0);
        m_mx[i] = (short)(((float)x + FastMath.cos(angle) * 100.0 / 2) / 100.0);

        return i;
    }
    public static int addIndex() {
        int index = 0;

        // The scan takes the first free slot. The array grows by exactly one only when every slot
        // is live and the cap is not yet reached.
        while (index < size() && m_y[index] != -1) {
            index++;
        }
        if (index == size()) {
            if (index == m_max) {
                return -1;
            }
            resize(index + 1);
        }
        return index;
    }
    public static void init(int m) {
        m_max = m;
        // m_y gets -1 as its extra resize argument, the value that isValid and addIndex treat as a
        // free slot.
        resize(1);
    }
    public static byte isElevated(int n) {
        return (byte)((m_z[n] != 0) ? 1 : 0);
    }
    /// <summary>
    /// Returns 1 only when all of these hold: no live record at (y,x), at least one rail at the
    /// point, the point is not the start or end of a lone rail, every rail is within 30 of d, and
    /// no rail passes through both (z,y,x) and (z,w,v).
    /// </summary>
    public static byte isSet(int z, int y, int x, int d, int w, int v) {
        int n;
        int[] zyx;

        for (n = 0; n < size(); n++) {
            if(isValid(n) != 0 && m_y[n] == y && m_x[n] == x) {
                return 0;
            }
        }
        zyx = Rail.getAll_RZYX(z, y, x);
        if (zyx == null) {
            return 0;
        }
        if (zyx.Length == 1) {
            if (Rail.isStart(zyx[0], z, y, x) != 0 || Rail.isEnd(zyx[0], z, y, x) != 0) {
                return 0;
            }
        }
        for (n = 0; n < zyx.Length; n++) {
            if(QUABEREXLib.diffAngle90(d, Rail.getAngleYX360(zyx[n], y, x))>30) {
                return 0;
            }
            if(Rail.isPointOnLine(zyx[n], z, y, x) != 0 && Rail.isPointOnLine(zyx[n], z, w, v) != 0) return 0;
        }

        return 1;
    }
    public static byte isStraight(int[] rzyx, int t) {
        return isStraight(searchIndexRZYX(rzyx), t);
    }
    public static byte isStraight(int n, int t) {
        // Each record spans 18*8 = 144 bits, so record 2 with t=5 reads bit 293.
        return isStraight(n * 18 * 8 + t);
    }
    public static byte isStraight(int index) {
        return (byte)((QUABEREXLib.toBitFromASB(m_sbaDia, index) == 0) ? 1 : 0);
    }
    public static byte isValid(int i) {
        if(size() <= i || i < 0) {
            return 0;
        }
        return (byte)((m_y[i] == -1) ? 0 : 1);
    }
    /// <summary>
    /// Freeing only sets m_y to -1, and only when the record's elevation matches be. The other
    /// fields keep their values.
    /// </summary>
    public static byte remove(int y, int x, byte be) {
        int i;

        i = searchIndex(y, x);
        if (i == -1) {
            return 0;
        }
        if (isElevated(i) != be) {
            return 0;
        }
        m_y[i] = -1;

        return 1;
    }
    public static void removeM(int my, int mx, byte be) {
        // Cell (2,3) becomes y 200..300 and x 300..400. The eight probes are the corners and edge
        // midpoints of that square, and the centre is not probed.
        my *= 100;
        mx *= 100;

        remove(my, mx, be);
        remove(my, mx + 50, be);
        remove(my, mx + 100, be);
        remove(my + 50, mx, be);
        remove(my + 50, mx + 100, be);
        remove(my + 100, mx, be);
        remove(my + 100, mx + 50, be);
        remove(my + 100, mx + 100, be);
    }
    public static void resize(int i) {
        m_sbaDia = QUABEREXLib.arrayresize(m_sbaDia, i * 18);
        m_z = QUABEREXLib.arrayresize(m_z, i);
        m_y = QUABEREXLib.arrayresize(m_y, i, -1);
        m_x = QUABEREXLib.arrayresize(m_x, i);
        m_my = QUABEREXLib.arrayresize(m_my, i);
        m_mx = QUABEREXLib.arrayresize(m_mx, i);

    }
    public static int searchIndex(int y, int x) {
        int n;

        for (n = 0; n < size(); n++) {
            if (m_y[n] == y && m_x[n] == x) {
                return n;
            }
        }
        return -1;
    }
    public static int searchIndex(int z, int y, int x) {
        int n;

        for (n = 0; n < size(); n++) {
            if (m_z[n] == z && m_y[n] == y && m_x[n] == x) {
                return n;
            }
        }
        return -1;
    }
    public static int searchIndex(int y, int x, byte be) {
        int n;

        for (n = 0; n < size(); n++) {
            if (isElevated(n) == be && m_y[n] == y && m_x[n] == x) {
                return n;
            }
        }
        return -1;
    }
    public static int searchIndex(int[] yx) {
        return searchIndex(yx[0], yx[1]);
    }
    public static int searchIndexRZYX(int[] zyx) {
        return searchIndex(zyx[0], zyx[1], zyx[2]);
    }
    public static int searchIndexM(int my, int mx) {
        int i;

        for (i = 0; i < size(); i++) {
            if (m_my[i] == my && m_mx[i] == mx) {
                return i;
            }
        }
        return -1;
    }
    public static int size() {
        return m_y.Length;
    }
}
