/*
 * Records stations placed on mesh cells in parallel arrays of station id, cell row and cell
 * column. A station id of -1 marks a free slot, which add reuses before growing. Lookups map a
 * cell, or a raw coordinate divided down to a cell, to the station id stored there.
 */
using System;

class StBuild {
	public static short[] m_st;
	public static short[] m_my;
	public static short[] m_mx;

	static StBuild() {
	}

	public static int add(int y, int x, int s) {
		
		if (s == -1) {
			return -1;
		}
		int i = 0;
		while (i < size()) {
			if (m_st[i] == -1) {
				break;
			}
			i++;
		}
		if (i == size()) {
			resize(i + 1);
		}
		m_st[i] = (short)s;
		m_my[i] = (short)y;
		m_mx[i] = (short)x;
		return i;
	}

	public static void changeStation(int f, int t) {
		int i = 0;
		while (i < size()) {
			if (m_st[i] == f) {
				m_st[i] = (short)t;
			}
			i++;
		}
	}

	/// <summary>
	/// Counts slots with a non-negative id, so every negative id is excluded, not only -1.
	/// </summary>
	public static int count() {
		int num = 0;
		int i = size() - 1;
		while (i >= 0) {
			if (m_st[i] >= 0) {
				num++;
			}
			i--;
		}
		return num;
	}

	public static byte isValid(int i) {
		if (i < 0 || size() <= i) {
			return 0;
		}
		if (m_st[i] == -1) {
			return 0;
		}
		return 1;
	}

	public static int remove(int my, int mx) {
		return remove(searchIndex(my, mx));
	}

	/// <summary>
	/// Frees by index without checking whether the slot is live; freeing a free slot returns its
	/// stored -1.
	/// </summary>
	public static int remove(int i) {
		int result;
		if (i < 0 || i >= size()) {
			result = -1;
		} else {
			int num = m_st[i];
			m_st[i] = -1;
			result = num;
		}
		return result;
	}

	public static void resize(int i) {
		m_st = QUABEREXLib.arrayresize(m_st, i, -1);
		m_my = QUABEREXLib.arrayresize(m_my, i);
		m_mx = QUABEREXLib.arrayresize(m_mx, i);
	}

	/// <summary>
	/// Also matches freed slots, since their cell coordinates stay after removal. searchStIndex
	/// then yields the freed id, -1.
	/// </summary>
	public static int searchIndex(int my, int mx) {
		int i = 0;
		while (i < size()) {
			if (m_my[i] == my && m_mx[i] == mx) {
				return i;
			}
			i++;
		}
		return -1;
	}

	public static int searchStation(int sn) {
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0 && m_st[i] == sn) {
				return i;
			}
			i++;
		}
		return -1;
	}

	public static int searchStIndex(int my, int mx) {
		int num = searchIndex(my, mx);
		int result;
		if (num == -1) {
			result = -1;
		} else {
			result = m_st[num];
		}
		return result;
	}

	/// <summary>
	/// Converts to a cell by integer division by 100, which truncates toward zero. It then tries
	/// that cell, the cell to its left, the one above and the one above-left. Example: y 250 and x
	/// 399 try (2,3), (2,2), (1,3) and then (1,2).
	/// </summary>
	public static int searchStIndex_ryx(int y, int x) {
		y /= 100;
		x /= 100;
		int num = searchStIndex(y, x);
		int result;
		if (num >= 0) {
			result = num;
		} else if ((num = searchStIndex(y, x - 1)) >= 0) {
			result = num;
		} else if ((num = searchStIndex(y - 1, x)) >= 0) {
			result = num;
		} else if ((num = searchStIndex(y - 1, x - 1)) >= 0) {
			result = num;
		} else {
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Checks the 3 by 3 block around (my, mx) row by row from the top-left, adding each station id
	/// found. The list starts null and grows only through arrayadd.
	/// </summary>
	public static int[] searchStIndexNeighbor(int my, int mx) {
		
		int[] list = null;
		int num = searchStIndex(my - 1, mx - 1);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		num = searchStIndex(my - 1, mx);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		num = searchStIndex(my - 1, mx + 1);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		num = searchStIndex(my, mx - 1);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		num = searchStIndex(my, mx);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		num = searchStIndex(my, mx + 1);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		num = searchStIndex(my + 1, mx - 1);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		num = searchStIndex(my + 1, mx);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		num = searchStIndex(my + 1, mx + 1);
		if (num != -1) {
			list = QUABEREXLib.arrayadd(list, num);
		}
		return list;
	}

	public static int size() {
		if (m_st == null) {
			return 0;
		}
		return m_st.Length;
	}
}
