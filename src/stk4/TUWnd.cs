/// <summary>
/// Holds up to 256 rectangular windows in parallel static arrays indexed by window number, each
/// with up to 256 text items whose ids sit in the flat table m_iaT at n*256+i. init must run first:
/// it allocates every array, marks each window free with colour -2 and each text cell empty with
/// -1, and initialises TUW_Text. add takes the lowest free window, and addText fills that window's
/// lowest empty cell with an id from TUW_Text.add. put draws the optional background and then the
/// texts in cell order through m_tug, which init does not assign.
/// </summary>
internal class TUWnd{

	// ---------- ---------- ---------- ---------- ---------- ----------
	// mβüÅŹ
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static int[] m_iaY;
	public static int[] m_iaX;
	public static int[] m_iaW;
	public static int[] m_iaV;
	public static int[] m_iaC;
	public static int[] m_iaT;

	// ---------- ---------- ---------- ---------- ---------- ----------
	// η¹þ╗ë╗Ñ║┘ª°
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static TUGrph m_tug;

	// ---------- ---------- ---------- ---------- ---------- ----------
	// ♣·‗µþ▄
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static void init(){
		var i = 0;

		m_iaY = new int[256];
		m_iaX = new int[256];
		m_iaW = new int[256];
		m_iaV = new int[256];
		m_iaC = new int[256];
		m_iaT = new int[256*256];

		for(i=0;i<(256);i++){
			m_iaC[i] = -2;

			{
				var j = 0;
				for(j=0;j<(256);j++){
					m_iaT[i*256+j] = -1;
				}
			}
		}

		TUW_Text.init();
	}


	// ---------- ---------- ---------- ---------- ---------- ----------
	// ●┬─¾µ─▌³
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static int add(
		int y
		,int x
		,int w
		,int v
	){
		// Colour -1 still marks the window as used, but because it is negative, put skips the
		// background fill.
		var n = add(
			y
			,x
			,w
			,v
			,-1
		);

		return(n);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static int add(
		int y
		,int x
		,int w
		,int v
		,int c
	){
		int n = 0;

		for(;;){
			// -2 is the only free marker, so any other colour, including -1, counts as taken; when
			// all 256 windows are used, the result is -1.
			if(!(n<256 && m_iaC[n]!=-2)) break;
			n = n+1;
		}

		if(n==256){
			n = -1;

		}else{
			m_iaY[n] = y;
			m_iaX[n] = x;
			m_iaW[n] = w;
			m_iaV[n] = v;
			m_iaC[n] = c;
		}

		return(n);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static unsafe void addText(
		int n
		,int y
		,int x
		,int c
		,sbyte* cp
	){
		addText(
			n
			,y
			,x
			,c
			,-1
			,cp
		);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static void addText(
		int n
		,int y
		,int x
		,int c
		,J_String s
	){
		addText(
			n
			,y
			,x
			,c
			,-1
			,s
		);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static unsafe void addText(
		int n
		,int y
		,int x
		,int fc
		,int bc
		,sbyte* cp
	){
		J_String s = null;

		s = new J_String(
			cp
		);

		addText(
			n
			,y
			,x
			,fc
			,bc
			,s
		);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static void addText(
		int n
		,int y
		,int x
		,int fc
		,int bc
		,J_String s
	){
		int i = 0;

		for(;;){
			if(!(i<256)) break;
			{
				// Cells fill from 0 upward with no gaps. When all 256 cells hold texts, nothing is
				// stored and no error is reported.
				var j = n*256+i;

				if(m_iaT[j]==-1){
					// The text's extent is the window's W and V less its own y and x; for example,
					// a window W of 40 and a text y of 10 give 30.
					m_iaT[j] = TUW_Text.add(
						y
						,x
						,m_iaW[n]-y
						,m_iaV[n]-x
						,fc
						,bc
						,s
					);
					break;

				}else{
					i = i+1;
					continue;
				}
			}
		}
	}

	// ---------- ---------- ---------- ---------- ---------- ----------
	// ♣▓γ¸ë╩Å╨
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static int getText(
		int n
		,int i
	){
		var n2 = m_iaT[n*256+i];

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static int getTextCount(
		int n
	){
		// Counts up to the first empty cell, which equals the number of texts because addText
		// leaves no gaps.
		int n2 = 0;

		for(;;){
			if(!(getText(n,n2)!=-1)) break;
			n2 = n2+1;
		}

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------
	// ⌐ý╚Ù
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static void put(
		int n
	){
		int i;
	
		if(m_iaC[n]>=0){
			// Only the low 24 bits are the fill colour; higher bits are read as flags.
			m_tug.setColor(m_iaC[n]&0xFFFFFF);
		
			{
				var y = m_iaY[n];
				var w = m_iaW[n];

				// Flag 0x04000000 shrinks the fill to the bottom quarter of W: y 40 with W 20
				// becomes y 55 with W 5.
				if((m_iaC[n]&0x04000000)!=0){
					y = y+(w*3/4);
					w = w/4;
				}

				m_tug.m_g.fillRect(
					m_iaX[n]
					,y
					,m_iaV[n]
					,w
				);
			}
		}

		// ú╕╩ò
		i = 0;
	
		for(;;){
			if(!(i<256)) break;
			if(getText(n,i)==-1) break;
			// Each text is drawn after the background and is given the window's current y and x.
			TUW_Text.put(
				getText(n,i)
				,m_iaY[n]
				,m_iaX[n]
			);
			i = i+1;
		}
	}

	// ---------- ---------- ---------- ---------- ---------- ----------
	// ⌐╒╟µ
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static void setY(
		int n
		,int y
	){
		m_iaY[n] = y;
	}

	// ---------- ---------- ---------- ---------- ---------- ----------
	// ÂË╗·
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static unsafe void setString(
		int n
		,int i
		,sbyte* cp
	){
		J_String s = null;

		s = new J_String(
			cp
		);

		// The cell must hold a text, because the id from getText indexes TUW_Text.m_sa directly.
		TUW_Text.m_sa[getText(n,i)] = s;
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static void setString(
		int n
		,int i
		,J_String s
	){
		TUW_Text.m_sa[getText(n,i)] = s;
	}

	// ---------- ---------- ---------- ---------- ---------- ----------
	// ┐F¿d
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static void setTextBC(
		int n
		,int i
		,int c
	){
		// Each setter in this group resolves the window and cell to a text id and passes that id
		// to TUW_Text.
		TUW_Text.setBC(getText(n,i),c);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static void setTextFC(
		int n
		,int i
		,int c
	){
		TUW_Text.setFC(getText(n,i),c);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------

	public static void setTextX(
		int n
		,int i
		,int x
	){
		TUW_Text.setX(getText(n,i),x);
	}

	// ---------- ---------- ---------- ---------- ---------- ----------
	// ò╧ü╕╗·ê┌
	// ---------- ---------- ---------- ---------- ---------- ----------
	// ---------- ---------- ---------- ---------- ---------- ----------
	public static void swapTextColor(
		int n
		,int i
	){
		TUW_Text.swapColor(getText(n,i));
	}
}
