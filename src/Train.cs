// class Train {{{
class Train
{
	/// <summary>
	/// Upper bound on slot indices. add returns -1 for a slot at or past it.
	/// </summary>
	public static int   m_max;
	/// <summary>
	/// Scale factor: getMaxSP_um multiplies the km figure by it, and getAcceleration divides it by
	/// 40.
	/// </summary>
	public static int   m_timesc;

	public static short  []m_n  ;
	public static sbyte  []m_rc ;
	public static short  []m_rs ;
	public static short  []m_re ;
	/// <summary>
	/// Form index the train is heading for. -3 means the train is not placed, and -1 means no form
	/// was found.
	/// </summary>
	public static short  []m_NF ;
	public static long   []m_NP ;
	/// <summary>
	/// Each of these three arrays holds 16 entries per train, at index n*16+i.
	/// </summary>
	public static short  []m_aSS ;
	public static short  []m_aPaH;
	public static short  []m_aPaO;
	public static int    []m_SP ;
	public static sbyte  []m_Typ;
	public static int    []m_Clr;
	public static long   []m_IncomeD;
	public static long   []m_IncomeM;
	public static long   []m_IncomeY;
	/// <summary>
	/// Each train owns a 512-entry ring of (form, arrival, leave) records at n*512+i. m_DiaIdx is
	/// the current position in that ring, and -1 means the ring is still empty.
	/// </summary>
	public static short[] m_DiaIdx ;
	public static short[] m_aDiaFo ;
	public static int  [] m_aDiaAr ;
	public static int  [] m_aDiaLe ;

	/// <summary>
	/// Picks the first invalid slot, growing the arrays when none is free, and marks the new train
	/// as not placed. It then creates its Train_rs chain with rc elements. m_rs holds the chain
	/// head, and m_re holds the tail found by following the links.
	/// </summary>
	public static int add(int tn, int tp, int cl, int rc)
	{
		int n;
		for (n = 0;n < size();n++)
			if (isValid(n) == 0)
				break;

		if (n == size()) resize(n + 1);
		if(n>=m_max) return -1;

		m_n[n]   = (short)tn;
		m_rc[n]  = (sbyte)rc;
		m_Typ[n] = (sbyte)tp;
		m_Clr[n] = cl;
		m_IncomeD[n] = 0;
		m_IncomeM[n] = 0;
		m_IncomeY[n] = 0;
		
		setNonPlacement(n);

		m_rs[n]=Train_rs.add(rc, -1);
		int trs=m_rs[n];

		// Follows the link at m_ac[trs*2+1] until it reaches -1, so m_re ends up as the last
		// element of the chain.
		for(;trs!=-1;trs=Train_rs.m_ac[trs*2+1])
			m_re[n]=(short)trs;

		return n;
	}
	public static byte advance(int ti, long l)
	{
		// Clamps the step to the remaining distance. For example, with NP=300 and l=500 the train
		// moves 300 and NP becomes 0.
		if(l>m_NP[ti]) l=m_NP[ti];
		m_NP[ti] -= l;
		// Returns 0 only when Train_rs.advance returned 0 and some distance is still left; in
		// every other case it returns 1.
		return (byte)((Train_rs.advance(m_re[ti],l,ti)==0 && m_NP[ti]!=0) ? 0 : 1);
	}

	/// <summary>
	/// Looks for an existing entry with the same form and arrival time, starting just after the
	/// current index. The search wraps to 0 at 512 or at the first unused (-1) entry. If no match
	/// is found, a new entry is written after the current index.
	/// </summary>
	public static void arrive(int n, int ms, int fn)
	{
		int pt = n * 512;
		int i;

		// The search runs only when m_DiaIdx is above 0. At index 0 or -1 it falls straight
		// through to appending a new entry, and from -1 the new entry lands at slot 0.
		for (i = m_DiaIdx[n] + 1;i != m_DiaIdx[n] && m_DiaIdx[n] > 0;i++)
		{
			if (i == 512 || m_aDiaFo[pt + i] == -1)
				i = 0;
				
			if (m_aDiaFo[pt + i] == fn &&
				m_aDiaAr[pt + i] == ms)
			{
				m_DiaIdx[n] = (short)i;
				return;
			}
		}

		m_DiaIdx[n]++;

		if (m_DiaIdx[n] == 512)
			m_DiaIdx[n] = 0;

		m_aDiaFo[pt + m_DiaIdx[n]] = (short)fn;
		m_aDiaAr[pt + m_DiaIdx[n]] = ms;
	}

