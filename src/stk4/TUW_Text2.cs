/// <summary>
/// Keeps the encoded position and size of each text entry and converts them to pixels in the base
/// TUW_Text arrays. add stores the four encoded values at the index the base add returns and
/// converts them at once. _wm_size records a new resolution and converts again every slot whose
/// foreground color is not -1. In each encoded value the low 12 bits are the amount: bit 0x2000
/// scales it by m_iFont/12, and otherwise it is scaled by the resolution/480.
/// </summary>
internal class TUW_Text2 : TUW_Text{

	// ---------- ---------- ---------- ---------- ---------- --------
	// mβüÅŹ
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static int[] m_iaVY;
	/// <summary>
	/// Encoded values per text slot, indexed like the base arrays.
	/// </summary>
	public static int[] m_iaVX;
	public static int[] m_iaVW;
	public static int[] m_iaVV;

	/// <summary>
	/// Resolution used for non-font scaling; init sets both to 480, and _wm_size replaces them.
	/// </summary>
	public static int m_iRY;
	public static int m_iRX;
	public static int m_iFont;

	// ---------- ---------- ---------- ---------- ---------- --------
	// ♣·‗µþ▄
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void init(){
		// 1024 slots each, the same bound _wm_size scans.
		m_iaVY = new int[1024];
		m_iaVX = new int[1024];
		m_iaVW = new int[1024];
		m_iaVV = new int[1024];

		m_iRY = 480;
		m_iRX = 480;
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ●┬─¾µ─▌³
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static int add(
		int y
		,int x
		,int w
		,int v
		,int fc
		,int bc
		,J_String s
	){
		int n = TUW_Text.add(y,x,w,v,fc,bc,s);

		m_iaVY[n] = y;
		m_iaVX[n] = x;
		m_iaVW[n] = w;
		m_iaVV[n] = v;

		_wm_size_main(
			n
		);

		return(n);
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ÂË╗·
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void _wm_size(
		int y
		,int x
	){
		m_iRY = y;
		m_iRX = x;

		{
			var n = 0;

			for(;;){
				if(!(n<1024)) break;
				if(TUW_Text.m_iaFC[n]!=-1){
					_wm_size_main(
						n
					);
				}
				n = n+1;
			}
		}
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ┐F¿d
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void _wm_size_main(
		int n
	){
		int x;
		int w;
		int v;

		{
			// Example: amount 240 with m_iRY 960 gives 240*960/480 = 480; 0x2000|12 with m_iFont
			// 48 gives 12*48/12 = 48.
			var y2 = m_iaVY[n]&0xFFF;

			if((m_iaVY[n]&0x2000)!=0){
				TUW_Text.m_iaY[n] = y2*m_iFont/12;

			}else{
				TUW_Text.m_iaY[n] = y2*m_iRY/480;
			}
		}

		x = m_iaVX[n]&0xFFF;

		if((m_iaVX[n]&0x2000)!=0){
			TUW_Text.m_iaX[n] = x*m_iFont/12;

		}else{
			TUW_Text.m_iaX[n] = x*m_iRX/480;
		}

		w = m_iaVW[n]&0xFFF;

		if((m_iaVW[n]&0x2000)!=0){
			TUW_Text.m_iaW[n] = w*m_iFont/12;

		}else{
			// W scales with the vertical resolution and V with the horizontal one, matching how
			// isRegion tests y against W and x against V.
			TUW_Text.m_iaW[n] = w*m_iRY/480;
		}

		v = m_iaVV[n]&0xFFF;

		if((m_iaVV[n]&0x2000)!=0){
			TUW_Text.m_iaV[n] = v*m_iFont/12;

		}else{
			TUW_Text.m_iaV[n] = v*m_iRX/480;
		}
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ╚╜ê╚╗²WÅ¯╗╙
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static byte isRegion(
		int n
		,int y
		,int x
	){
		byte b;
	
		// Half-open test: returns 1 only when Y <= y < Y+W and X <= x < X+V, otherwise 0.
		if(y<TUW_Text.m_iaY[n]){
			b = 0;

		}else if(y>=TUW_Text.m_iaY[n]+TUW_Text.m_iaW[n]){
			b = 0;
	
		}else if(x<TUW_Text.m_iaX[n]){
			b = 0;

		}else if(x>=TUW_Text.m_iaX[n]+TUW_Text.m_iaV[n]){
			b = 0;

		}else{
			b = 1;
		}

		return(b);
	}
}
