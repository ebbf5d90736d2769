partial class Station
{
	public static int m_max;
	public static short[] m_y;
	public static short[] m_x;
	public static int[] m_PDH;
	public static int[] m_PDO;
	public static int[] m_PLM;
	public static int[] m_PTM;
	/// <summary>
	/// Flat name buffer holding 18 bytes per station, so station n's name starts at n * 18.
	/// </summary>
	public static sbyte[] m_sName;

	public static int addFoBuild(int ri, int fz, int fy, int fx, int tz, int ty, int tx, int si)
	{
		// A negative si means the station is chosen by getStIndexNeighbor, which creates a new
		// station when none is found nearby.
		if (si < 0)
		{
			si = getStIndexNeighbor(fz, fy, fx, tz, ty, tx);
		}
		return Form.addFoBuild(si, ri, fz, fy, fx, tz, ty, tx);
	}

	unsafe public static int addStBuild(int my, int mx, int st)
	{
		if (st < 0)
		{
			st = add(my, mx);
		}
		int sb = StBuild.add(my, mx, st);
		// The station moves onto this building only when no StBuild stands at its current
		// position, so an existing building keeps the station's anchor.
		if (StBuild.searchIndex(m_y[st], m_x[st]) < 0)
		{
			m_y[st] = (short)my;
			m_x[st] = (short)mx;
		}
		return sb;
	}

	public static int count()
	{
		int i;
		int ret = 0;
		for (i = size() - 1; i >= 0; i--)
		{
			// Free slots hold -1 in m_y, so only live stations are counted.
			if (m_y[i] >= 0)
			{
				ret++;
			}
		}
		return ret;
	}

	public static J_String getName(int my, int mx)
	{
		return getName(searchIndex_myx(my, mx));
	}

	unsafe public static sbyte* getNamecp(sbyte* cp, int n)
	{
		int i = 0;
		while (i < 18)
		{
			cp[i] = m_sName[n * 18 + i];
			i++;
		}
		// All 18 bytes are copied regardless of any earlier terminator, so cp must hold at least
		// 19 bytes.
		cp[18] = 0;
		sbyte* ret = cp;
		return ret;
	}

	unsafe public static J_String getName_Form(int n)
	{
		return getName(Form.m_st[n]);
	}

	unsafe public static int getStIndexNeighbor(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		int ar = 0;
		int[] a = null;
		a = Sub.getUseMeshRail(fy, fx, ty, tx);
		a = Sub.extendMesh9(a);
		int i;
		// a holds (y, x) pairs, and the first pair that resolves to a station wins.
		for (i = 0; i < a.Length; i += 2)
		{
			ar = searchStIndex_myx(a[i], a[i + 1]);
			if (ar >= 0)
			{
				return ar;
			}
		}
		// Otherwise a station is created at the midpoint in mesh units, e.g. fy=1000 and ty=1400
		// gives 1200 / 100 = 12.
		ar = add((fy + ty) / 2 / 100, (fx + tx) / 2 / 100);
		return ar;
	}

	public static byte isOriginStBuild(int y, int x)
	{
		byte ret;
		int i = StBuild.searchStIndex(y, x);
		if (i == -1)
		{
			ret = 0;
		}
		else if (i == (searchIndex_myx(y, x)))
		{
			ret = 1;
		}
		else
		{
			ret = 0;
		}
		return ret;
	}

	public static byte isValid(int i)
	{
		byte ret;
		if (i < 0 || size() <= i)
		{
			ret = 0;
		}
		else if (m_y[i] == -1)
		{
			ret = 0;
		}
		else
		{
			ret = 1;
		}
		return ret;
	}

	unsafe public static int remove(int y, int x)
	{
		int ret;
		int i = searchIndex_myx(y, x);
		if (remove(i) != 0)
		{
			ret = i;
		}
		else
		{
			ret = -1;
		}
		return ret;
	}

	unsafe public static byte remove(int i)
	{
		byte ret;
		if (i < 0 || i >= size())
		{
			ret = 0;
		}
		else
		{
			// Only m_y is reset; the other arrays keep their old values until the slot is reused.
			m_y[i] = -1;
			ret = 1;
		}
		return ret;
	}

	public static void checkStation(int n)
	{
		if (isValid(n) == 0)
		{
			return;
		}
		int i = searchIndex_myx(m_y[n], m_x[n]);
		// If an earlier station shares these coordinates, n is left as is; otherwise its position
		// is recomputed.
		if (i < 0 || i == n)
		{
			changeStation(n);
		}
	}

	public static int removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		int ret;
		int n;
		// The station index is taken before Form.removeFoBuild runs, while the building is still
		// in place.
		int i = searchStIndex(fz, fy, fx);
		n = Form.removeFoBuild(fz, fy, fx, tz, ty, tx);
		checkStation(i);
		ret = n;
		return ret;
	}

	unsafe public static int removeFoBuild_rail(int ri)
	{
		int ret;
		int n;
		int i = searchStIndex_rail(ri);
		n = Form.removeFoBuild_rail(ri);
		checkStation(i);
		ret = n;
		return ret;
	}

	public static void removeStBuild(int y, int x)
	{
		int st = StBuild.remove(y, x);
		// Only removing the building the station is anchored to forces a new position.
		if (m_y[st] != y || m_x[st] != x)
		{
			return;
		}
		changeStation(st);
	}

	unsafe public static void changeStation(int n)
	{
		int[] a = null;
		// Tries the station's StBuild first, then the centre of its first FoBuild scaled down by
		// 100; with neither, the station is freed.
		int i = StBuild.searchStation(n);
		if (i != -1)
		{
			m_y[n] = StBuild.m_my[i];
			m_x[n] = StBuild.m_mx[i];
		}
		else
		{
			a = Form.searchFoBuild_Station(n);
			if (a != null)
			{
				m_y[n] = (short)(FoBuild.getCY(a[0]) / 100);
				m_x[n] = (short)(FoBuild.getCX(a[0]) / 100);
			}
			else
			{
				remove(n);
			}
		}
	}

	unsafe public static void resize(int i)
	{
		m_y = QUABEREXLib.arrayresize(m_y, i);
		m_x = QUABEREXLib.arrayresize(m_x, i);
		m_PDH = QUABEREXLib.arrayresize(m_PDH, i);
		m_PDO = QUABEREXLib.arrayresize(m_PDO, i);
		m_PLM = QUABEREXLib.arrayresize(m_PLM, i);
		m_PTM = QUABEREXLib.arrayresize(m_PTM, i);
		m_sName = QUABEREXLib.arrayresize(m_sName, i * 18);
	}

	public static int searchIndex_myx(int my, int mx)
	{
		int i;
		int ret = -1;
		for (i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (m_y[i] == my && m_x[i] == mx)
			{
				// The lowest matching index is returned.
				ret = i;
				break;
			}
		}
		return ret;
	}

	public static int searchStIndex(int z, int y, int x)
	{
		int ret;
		// A StBuild at these coordinates takes precedence over the station of a FoBuild there.
		int i = StBuild.searchStIndex_ryx(y, x);
		if (i >= 0)
		{
			ret = i;
		}
		else
		{
			ret = Form.getSt(FoBuild.searchFoIndex(z, y, x));
		}
		return ret;
	}

	public static int searchStIndex_myx(int my, int mx)
	{
		int ret;
		int i = searchIndex_myx(my, mx);
		if (i >= 0)
		{
			ret = i;
		}
		else
		{
			i = FoBuild.searchFormIndex_myx(my, mx);
			if (i >= 0)
			{
				ret = Form.m_st[i];
			}
			else
			{
				ret = -1;
			}
		}
		return ret;
	}

	public static int searchStIndex_rail(int ri)
	{
		return FoBuild.searchIndex_rail(ri);
	}

	unsafe public static void setName(int n, sbyte* s)
	{
		if (isValid(n) == 0)
		{
			return;
		}
		int i = 0;
		while (i < 18)
		{
			m_sName[n * 18 + i] = s[i];
			// Copying stops after the terminator, so bytes beyond it keep their previous contents.
			if (s[i] == 0)
			{
				break;
			}
			i++;
		}
	}

	public static void setName(int n, J_String s)
	{
		// Unlike the pointer overload, this writes without checking isValid.
		J_String cp = new J_String(s);
		QUABEREXLib.toByteAryNull(m_sName, n * 18, cp, 18);
	}

	public static void setYX(int n, int y, int x)
	{
		if (isValid(n) == 0)
		{
			return;
		}
		m_y[n] = (short)y;
		m_x[n] = (short)x;
	}

	public static int size()
	{
		return m_y.Length;
	}
}