	public static int getCapacity(int ti)
	{
		return m_rc[ti] * 255;
	}

	/// <summary>
	/// Stores the leave time at the current ring entry. When the ring is empty, it first opens
	/// entry 0 with the current form m_NF.
	/// </summary>
	public static void leave(int n, int ms)
	{
		int pt = n * 512;
		if (m_DiaIdx[n] == -1)
		{
			m_DiaIdx[n] = 0;
			m_aDiaFo[n * 512 + m_DiaIdx[n]] = m_NF[n];
		}
		m_aDiaLe[n * 512 + m_DiaIdx[n]] = ms;
	}

	public static int length_cm(int ti)
	{
		// Uses 20 per element. For example, rc=3 gives 3*20*1000/100 = 600.
		return m_rc[ti] * 20 * 1000 / 100;
	}
	public static long length_um(int ti)
	{
		return m_rc[ti] * 20L * 1000 * 1000 * Stk.dst2_m;
	}

	/// <summary>
	/// Ignores n: every train gets the same acceleration.
	/// </summary>
	public static int getAcceleration(int n)
	{
		return m_timesc / 40;
	}
	public static int getAngleYX360(int ti, int n)
	{
		return Train_rs.getAngleYX360(m_rs[ti],n);
	}
	public static float getAngleYX360f(int ti, int n)
	{
		return Train_rs.getAngleYX360f(m_rs[ti],n);
	}
	public static int getAngle16(int ti, int n)
	{
		return QUABEREXLib.getAngle16from360(getAngleYX360(ti,n));
	}
	public static float getAngleZ(int ti, int n)
	{
		return Train_rs.getAngleZ(m_rs[ti],n);
	}

	public static int getDiaIdx(int n)
	{
		return ((n < m_DiaIdx.Length) ? m_DiaIdx[n] : -1);
	}
	public static int getDiaFo(int n, int i)
	{
		return m_aDiaFo[n * 512 + i];
	}
	public static int getDiaAr(int n, int i)
	{
		// A negative index returns -2 instead of reading the array.
		return ((i >= 0) ? m_aDiaAr[n * 512 + i] : -2);
	}
	public static int getDiaLe(int n, int i)
	{
		return ((i >= 0) ? m_aDiaLe[n * 512 + i] : -2);
	}

	public static int getMaxSP_km(int n)
	{
		// For example, type 0 gives 400 and type 2 gives 600.
		return (m_Typ[n] + 4) * 100;
	}
	public static int getMaxSP_um(int n)
	{
		return getMaxSP_km(n) * m_timesc;
	}

