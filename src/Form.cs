/*
 * Holds forms in parallel static arrays: a station id per form, with -1 marking a free slot. Each
 * form also has two rail references, stored in m_ari and m_arp at n*2 and n*2+1, and a block of
 * 144 sbyte values in m_DD. addFoBuild and removeFoBuild pair FoBuild segment changes with the
 * form each segment belongs to, and position lookups delegate to FoBuild.
 */
using System;

class Form {
	public static short[] m_st;
	public static short[] m_ari;
	public static long[] m_arp;
	public static sbyte[] m_DD;
	
	static Form() {
	}
	
	/// <summary>
	/// Reuses the first free slot or grows by one. It then resets the 144 DD entries to 2 and both
	/// rail ids to -1; m_arp is left untouched.
	/// </summary>
	public static int add(int st) {
		
		if (st == -1) {
			return -1;
		}
		int i = 0;
		while (i < size()) {
			if (isValid(i) == 0) {
				break;
			}
			i++;
		}
		if (i == size()) {
			resize(i + 1);
		}
		m_st[i] = (short)st;
		int j;
		for (j = 0; j < 144; j++) {
			m_DD[i * 144 + j] = 2;
		}
		m_ari[i * 2] = -1;
		m_ari[i * 2 + 1] = -1;
		return i;
	}
	
	/// <summary>
	/// Joins the segment to the form of a segment already passing through its start, else its end,
	/// at matching height. Only when neither exists is a new form created for st. Returns
	/// FoBuild.add's slot, or -1.
	/// </summary>
	public static int addFoBuild(int st, int ri, int fz, int fy, int fx, int tz, int ty, int tx) {
		
		if (st == -1) {
			return -1;
		}
		int num = FoBuild.searchFoIndex(fz, fy, fx);
		if (num == -1) {
			num = FoBuild.searchFoIndex(tz, ty, tx);
		}
		if (num == -1) {
			num = add(st);
		}
		return FoBuild.add(num, ri, fz, fy, fx, tz, ty, tx);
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
	/// For each live form that refers to rail s beyond position r, moves each such reference to
	/// rail n and makes its position relative to r: (s, 500) with r 200 becomes (n, 300). The outer
	/// test is strict, but the inner tests accept equality. So once one slot qualifies, a slot
	/// exactly at r also moves, to position 0.
	/// </summary>
	public static void checkRail(int  s, long r,int n) {
	    int ii;
	    for  (int i = 0; i < size();  i++) {
	        if (isValid(i) == 0) {
	            continue;
	        }
			ii=i*2;
	        if ((m_ari[ii] == s && r < m_arp[ii]) || 
			   (m_ari[ii+1] == s && r < m_arp[ii+1])) {
				if (m_ari[ii] == s && m_arp[ii]>=r){
					m_ari[ii] = (short)n;
					m_arp[ii] = m_arp[ii] - r;
	        	}
				if (m_ari[ii+1] == s && m_arp[ii+1]>=r){
					m_ari[ii+1] = (short)n;
					m_arp[ii+1] = m_arp[ii+1] - r;
	        	}
	        }
	    }
	}	
	
	/// <summary>
	/// Grows the arrays when n is past the end, so new forms read the default 2. t must be in
	/// 0..143.
	/// </summary>
	public static sbyte getDD(int n, int t) {
		if (size() <= n) {
			resize(n + 1);
		}
		return m_DD[n * 144 + t];
	}
	
	public static int getIndex_Rail(int ri, long l) {
		
		int i = 0;
		while (i < size()) {
			if (isValid(i) == 0) {
				i++;
				continue;
			}
			if (m_ari[i * 2] == ri && m_arp[i * 2] == l) {
				return i;
			}
			if (m_ari[i * 2 + 1] == ri && m_arp[i * 2 + 1] == l) {
				return i;
			}
			i++;
		}
		return -1;
	}
	
	public static int getRI(int n, int i) {
		int result;
		if (isValid(n) == 0) {
			result = -1;
		} else {
			result = m_ari[n * 2 + i];
		}
		return result;
	}
	
	public static long getRP(int n, int i) {
		long result;
		if (isValid(n) == 0) {
			result = -1L;
		} else {
			result = m_arp[n * 2 + i];
		}
		return result;
	}
	
	public static int getSt(int n) {
		int result;
		if (isValid(n) != 0) {
			result = m_st[n];
		} else {
			result = -1;
		}
		return result;
	}
	
	public static int getSt_fb(int fb) {
		return getSt(FoBuild.getFo(fb));
	}
	
	public static byte isValid(int i) {
		if (i < 0 || size() <= i) {
			return 0;
		}
		if (m_st[i] != -1) {
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Clears only the station id; the rail slots and DD entries stay until add resets them.
	/// </summary>
	public static int remove(int n) {
		int result;
		if (isValid(n) == 0) {
			result = -1;
		} else {
			int num = m_st[n];
			m_st[n] = -1;
			result = num;
		}
		return result;
	}
	
	/// <summary>
	/// FoBuild.remove sets bit 16384 to ask for the form's removal, and the low 14 bits carry the
	/// form id. The full value, flag included, is returned.
	/// </summary>
	public static int removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx) {
		
		int num;
		if (((num = FoBuild.remove(fz, fy, fx, tz, ty, tx)) & 16384) != 0) {
			remove(num & 16383);
		}
		return num;
	}
	
	public static int removeFoBuild_rail(int ri) {
		
		int num;
		if (((num = FoBuild.remove_rail(ri)) & 16384) != 0) {
			remove(num & 16383);
		}
		return num;
	}
	
	public static void resize(int i) {
		m_st = QUABEREXLib.arrayresize(m_st, i, -1);
		m_ari = QUABEREXLib.arrayresize(m_ari, i * 2);
		m_arp = QUABEREXLib.arrayresize(m_arp, i * 2);
		m_DD = QUABEREXLib.arrayresize(m_DD, i * 144, 2);
	}
	
	public static int searchIndex(int z, int y, int x) {
		return FoBuild.searchFoIndex(z, y, x);
	}
	
	public static int[] searchIndex(int y, int x) {
		return FoBuild.searchFoIndex(y, x);
	}
	
	public static int searchIndex_ri(int ri) {
		
		int idx = FoBuild.searchIndex_ri(ri);
		int result;
		if (idx >= 0) {
			result = FoBuild.m_fo[idx];
		} else {
			result = -1;
		}
		return result;
	}
	
	/// <summary>
	/// Uses only the first live form with station sn.
	/// </summary>
	public static int[] searchFoBuild_Station(int sn) {
		int i = 0;
		while (i < size()) {
			if (isValid(i) != 0 && m_st[i] == sn) {
				return FoBuild.searchFoBuild_Form(i);
			}
			i++;
		}
		return null;
	}
	
	/// <summary>
	/// Passes -1 as a literal height, not the int.MinValue wildcard. So only segments whose
	/// interpolated height at (y, x) is -1 match.
	/// </summary>
	public static int searchStIndex(int y, int x) {
		return getSt(searchIndex(-1, y, x));
	}
	
	public static void setRI(int fo, int i, int v) {
		m_ari[fo * 2 + i] = (short)v;
	}
	
	public static void setRI(int fo, int v) {
		setRI(fo, 0, v);
		setRI(fo, 1, v);
	}
	
	public static void setRP(int fo, int i, long v) {
		m_arp[fo * 2 + i] = v;
	}
	
	/// <summary>
	/// Unlike FoBuild.size, this treats null arrays as zero forms.
	/// </summary>
	public static int size() {
		return (m_st == null) ? 0 : m_st.Length;
	}
}
