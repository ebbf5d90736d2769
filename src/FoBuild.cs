/*
 * Stores line segments in parallel static arrays indexed by slot: form id, rail id, and start and
 * end points as z, y, x. A slot whose form id is -1 is free, and every lookup skips free slots
 * through isValid. add reuses the first free slot before growing all eight arrays by one. Queries
 * find segments by exact endpoint, by a plan point lying on them, by crossing a line or a mesh
 * cell's edges, or by form, and getZ interpolates a height along a segment. Removal either trims a
 * segment or frees it, returning the form id with bit 16384 set when Form.removeFoBuild should
 * drop the form too.
 */
using System;

class FoBuild {
	/// <summary>
	/// Form id per slot, with -1 marking a free slot. Its Length is the slot count, so it must be
	/// set before any call because size reads it without a null check.
	/// </summary>
	public static short[] m_fo;
	public static short[] m_ri;
	public static short[] m_fz;
	public static int[] m_fy;
	public static int[] m_fx;
	public static short[] m_tz;
	public static int[] m_ty;
	public static int[] m_tx;
	
	static FoBuild() {
	}
	
	/// <summary>
	/// Finds the first free slot, leaving i at size() when there is none. It then returns -1 if any
	/// live segment has the same rail id and the same y, x start and end in the same direction.
	/// Heights and form id are not compared. Form, rail and heights are narrowed to short when
	/// stored.
	/// </summary>
	public static int add(int fo, int ri, int fz, int fy, int fx, int tz, int ty, int tx) {
		int i = 0;
		while (i < size()) {
			if (isValid(i) == 0) {
				break;
			}
			i++;
		}
		int i2 = 0;
		while (i2 < size()) {
			if (isValid(i2) != 0 && m_ri[i2] == ri && m_fy[i2] == fy && m_fx[i2] == fx && m_ty[i2] == ty && m_tx[i2] == tx) {
				return -1;
			}
			i2++;
		}
		if (i == size()) {
			resize(i + 1);
		}
		m_fo[i] = (short)fo;
		m_ri[i] = (short)ri;
		m_fz[i] = (short)fz;
		m_fy[i] = fy;
		m_fx[i] = fx;
		m_tz[i] = (short)tz;
		m_ty[i] = ty;
		m_tx[i] = tx;
		return i;
	}
	