	public static int[] getMYX(int n, int p)
	{
		int[] syx = null;

		syx = getRYX(n, p);
		// Integer division by 100 turns rail coordinates into map coordinates.
		syx[0] = syx[0] / 100;
		syx[1] = syx[1] / 100;

		return syx;
	}
	public static int getRI(int ti, int p)
	{
		return Train_rs.getRI(m_rs[ti],p);
	}
	public static long getRP(int ti, int p)
	{
		return Train_rs.getRP(m_rs[ti],p);
	}
	public static int getRSIndex(int ti, int n)
	{
		return Train_rs.getRSIndex(m_rs[ti],n);
	}
	public static int[] getRYX(int ti, int p)
	{
		return Train_rs.getRYX(m_rs[ti],p);
	}
	public static float[] getRZYXf(int ti, int p)
	{
		return Train_rs.getRZYXf(m_rs[ti],p);
	}
	public static int[] getRCYX(int n)
	{
		return QUABEREXLib.getCenter(getRYX(n, 0), getRYX(n, 1));
	}
	public static int getRCZ(int ti, int n)
	{
		return Train_rs.getRCZ(m_rs[ti],n);
	}
	public static int getRCY(int ti, int n)
	{
		return Train_rs.getRCY(m_rs[ti],n);
	}
	public static int getRCX(int ti, int n)
	{
		return Train_rs.getRCX(m_rs[ti],n);
	}
	public static int getRZ(int ti, int n)
	{
		return Train_rs.getRZ(m_rs[ti],n);
	}
	public static int getRY(int ti, int n)
	{
		return Train_rs.getRY(m_rs[ti],n);
	}
	public static int getRX(int ti, int n)
	{
		return Train_rs.getRX(m_rs[ti],n);
	}
	public static int getTakeP(int n)
	{
		int sum = 0;

		for (int i = 0;i < 16;i++)
		{
			int pt = n * 16 + i;
			sum += m_aPaH[pt];
			sum += m_aPaO[pt];
		}
		return sum;
	}
	public static int getTakeRate(int n)
	{
		// Average of the 16 pair sums per element.
		return getTakeP(n) / m_rc[n];
	}
	public static int[] getVectorYX(int ti, int n)
	{
		return QUABEREXLib.subVector(getRYX(ti, n * 2),
							   getRYX(ti, n * 2 + 1));
	}
	public static int getVY(int ti, int n)
	{
		return getVectorYX(ti, n)[0];
	}
	public static int getVX(int ti, int n)
	{
		return getVectorYX(ti, n)[1];
	}
	/// <summary>
	/// True only for a valid train that is placed, meaning m_NF is not -3.
	/// </summary>
	public static byte isArrange(int n)
	{
		return (byte)((isValid(n)==0 || m_NF[n] == -3) ? 0 : 1);
	}
	public static byte isElevated(int n) {
		return Train_rs.isElevated_st(m_rs[n]);
	}
	public static byte isValid(int n)
	{
		return (byte)((n < 0 || n >= size()||m_n[n] == -1) ? 0 : 1);
	}
	public static byte moveRail(int ti, int rb)
	{
		if(Train_rs.moveRail(ti,m_rs[ti],rb)==0)
		{
			m_SP[ti]=-1000;
			return 0;
		}
		
		searchForm(ti);
		return 1;
	}
	public static byte isNonPlacement(int n)
	{
		return (byte)((size() <= n || n < 0) ? 0 : (m_NF[n] == -3 ? 1 : 0));
	}
	public static byte isNonPlacementFromNo(int n)
	{
		return isNonPlacement(toIndex(n));
	}
	public static byte isNonPurchase(int n)
	{
		return (byte)((size() <= n || n < 0) ? 1 : (m_n[n] == -1 ? 1 : 0));
	}
	public static byte isNonPurchaseFromNo(int n)
	{
		return isNonPurchase(toIndex(n));
	}
	public static byte isOnTheWay(int ti)
	{
		return (byte)((isOnTheRail(ti)!=0 && m_NP[ti]>0) ? 1 : 0);
	}
	public static byte isOnTheRail(int ti)
	{
		// The train counts as on the rail when the head element's position is positive.
		return (byte)((Train_rs.m_arp[m_rs[ti]*2]>0) ? 1 : 0);
	}

	/// <summary>
	/// Every placed train is first removed from Heisoku. After that, each one is registered again
	/// in index order, so each registration sees only trains already re-added in this pass. A train
	/// whose registration fails is taken off the rails.
	/// </summary>
	public static void renewHeisoku()
	{
		for (int n = 0;n < size();n++)
			if (isArrange(n)!=0)
				Heisoku.delTrain(n);

		for(int n=0;n<size();n++)
		{
			if (isArrange(n)!=0 && Train_rs.setHeisoku(n,m_rs[n],1) == 0) {
				setNonPlacement(n);
			}
		}
	}

	public static byte renewRZYX(int n)
	{
		if(isArrange(n) == 0) return 0;
		
		Train_rs.renewRZYX(m_rs[n]);
		return 1;
	}

	public static void renewRZYX()
	{
		for (int n = 0;n < size();n++)
		{
			if(isValid(n)!=0) {
				renewRZYX(n);
			}
		}
	}

