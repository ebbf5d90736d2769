/*
 * Keeps a table of straight rail segments in static parallel arrays. Each slot holds a From point
 * and a To point in z, y, x, a group number, two signal slots, a cached length and four cached
 * connection entries. Editing methods (add, extend, division, merge, erase, remove) move endpoints
 * and then refresh joins, Antenna and Signal entries and group numbers, so their order of calls
 * matters. Query methods scan every valid slot for rails through a point, ending at a point,
 * crossing a segment or lying in a 100-by-100 grid cell. Many methods take a code that packs a
 * slot with the 16384 bit.
 */
using System;

/// <summary>
/// A slot index stays below 4096 because resize refuses more, so masking a code with 4095 or with
/// 16383 gives the same slot when its only extra bit is 16384. With that bit clear a code runs from
/// the From point to the To point; with it set, start and end swap and every vector is negated.
/// </summary>
internal class Rail
{
    /// <summary>
    /// From point of each slot; z is kept as a short, so the casts in add_main and division
    /// truncate a height outside -32768..32767.
    /// </summary>
    public static short[] m_iFZ;
    public static int[] m_iFY;
    public static int[] m_iFX;
    /// <summary>
    /// To point of each slot, laid out like the From arrays.
    /// </summary>
    public static short[] m_iTZ;
    public static int[] m_iTY;
    public static int[] m_iTX;
    /// <summary>
    /// Group number of each slot, -1 when none; changeHeisoku relabels every slot sharing a value
    /// at once.
    /// </summary>
    public static short[] m_iHS;
    /// <summary>
    /// Signal index for the flag-clear side (m_iSS) and the flag-set side (m_iSE) of each slot, -1
    /// when none is stored; getSignal and setSignal pick between them.
    /// </summary>
    public static short[] m_iSS;
    public static short[] m_iSE;
    /// <summary>
    /// Cached 3D length from QUABEREXLib.getLength; 0 means not yet computed, and length_cm fills
    /// it on demand.
    /// </summary>
    public static int[] m_iLenC;
    /// <summary>
    /// Four entries per slot: n*4 and n*4+1 hold up to two neighbour codes for the flag-clear side,
    /// n*4+2 and n*4+3 for the flag-set side. -1 means no neighbour, -2 means not computed, which
    /// makes getConnect rebuild the side.
    /// </summary>
    public static int[] m_ia4Con;
    /// <summary>
    /// Tries Antenna.move in the given direction and, when it returns a negative value, in the
    /// reversed one, then either stretches a rail already ending at one of the points or stores a
    /// new slot. Returns the slot used, or -1 when add_main finds no room. extend returns -2, not
    /// -1, when a rail ends at the From point but fails extend_check, so the swapped attempt is
    /// skipped and a new slot is made.
    /// </summary>
    public static int add(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        if (Antenna.move(fz, fy, fx, tz, ty, tx) < 0)
        {
            Antenna.move(tz, ty, tx, fz, fy, fx);
        }
        int num2 = extend(fz, fy, fx, tz, ty, tx);
        int result;
        if (num2 >= 0)
        {
            result = num2;
        }
        else
        {
            result = add_main(fz, fy, fx, tz, ty, tx);
        }
        return result;
    }
    /// <summary>
    /// Reuses the lowest invalid slot and grows the arrays by one only when none is free, so slots
    /// of erased rails are recycled. Example: slots 0..4 with slot 2 erased puts the new rail in
    /// slot 2.
    /// </summary>
    public static int add_main(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int i;
        int result;
        for (i = 0; i < size(); ++i)
        {
            if (isValid(i) == 0)
            {
                break;
            }
        }
        // resize refuses 4096 slots or more, so a rail that would need slot 4096 fails with -1.
        if (i == size())
        {
            if (resize(i + 1) == 0)
            {
                result = -1;
                return result;
            }
        }
        // The length cache and connection table may lag behind size(), so they are grown before
        // the writes below.
        checkSize();
        Rail.m_iFZ[i] = (short)fz;
        Rail.m_iFY[i] = fy;
        Rail.m_iFX[i] = fx;
        Rail.m_iTZ[i] = (short)tz;
        Rail.m_iTY[i] = ty;
        Rail.m_iTX[i] = tx;
        // The group is taken from neighbouring rails, so both endpoints must already be stored;
        // getHeisoku may also merge two neighbouring groups into one.
        Rail.m_iHS[i] = (short)getHeisoku(i);
        // A recycled slot may still hold old signal numbers and a cached length, so they are
        // reset.
        Rail.m_iSS[i] = -1;
        Rail.m_iSE[i] = -1;
        Rail.m_iLenC[i] = 0;
        // Refreshing both endpoints makes every rail ending there, this one included, rebuild its
        // connection entries.
        renewConnect(fz, fy, fx);
        renewConnect(tz, ty, tx);
        result = i;
        return result;
    }
    /// <summary>
    /// Returns the signal already stored on the side named by the code, or creates one with
    /// Signal.add and stores it on that side.
    /// </summary>
    public static int addSignal(int nb)
    {
        int num = getSignal(nb);
        if (num < 0)
        {
            num = Signal.add();
            setSignal(nb, num);
        }
        return num;
    }
    /// <summary>
    /// New connection entries are filled with -2, so getConnect computes them on first use.
    /// </summary>
    public static void checkSize()
    {
        if (Rail.m_iLenC.Length < size())
        {
            Rail.m_iLenC = QUABEREXLib.arrayresize(Rail.m_iLenC, size());
        }
        if (Rail.m_ia4Con.Length < size() * 4)
        {
            Rail.m_ia4Con = QUABEREXLib.arrayresize(Rail.m_ia4Con, size() * 4, -2);
        }
    }
    /// <summary>
    /// Marks only the first flag-clear entry as not computed; the next getConnect on it rebuilds
    /// both flag-clear entries through renewConnect.
    /// </summary>
    public static void clearCon(int n)
    {
        Rail.m_ia4Con[n * 4] = -2;
    }
    /// <summary>
    /// Whole-degree difference between the direction (y, x) and rail code n, both measured with
    /// QUABEREXLib angles.
    /// </summary>
    public static int diffAngleYX360(int y, int x, int n)
    {
        return QUABEREXLib.diffAngle360(QUABEREXLib.getAngleYX360(y, x), getAngleYX360(n));
    }
    public static int diffAngleYX360(int n0, int n1)
    {
        return QUABEREXLib.diffAngle360(getAngleYX360(n0), getAngleYX360(n1));
    }
    /// <summary>
    /// Splits rail n at the point: a new slot takes the part from the point to n's old To end and n
    /// is shortened to end there. Returns the new slot, or -1 when n is invalid, the point equals
    /// either end in y and x, or no slot is free. The point is not tested to lie on n; callers here
    /// take it from getAll_RZYX or from a segment crossing.
    /// </summary>
    public static int division(int n, int z, int y, int x)
    {
        int result;
        if (isValid(n) == 0)
        {
            result = -1;
        }
        else if (y == Rail.m_iFY[n] && x == Rail.m_iFX[n])
        {
            result = -1;
        }
        else if (y == Rail.m_iTY[n] && x == Rail.m_iTX[n])
        {
            result = -1;
        }
        else
        {
            int num = add_main(z, y, x, Rail.m_iTZ[n], Rail.m_iTY[n], Rail.m_iTX[n]);
            if (num == -1)
            {
                return -1;
            }
            // The new piece joins n's group, replacing whatever add_main derived from its
            // neighbours.
            Rail.m_iHS[num] = Rail.m_iHS[n];
            Rail.m_iTZ[n] = (short)z;
            Rail.m_iTY[n] = y;
            Rail.m_iTX[n] = x;
            // n is shorter now, so its cached length is cleared and recomputed by the next
            // length_cm call.
            Rail.m_iLenC[n] = 0;
            Rail.m_iSS[num] = -1;
            // The split point, n's From end and the new piece's To end are refreshed so rails at
            // all three points see the new pair.
            renewConnect(z, y, x);
            renewConnect(Rail.m_iFZ[n], Rail.m_iFY[n], Rail.m_iFX[n]);
            renewConnect(Rail.m_iTZ[num], Rail.m_iTY[num], Rail.m_iTX[num]);
            // The signal on n's flag-set side moves to the same side of the new piece, and n's
            // flag-set side is cleared.
            setSignal(num, 1, Rail.m_iSE[n]);
            setSignal(n, 1, -1);
            // Form.checkRail receives n's new, shorter length in the units of length_um and the
            // new slot.
            Form.checkRail(n, length_um(n), num);
            // FoBuild entries on rail n whose two y/x points both lie in the rectangle spanned by
            // the new piece move to the new slot; an entry with a point on each side of the split
            // stays on n.
            for (int i = 0; i < FoBuild.size(); ++i)
            {
                if (FoBuild.isValid(i) != 0)
                {
                    if (FoBuild.m_ri[i] == n)
                    {
                        byte inFrom = isPointInRectangle_yx(FoBuild.m_fy[i], FoBuild.m_fx[i], num);
                        if (inFrom != 0)
                        {
                            byte inTo = isPointInRectangle_yx(FoBuild.m_ty[i], FoBuild.m_tx[i], num);
                            if (inTo != 0)
                            {
                                FoBuild.m_ri[i] = (short)num;
                            }
                        }
                    }
                }
            }
            result = num;
        }
        return result;
    }
    /// <summary>
    /// Splits every rail passing through the point. The list is taken once before splitting, so new
    /// pieces are not split again, and rails already ending at the point are skipped by division's
    /// endpoint test.
    /// </summary>
    public static void division(int z, int y, int x)
    {
        int[] all_RZYX = getAll_RZYX(z, y, x) ?? new int[0];
        int i = 0;
        while (i < all_RZYX.Length)
        {
            division(all_RZYX[i], z, y, x);
            i++;
        }
        // Refreshes the connections of every rail ending at the point, including the pieces just
        // made.
        renewConnect(z, y, x);
    }
    /// <summary>
    /// Rectangle spanned by rail n's From and To in y and x.
    /// </summary>
    public static byte isPointInRectangle_yx(int y, int x, int n)
    {
        return QUABEREXLib.isPointInRectangle_yx(y, x, Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n]);
    }
    /// <summary>
    /// The From-to-To direction goes through QUABEREXLib.reduction and is used for both attempts:
    /// first joining at the From point, then, only when that returns -1, joining at the To point
    /// with the points swapped and the same vector.
    /// </summary>
    public static int extend(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int[] v = new int[3]
        {
            tz - fz,
            ty - fy,
            tx - fx
        };
        QUABEREXLib.reduction(v);
        int num = extend_main(v, fz, fy, fx, tz, ty, tx);
        int result;
        if (num != -1)
        {
            result = num;
        }
        else
        {
            result = extend_main(v, tz, ty, tx, fz, fy, fx);
        }
        return result;
    }
    /// <summary>
    /// Stretches the single rail with an end at (fz, fy, fx) so that end moves to (tz, ty, tx).
    /// Returns -1 when no rail or more than one ends there, -2 when extend_check rejects it, else
    /// the stretched slot.
    /// </summary>
    public static int extend_main(int[] v, int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int[] all_StartEnd = getAll_StartEnd(fz, fy, fx);
        if (all_StartEnd == null || all_StartEnd.Length > 1)
        {
            return -1;
        }
        // The code follows getAll_StartEnd: the 16384 bit is set when the point is the rail's To
        // end.
        int num = all_StartEnd[0];
        int num2 = num & 16383;
        int result;
        if (extend_check(v, num) == 0)
        {
            result = -2;
        }
        else
        {
            // The joint at the old end disappears, so its signal on that side and the antenna
            // there are removed.
            removeSignal(num);
            Antenna.remove(fz, fy, fx);
            // When exactly one rail already ends at the new far point, the antenna there is
            // removed and that rail's whole group is relabelled to the stretched rail's group,
            // since the two now join.
            all_StartEnd = getAll_StartEnd(tz, ty, tx);
            if (all_StartEnd != null && all_StartEnd.Length == 1)
            {
                Antenna.remove(tz, ty, tx);
                changeHeisoku(Rail.m_iHS[all_StartEnd[0] & 4095], Rail.m_iHS[num2]);
            }
            // Bit set: the rail's To end sat at the joint and moves; otherwise its From end moves.
            if ((num & 16384) != 0)
            {
                Rail.m_iTZ[num2] = (short)tz;
                Rail.m_iTY[num2] = ty;
                Rail.m_iTX[num2] = tx;
            }
            else
            {
                Rail.m_iFZ[num2] = (short)tz;
                Rail.m_iFY[num2] = ty;
                Rail.m_iFX[num2] = tx;
            }
            // The cached length is cleared and then recomputed at once.
            setLenC(num2, 0);
            length_cm(num2);
            result = num2;
        }
        return result;
    }
    /// <summary>
    /// Returns 1 only when QUABEREXLib.compareVector reports nonzero for v against rail n's reduced
    /// From-to-To vector and FoBuild has no entry on rail n. The direction bit of n is dropped
    /// first, so the comparison always uses From-to-To.
    /// </summary>
    public static byte extend_check(int[] v, int n)
    {
        n &= 16383;
        byte result;
        if (QUABEREXLib.compareVector(v, QUABEREXLib.reduction(getVectorZYX(n))) == 0)
        {
            result = 0;
        }
        else if (FoBuild.searchIndex_Rail(n) != -1)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// A missing or too-short cache is replaced by a zeroed array of size(), dropping every cached
    /// length; they come back lazily because 0 means not computed.
    /// </summary>
    public static void setLenC(int n, int v)
    {
        if (Rail.m_iLenC == null || Rail.m_iLenC.Length <= n)
        {
            Rail.m_iLenC = new int[size()];
        }
        Rail.m_iLenC[n] = v;
    }
    /// <summary>
    /// For each rail through the point, both travel directions become 16-step angles; a rail at 90
    /// degrees gives 90 and 270 before conversion. The list passes through QUABEREXLib.eraseRepeat,
    /// and a point with no rail gives an empty array.
    /// </summary>
    public static int[] getAllAngle(int z, int y, int x)
    {
        int[] all_RZYX = getAll_RZYX(z, y, x) ?? new int[0];
        int[] array = new int[all_RZYX.Length * 2];
        for (int i = 0; i < all_RZYX.Length; ++i)
        {
            int angleYX = getAngleYX360(all_RZYX[i]);
            array[i * 2] = QUABEREXLib.getAngle16from360(angleYX);
            array[i * 2 + 1] = QUABEREXLib.getAngle16from360((angleYX + 180) % 360);
        }
        return QUABEREXLib.eraseRepeat(array);
    }
    /// <summary>
    /// The code's y/x vector followed by its negation, as four ints.
    /// </summary>
    public static int[] getAllDVYX(int ri)
    {
        int[] result = new int[]
        {
            getVectorY(ri),
            getVectorX(ri),
            -getVectorY(ri),
            -getVectorX(ri)
        };
        return result;
    }
    /// <summary>
    /// Collects the (y, x) directions that leave the point along each rail through it, as flat
    /// pairs: the forward vector is skipped when the point is the rail's To end, the reverse when
    /// it is the From end, and a point mid-rail adds both. Pairs go through eraseRepeatN with step
    /// 2; no rail gives an empty array.
    /// </summary>
    public static int[] getAllDVYX(int z, int y, int x)
    {
        int[] all_RZYX = getAll_RZYX(z, y, x);
        int[] array = new int[0];
        int[] result;
        if (all_RZYX == null)
        {
            result = array;
        }
        else
        {
            for (int i = 0; i < all_RZYX.Length; ++i)
            {
                int num = all_RZYX[i];
                if (isEnd(num, z, y, x) == 0)
                {
                    array = QUABEREXLib.arrayadd(array, getVectorY(num));
                    array = QUABEREXLib.arrayadd(array, getVectorX(num));
                }
                if (isStart(num, z, y, x) == 0)
                {
                    array = QUABEREXLib.arrayadd(array, -getVectorY(num));
                    array = QUABEREXLib.arrayadd(array, -getVectorX(num));
                }
            }
            result = QUABEREXLib.eraseRepeatN(array, 2);
        }
        return result;
    }
    /// <summary>
    /// Runs getAll_Cross on each of the four rectangle edges and concatenates the hits, so a rail
    /// crossing two edges appears twice, then passes the list to QUABEREXLib.getManyList with 2.
    /// Only rails whose height at the crossing lies in lo..hi count.
    /// </summary>
    public static int[] getAll_Region(int fy, int fx, int ty, int tx, int lo, int hi)
    {
        int[] all_Cross = getAll_Cross(fy, fx, ty, fx, lo, hi);
        all_Cross = QUABEREXLib.arrayadd(all_Cross, getAll_Cross(fy, fx, fy, tx, lo, hi));
        all_Cross = QUABEREXLib.arrayadd(all_Cross, getAll_Cross(fy, tx, ty, tx, lo, hi));
        all_Cross = QUABEREXLib.arrayadd(all_Cross, getAll_Cross(ty, fx, ty, tx, lo, hi));
        return QUABEREXLib.getManyList(all_Cross, 2);
    }
    /// <summary>
    /// Same four-edge query without a height filter.
    /// </summary>
    public static int[] getAll_Region(int fy, int fx, int ty, int tx)
    {
        int[] all_Cross = getAll_Cross(fy, fx, ty, fx);
        all_Cross = QUABEREXLib.arrayadd(all_Cross, getAll_Cross(fy, fx, fy, tx));
        all_Cross = QUABEREXLib.arrayadd(all_Cross, getAll_Cross(fy, tx, ty, tx));
        all_Cross = QUABEREXLib.arrayadd(all_Cross, getAll_Cross(ty, fx, ty, tx));
        return QUABEREXLib.getManyList(all_Cross, 2);
    }
    /// <summary>
    /// Lists valid rails whose y/x segment contains the point and whose rounded height there (getZ)
    /// equals z; z == int.MaxValue matches any height. Returns null, not an empty array, when
    /// nothing matches, which is why several callers add an empty fallback.
    /// </summary>
    public static int[] getAll_RZYX(int z, int y, int x)
    {
        int[] array = new int[size()];
        int num = 0;
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                if (isPointOnLine(i, z, y, x) != 0)
                {
                    array[num] = i;
                    num++;
                }
            }
        }
        int[] result;
        if (num == 0)
        {
            result = null;
        }
        else
        {
            result = QUABEREXLib.arrayresize(array, num);
        }
        return result;
    }
    /// <summary>
    /// Reads z, y, x from positions 0, 1, 2.
    /// </summary>
    public static int[] getAll_RZYX(int[] zyx)
    {
        return getAll_RZYX(zyx[0], zyx[1], zyx[2]);
    }
    /// <summary>
    /// As getAll_RZYX, testing y and x only; null when nothing matches.
    /// </summary>
    public static int[] getAll_RYX(int y, int x)
    {
        int[] array = new int[size()];
        int num = 0;
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                if (isPointOnLine(i, y, x) != 0)
                {
                    array[num] = i;
                    num++;
                }
            }
        }
        int[] result;
        if (num == 0)
        {
            result = null;
        }
        else
        {
            result = QUABEREXLib.arrayresize(array, num);
        }
        return result;
    }
    /// <summary>
    /// Start-at-point codes: the plain slot when the rail's From point is (y, x), slot + 16384 when
    /// its To point is. isStart is tested first, so each rail appears once. Null when none.
    /// </summary>
    public static int[] getAll_StartEnd(int y, int x)
    {
        int[] array = new int[size()];
        int num = 0;
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                if (isStart(i, y, x) == 1)
                {
                    array[num] = i;
                    num++;
                }
                else
                {
                    if (isEnd(i, y, x) == 1)
                    {
                        array[num] = i + 16384;
                        num++;
                    }
                }
            }
        }
        int[] result;
        if (num == 0)
        {
            result = null;
        }
        else
        {
            result = QUABEREXLib.arrayresize(array, num);
        }
        return result;
    }
    /// <summary>
    /// Same rule with height compared. renewConnect, extend_main, merge and erase rely on the
    /// count: 1 means only one rail ends at the point.
    /// </summary>
    public static int[] getAll_StartEnd(int z, int y, int x)
    {
        int[] array = new int[size()];
        int num = 0;
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                if (isStart(i, z, y, x) == 1)
                {
                    array[num] = i;
                    num++;
                }
                else
                {
                    if (isEnd(i, z, y, x) == 1)
                    {
                        array[num] = i + 16384;
                        num++;
                    }
                }
            }
        }
        int[] result;
        if (num == 0)
        {
            result = null;
        }
        else
        {
            result = QUABEREXLib.arrayresize(array, num);
        }
        return result;
    }
    public static int[] getAll_StartEnd(int[] zyx)
    {
        return getAll_StartEnd(zyx[0], zyx[1], zyx[2]);
    }
    /// <summary>
    /// Valid rails whose y/x segment crosses the query segment and whose height at the crossing
    /// lies in lo..hi inclusive. The crossing comes as a denominator in element 0 and numerators in
    /// 1 and 2, so y = [1]/[0] and x = [2]/[0], truncated. Returns an empty array, not null, when
    /// nothing crosses.
    /// </summary>
    public static int[] getAll_Cross(int fy, int fx, int ty, int tx, int lo, int hi)
    {
        int[] array = new int[size()];
        int num = 0;
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                long[] crossOfSegment = QUABEREXLib.getCrossOfSegment(fy, fx, ty, tx, Rail.m_iFY[i], Rail.m_iFX[i], Rail.m_iTY[i], Rail.m_iTX[i]);
                if (crossOfSegment != null)
                {
                    int z = getZ(i, (int)(crossOfSegment[1] / crossOfSegment[0]), (int)(crossOfSegment[2] / crossOfSegment[0]));
                    if (lo <= z)
                    {
                        if (z <= hi)
                        {
                            array[num] = i;
                            num++;
                        }
                    }
                }
            }
        }
        return QUABEREXLib.arrayresize(array, num);
    }
    /// <summary>
    /// Same crossing test without the height filter; empty array when nothing crosses.
    /// </summary>
    public static int[] getAll_Cross(int fy, int fx, int ty, int tx)
    {
        int[] array = new int[size()];
        int num = 0;
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                if (QUABEREXLib.getCrossOfSegment(fy, fx, ty, tx, Rail.m_iFY[i], Rail.m_iFX[i], Rail.m_iTY[i], Rail.m_iTX[i]) != null)
                {
                    array[num] = i;
                    num++;
                }
            }
        }
        return QUABEREXLib.arrayresize(array, num);
    }
    /// <summary>
    /// Crossing of rail n with the segment as truncated (y, x), or null when they do not cross.
    /// </summary>
    public static int[] getCrossOfSegment(int n, int fy, int fx, int ty, int tx)
    {
        long[] crossOfSegment = QUABEREXLib.getCrossOfSegment(Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n], fy, fx, ty, tx);
        int[] result;
        if (crossOfSegment == null)
        {
            result = null;
        }
        else
        {
            result = new int[]
            {
                (int)(crossOfSegment[1] / crossOfSegment[0]),
                (int)(crossOfSegment[2] / crossOfSegment[0])
            };
        }
        return result;
    }
    /// <summary>
    /// Collects where rail n crosses the edges of cell (my, mx), with corners (my*100, mx*100) and
    /// ((my+1)*100, (mx+1)*100); my 3, mx 5 spans y 300..400, x 500..600. After eraseRepeat2, fewer
    /// than four ints (two y/x points) gives null, so a rail touching the cell at one point does
    /// not count.
    /// </summary>
    public static int[] getCrossM(int n, int my, int mx)
    {
        int fy = my * 100;
        int fx = mx * 100;
        int ty = (my + 1) * 100;
        int tx = (mx + 1) * 100;
        int[] array = getCrossOfSegment(n, fy, fx, fy, tx);
        array = QUABEREXLib.arrayadd(array, getCrossOfSegment(n, fy, fx, ty, fx));
        array = QUABEREXLib.arrayadd(array, getCrossOfSegment(n, fy, tx, ty, tx));
        array = QUABEREXLib.arrayadd(array, getCrossOfSegment(n, ty, fx, ty, tx));
        array = QUABEREXLib.eraseRepeat2(array);
        int[] result;
        if (array == null || array.Length < 4)
        {
            result = null;
        }
        else
        {
            result = array;
        }
        return result;
    }
    /// <summary>
    /// be nonzero searches heights 1..32767, zero searches height 0 only. The later isElevated
    /// filter still matters: a rail rising from z 0 to 10 is elevated, yet can be at height 0 where
    /// it crosses a cell edge and so pass the be 0 search.
    /// </summary>
    public static int[] getAllM(int my, int mx, byte be)
    {
        int[] array;
        if (be != 0)
        {
            array = getAllM(my, mx, 1, 32767);
        }
        else
        {
            array = getAllM(my, mx, 0, 0);
        }
        int[] result;
        if (array == null)
        {
            result = null;
        }
        else
        {
            int[] array2 = new int[0];
            for (int i = 0; i < array.Length; ++i)
            {
                if (isElevated(array[i]) == be)
                {
                    array2 = QUABEREXLib.arrayadd(array2, array[i]);
                }
            }
            result = array2;
        }
        return result;
    }
    /// <summary>
    /// Keeps only candidates that getCrossM confirms cross the cell border at two points.
    /// </summary>
    public static int[] getAllM(int my, int mx, int lo, int hi)
    {
        int[] allM_main = getAllM_main(my, mx, lo, hi);
        int[] array = new int[0];
        for (int i = 0; i < allM_main.Length; ++i)
        {
            if (getCrossM(allM_main[i], my, mx) != null)
            {
                array = QUABEREXLib.arrayadd(array, allM_main[i]);
            }
        }
        return array;
    }
    /// <summary>
    /// Region query over the full 100-by-100 cell.
    /// </summary>
    public static int[] getAllM_main(int my, int mx, int lo, int hi)
    {
        return getAll_Region(my * 100, mx * 100, my * 100 + 100, mx * 100 + 100, lo, hi);
    }
    /// <summary>
    /// Angle of the code's y/x vector.
    /// </summary>
    public static float getAngle(int n)
    {
        return QUABEREXLib.getAngle(getVectorY(n), getVectorX(n));
    }
    /// <summary>
    /// Angle of the code's z rise against its 3D length from length_cm.
    /// </summary>
    public static float getAngleZ(int nb)
    {
        return QUABEREXLib.getAngle(getVectorZ(nb), length_cm(nb));
    }
    public static int getAngleYX360(int n, int y, int x)
    {
        return QUABEREXLib.getAngleYX360(getVectorYX(n, y, x));
    }
    public static int getAngleYX360(int n, int[] yx)
    {
        return QUABEREXLib.getAngleYX360(getVectorYX(n, yx));
    }
    public static int getAngleYX360(int n)
    {
        return QUABEREXLib.getAngleYX360(getVectorYX(n));
    }
    public static float getAngleYX360f(int n)
    {
        return QUABEREXLib.getAngleYX360f(getVectorYX(n));
    }
    /// <summary>
    /// Antenna at the code's end point: To for a plain code, From with the 16384 bit.
    /// </summary>
    public static int getAntenna(int nb)
    {
        return Antenna.searchIndex(getEndRZYX(nb));
    }
    /// <summary>
    /// y and x are cell numbers here: searchMP scales them by 100 and getRP_MYX measures at the
    /// cell centre. Returns -2 when no rail is in the cell, -1 when Form.getIndex_Rail finds no
    /// form on any of them at that position, else the first form found.
    /// </summary>
    public static int getForm(int y, int x)
    {
        int[] array = searchMP(y, x);
        int result;
        if (array == null)
        {
            result = -2;
        }
        else
        {
            for (int i = 0; i < array.Length; ++i)
            {
                int ri = array[i];
                int num = Form.getIndex_Rail(ri, getRP_MYX(ri, y, x));
                if (num != -1)
                {
                    result = num;
                    return result;
                }
            }
            result = -1;
        }
        return result;
    }
    /// <summary>
    /// Positions of form fo's end 0 followed by end 1.
    /// </summary>
    public static int[] getFormRZYX(int fo)
    {
        int[] posRZYX_um_Form = getPosRZYX_um_Form(fo, 0);
        return QUABEREXLib.arrayadd(posRZYX_um_Form, getPosRZYX_um_Form(fo, 1));
    }
    /// <summary>
    /// Form found at the point through FoBuild.searchFoIndex.
    /// </summary>
    public static int[] getFormRZYX(int z, int y, int x)
    {
        return getFormRZYX(FoBuild.searchFoIndex(z, y, x));
    }
    /// <summary>
    /// The direction bit is dropped before indexing.
    /// </summary>
    public static int getHS(int rn)
    {
        return Rail.m_iHS[rn & 16383];
    }
    /// <summary>
    /// Divides the first two elements by 100 in place and returns the same array; C# truncates
    /// toward zero, so 250 gives 2 and -50 gives 0.
    /// </summary>
    public static int[] toMYX(int[] a)
    {
        a[0] /= 100;
        a[1] /= 100;
        return a;
    }
    /// <summary>
    /// Takes the group of the single rail joining slot n at its To end, then at its From end,
    /// ignoring a neighbour Form.searchIndex_ri reports as used. When both sides qualify, the
    /// From-side group is relabelled to the To-side value. Returns -1 when neither qualifies, e.g.
    /// at a three-rail junction, where searchNext gives -1.
    /// </summary>
    public static int getHeisoku(int n)
    {
        int hs = -1;
        int ri = searchNext(n);
        if (ri >= 0)
        {
            ri &= 16383;
            if (Form.searchIndex_ri(ri) < 0)
            {
                hs = Rail.m_iHS[ri];
            }
        }
        ri = searchNext(n ^ 16384);
        if (ri >= 0)
        {
            ri &= 16383;
            if (Form.searchIndex_ri(ri) < 0)
            {
                if (hs != -1)
                {
                    changeHeisoku(Rail.m_iHS[ri], hs);
                }
                else
                {
                    hs = Rail.m_iHS[ri];
                }
            }
        }
        return hs;
    }
    /// <summary>
    /// Removes both signals, then at each end keeps an antenna (Antenna.add with 0) while other
    /// rails still end there, else removes it. From and To y/x become -1, so isValid reports 0 and
    /// add_main can reuse the slot; z values and group number stay.
    /// </summary>
    public static void erase(int n)
    {
        n &= 16383;
        Signal.remove(Rail.m_iSS[n]);
        Signal.remove(Rail.m_iSE[n]);
        // The count still includes rail n itself, so more than one means another rail shares the
        // point.
        if (getAll_StartEnd(Rail.m_iFZ[n], Rail.m_iFY[n], Rail.m_iFX[n]).Length > 1)
        {
            Antenna.add(0, Rail.m_iFZ[n], Rail.m_iFY[n], Rail.m_iFX[n]);
        }
        else
        {
            Antenna.remove(Rail.m_iFZ[n], Rail.m_iFY[n], Rail.m_iFX[n]);
        }
        if (getAll_StartEnd(Rail.m_iTZ[n], Rail.m_iTY[n], Rail.m_iTX[n]).Length > 1)
        {
            Antenna.add(0, Rail.m_iTZ[n], Rail.m_iTY[n], Rail.m_iTX[n]);
        }
        else
        {
            Antenna.remove(Rail.m_iTZ[n], Rail.m_iTY[n], Rail.m_iTX[n]);
        }
        Rail.m_iTX[n] = -1;
        Rail.m_iTY[n] = -1;
        Rail.m_iFX[n] = -1;
        Rail.m_iFY[n] = -1;
        setLenC(n, 0);
    }
    /// <summary>
    /// Erases every code in the array; null does nothing.
    /// </summary>
    public static void erase(int[] a)
    {
        if (a != null)
        {
            for (int i = 0; i < a.Length; ++i)
            {
                erase(a[i]);
            }
        }
    }
    /// <summary>
    /// Acts on the first rail found in cell (my, mx); -1 when the cell has none.
    /// </summary>
    public static int eraseHeisoku(int my, int mx)
    {
        int[] array = searchMP(my, mx);
        int result;
        if (array == null)
        {
            result = -1;
        }
        else
        {
            result = eraseHeisoku(array[0]);
        }
        return result;
    }
    /// <summary>
    /// Clears group hs from every valid slot in it and removes signals and antennas at their
    /// joints, then passes over all slots, giving each -1 slot a group from its neighbours through
    /// getHeisoku, until a pass assigns nothing. Slots touching no grouped neighbour stay -1.
    /// Returns the old group.
    /// </summary>
    public static int eraseHeisoku(int n)
    {
        int hs = Rail.m_iHS[n];
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                if (Rail.m_iHS[i] == hs)
                {
                    setHS(i, -1);
                    eraseSignalAntenna(i);
                }
            }
        }
        // A group set in one pass can let slots further along the chain take it in the next, hence
        // the loop.
        byte b = 1;
        while (b != 0)
        {
            b = 0;
            for (int j = 0; j < size(); ++j)
            {
                if (Rail.m_iHS[j] == -1)
                {
                    Rail.m_iHS[j] = (short)getHeisoku(j);
                    if (Rail.m_iHS[j] != -1)
                    {
                        b = 1;
                    }
                }
            }
        }
        return hs;
    }
    /// <summary>
    /// For each end of slot n with exactly one neighbouring rail (searchNext &gt;= 0), clears
    /// signals and antenna through eraseSignalAntenna_main; dead ends (-2) and junctions (-1) are
    /// left alone.
    /// </summary>
    public static void eraseSignalAntenna(int n)
    {
        int num = searchNext(n);
        if (num >= 0)
        {
            eraseSignalAntenna_main(n, num);
        }
        num = searchNext(n ^ 16384);
        if (num >= 0)
        {
            eraseSignalAntenna_main(n ^ 16384, num);
        }
    }
    /// <summary>
    /// Removes the antenna at the point only when at least one signal there was removed, returning
    /// 1 then.
    /// </summary>
    public static byte eraseSignalAntenna(int z, int y, int x)
    {
        byte result;
        if (removeSignal(z, y, x) == 0)
        {
            result = 0;
        }
        else
        {
            Antenna.remove(z, y, x);
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Removes the signal under the flipped code of each of the two rails and the antenna at nb's
    /// start point as getStartZYX gives it.
    /// </summary>
    public static void eraseSignalAntenna_main(int nb, int tb)
    {
        removeSignal(nb ^ 16384);
        removeSignal(tb ^ 16384);
        Antenna.remove(getStartZYX(nb));
    }
    /// <summary>
    /// Relabels every slot with group f to t, valid or not; f equal to t changes nothing.
    /// </summary>
    public static void changeHeisoku(int f, int t)
    {
        for (int i = 0; i < size(); ++i)
        {
            if (Rail.m_iHS[i] == f)
            {
                setHS(i, t);
            }
        }
    }
    /// <summary>
    /// Walks a chain from slot f, setting each rail to group t. At each rail it takes the neighbour
    /// at the To end unless that neighbour is o, the rail just left, and then takes the From end.
    /// It stops at a dead end or junction (searchNext negative), at a joint where getAntenna finds
    /// an antenna, or on returning to the first rail of a loop.
    /// </summary>
    public static void changeHeisokuOne(int f, int t, int o)
    {
        f &= 16383;
        int num = f;
        o &= 16383;
        int num3;
        byte b;
        while (true)
        {
            setHS(f, t);
            int num2 = searchNext(f);
            // The direction bit is dropped from the neighbour before comparing, because searchNext
            // codes may carry it.
            if ((num2 & 4095) == o)
            {
                b = 1;
            }
            else
            {
                b = 0;
            }
            o = f;
            if (b != 0)
            {
                num3 = searchNext(f | 16384);
            }
            else
            {
                num3 = num2;
            }
            f = num3;
            if (f < 0)
            {
                break;
            }
            // A searchNext code has its end at the shared point, so getAntenna here looks at the
            // joint just crossed.
            if (getAntenna(f) != -1)
            {
                break;
            }
            f &= 16383;
            if (num == f)
            {
                break;
            }
        }
    }
    /// <summary>
    /// Relabels the chain through slot f both ways: first the walk toward the To-end neighbour,
    /// passing the From-end neighbour as the rail to avoid, then toward the From-end one. A rail
    /// with no neighbour at either end is relabelled alone.
    /// </summary>
    public static void changeHeisokuOne(int f, int t)
    {
        int hs = Rail.m_iHS[f];
        int num = searchNext(f);
        int num2 = searchNext(f ^ 16384);
        if (num >= 0)
        {
            changeHeisokuOne(f, t, num2);
        }
        if (num2 >= 0)
        {
            setHS(f, hs);
            changeHeisokuOne(f, t, num);
        }
        if (num < 0 && num2 < 0)
        {
            setHS(f, t);
        }
    }
    /// <summary>
    /// Entry i (0 or 1) on side b of slot n; a -2 entry is rebuilt by renewConnect and read again.
    /// Example: n 5, b 1, i 1 reads 5*4+1+2 = 23.
    /// </summary>
    public static int getConnect(int n, byte b, int i)
    {
        int num = n * 4 + i;
        if (b != 0)
        {
            num += 2;
        }
        int result;
        if (Rail.m_ia4Con[num] == -2)
        {
            renewConnect(n, b);
            result = getConnect(n, b, i);
        }
        else
        {
            result = Rail.m_ia4Con[num];
        }
        return result;
    }
    /// <summary>
    /// Splits the code into slot and side.
    /// </summary>
    public static int getConnect(int nb, int i)
    {
        byte b;
        if ((nb & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getConnect(nb & 16383, b, i);
    }
    /// <summary>
    /// QUABEREXLib.addVector from the code's start point along its vector with factor l.
    /// </summary>
    public static int[] getPosRZYX(int nb, int l)
    {
        return QUABEREXLib.addVector(getStartZYX(nb), getVectorZYX(nb), l);
    }
    /// <summary>
    /// Linear interpolation from the start by l along the 3D length, in integers with the product
    /// taken before dividing: start 100, vector 200, length 200, l 50 gives 100 + 200*50/200 = 150.
    /// </summary>
    public static int getPosRZ(int nb, int l)
    {
        return getSZ(nb) + getVectorZ(nb) * l / length_cm(nb);
    }
    public static int getPosRY(int nb, int l)
    {
        return getSY(nb) + getVectorY(nb) * l / length_cm(nb);
    }
    public static int getPosRX(int nb, int l)
    {
        return getSX(nb) + getVectorX(nb) * l / length_cm(nb);
    }
    /// <summary>
    /// p is scaled back by the inverse of length_um's factor (divided by 10, 10, 1000 and
    /// Stk.dst2_m) before addVector.
    /// </summary>
    public static int[] getPosRZYX_um(int nb, long p)
    {
        return QUABEREXLib.addVector(getStartZYX(nb), getVectorZYX(nb), (float)((float)p / 10.0 / 10.0 / 1000.0 / Stk.dst2_m));
    }
    public static float[] getPosRZYXf_um(int nb, long p)
    {
        return QUABEREXLib.addVector_f(getStartZYX(nb), getVectorZYX(nb), (float)((float)p / 10.0 / 10.0 / 1000.0 / Stk.dst2_m));
    }
    public static float getPosRZf_um(int nb, long p)
    {
        float[] posRZYXf_um = getPosRZYXf_um(nb, p);
        return posRZYXf_um[0];
    }
    /// <summary>
    /// Position of end i of form fi, from its rail code and stored position.
    /// </summary>
    public static int[] getPosRZYX_um_Form(int fi, int i)
    {
        return getPosRZYX_um(Form.getRI(fi, i), Form.getRP(fi, i));
    }
    public static int[] getPosRYX(int nb, int l)
    {
        return QUABEREXLib.addVector(getStartRYX(nb), getVectorYX(nb), l);
    }
    public static float[] getPosRYXf(int nb, float l)
    {
        return QUABEREXLib.addVector_f(getStartRYX(nb), getVectorYX(nb), l);
    }
    /// <summary>
    /// Same interpolation in double, with the length taken from the masked slot.
    /// </summary>
    public static int getPosZ(int nb, int l)
    {
        int num = getSZ(nb);
        return num + (int)(((double)getEZ(nb) - (double)num) * (float)l / (float)length_cm(nb & 4095));
    }
    /// <summary>
    /// 3D distance from the code's start point to the given point; -1 for an invalid slot.
    /// </summary>
    public static int getPos_cm(int nb, int z, int y, int x)
    {
        int[] array = getStartZYX(nb);
        int result;
        if (array == null)
        {
            result = -1;
        }
        else
        {
            result = QUABEREXLib.getLength(array[0], array[1], array[2], z, y, x);
        }
        return result;
    }
    /// <summary>
    /// The height is taken from the rail at (y, x) first.
    /// </summary>
    public static int getPos_cm_yx(int nb, int y, int x)
    {
        return getPos_cm(nb, getZ(nb & 4095, y, x), y, x);
    }
    /// <summary>
    /// Horizontal distance from the code's start point; -1 for an invalid slot.
    /// </summary>
    public static int getPos_h_cm(int nb, int y, int x)
    {
        int[] array = getStartRYX(nb);
        int result;
        if (array == null)
        {
            result = -1;
        }
        else
        {
            result = QUABEREXLib.getLength(array[0], array[1], y, x);
        }
        return result;
    }
    public static long getPos_um(int nb, int z, int y, int x)
    {
        int[] array = new int[3]
        {
            z,
            y,
            x
        };
        return getPos_um(nb, array);
    }
    /// <summary>
    /// 3D distance scaled by the same factor as length_um and truncated to long; -1 for an invalid
    /// slot.
    /// </summary>
    public static long getPos_um(int nb, int[] zyx)
    {
        int[] startZYX = getStartZYX(nb);
        long result;
        if (startZYX == null)
        {
            result = -1L;
        }
        else
        {
            result = (long)(QUABEREXLib.getLength_f(startZYX, zyx) * 10.0 * 10.0 * 1000.0 * Stk.dst2_m);
        }
        return result;
    }
    public static long getPos_um_ryx(int nb, int y, int x)
    {
        return getPos_um(nb, getZ(nb & 4095, y, x), y, x);
    }
    /// <summary>
    /// Returns [z0, y0, x0, z1, y1, x1] for the two points where rail n crosses cell (my, mx)'s
    /// border; getCrossOfRect gives points as triples of denominator and two numerators. When the
    /// first two points coincide, as for a rail through a corner reported by both edges, a third
    /// point is used if present.
    /// </summary>
    public static int[] getPosR_M(int n, int my, int mx)
    {
        long[] crossOfRect = QUABEREXLib.getCrossOfRect(my * 100, mx * 100, (my + 1) * 100, (mx + 1) * 100, Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n]);
        int[] array = new int[6];
        array[1] = (int)(crossOfRect[1] / crossOfRect[0]);
        array[2] = (int)(crossOfRect[2] / crossOfRect[0]);
        array[4] = (int)(crossOfRect[4] / crossOfRect[3]);
        array[5] = (int)(crossOfRect[5] / crossOfRect[3]);
        if (array[1] == array[4])
        {
            if (array[2] == array[5])
            {
                if (crossOfRect.Length > 6)
                {
                    array[4] = (int)(crossOfRect[7] / crossOfRect[6]);
                    array[5] = (int)(crossOfRect[8] / crossOfRect[6]);
                }
            }
        }
        // Heights come from getZ on rail n at each crossing.
        array[0] = getZ(n, array[1], array[2]);
        array[3] = getZ(n, array[4], array[5]);
        return array;
    }
    /// <summary>
    /// Distances along rail n from its From point to both border crossings.
    /// </summary>
    public static int[] getPosM_cm(int n, int my, int mx)
    {
        int[] posR_M = getPosR_M(n, my, mx);
        int[] array = new int[2];
        array[0] = getPos_cm(n, posR_M[0], posR_M[1], posR_M[2]);
        array[1] = getPos_cm(n, posR_M[3], posR_M[4], posR_M[5]);
        return array;
    }
    public static long[] getPosM_um(int n, int my, int mx)
    {
        int[] posR_M = getPosR_M(n, my, mx);
        long[] array = new long[2];
        array[0] = getPos_um(n, posR_M[0], posR_M[1], posR_M[2]);
        array[1] = getPos_um(n, posR_M[3], posR_M[4], posR_M[5]);
        return array;
    }
    /// <summary>
    /// Integer midpoint of the two crossings.
    /// </summary>
    public static int[] getPosMC(int n, int my, int mx)
    {
        int[] posR_M = getPosR_M(n, my, mx);
        int[] result;
        if (posR_M == null)
        {
            result = null;
        }
        else
        {
            result = new int[]
            {
                (posR_M[0] + posR_M[3]) / 2,
                (posR_M[1] + posR_M[4]) / 2,
                (posR_M[2] + posR_M[5]) / 2
            };
        }
        return result;
    }
    /// <summary>
    /// Average of the two distances: the middle of the part of rail n inside the cell.
    /// </summary>
    public static int getPosMC_cm(int n, int my, int mx)
    {
        int[] posM_cm = getPosM_cm(n, my, mx);
        int result;
        if (posM_cm == null)
        {
            result = -1;
        }
        else
        {
            result = (posM_cm[0] + posM_cm[1]) / 2;
        }
        return result;
    }
    public static long getPosMC_um(int n, int my, int mx)
    {
        long[] posM_um = getPosM_um(n, my, mx);
        long result;
        if (posM_um == null)
        {
            result = -1L;
        }
        else
        {
            result = (posM_um[0] + posM_um[1]) / 2L;
        }
        return result;
    }
    /// <summary>
    /// To point for a plain code, From with the 16384 bit; unlike getStartZYX the slot is not
    /// checked for validity.
    /// </summary>
    public static int[] getEndZYX(int nb)
    {
        int[] array = new int[3];
        int num = nb & 4095;
        if ((nb & 16384) == 0)
        {
            array[0] = Rail.m_iTZ[num];
            array[1] = Rail.m_iTY[num];
            array[2] = Rail.m_iTX[num];
        }
        else
        {
            array[0] = Rail.m_iFZ[num];
            array[1] = Rail.m_iFY[num];
            array[2] = Rail.m_iFX[num];
        }
        return array;
    }
    /// <summary>
    /// Finds a rail through the point whose y/x vector equals (w, v) exactly, returned with the
    /// 16384 bit, or (-w, -v), returned plain; the first in slot order wins. Vectors of other
    /// lengths do not match: (1, 0) misses a rail with vector (2, 0). -1 when none.
    /// </summary>
    public static int getRB_rzyxwv(int z, int y, int x, int w, int v)
    {
        int result;
        int[] all_RZYX = getAll_RZYX(z, y, x) ?? new int[0];
        for (int i = 0; i < all_RZYX.Length; ++i)
        {
            int num = all_RZYX[i];
            if (getVectorY(num) == w)
            {
                if (getVectorX(num) == v)
                {
                    result = num | 16384;
                    return result;
                }
            }
            if (getVectorY(num) == -w)
            {
                if (getVectorX(num) == -v)
                {
                    result = num;
                    return result;
                }
            }
        }
        result = -1;
        return result;
    }
    /// <summary>
    /// A plain code keeps rp; with the 16384 bit it is measured from the other end: length 1000 and
    /// rp 300 give 700.
    /// </summary>
    public static long getRP(int nbr, long rp)
    {
        long result;
        if ((nbr & 16384) == 0)
        {
            result = rp;
        }
        else
        {
            result = length_um(nbr & 4095) - rp;
        }
        return result;
    }
    /// <summary>
    /// Position at the centre of cell (y, x), i.e. y*100+50, x*100+50.
    /// </summary>
    public static long getRP_MYX(int n, int y, int x)
    {
        return getPos_um_ryx(n, y * 100 + 50, x * 100 + 50);
    }
    /// <summary>
    /// b nonzero gives the To point, zero the From point; null for an invalid slot.
    /// </summary>
    public static int[] getStartZYX(int n, byte b)
    {
        int[] result;
        if (isValid(n) == 0)
        {
            result = null;
        }
        else
        {
            int[] array = new int[3];
            if (b != 0)
            {
                array[0] = Rail.m_iTZ[n];
                array[1] = Rail.m_iTY[n];
                array[2] = Rail.m_iTX[n];
            }
            else
            {
                array[0] = Rail.m_iFZ[n];
                array[1] = Rail.m_iFY[n];
                array[2] = Rail.m_iFX[n];
            }
            result = array;
        }
        return result;
    }
    public static int[] getStartZYX(int nb)
    {
        byte b;
        if ((nb & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getStartZYX(nb & 4095, b);
    }
    /// <summary>
    /// The end of a code is the start of its flipped code.
    /// </summary>
    public static int[] getEndRZYX(int nb)
    {
        return getStartRZYX(nb ^ 16384);
    }
    public static int[] getStartRZYX(int n, byte b)
    {
        int[] result;
        if (isValid(n) == 0)
        {
            result = null;
        }
        else
        {
            int[] array = new int[3];
            if (b != 0)
            {
                array[0] = Rail.m_iTZ[n];
                array[1] = Rail.m_iTY[n];
                array[2] = Rail.m_iTX[n];
            }
            else
            {
                array[0] = Rail.m_iFZ[n];
                array[1] = Rail.m_iFY[n];
                array[2] = Rail.m_iFX[n];
            }
            result = array;
        }
        return result;
    }
    public static int[] getStartRZYX(int nb)
    {
        byte b;
        if ((nb & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getStartRZYX(nb & 4095, b);
    }
    /// <summary>
    /// Same choice of end as getStartZYX, y and x only.
    /// </summary>
    public static int[] getStartRYX(int n, byte b)
    {
        int[] result;
        if (isValid(n) == 0)
        {
            result = null;
        }
        else
        {
            int[] array = new int[2];
            if (b != 0)
            {
                array[0] = Rail.m_iTY[n];
                array[1] = Rail.m_iTX[n];
            }
            else
            {
                array[0] = Rail.m_iFY[n];
                array[1] = Rail.m_iFX[n];
            }
            result = array;
        }
        return result;
    }
    public static int[] getStartRYX(int nb)
    {
        byte b;
        if ((nb & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getStartRYX(nb & 4095, b);
    }
    /// <summary>
    /// With the bit set the start is the To point; the plain branch indexes with the code unmasked,
    /// which equals the slot when no bit is set.
    /// </summary>
    public static int getSZ(int nb)
    {
        int result;
        if ((nb & 16384) != 0)
        {
            result = Rail.m_iTZ[nb & 4095];
        }
        else
        {
            result = Rail.m_iFZ[nb];
        }
        return result;
    }
    /// <summary>
    /// End height: From with the bit set, To otherwise.
    /// </summary>
    public static short getEZ(int nb)
    {
        short result;
        if ((nb & 16384) != 0)
        {
            result = Rail.m_iFZ[nb & 4095];
        }
        else
        {
            result = Rail.m_iTZ[nb];
        }
        return result;
    }
    public static int getSY(int nb)
    {
        int result;
        if ((nb & 16384) != 0)
        {
            result = Rail.m_iTY[nb & 4095];
        }
        else
        {
            result = Rail.m_iFY[nb];
        }
        return result;
    }
    public static int getEY(int nb)
    {
        int result;
        if ((nb & 16384) != 0)
        {
            result = Rail.m_iFY[nb & 4095];
        }
        else
        {
            result = Rail.m_iTY[nb];
        }
        return result;
    }
    public static int getSX(int nb)
    {
        int result;
        if ((nb & 16384) != 0)
        {
            result = Rail.m_iTX[nb & 4095];
        }
        else
        {
            result = Rail.m_iFX[nb];
        }
        return result;
    }
    public static int getEX(int nb)
    {
        int result;
        if ((nb & 16384) != 0)
        {
            result = Rail.m_iFX[nb & 4095];
        }
        else
        {
            result = Rail.m_iTX[nb];
        }
        return result;
    }
    /// <summary>
    /// b nonzero reads m_iSE, zero reads m_iSS.
    /// </summary>
    public static int getSignal(int n, byte b)
    {
        int result;
        if (b != 0)
        {
            result = Rail.m_iSE[n];
        }
        else
        {
            result = Rail.m_iSS[n];
        }
        return result;
    }
    public static int getSignal(int nb)
    {
        byte b;
        if ((nb & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getSignal(nb & 16383, b);
    }
    /// <summary>
    /// When the point is rail n's To end the vector is reversed, so it points away from the point;
    /// any other point, From end included, gets From-to-To.
    /// </summary>
    public static int[] getVectorZYX(int n, int z, int y, int x)
    {
        byte b;
        if (Rail.m_iTZ[n] == z && Rail.m_iTY[n] == y && Rail.m_iTX[n] == x)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getVectorZYX(n, b);
    }
    public static int[] getVectorZYX(int n, int[] zyx)
    {
        byte b;
        if (Rail.m_iTZ[n] == zyx[0] && Rail.m_iTY[n] == zyx[1] && Rail.m_iTX[n] == zyx[2])
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getVectorZYX(n, b);
    }
    /// <summary>
    /// From-to-To vector of slot n, negated when b is nonzero; null for an invalid slot.
    /// </summary>
    public static int[] getVectorZYX(int n, byte b)
    {
        int[] result;
        if (isValid(n) == 0)
        {
            result = null;
        }
        else
        {
            int[] array = new int[3];
            array[0] = getVectorZ(n);
            array[1] = getVectorY(n);
            array[2] = getVectorX(n);
            if (b != 0)
            {
                array[0] = -array[0];
                array[1] = -array[1];
                array[2] = -array[2];
            }
            result = array;
        }
        return result;
    }
    public static int[] getVectorZYX(int rn)
    {
        byte b;
        if ((rn & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getVectorZYX(rn & 4095, b);
    }
    /// <summary>
    /// Same end test as the 3D overloads, in y and x only.
    /// </summary>
    public static int[] getVectorYX(int n, int[] yx)
    {
        byte b;
        if (Rail.m_iTY[n] == yx[0] && Rail.m_iTX[n] == yx[1])
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getVectorYX(n, b);
    }
    public static int[] getVectorYX(int n, int y, int x)
    {
        byte b;
        if (Rail.m_iTY[n] == y && Rail.m_iTX[n] == x)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getVectorYX(n, b);
    }
    public static int[] getVectorYX(int nb)
    {
        byte b;
        if ((nb & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return getVectorYX(nb & 4095, b);
    }
    public static int[] getVectorYX(int n, byte b)
    {
        int[] result;
        if (isValid(n) == 0)
        {
            result = null;
        }
        else
        {
            int[] array = new int[2];
            array[0] = getVectorY(n);
            array[1] = getVectorX(n);
            if (b != 0)
            {
                array[0] = -array[0];
                array[1] = -array[1];
            }
            result = array;
        }
        return result;
    }
    /// <summary>
    /// To minus From in z, negated with the bit set; no validity check.
    /// </summary>
    public static int getVectorZ(int nb)
    {
        int n = nb & 4095;
        int num = Rail.m_iTZ[n] - Rail.m_iFZ[n];
        int result;
        if ((nb & 16384) == 0)
        {
            result = num;
        }
        else
        {
            result = -num;
        }
        return result;
    }
    public static int getVectorY(int nb)
    {
        int n = nb & 4095;
        int num = Rail.m_iTY[n] - Rail.m_iFY[n];
        int result;
        if ((nb & 16384) == 0)
        {
            result = num;
        }
        else
        {
            result = -num;
        }
        return result;
    }
    public static int getVectorX(int nb)
    {
        int n = nb & 4095;
        int num = Rail.m_iTX[n] - Rail.m_iFX[n];
        int result;
        if ((nb & 16384) == 0)
        {
            result = num;
        }
        else
        {
            result = -num;
        }
        return result;
    }
    /// <summary>
    /// Interpolates height by horizontal distance from the From point and rounds to nearest by
    /// adding half the horizontal length, signed like the rise, before C# truncating division. FZ
    /// 0, TZ 10, length 300, distance 45: (450 + 150) / 300 = 2 for a true 1.5; FZ 10, TZ 0: 10 +
    /// (-450 - 150) / 300 = 8. -1 for an invalid slot.
    /// </summary>
    public static int getZ(int n, int y, int x)
    {
        int result;
        if (isValid(n) == 0)
        {
            result = -1;
        }
        else
        {
            int num = length_h_cm(n);
            int num2 = Rail.m_iTZ[n] - Rail.m_iFZ[n];
            result = Rail.m_iFZ[n] + (num2 * getPos_h_cm(n, y, x) + num / 2 * QUABEREXLib.getSign(num2)) / num;
        }
        return result;
    }
    /// <summary>
    /// Height at the middle of the part inside the cell, without rounding.
    /// </summary>
    public static int getZ_MYX(int n, int my, int mx)
    {
        return Rail.m_iFZ[n] + (Rail.m_iTZ[n] - Rail.m_iFZ[n]) * getPosMC_cm(n, my, mx) / length_cm(n);
    }
    /// <summary>
    /// Returns -2 when no rail passes through the point, 0 when exactly one rail ends there, 2 when
    /// exactly three do. Otherwise it counts pairs of a FoBuild entry at the point and a rail
    /// through the point that the entry refers to: exactly one pair gives 1, none or several give
    /// -1.
    /// </summary>
    public static int investigateAntenna(int z, int y, int x)
    {
        int result;
        int[] all_RZYX = getAll_RZYX(z, y, x);
        if (all_RZYX == null)
        {
            result = -2;
        }
        else
        {
            int[] all_StartEnd = getAll_StartEnd(z, y, x);
            if (all_StartEnd != null)
            {
                if (all_StartEnd.Length == 1)
                {
                    result = 0;
                    return result;
                }
                if (all_StartEnd.Length == 3)
                {
                    result = 2;
                    return result;
                }
            }
            int[] array = FoBuild.searchIndex(z, y, x);
            if (array.Length == 0)
            {
                result = -1;
            }
            else
            {
                int num = 0;
                for (int i = 0; i < all_RZYX.Length; ++i)
                {
                    for (int j = 0; j < array.Length; ++j)
                    {
                        if (FoBuild.m_ri[array[j]] == all_RZYX[i])
                        {
                            num++;
                        }
                    }
                }
                if (num == 1)
                {
                    result = 1;
                }
                else
                {
                    result = -1;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// 0 only when both ends are at height 0; any nonzero end height counts as elevated.
    /// </summary>
    public static byte isElevated(int n)
    {
        byte result;
        if (Rail.m_iFZ[n] == 0 && Rail.m_iTZ[n] == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Parallel test of the rail's y/x vector against (w, v).
    /// </summary>
    public static byte isParallel(int n, int w, int v)
    {
        int[] v2 = new int[]
        {
            w,
            v
        };
        return QUABEREXLib.isParallel(getVectorYX(n), v2);
    }
    public static byte isPointOnLine(int n, int y, int x)
    {
        return QUABEREXLib.isPointOnLine_yx(y, x, Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n]);
    }
    /// <summary>
    /// z == int.MaxValue matches any height; otherwise the rounded getZ must equal z exactly.
    /// </summary>
    public static byte isPointOnLine(int n, int z, int y, int x)
    {
        byte result;
        if (isPointOnLine(n, y, x) == 0)
        {
            result = 0;
        }
        else if (z == int.MaxValue)
        {
            result = 1;
        }
        else
        {
            if (z == getZ(n, y, x))
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
        }
        return result;
    }
    /// <summary>
    /// Bounding-box test of rail i against fy..ty, fx..tx; boxes that only touch count, since each
    /// rejecting comparison is strict. Expects fy &lt;= ty and fx &lt;= tx.
    /// </summary>
    public static byte isRegionM(int i, int fy, int fx, int ty, int tx)
    {
        int miny;
        if (Rail.m_iFY[i] < Rail.m_iTY[i])
        {
            miny = Rail.m_iFY[i];
        }
        else
        {
            miny = Rail.m_iTY[i];
        }
        int minx;
        if (Rail.m_iFX[i] < Rail.m_iTX[i])
        {
            minx = Rail.m_iFX[i];
        }
        else
        {
            minx = Rail.m_iTX[i];
        }
        int maxy;
        if (Rail.m_iFY[i] > Rail.m_iTY[i])
        {
            maxy = Rail.m_iFY[i];
        }
        else
        {
            maxy = Rail.m_iTY[i];
        }
        int maxx;
        if (Rail.m_iFX[i] > Rail.m_iTX[i])
        {
            maxx = Rail.m_iFX[i];
        }
        else
        {
            maxx = Rail.m_iTX[i];
        }
        byte result;
        if (maxy < fy)
        {
            result = 0;
        }
        else if (maxx < fx)
        {
            result = 0;
        }
        else if (miny > ty)
        {
            result = 0;
        }
        else if (minx > tx)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Exact equality with the To point; isStart does the same for the From point.
    /// </summary>
    public static byte isEnd(int n, int z, int y, int x)
    {
        byte result;
        if (Rail.m_iTZ[n] == z)
        {
            if (Rail.m_iTY[n] == y)
            {
                if (Rail.m_iTX[n] == x)
                {
                    result = 1;
                    return result;
                }
            }
        }
        result = 0;
        return result;
    }
    public static byte isEnd(int n, int y, int x)
    {
        byte result;
        if (Rail.m_iTY[n] == y)
        {
            if (Rail.m_iTX[n] == x)
            {
                result = 1;
                return result;
            }
        }
        result = 0;
        return result;
    }
    public static byte isStart(int n, int z, int y, int x)
    {
        byte result;
        if (Rail.m_iFZ[n] == z)
        {
            if (Rail.m_iFY[n] == y)
            {
                if (Rail.m_iFX[n] == x)
                {
                    result = 1;
                    return result;
                }
            }
        }
        result = 0;
        return result;
    }
    public static byte isStart(int n, int y, int x)
    {
        byte result;
        if (Rail.m_iFY[n] == y)
        {
            if (Rail.m_iFX[n] == x)
            {
                result = 1;
                return result;
            }
        }
        result = 0;
        return result;
    }
    public static byte isStart(int n, int[] yx)
    {
        return isStart(n, yx[0], yx[1]);
    }
    /// <summary>
    /// 1 when no other rail ends where the code ends (searchNext -2); a junction (-1) is not a
    /// stop.
    /// </summary>
    public static byte isStop(int nb)
    {
        byte result;
        if (searchNext(nb) == -2)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
    /// <summary>
    /// Form.m_ari holds two rail codes per form; the form counts as a stop when either rail is a
    /// dead end in either direction.
    /// </summary>
    public static byte isStopForm(int fn)
    {
        int num = Form.m_ari[fn * 2];
        byte result;
        if (isStop(num) != 1)
        {
            if (isStop(num ^ 16384) != 1)
            {
                num = Form.m_ari[fn * 2 + 1];
                if (isStop(num) != 1)
                {
                    if (isStop(num ^ 16384) != 1)
                    {
                        result = 0;
                        return result;
                    }
                }
            }
        }
        result = 1;
        return result;
    }
    /// <summary>
    /// A missing or too-short cache is replaced by a fresh one of size(), discarding cached values,
    /// which are recomputed as needed.
    /// </summary>
    public static int length_cm(int nb)
    {
        int num = nb & 4095;
        if (Rail.m_iLenC == null || Rail.m_iLenC.Length <= num)
        {
            Rail.m_iLenC = new int[size()];
        }
        if (Rail.m_iLenC[num] == 0)
        {
            Rail.m_iLenC[num] = QUABEREXLib.getLength(Rail.m_iFZ[num], Rail.m_iFY[num], Rail.m_iFX[num], Rail.m_iTZ[num], Rail.m_iTY[num], Rail.m_iTX[num]);
        }
        return Rail.m_iLenC[num];
    }
    /// <summary>
    /// Needs a plain slot: a code carrying the 16384 bit is at least size(), so isValid rejects it
    /// and -1 comes back.
    /// </summary>
    public static int length_h_cm(int nb)
    {
        int result;
        if (isValid(nb) == 0)
        {
            result = -1;
        }
        else
        {
            nb &= 4095;
            result = QUABEREXLib.getLength(Rail.m_iFY[nb], Rail.m_iFX[nb], Rail.m_iTY[nb], Rail.m_iTX[nb]);
        }
        return result;
    }
    /// <summary>
    /// Casting to long first keeps the factor of 100000 from overflowing int: 250 cm becomes
    /// 25,000,000 times Stk.dst2_m.
    /// </summary>
    public static long length_um(int n)
    {
        return (long)length_cm(n) * 10L * 10L * 1000L * Stk.dst2_m;
    }
    /// <summary>
    /// Splits rail n where it crosses the segment, with height from getZ; returns the new slot, or
    /// -1 when there is no crossing or it falls on an end of n.
    /// </summary>
    public static int divisionSegment(int n, int fy, int fx, int ty, int tx)
    {
        long[] crossOfSegment = QUABEREXLib.getCrossOfSegment(Rail.m_iFY[n], Rail.m_iFX[n], Rail.m_iTY[n], Rail.m_iTX[n], fy, fx, ty, tx);
        int result;
        if (crossOfSegment == null)
        {
            result = -1;
        }
        else
        {
            int num = (int)(crossOfSegment[1] / crossOfSegment[0]);
            int num2 = (int)(crossOfSegment[2] / crossOfSegment[0]);
            result = division(n, getZ(n, num, num2), num, num2);
        }
        return result;
    }
    /// <summary>
    /// When exactly two rails end at the point and extend_check accepts the second against the
    /// first's reduced vector, the first takes over the second's far end and the second is erased.
    /// The second is a start-at-point code, so getEZ, getEY and getEX on it return its far end.
    /// </summary>
    public static void merge(int z, int y, int x)
    {
        int[] all_StartEnd = getAll_StartEnd(z, y, x);
        if (all_StartEnd != null && all_StartEnd.Length == 2)
        {
            int num = all_StartEnd[0];
            int num2 = all_StartEnd[1];
            if (extend_check(QUABEREXLib.reduction(getVectorZYX(num)), num2) != 0)
            {
                // Bit clear: the first rail's From point sits at the joint and moves; otherwise
                // its To point does.
                if ((num & 16384) == 0)
                {
                    Rail.m_iFZ[num] = getEZ(num2);
                    Rail.m_iFY[num] = getEY(num2);
                    Rail.m_iFX[num] = getEX(num2);
                }
                else
                {
                    num &= 16383;
                    Rail.m_iTZ[num] = getEZ(num2);
                    Rail.m_iTY[num] = getEY(num2);
                    Rail.m_iTX[num] = getEX(num2);
                }
                erase(num2);
                setLenC(num, 0);
                length_cm(num);
            }
        }
    }
    /// <summary>
    /// Relabels f's whole group with t's group and returns f's old group.
    /// </summary>
    public static int mergeHeisoku(int f, int t)
    {
        int hs = Rail.m_iHS[f & 16383];
        changeHeisoku(hs, Rail.m_iHS[t & 16383]);
        return hs;
    }
    /// <summary>
    /// Splits every valid rail of the chosen elevation where it crosses each edge of cell (my, mx),
    /// recording each split as a pair (old slot, new slot), then erases the rails inside the cell
    /// found by getAllM. size() is re-read each pass, so pieces appended by a split are visited
    /// too. The buffer holds 128 pairs.
    /// </summary>
    public static int[] remove(int my, int mx, byte be)
    {
        int[] array = new int[256];
        int num = 0;
        int fy = my * 100;
        int fx = mx * 100;
        int ty = (my + 1) * 100;
        int tx = (mx + 1) * 100;
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                if (isElevated(i) == be)
                {
                    int num2 = divisionSegment(i, fy, fx, fy, tx);
                    if (num2 != -1)
                    {
                        array[num] = i;
                        num++;
                        array[num] = num2;
                        num++;
                    }
                    num2 = divisionSegment(i, fy, fx, ty, fx);
                    if (num2 != -1)
                    {
                        array[num] = i;
                        num++;
                        array[num] = num2;
                        num++;
                    }
                    num2 = divisionSegment(i, fy, tx, ty, tx);
                    if (num2 != -1)
                    {
                        array[num] = i;
                        num++;
                        array[num] = num2;
                        num++;
                    }
                    num2 = divisionSegment(i, ty, fx, ty, tx);
                    if (num2 != -1)
                    {
                        array[num] = i;
                        num++;
                        array[num] = num2;
                        num++;
                    }
                }
            }
        }
        erase(getAllM(my, mx, be));
        return QUABEREXLib.arrayresize(array, num);
    }
    /// <summary>
    /// ORs the results for every rail ending at the point; 0 when none ends there.
    /// </summary>
    public static byte removeSignal(int z, int y, int x)
    {
        int[] all_StartEnd = getAll_StartEnd(z, y, x);
        byte result;
        if (all_StartEnd == null)
        {
            result = 0;
        }
        else
        {
            byte b = 0;
            for (int i = 0; i < all_StartEnd.Length; ++i)
            {
                b |= removeSignal(all_StartEnd[i]);
            }
            result = b;
        }
        return result;
    }
    /// <summary>
    /// The stored slot is cleared only when Signal.remove reports success.
    /// </summary>
    public static byte removeSignal(int nb)
    {
        byte result;
        if (Signal.remove(getSignal(nb)) == 0)
        {
            result = 0;
        }
        else
        {
            setSignal(nb, -1);
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Returns 0 when no rail passes through the point or one rail's angle is within 30 degrees of
    /// d by diffAngle90, else 1.
    /// </summary>
    public static byte isSetCross(int z, int y, int x, int d)
    {
        int[] all_RZYX = getAll_RZYX(z, y, x);
        byte result;
        if (all_RZYX == null)
        {
            result = 0;
        }
        else
        {
            for (int i = 0; i < all_RZYX.Length; ++i)
            {
                if (QUABEREXLib.diffAngle90(getAngleYX360(all_RZYX[i]), d) <= 30)
                {
                    result = 0;
                    return result;
                }
            }
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Valid means in range with ends differing in y or x; equal y/x ends, as erase leaves them,
    /// mark a free slot, so a rail differing only in z is not valid.
    /// </summary>
    public static byte isValid(int i)
    {
        byte result;
        if (size() <= i || i < 0)
        {
            result = 0;
        }
        else if (Rail.m_iFY[i] != Rail.m_iTY[i] || Rail.m_iFX[i] != Rail.m_iTX[i])
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
    /// <summary>
    /// The code from Station.removeFoBuild goes to renewFormRIRP, and its 16384 bit becomes the
    /// return value.
    /// </summary>
    public static byte removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int num = Station.removeFoBuild(fz, fy, fx, tz, ty, tx);
        renewFormRIRP(num);
        byte result;
        if ((num & 16384) > 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
    public static byte removeFoBuild_rail(int ri)
    {
        int num = Station.removeFoBuild_rail(ri);
        renewFormRIRP(num);
        byte result;
        if ((num & 16384) > 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
    /// <summary>
    /// Rebuilds both connection entries of code nb from the rails at its end point. Alone: both -1.
    /// One other rail: its start-at-point code. Two others: each is stored only when its angle
    /// differs from nb's by less than 47 degrees, the closer first.
    /// </summary>
    public static void renewConnect(int nb)
    {
        int num = nb & 16383;
        int[] all_StartEnd = getAll_StartEnd(getEndZYX(nb));
        if (all_StartEnd != null)
        {
            if (all_StartEnd.Length == 1)
            {
                setConnect(nb, 0, -1);
                setConnect(nb, 1, -1);
            }
            else
            {
                if (all_StartEnd.Length == 2)
                {
                    // The entry for nb's own slot is skipped by comparing slots without the bit.
                    if ((all_StartEnd[0] & 16383) == num)
                    {
                        setConnect(nb, 0, all_StartEnd[1]);
                        setConnect(nb, 1, -1);
                    }
                    else
                    {
                        setConnect(nb, 0, all_StartEnd[0]);
                        setConnect(nb, 1, -1);
                    }
                }
                else
                {
                    int num2 = -1;
                    int num3 = -1;
                    for (int i = 0; i < 3; ++i)
                    {
                        if ((all_StartEnd[i] & 16383) != num)
                        {
                            if (num2 < 0)
                            {
                                num2 = all_StartEnd[i];
                            }
                            else
                            {
                                num3 = all_StartEnd[i];
                            }
                        }
                    }
                    setConnect(nb, 0, -1);
                    setConnect(nb, 1, -1);
                    int num4 = 0;
                    int num5 = diffAngleYX360(nb, num2);
                    int num6 = diffAngleYX360(nb, num3);
                    // Swaps so the first stored candidate is the one closer in angle.
                    if (num5 > num6)
                    {
                        int num7 = num5;
                        num5 = num6;
                        num6 = num7;
                        num7 = num2;
                        num2 = num3;
                        num3 = num7;
                    }
                    if (num5 < 47)
                    {
                        setConnect(nb, num4, num2);
                        num4++;
                    }
                    if (num6 < 47)
                    {
                        setConnect(nb, num4, num3);
                    }
                }
            }
        }
    }
    public static void renewConnect(int n, byte b)
    {
        if (b != 0)
        {
            renewConnect(n | 16384);
        }
        else
        {
            renewConnect(n);
        }
    }
    /// <summary>
    /// Flipping the bit turns each start-at-point code into one whose end is at the point, the side
    /// renewConnect(nb) rebuilds.
    /// </summary>
    public static void renewConnect(int z, int y, int x)
    {
        int[] all_StartEnd = getAll_StartEnd(z, y, x);
        if (all_StartEnd != null)
        {
            for (int i = 0; i < all_StartEnd.Length; ++i)
            {
                renewConnect(all_StartEnd[i] ^ 16384);
            }
        }
    }
    /// <summary>
    /// Entry i on side b of slot n, at n*4 + i, plus 2 for side b.
    /// </summary>
    public static void setConnect(int n, byte b, int i, int v)
    {
        int num = n * 4 + i;
        if (b != 0)
        {
            num += 2;
        }
        Rail.m_ia4Con[num] = v;
    }
    public static void setConnect(int nb, int i, int v)
    {
        byte b;
        if ((nb & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        setConnect(nb & 16383, b, i, v);
    }
    /// <summary>
    /// For a valid form with one FoBuild piece, the rail and both positions come from that piece's
    /// two points. With several, pieces having exactly one neighbour are the chain's two ends,
    /// scanned from the last; for each, the point without a neighbour (From when getNeighbor_F is
    /// negative, else To) sets that end's position on its rail.
    /// </summary>
    public static void renewFormRIRP(int fo)
    {
        if (Form.isValid(fo) != 0)
        {
            int[] all_Form = FoBuild.getAll_Form(fo);
            if (all_Form.Length == 1)
            {
                int num = all_Form[0];
                int num2 = FoBuild.m_ri[num];
                Form.setRI(fo, num2);
                Form.setRP(fo, 0, getPos_um_ryx(num2, FoBuild.m_fy[num], FoBuild.m_fx[num]));
                Form.setRP(fo, 1, getPos_um_ryx(num2, FoBuild.m_ty[num], FoBuild.m_tx[num]));
            }
            else
            {
                int[] array = new int[2];
                int num3 = 0;
                for (int i = all_Form.Length - 1; i >= 0; i--)
                {
                    if (FoBuild.getNeighbor(all_Form[i]).Length == 1)
                    {
                        array[num3] = all_Form[i];
                        num3++;
                    }
                }
                int[] array2 = new int[4];
                for (int i = 0; i < 2; ++i)
                {
                    int num4 = array[i];
                    if (FoBuild.getNeighbor_F(num4) < 0)
                    {
                        array2[i * 2] = FoBuild.m_fy[num4];
                        array2[i * 2 + 1] = FoBuild.m_fx[num4];
                    }
                    else
                    {
                        array2[i * 2] = FoBuild.m_ty[num4];
                        array2[i * 2 + 1] = FoBuild.m_tx[num4];
                    }
                }
                for (int i = 0; i < 2; ++i)
                {
                    int num5 = FoBuild.m_ri[array[i]];
                    Form.setRI(fo, i, num5);
                    Form.setRP(fo, i, getPos_um_ryx(num5, array2[i * 2], array2[i * 2 + 1]));
                }
            }
        }
    }
    public static void renewSignal(int nb)
    {
        getSignal(nb);
    }
    /// <summary>
    /// Caps the table below 4096 slots so indexes fit in 4095 and stay clear of the 16384 bit. All
    /// arrays move to length i together, and new connection entries are filled with -2.
    /// </summary>
    public static byte resize(int i)
    {
        byte result;
        if (i >= 4096)
        {
            result = 0;
        }
        else
        {
            Rail.m_iFZ = QUABEREXLib.arrayresize(Rail.m_iFZ, i);
            Rail.m_iFY = QUABEREXLib.arrayresize(Rail.m_iFY, i);
            Rail.m_iFX = QUABEREXLib.arrayresize(Rail.m_iFX, i);
            Rail.m_iTZ = QUABEREXLib.arrayresize(Rail.m_iTZ, i);
            Rail.m_iTY = QUABEREXLib.arrayresize(Rail.m_iTY, i);
            Rail.m_iTX = QUABEREXLib.arrayresize(Rail.m_iTX, i);
            Rail.m_iHS = QUABEREXLib.arrayresize(Rail.m_iHS, i);
            Rail.m_iSS = QUABEREXLib.arrayresize(Rail.m_iSS, i);
            Rail.m_iSE = QUABEREXLib.arrayresize(Rail.m_iSE, i);
            Rail.m_iLenC = QUABEREXLib.arrayresize(Rail.m_iLenC, i);
            Rail.m_ia4Con = QUABEREXLib.arrayresize(Rail.m_ia4Con, i * 4, -2);
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Grows only when m_iFY is shorter than i.
    /// </summary>
    public static void resizeAuto(int i)
    {
        if (Rail.m_iFY.Length < i)
        {
            resize(i);
        }
    }
    public static int searchArrowM(int rz, int my, int mx, int w, int v)
    {
        int[] array = searchMP(my, mx);
        int result;
        if (array == null)
        {
            result = -1;
        }
        else
        {
            result = searchArrow_main(array, w, v);
        }
        return result;
    }
    public static int searchArrow(int z, int y, int x, int w, int v)
    {
        int[] all_RZYX = getAll_RZYX(z, y, x);
        int result;
        if (all_RZYX == null)
        {
            result = -1;
        }
        else
        {
            result = searchArrow_main(all_RZYX, w, v);
        }
        return result;
    }
    /// <summary>
    /// Matches the whole-degree angle of (w, v) exactly: a rail pointing the same way comes back
    /// with the 16384 bit, the opposite way plain. The first match in list order wins; -1 when
    /// none.
    /// </summary>
    public static int searchArrow_main(int[] r, int w, int v)
    {
        int angleYX = QUABEREXLib.getAngleYX360(w, v);
        int num = (angleYX + 180) % 360;
        int result;
        for (int i = 0; i < r.Length; ++i)
        {
            if (getAngleYX360(r[i]) == angleYX)
            {
                result = r[i] + 16384;
                return result;
            }
            if (getAngleYX360(r[i]) == num)
            {
                result = r[i];
                return result;
            }
        }
        result = -1;
        return result;
    }
    /// <summary>
    /// Lists slots other than ri with an end at the same y/x as an end of ri, height ignored; a
    /// slot sharing both ends appears twice. The buffer holds 16.
    /// </summary>
    public static int[] searchConnect(int ri)
    {
        int[] array = new int[16];
        int i = 0;
        for (int i2 = 0; i2 < size(); ++i2)
        {
            if (i2 != ri)
            {
                if (Rail.m_iFY[i2] == Rail.m_iFY[ri])
                {
                    if (Rail.m_iFX[i2] == Rail.m_iFX[ri])
                    {
                        array[i] = i2;
                        i++;
                    }
                }
                if (Rail.m_iFY[i2] == Rail.m_iTY[ri])
                {
                    if (Rail.m_iFX[i2] == Rail.m_iTX[ri])
                    {
                        array[i] = i2;
                        i++;
                    }
                }
                if (Rail.m_iTY[i2] == Rail.m_iFY[ri])
                {
                    if (Rail.m_iTX[i2] == Rail.m_iFX[ri])
                    {
                        array[i] = i2;
                        i++;
                    }
                }
                if (Rail.m_iTY[i2] == Rail.m_iTY[ri])
                {
                    if (Rail.m_iTX[i2] == Rail.m_iTX[ri])
                    {
                        array[i] = i2;
                        i++;
                    }
                }
            }
        }
        return QUABEREXLib.arrayresize(array, i);
    }
    /// <summary>
    /// The cell's single rail first, then its neighbours; null when the cell holds none or several.
    /// </summary>
    public static int[] searchConnectAndOwnM(int my, int mx)
    {
        int[] array = new int[1];
        array[0] = searchIndexM(my, mx);
        if (array[0] < 0)
        {
            return null;
        }
        return QUABEREXLib.arrayadd(array, searchConnect(array[0]));
    }
    /// <summary>
    /// Among forms other than fo on rail nbr, picks the smallest difference rp minus the form's
    /// position (mapped by getRP to nbr's direction), ignoring differences below the fixed limit. A
    /// form with both ends on the rail uses the larger position. rp 5,000,000 with forms at
    /// 3,000,000 and 4,500,000 picks the second, 500,000. Returns [form, difference], or [-1,
    /// length] when none.
    /// </summary>
    public static long[] searchForm(int nbr, long rp, int fo)
    {
        long[] array = new long[2];
        int num = nbr & 4095;
        array[0] = -1L;
        array[1] = length_um(num);
        for (int i = 0; i < Form.size(); ++i)
        {
            if (i != fo)
            {
                int num2 = Form.getRI(i, 0);
                int num3 = Form.getRI(i, 1);
                if (num2 == num || num3 == num)
                {
                    long val = getRP(nbr, Form.getRP(i, 0));
                    long val2 = getRP(nbr, Form.getRP(i, 1));
                    long val3;
                    if (num2 == num3)
                    {
                        val3 = Math.Max(val, val2);
                    }
                    else
                    {
                        if (num2 == num)
                        {
                            val3 = val;
                        }
                        else
                        {
                            val3 = val2;
                        }
                    }
                    long num4 = rp - val3;
                    if (num4 >= -11520000000L)
                    {
                        // On equal differences the later form wins, since the test is <=.
                        if (array[0] == -1L || num4 <= array[1])
                        {
                            array[0] = i;
                            array[1] = num4;
                        }
                    }
                }
            }
        }
        return array;
    }
    /// <summary>
    /// Collects signals of valid slots in group hi and stops after a slot brings the count to two
    /// or more; one slot can add two after another added one, hence room for three.
    /// </summary>
    public static int[] getSignalAll(int hi)
    {
        int[] array = new int[3];
        int num = 0;
        for (int i = 0; i < size(); ++i)
        {
            if (isValid(i) == 1)
            {
                if (Rail.m_iHS[i] == hi)
                {
                    if (Rail.m_iSS[i] != -1)
                    {
                        array[num] = Rail.m_iSS[i];
                        num++;
                    }
                    if (Rail.m_iSE[i] != -1)
                    {
                        array[num] = Rail.m_iSE[i];
                        num++;
                    }
                }
            }
            if (num >= 2)
            {
                break;
            }
        }
        return QUABEREXLib.arrayresize(array, num);
    }
    public static void setHS(int n, int v)
    {
        Rail.m_iHS[n] = (short)v;
    }
    /// <summary>
    /// Applies Signal.setSt with v to each signal of group hi.
    /// </summary>
    public static void setSignalSt(int hi, int v)
    {
        int[] signalAll = getSignalAll(hi);
        if (signalAll != null)
        {
            for (int i = 0; i < signalAll.Length; ++i)
            {
                Signal.setSt(signalAll[i], v);
            }
        }
    }
    /// <summary>
    /// m_iFY's length is the slot count, which resize keeps equal for all arrays, so m_iFY must be
    /// allocated before any call.
    /// </summary>
    public static int size()
    {
        return Rail.m_iFY.Length;
    }
    /// <summary>
    /// First rail through both points, in the order of the From-point list; -1 otherwise.
    /// </summary>
    public static int searchIndex(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int[] all_RZYX = getAll_RZYX(fz, fy, fx);
        int[] all_RZYX2 = getAll_RZYX(tz, ty, tx);
        int result;
        if (all_RZYX == null || all_RZYX2 == null)
        {
            result = -1;
        }
        else
        {
            for (int i = 0; i < all_RZYX.Length; ++i)
            {
                for (int j = 0; j < all_RZYX2.Length; ++j)
                {
                    if (all_RZYX[i] == all_RZYX2[j])
                    {
                        result = all_RZYX[i];
                        return result;
                    }
                }
            }
            result = -1;
        }
        return result;
    }
    /// <summary>
    /// -1 when none, -(count + 1) when several (two rails give -3), else the slot.
    /// </summary>
    public static int searchIndexM(int my, int mx)
    {
        int[] array = searchMP(my, mx);
        int result;
        if (array == null)
        {
            result = -1;
        }
        else if (array.Length != 1)
        {
            result = -array.Length - 1;
        }
        else
        {
            result = array[0];
        }
        return result;
    }
    /// <summary>
    /// End-at-point codes, the opposite of getAll_StartEnd: a From match gives slot | 16384, a To
    /// match the plain slot, so getEndZYX of each code is the point. Slots are scanned from highest
    /// down, and z == int.MaxValue matches any nonzero height, not any height. Null when none; the
    /// buffer holds 16.
    /// </summary>
    public static int[] searchRailEnd(int z, int y, int x)
    {
        int[] array = new int[16];
        int num = 0;
        for (int i = size() - 1; i >= 0; i--)
        {
            if (isValid(i) == 1)
            {
                if (Rail.m_iFY[i] == y)
                {
                    if (Rail.m_iFX[i] == x)
                    {
                        if ((z != int.MaxValue && Rail.m_iFZ[i] == z) || (z == int.MaxValue && Rail.m_iFZ[i] != 0))
                        {
                            array[num] = (i | 16384);
                            num++;
                        }
                    }
                }
                if (Rail.m_iTY[i] == y)
                {
                    byte b;
                    if (Rail.m_iTX[i] == x)
                    {
                        b = 1;
                    }
                    else
                    {
                        b = 0;
                    }
                    byte b2;
                    if ((z != int.MaxValue && Rail.m_iTZ[i] == z) || (z == int.MaxValue && Rail.m_iTZ[i] != 0))
                    {
                        b2 = 1;
                    }
                    else
                    {
                        b2 = 0;
                    }
                    if ((b & b2) != 0)
                    {
                        array[num] = i;
                        num++;
                    }
                }
            }
        }
        int[] result;
        if (num == 0)
        {
            result = null;
        }
        else
        {
            result = QUABEREXLib.arrayresize(array, num);
        }
        return result;
    }
    public static int[] searchRailEnd(int[] zyx)
    {
        return searchRailEnd(zyx[0], zyx[1], zyx[2]);
    }
    /// <summary>
    /// Rails in the cell that are also parallel to (w, v); null when none.
    /// </summary>
    public static int[] searchMP(int y, int x, int w, int v)
    {
        int[] result;
        int[] array = searchMP(y, x);
        if (array == null)
        {
            result = null;
        }
        else
        {
            int[] array2 = new int[size()];
            int num = 0;
            for (int i = 0; i < size(); ++i)
            {
                if (isValid(i) == 1)
                {
                    if (isParallel(i, w, v) != 0)
                    {
                        for (int j = 0; j < array.Length; ++j)
                        {
                            if (array[j] == i)
                            {
                                array2[num] = i;
                                num++;
                            }
                        }
                    }
                }
            }
            if (num == 0)
            {
                result = null;
            }
            else
            {
                result = QUABEREXLib.arrayresize(array2, num);
            }
        }
        return result;
    }
    /// <summary>
    /// Rails in the cell whose isElevated matches be; null when none.
    /// </summary>
    public static int[] searchMP(int my, int mx, byte be)
    {
        int[] result;
        int[] array = searchMP(my, mx);
        if (array == null)
        {
            result = null;
        }
        else
        {
            int[] array2 = new int[array.Length];
            int num = 0;
            for (int i = 0; i < array.Length; ++i)
            {
                if (isElevated(array[i]) == be)
                {
                    array2[num] = array[i];
                    num++;
                }
            }
            if (num == 0)
            {
                result = null;
            }
            else
            {
                result = QUABEREXLib.arrayresize(array2, num);
            }
        }
        return result;
    }
    /// <summary>
    /// The cell is shrunk by 2 on each side, so cell (1, 1) scans y and x 102..198 and a rail lying
    /// only along a cell border is not found. Heights 0..32767 are searched.
    /// </summary>
    public static int[] searchMP(int my, int mx)
    {
        return getAll_Region(my * 100 + 2, mx * 100 + 2, my * 100 + 100 - 2, mx * 100 + 100 - 2, 0, 32767);
    }
    /// <summary>
    /// Looks at rails ending where code nb ends: -2 when nb's rail is the only one, the other
    /// rail's end-at-point code when there are two, -1 for three or more.
    /// </summary>
    public static int searchNext(int nb)
    {
        int[] railEnd = searchRailEnd(getEndZYX(nb));
        int result;
        if (railEnd.Length == 1)
        {
            result = -2;
        }
        else if (railEnd.Length == 2)
        {
            if ((railEnd[0] & 4095) == (nb & 4095))
            {
                result = railEnd[1];
            }
            else
            {
                result = railEnd[0];
            }
        }
        else
        {
            result = -1;
        }
        return result;
    }
    /// <summary>
    /// Stores v as a short on side b of slot n; an invalid slot stores nothing and gives 0.
    /// </summary>
    public static byte setSignal(int n, byte b, int v)
    {
        byte result;
        if (isValid(n) == 0)
        {
            result = 0;
        }
        else
        {
            if (b != 0)
            {
                Rail.m_iSE[n] = (short)v;
            }
            else
            {
                Rail.m_iSS[n] = (short)v;
            }
            result = 1;
        }
        return result;
    }
    public static byte setSignal(int nb, int v)
    {
        byte b;
        if ((nb & 16384) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }
        return setSignal(nb & 16383, b, v);
    }
}