	/// <summary>
	/// Keeps every live segment whose plan line passes through (y, x), ignoring height.
	/// </summary>
	public static int[] getAll_RYX(int y, int x) {
		
		int[] list = new int[0];
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0) {
				if (isPointOnLine(i, y, x) != 0) {
					list = QUABEREXLib.arrayadd(list, i);
				}
			}
			i++;
		}
		return list;
	}
	
	/// <summary>
	/// The midpoint uses integer division, so an odd sum truncates: fz 3 and tz 6 give 4.
	/// </summary>
	public static int getCZ(int n) {
		return (m_fz[n] + m_tz[n]) / 2;
	}
	
	public static int getCY(int n) {
		return (m_fy[n] + m_ty[n]) / 2;
	}
	
	public static int getCX(int n) {
		return (m_fx[n] + m_tx[n]) / 2;
	}
	
	/// <summary>
	/// Visits slots from the highest index down.
	/// </summary>
	public static int[] getAll_Form(int fo) {
		
		int[] list = new int[0];
		int i = size() - 1;
		while (i >= 0) {
			if (isValid(i) != 0 && m_fo[i] == fo) {
				list = QUABEREXLib.arrayadd(list, i);
			}
			i--;
		}
		return list;
	}
	
	public static int[] getPosRZYX(int n, int l) {
		return QUABEREXLib.addVector(getStartZYX(n), getVectorZYX(n), l);
	}
	
	/// <summary>
	/// Returns 1 when (z, y, x) is exactly the start, 2 when it is exactly the end, 0 otherwise,
	/// and -1 for a free or out-of-range slot. Start is tested first, so a zero-length segment
	/// reports 1.
	/// </summary>
	public static int getPosRZYX(int n, int z, int y, int x) {
		if (isValid(n) == 0) {
			return -1;
		}
		if (m_fz[n] == z && m_fy[n] == y && m_fx[n] == x) {
			return 1;
		}
		if (m_tz[n] == z && m_ty[n] == y && m_tx[n] == x) {
			return 2;
		}
		return 0;
	}
	
	public static int[] getStartZYX(int n) {
		int[] list = null;
		if (isValid(n) == 0) {
			return null;
		}
		list = new int[3];
		list[0] = m_fz[n];
		list[1] = m_fy[n];
		list[2] = m_fx[n];
		return list;
	}
	
	public static int[] getVectorZYX(int n) {
		int[] list = null;
		if (isValid(n) == 0) {
			return null;
		}
		list = new int[3];
		list[0] = getVectorZ(n);
		list[1] = getVectorY(n);
		list[2] = getVectorX(n);
		return list;
	}
	
	public static int getVectorZ(int n) {
		return m_tz[n] - m_fz[n];
	}
	
	public static int getVectorY(int n) {
		return m_ty[n] - m_fy[n];
	}
	
	public static int getVectorX(int n) {
		return m_tx[n] - m_fx[n];
	}
	
	/// <summary>
	/// Matches segments whose start or end equals the point exactly. Free slots drop out because
	/// getPosRZYX returns -1 for them.
	/// </summary>
	public static int[] getAll_RZYX(int z, int y, int x) {
		
		int[] list = null;
		int i = 0;
		while (i < size()) {
			if (getPosRZYX(i, z, y, x) > 0) {
				list = QUABEREXLib.arrayadd(list, i);
			}
			i++;
		}
		return list;
	}
	
	/// <summary>
	/// Tests the query segment (fy, fx)-(ty, tx) against each live segment in plan. The crossing is
	/// read as the point whose y is cross[1] / cross[0] and whose x is cross[2] / cross[0]. A
	/// segment is kept only when getZ at that point lies in lo..hi inclusive. The buffer is sized
	/// for every slot and then trimmed to the count found.
	/// </summary>
	public static int[] getAll_Cross(int fy, int fx, int ty, int tx, int lo, int hi) {
		
		long[] cross = null;
		int[] list = new int[size()];
		int num = 0;
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0) {
				cross = QUABEREXLib.getCrossOfSegment(fy, fx, ty, tx, m_fy[i], m_fx[i], m_ty[i], m_tx[i]);
				int num2;
				if (cross != null && lo <= (num2 = getZ(i, (int)(cross[1] / cross[0]), (int)(cross[2] / cross[0]))) && num2 <= hi) {
					list[num] = i;
					num++;
				}
			}
			i++;
		}
		return QUABEREXLib.arrayresize(list, num);
	}
	
	/// <summary>
	/// Queries the box's four edges in this order: the fx side, the fy side, the tx side and the ty
	/// side. The four results are then joined.
	/// </summary>
	public static int[] getAll_Region(int fy, int fx, int ty, int tx, int lo, int hi) {
		
		int[] list = null;
		list = getAll_Cross(fy, fx, ty, fx, lo, hi);
		list = QUABEREXLib.arrayadd(list, getAll_Cross(fy, fx, fy, tx, lo, hi));
		list = QUABEREXLib.arrayadd(list, getAll_Cross(fy, tx, ty, tx, lo, hi));
		return QUABEREXLib.arrayadd(list, getAll_Cross(ty, fx, ty, tx, lo, hi));
	}
	
	/// <summary>
	/// Mesh cell (my, mx) spans 100 units on each axis: my 3 and mx 5 give y 300..400 and x
	/// 500..600.
	/// </summary>
	public static int[] getAllM_main(int my, int mx, int lo, int hi) {
		return getAll_Region(my * 100, mx * 100, my * 100 + 100, mx * 100 + 100, lo, hi);
	}
	
	/// <summary>
	/// The float angle is cast to int, which truncates the fraction.
	/// </summary>
	public static int getAngleYX360(int n) {
		return (int)QUABEREXLib.getAngle(getVY(n), getVX(n));
	}
	
	public static float getAngleYX360f(int n) {
		return QUABEREXLib.getAngle(getVY(n), getVX(n));
	}
	
	public static int getVY(int n) {
		return m_ty[n] - m_fy[n];
	}
	
	public static int getVX(int n) {
		return m_tx[n] - m_fx[n];
	}
	
	public static int getLength(int fb) {
		return QUABEREXLib.getLength(m_fz[fb], m_fy[fb], m_fx[fb], m_tz[fb], m_ty[fb], m_tx[fb]);
	}
	
	/// <summary>
	/// Scales the float 3D length by 100 * 1000 * Stk.dst2_m, then truncates it to long.
	/// </summary>
	public static long getLength_um(int fb) {
		return (long)(QUABEREXLib.getLength_f(m_fz[fb], m_fy[fb], m_fx[fb], m_tz[fb], m_ty[fb], m_tx[fb]) * 100.0 * 1000.0 * Stk.dst2_m);
	}
	
	/// <summary>
	/// Sums the int lengths of the form's live segments.
	/// </summary>
	public static int getFormTotalLength(int fo) {
		
		int num = 0;
		int i = size() - 1;
		while (i >= 0) {
			if (isValid(i) != 0) {
				if (m_fo[i] == fo) {
					num += getLength(i);
				}
			}
			i--;
		}
		return num;
	}
	
	public static long getFormTotalLength_um(int fo) {
		
		long num = 0L;
		int i = size() - 1;
		while (i >= 0) {
			if (isValid(i) != 0) {
				if (m_fo[i] == fo) {
					num += getLength_um(i);
				}
			}
			i--;
		}
		return num;
	}
	
	/// <summary>
	/// Collects segments that share this segment's exact start point, then those that share its
	/// exact end point. n itself is left out. n is not checked for validity.
	/// </summary>
	public static int[] getNeighbor(int n) {
		
		int[] list = null;
		int[] found = null;
		list = new int[0];
		found = getAll_RZYX(m_fz[n], m_fy[n], m_fx[n]);
		int i = 0;
		while (i < found.Length) {
			if (found[i] != n) {
				list = QUABEREXLib.arrayadd(list, found[i]);
			}
			i++;
		}
		found = getAll_RZYX(m_tz[n], m_ty[n], m_tx[n]);
		int j = 0;
		while (j < found.Length) {
			if (found[j] != n) {
				list = QUABEREXLib.arrayadd(list, found[j]);
			}
			j++;
		}
		return list;
	}
	
	/// <summary>
	/// Returns -2 when n is free or out of range, and -1 when no other segment touches the start.
	/// Otherwise it returns the first other segment found scanning upward.
	/// </summary>
	public static int getNeighbor_F(int n) {
		
		int[] list = null;
		if (isValid(n) == 0) {
			return -2;
		}
		list = getAll_RZYX(m_fz[n], m_fy[n], m_fx[n]);
		int i = 0;
		while (i < list.Length) {
			if (list[i] != n) {
				return list[i];
			}
			i++;
		}
		return -1;
	}
	
	/// <summary>
	/// Works like getNeighbor_F for the end point but has no validity check, so n must be a live
	/// slot.
	/// </summary>
	public static int getNeighbor_T(int n) {
		
		int[] list = null;
		list = getAll_RZYX(m_tz[n], m_ty[n], m_tx[n]);
		int i = 0;
		while (i < list.Length) {
			if (list[i] != n) {
				return list[i];
			}
			i++;
		}
		return -1;
	}
	
	public static int getNeighborCount(int n) {
		
		int[] list = null;
		list = getNeighbor(n);
		if (list == null) {
			return 0;
		}
		return list.Length;
	}
	
	public static int getRail(int n) {
		return m_ri[n];
	}
	
	public static byte isForm(int n, int fo) {
		if (m_fo[n] == fo) {
			return 1;
		}
		return 0;
	}
	
	public static byte isPointOnLine(int n, int y, int x) {
		return QUABEREXLib.isPointOnLine_yx(y, x, m_fy[n], m_fx[n], m_ty[n], m_tx[n]);
	}
	
	/// <summary>
	/// True when (my, mx) is among the mesh cells that Sub.getUseMeshRail gives for this segment's
	/// plan endpoints.
	/// </summary>
	public static byte isUseMesh(int n, int my, int mx) {
		if (QUABEREXLib.searchIndex2(Sub.getUseMeshRail(m_fy[n], m_fx[n], m_ty[n], m_tx[n]), my, mx) >= 0) {
			return 1;
		}
		return 0;
	}
	
	public static byte isValid(int i) {
		if (i < 0 || size() <= i) {
			return 0;
		}
		if (m_fo[i] == -1) {
			return 0;
		}
		return 1;
	}
	
	/// <summary>
	/// Finds a live segment on which both points lie, then shortens or frees it. If the two points
	/// are its two endpoints, the whole segment is freed. If only one is an endpoint, that endpoint
	/// moves to the other point, cutting away the span between them. Example: for a segment from
	/// (0,0,0) to (0,0,100), removing (0,0,0)-(0,0,40) moves the start to (0,0,40). Trimming
	/// returns the plain form id.
	/// </summary>
	public static int remove(int fz, int fy, int fx, int tz, int ty, int tx) {
		
		int n = searchIndex(fz, fy, fx, tz, ty, tx);
		int result;
		int num;
		if ((num = checkStartEnd(n, fz, fy, fx)) > 0 && (result = checkStartEnd(n, tz, ty, tx)) > 0) {
			result = remove(n);
		} else if (num == 1) {
			m_fz[n] = (short)tz;
			m_fy[n] = ty;
			m_fx[n] = tx;
			result = m_fo[n];
		} else if (num == 2) {
			m_tz[n] = (short)tz;
			m_ty[n] = ty;
			m_tx[n] = tx;
			result = m_fo[n];
		} else if ((num = checkStartEnd(n, tz, ty, tx)) == 1) {
			m_fz[n] = (short)fz;
			m_fy[n] = fy;
			m_fx[n] = fx;
			result = m_fo[n];
		} else if (num == 2) {
			m_tz[n] = (short)fz;
			m_ty[n] = fy;
			m_tx[n] = fx;
			result = m_fo[n];
		} else {
			result = remove(n);
		}
		return result;
	}
	
	/// <summary>
	/// Frees slot n and returns its form id. When n has more than one neighbour, every segment of
	/// the same form is freed. Unless n has exactly one neighbour, 16384 is added to the id: form 7
	/// with no neighbours returns 16391, and with one neighbour it returns 7. Neighbours are
	/// counted before the slot is freed.
	/// </summary>
	public static int remove(int n) {
		if (isValid(n) == 0) {
			return -1;
		}
		int num = m_fo[n];
		int neighborCount;
		if ((neighborCount = getNeighborCount(n)) > 1) {
			removeAll(num);
		}
		if (neighborCount != 1) {
			num += 16384;
		}
		m_fo[n] = -1;
		return num;
	}
	
	public static int checkStartEnd(int n, int z, int y, int x) {
		if (isValid(n) == 0) {
			return -1;
		}
		if (isStart(n, z, y, x) != 0) {
			return 1;
		}
		if (isEnd(n, z, y, x) != 0) {
			return 2;
		}
		return 0;
	}
	
	public static byte isStart(int n, int z, int y, int x) {
		if (m_fz[n] == z && m_fy[n] == y && m_fx[n] == x) {
			return 1;
		}
		return 0;
	}
	
	public static byte isEnd(int n, int z, int y, int x) {
		if (m_tz[n] == z && m_ty[n] == y && m_tx[n] == x) {
			return 1;
		}
		return 0;
	}
	
	public static int remove_rail(int ri) {
		return remove(searchIndex_rail(ri));
	}
	
	/// <summary>
	/// Frees every slot holding this form id, including n's own.
	/// </summary>
	public static void removeAll(int fo) {
		int i = 0;
		while (i < size()) {
			if (m_fo[i] == fo) {
				m_fo[i] = -1;
			}
			i++;
		}
	}
	
	/// <summary>
	/// All eight arrays must stay the same length. The form array is passed -1, the free marker.
	/// </summary>
	public static void resize(int i) {
		m_fo = QUABEREXLib.arrayresize(m_fo, i, -1);
		m_ri = QUABEREXLib.arrayresize(m_ri, i);
		m_fz = QUABEREXLib.arrayresize(m_fz, i);
		m_fy = QUABEREXLib.arrayresize(m_fy, i);
		m_fx = QUABEREXLib.arrayresize(m_fx, i);
		m_tz = QUABEREXLib.arrayresize(m_tz, i);
		m_ty = QUABEREXLib.arrayresize(m_ty, i);
		m_tx = QUABEREXLib.arrayresize(m_tx, i);
	}
	
	/// <summary>
	/// Returns null rather than an empty array when nothing matches. isForm does not check
	/// validity, so fo -1 matches free slots.
	/// </summary>
	public static int[] searchFoBuild_Form(int fo) {
		
		int[] list = new int[size()];
		int num = 0;
		int i = 0;
		while (i < size()) {
			if (isForm(i, fo) != 0) {
				list[num] = i;
				num++;
			}
			i++;
		}
		if (num == 0) {
			return null;
		}
		return QUABEREXLib.arrayresize(list, num);
	}
	
	public static int getPos_h_cm(int n, int y, int x) {
		return QUABEREXLib.getLength(m_fy[n], m_fx[n], y, x);
	}
	
	/// <summary>
	/// Gives the height at (y, x) from the plan distance to the start over the plan length, rounded
	/// half away from zero. Example: fz 0, tz 10, length 100 and distance 25 give (250 + 50) / 100
	/// = 3. The distance is not clamped to the segment.
	/// </summary>
	public static int getZ(int n, int y, int x) {
		if (isValid(n) == 0) {
			return -1;
		}
		int num = length_h_cm(n);
		int num2 = m_tz[n] - m_fz[n];
		return m_fz[n] + (num2 * getPos_h_cm(n, y, x) + num / 2 * QUABEREXLib.getSign(num2)) / num;
	}
	
	/// <summary>
	/// Without a point, this returns the midpoint height, the same as getCZ.
	/// </summary>
	public static int getZ(int n) {
		return (m_fz[n] + m_tz[n]) / 2;
	}
	
	public static int length_h_cm(int n) {
		if (isValid(n) == 0) {
			return -1;
		}
		return QUABEREXLib.getLength(m_fy[n], m_fx[n], m_ty[n], m_tx[n]);
	}
	
	/// <summary>
	/// Returns the first slot that appears both among segments containing the start point and among
	/// those containing the end point. Each point is matched by plan position and interpolated
	/// height. Returns -1 when no slot is common.
	/// </summary>
	public static int searchIndex(int fz, int fy, int fx, int tz, int ty, int tx) {
		
		int[] array = null;
		int[] array2 = null;
		array = searchIndex(fz, fy, fx);
		array2 = searchIndex(tz, ty, tx);
		int num = 0;
		while (num < array.Length) {
			int num2 = 0;
			while (num2 < array2.Length) {
				if (array[num] == array2[num2]) {
					return array[num];
				}
				num2++;
			}
			num++;
		}
		return -1;
	}
	
	/// <summary>
	/// A z of int.MinValue skips the height test. Any other z must equal getZ exactly.
	/// </summary>
	public static int[] searchIndex(int z, int y, int x) {
		
		int[] list = new int[0];
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0) {
				if (z == int.MinValue || getZ(i, y, x) == z) {
					if (QUABEREXLib.isPointOnLine_yx(y, x, m_fy[i], m_fx[i], m_ty[i], m_tx[i]) != 0) {
						list = QUABEREXLib.arrayadd(list, i);
					}
				}
			}
			i++;
		}
		return list;
	}
	
	public static int[] searchIndex(int y, int x) {
		return searchIndex(System.Int32.MinValue, y, x);
	}
	
	/// <summary>
	/// searchIndex_ri, searchIndex_rail and searchIndex_Rail run the same scan: the first live slot
	/// with this rail id, or -1.
	/// </summary>
	public static int searchIndex_ri(int ri) {
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0 && m_ri[i] == ri) {
				return i;
			}
			i++;
		}
		return -1;
	}
	
	public static int searchFormIndex_myx(int my, int mx) {
		int num = searchIndex_myx(my, mx);
		int result;
		if (num >= 0) {
			result = m_fo[num];
		} else {
			result = -1;
		}
		return result;
	}
	
	public static int searchIndex_myx(int my, int mx) {
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0 && isUseMesh(i, my, mx) != 0) {
				return i;
			}
			i++;
		}
		return -1;
	}
	
	public static int searchIndex_rail(int ri) {
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0 && m_ri[i] == ri) {
				return i;
			}
			i++;
		}
		return -1;
	}
	
	public static int searchIndex_Rail(int ri) {
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0 && m_ri[i] == ri) {
				return i;
			}
			i++;
		}
		return -1;
	}
	
	public static int getFo(int n) {
		int result;
		if (isValid(n) != 0) {
			result = m_fo[n];
		} else {
			result = -1;
		}
		return result;
	}
	
	/// <summary>
	/// Returns the form of the first matching segment in slot order, or -1.
	/// </summary>
	public static int searchFoIndex(int z, int y, int x) {
		
		int[] array = null;
		array = searchIndex(z, y, x);
		int result;
		if (array.Length == 0) {
			result = -1;
		} else {
			result = getFo(array[0]);
		}
		return result;
	}
	
	/// <summary>
	/// Overwrites the index array in place with form ids, one per segment through (y, x) at any
	/// height. Ids repeat when a form has several such segments.
	/// </summary>
	public static int[] searchFoIndex(int y, int x) {
		
		int[] array = null;
		array = searchIndex(y, x);
		int i = 0;
		while (i < array.Length) {
			array[i] = getFo(array[i]);
			i++;
		}
		return array;
	}
	
	public static int searchForm(int fo) {
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0 && m_fo[i] == fo) {
				return i;
			}
			i++;
		}
		return -1;
	}
	
	public static int size() {
		return m_fo.Length;
	}
}