	public static void resize(int i)
	{
		m_n  = QUABEREXLib.arrayresize(m_n  ,i,-1);
		m_rc = QUABEREXLib.arrayresize(m_rc ,i);
		m_rs = QUABEREXLib.arrayresize(m_rs ,i);
		m_re = QUABEREXLib.arrayresize(m_re ,i);
		m_NF = QUABEREXLib.arrayresize(m_NF ,i);
		m_NP = QUABEREXLib.arrayresize(m_NP ,i);
		m_aSS = QUABEREXLib.arrayresize(m_aSS ,i*16);
		m_aPaH= QUABEREXLib.arrayresize(m_aPaH,i*16);
		m_aPaO= QUABEREXLib.arrayresize(m_aPaO,i*16);
		m_SP = QUABEREXLib.arrayresize(m_SP,i);
		m_Typ= QUABEREXLib.arrayresize(m_Typ,i);
		m_Clr= QUABEREXLib.arrayresize(m_Clr,i);
		m_IncomeD=QUABEREXLib.arrayresize(m_IncomeD,i);
		m_IncomeM=QUABEREXLib.arrayresize(m_IncomeM,i);
		m_IncomeY=QUABEREXLib.arrayresize(m_IncomeY,i);

		m_DiaIdx = QUABEREXLib.arrayresize(m_DiaIdx,i,-1);
		m_aDiaFo = QUABEREXLib.arrayresize(m_aDiaFo,i * 512,-1);
		m_aDiaAr = QUABEREXLib.arrayresize(m_aDiaAr,i * 512, -1);
		m_aDiaLe = QUABEREXLib.arrayresize(m_aDiaLe,i * 512, -1);
	}
	public static void resizeDia()
	{
		if (m_DiaIdx == null || m_DiaIdx.Length < size())
			resize(size());
	}
	public static void resizeAuto(int i)
	{
		if (m_n.Length < i)
			resize(i);
	}

	/// <summary>
	/// Returns how many ms can pass before the next event, taking the minimum over all placed
	/// trains. The input ms is the upper limit. It returns 0 at once if any placed train has no
	/// distance left.
	/// </summary>
	public static int researchNextCount(int ms)
	{
		for (int n = 0;n < size();n++)
		{
			if (isArrange(n)==0)
				continue;

			int sp0 = m_SP[n];

			// A negative speed encodes a wait of -sp0 ms. For example, the -1000 set by moveRail
			// limits the step to 1000 ms.
			if (sp0 < 0)
			{
				ms = (-sp0 < ms) ? -sp0 : ms;
				continue;
			}

			int a = getAcceleration(n);
			int d = getMaxSP_um(n) - sp0;

			if (d < 0)
			{
				d = 0;

				m_SP[n] = getMaxSP_um(n);
				sp0 = m_SP[n];
			}

			// The distance used is the smaller of the head's position on its rail and the distance
			// left to the target form.
			long l = (Train_rs.m_arp[m_rs[n]*2]<m_NP[n])?
							Train_rs.m_arp[m_rs[n]*2] : m_NP[n];

			if (l <= 0)
				return 0;

			if (d == 0)
			{
				// At full speed the result is a ceiling division. For example, l=1000 and sp0=300
				// give 4.
				long ms2=l/sp0;
				if(ms2*sp0!=l)
					ms2++;
				if (ms>ms2)
					ms=(int)ms2;
				continue;
			}
			// Below full speed the step is first capped at the time needed to reach maximum speed,
			// d/a.
			ms = (d / a < ms) ? d / a : ms;

			// Uses v²=v0²+2al. If the speed reached after ms steps is above sqrt(d1), the train
			// would cover l sooner, so ms is cut to (sqrt(d1)-sp0)/a, with a minimum of 1. For
			// example, a=10, sp0=0 and l=500 give d1=10000, so ms=10.
			long d1 = l * 2 * a + (long)sp0 * sp0;
			long d2 = ms * a + sp0;

			d2 = d2 * d2;

			if (d2 <= d1)
				continue;

			float fms = (float)((float)QUABEREXLib.sqrt_f(d1) - sp0) / (float)a;

			ms = (1 > (int)fms) ? 1 : (int)fms;
		}

		return ms;
	}

	/// <summary>
	/// Swaps the head and tail indices after Train_rs reverses the chain. Speed always restarts at
	/// 0, and a new form search runs only when sf is nonzero.
	/// </summary>
	public static void reverse(int ti, byte sf) {
		Train_rs.reverse(m_rs[ti],ti);
		short rt=m_re[ti];
		m_re[ti]=m_rs[ti];
		m_rs[ti]=rt;
		if(sf!=0) {
			searchForm(ti);
		}
		m_SP[ti] = 0;
	}
	/// <summary>
	/// Releases the Train_rs chain. sell only clears m_n.
	/// </summary>
	public static void remove(int ti)
	{
		Train_rs.remove(m_rs[ti]);
		m_n[ti] = -1;
	}

	/// <summary>
	/// Keeps the current target while one exists and distance is left. Otherwise it asks Rail for
	/// the next form from the head's rail and position. When a form is found, it adds half the sum
	/// of the train's length and the form's length.
	/// </summary>
	public static void searchForm(int ti)
	{
		long[] ar=null;
		if (m_NF[ti] != -1 && m_NP[ti] > 0)
			return;
		
		ar = Rail.searchForm(Train_rs.m_ari[m_rs[ti]*2],Train_rs.m_arp[m_rs[ti]*2],m_NF[ti]);

		m_NF[ti] = (short)ar[0];
		m_NP[ti] = ar[1];

		if (ar[0] != -1)
			m_NP[ti] += (length_um(ti) + FoBuild.getFormTotalLength_um(m_NF[ti])) / 2;
	}

	public static void eraseAS4(int ti, int n) {
		Train_rs.eraseAS4(m_rs[ti],n);
	}
	public static void setAS4(int ti, int n, int[] syx) {
		Train_rs.setAS4(m_rs[ti],n,syx);
	}

	public static int fromTRS(int rs) {
		return searchIndex_rs(Train_rs.getSI(rs));
	}

	/// <summary>
	/// Converts the Train_rs indices in place. Entries that match no valid train become -1.
	/// </summary>
	public static int[] searchIndex_syx(int sy, int sx) {
		int[] si=null;
		si=Train_rs.searchIndex_syx(sy,sx);
		for(int i=0;i<si.Length;i++) {
			si[i]=fromTRS(si[i]);
		}
		return si;
	}
	public static int searchIndex_rs(int st) {
		if(st<0) return -1;
		for(int i=0;i<size();i++) {
			if(isValid(i)!=0 && m_rs[i]==st) return i;
		}
		return -1;
	}

	public static int searchStIndex(int n)
	{
		// Only the low 14 bits of the head's rail index are used for the lookup.
		return Form.searchIndex_ri(getRI(n, 0) & 0x3fff);
	}
	/// <summary>
	/// Returns the first of the train's 16 slots whose two counts are both zero, or -1 when all 16
	/// are in use.
	/// </summary>
	public static int searchTakeIndex(int n)
	{
		for (int i = 0;i < 16;i++)
		{
			int pt = n * 16 + i;
			if (m_aPaH[pt] == 0 && m_aPaO[pt] == 0)
				return i;
		}
		return -1;
	}
	public static void sell(int ti)
	{
		m_n[ti] = -1;
	}
	public static void setNonPlacement(int ti)
	{
		Heisoku.delTrain(ti);
		m_NP[ti] = 0;
		m_NF[ti] = -3;
	}
	public static void setNonPlacement_Rail(int[] rn)
	{
		for (int n = 0;n < rn.Length;n++)
			setNonPlacement_Rail(rn[n]);
	}
	/// <summary>
	/// Unplaces every valid train that has any element on rail rn, comparing the low 12 bits of
	/// both rail indices of each element.
	/// </summary>
	public static void setNonPlacement_Rail(int rn)
	{
		for(int n=0;n<size();n++) {
			if(isValid(n)==0) continue;
			int trs=m_rs[n];
			for(;trs!=-1;trs=Train_rs.m_ac[trs*2+1]) {
				if(((Train_rs.m_ari[trs*2]  &4095)==rn||
					(Train_rs.m_ari[trs*2+1]&4095)==rn)) {
					setNonPlacement(n);
				}
			}
		}
	}
	/// <summary>
	/// Returns 0 without changing anything when the rail lookup fails. On success it registers the
	/// train, places it, resets its speed and all 16 count pairs, and then searches for a form.
	/// </summary>
	public static byte setRail(int n, int z, int y, int x, int w, int v)
	{
		int rb = Rail.getRB_rzyxwv(z, y, x, w, v);

		if (rb < 0) return 0;
		Heisoku.setTI_Rail(rb & 0x3fff,n);

		Train_rs.setTrain(m_rs[n],rb,y,x);

		m_SP[n] = 0;

		for (int i = 0;i < 16;i++)
		{
			int pt = n * 16 + i;
			m_aPaH[pt] = 0;
			m_aPaO[pt] = 0;
		}
		searchForm(n);
		return 1;
	}
	public static void setArrow(int ti, int w, int v) {
	}

	public static int size()
	{
		return m_n.Length;
	}

	/// <summary>
	/// Maps a train number to its first matching slot, or to -1. isNonPlacementFromNo and
	/// isNonPurchaseFromNo rely on it.
	/// </summary>
	public static int toIndex(int a)
	{
		for (int i = 0;i < size();i++)
			if (m_n[i] == a)
				return i;

		return -1;
	}
}
// }}}
