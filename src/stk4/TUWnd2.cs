/// <summary>
/// Lays out windows from encoded coordinates, attaches text entries to them and tracks a selected
/// text per window for menu-style navigation. init sets up the base class, then these arrays, the
/// font size and TUW_Text2. add stores encoded geometry and converts it through _wm_size_main, and
/// _wm_size reconverts every window and then every text after a resize. cmdUp, cmdDown and cmdSet
/// move m_ia2Pos[n], calling swapTextColor on the old position and again on the new one; startCmd
/// and endCmd make single calls.
/// </summary>
internal class TUWnd2 : TUWnd{

	// ---------- ---------- ---------- ---------- ---------- --------
	// mβüÅŹ
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static int[] m_ia2Pos;
	/// <summary>
	/// Encoded like TUW_Text2, with two more bits on Y and X: 0x1000 negates the scaled value and
	/// 0x4000 adds half the resolution. m_ia2Pos holds the selected text index per window.
	/// </summary>
	public static int[] m_iaVY;
	public static int[] m_iaVX;
	public static int[] m_iaVW;
	public static int[] m_iaVV;

	/// <summary>
	/// Frame color for put; add sets it to -1, which means no frame is drawn.
	/// </summary>
	public static int[] m_iaF;

	public static int m_iRY;
	public static int m_iRX;

	// ---------- ---------- ---------- ---------- ---------- --------
	// ♣·‗µþ▄
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void init(){
		// Base init runs first, and m_iFont is set before TUW_Text2.init, which leaves it
		// unchanged.
		TUWnd.init();

		m_ia2Pos = new int[256];
		m_iaVY = new int[256];
		m_iaVX = new int[256];
		m_iaVW = new int[256];
		m_iaVV = new int[256];

		m_iaF = new int[256];

		m_iRY = 480;
		m_iRX = 480;
		TUW_Text2.m_iFont = 48;

		TUW_Text2.init();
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
	){
		// Passes -1 as the color.
		var n = add(
			y
			,x
			,w
			,v
			,-1
		);

		return(n);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int add(
		int y
		,int x
		,int w
		,int v
		,int c
	){
		// The encoded values are kept so _wm_size can convert them again after a resize.
		int n = TUWnd.add(y,x,w,v,c);

		m_iaVY[n] = y;
		m_iaVX[n] = x;
		m_iaVW[n] = w;
		m_iaVV[n] = v;

		m_iaF[n] = -1;

		_wm_size_main(
			n
		);

		return(n);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static unsafe void addText(
		int n
		,int y
		,int x
		,int c
		,sbyte* cp
	){
		// Background color defaults to -1.
		addText(
			n
			,y
			,x
			,c
			,-1
			,cp
		);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static void addText(
		int n
		,int y
		,int x
		,int c
		,J_String s
	){
		// Background color defaults to -1.
		addText(
			n
			,y
			,x
			,c
			,-1
			,s
		);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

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

	// ---------- ---------- ---------- ---------- ---------- --------

	public static void addText(
		int n
		,int y
		,int x
		,int fc
		,int bc
		,J_String s
	){
		// Scans row n of m_iaT (slots n*256 to n*256+255) for the first -1 slot; if all 256 are
		// taken, the text is not added.
		int i = 0;

		for(;;){
			if(!(i<256)) break;
			{
				var j = n*256+i;

				if(m_iaT[j]==-1){
					int w;
				
					{
						// 0x200C is a font-scaled 12, which gives exactly m_iFont pixels.
						var v = 0x200C;

						// Width is 6 per byte, font-scaled: 4 bytes give 24, and 24*48/12 = 96 at
						// font 48.
						w = s.getBytes().Length*6|0x2000;

						// v is passed in the w position and w in the v position, so W receives the
						// height and V the width.
						m_iaT[j] = TUW_Text2.add(
							y
							,x
							,v
							,w
							,fc
							,bc
							,s
						);
					}
					break;

				}else{
					i = i+1;
					continue;
				}
			}
		}
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ÂÇò╧ü╕
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void cmdDown(
		int n
	){
		swapTextColor(n);

		m_ia2Pos[n] = m_ia2Pos[n]+1;

		// Past the last text, getText returns -1 and the selection wraps to 0.
		if(getText(n,m_ia2Pos[n])==-1){
			m_ia2Pos[n] = 0;
		}

		swapTextColor(n);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static void cmdUp(
		int n
	){
		swapTextColor(n);

		{
			var i = m_ia2Pos[n];

			m_ia2Pos[n] = m_ia2Pos[n]-1;
			// i keeps the old position; from 0 the selection wraps to getTextCount(n)-1.
			if(i==0){
				m_ia2Pos[n] = getTextCount(n)-1;
			}
	
			swapTextColor(n);
		}
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static void endCmd(
		int n
	){
		swapTextColor(n);
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ⌐ý╚Ù
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void put(
		int n
	){
		TUWnd.put(n);

		// h is the horizontal extent (V) and w the vertical one (W); the four lines sit one pixel
		// inside the edges and stop short of the corners.
		if(m_iaF[n]!=-1){
			int h;
			int w;
			int x;
			int y;

			h = TUWnd.m_iaV[n];
			w = TUWnd.m_iaW[n];
			x = TUWnd.m_iaX[n];
			y = TUWnd.m_iaY[n];

			TUWnd.m_tug.setColor(m_iaF[n]);

			TUWnd.m_tug.m_g.drawLine(
				x+2
				,y+1
				,x+h-3
				,y+1
			);

			TUWnd.m_tug.m_g.drawLine(
				x+1
				,y+2
				,x+1
				,y+w-3
			);

			TUWnd.m_tug.m_g.drawLine(
				x+h-2
				,y+2
				,x+h-2
				,y+w-3
			);
	
			TUWnd.m_tug.m_g.drawLine(
				x+2
				,y+w-2
				,x+h-3
				,y+w-2
			);
		}
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ò╧ü╕╗·ê┌
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void setTextFont(
		int n
	){
		TUW_Text2.m_iFont = n;
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static void startCmd(
		int n
	){
		swapTextColor(n);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static void swapTextColor(
		int n
	){
		TUWnd.swapTextColor(
			n
			,m_ia2Pos[n]
		);
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ÂË╗·
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void _wm_size(
		int y
		,int x
		,int f
	){
		m_iRY = y;
		m_iRX = x;
		// The font must be set first, because font-scaled values read m_iFont during the loop
		// below.
		setTextFont(f);

		{
			var n = 0;

			for(;;){
				if(!(n<256)) break;
				// Slots whose color is -2 are skipped.
				if(TUWnd.m_iaC[n]!=-2){
					_wm_size_main(
						n
					);
				}
				n = n+1;
			}
		}

		// Texts are converted after the windows, using the same resolution.
		TUW_Text2._wm_size(
			y
			,x
		);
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
			var y2 = m_iaVY[n]&0xFFF;

			if((m_iaVY[n]&0x2000)!=0){
				TUWnd.m_iaY[n] = y2*TUW_Text2.m_iFont/12;

			}else{
				TUWnd.m_iaY[n] = y2*m_iRY/480;
			}

			// The order is scale, then negate, then offset: 0x5000|20 with m_iRY 480 gives -20+240
			// = 220.
			if((m_iaVY[n]&0x1000)!=0){
				TUWnd.m_iaY[n] = -TUWnd.m_iaY[n];
			}

			if((m_iaVY[n]&0x4000)!=0){
				TUWnd.m_iaY[n] = TUWnd.m_iaY[n]+m_iRY/2;
			}
		}

		x = m_iaVX[n]&0xFFF;

		if((m_iaVX[n]&0x2000)!=0){
			TUWnd.m_iaX[n] = x*TUW_Text2.m_iFont/12;

		}else{
			TUWnd.m_iaX[n] = x*m_iRX/480;
		}

		if((m_iaVX[n]&0x1000)!=0){
			TUWnd.m_iaX[n] = -TUWnd.m_iaX[n];
		}

		if((m_iaVX[n]&0x4000)!=0){
			TUWnd.m_iaX[n] = TUWnd.m_iaX[n]+m_iRX/2;
		}

		w = m_iaVW[n]&0xFFF;

		if((m_iaVW[n]&0x2000)!=0){
			TUWnd.m_iaW[n] = w*TUW_Text2.m_iFont/12;

		}else{
			TUWnd.m_iaW[n] = w*m_iRY/480;
		}

		v = m_iaVV[n]&0xFFF;

		if((m_iaVV[n]&0x2000)!=0){
			TUWnd.m_iaV[n] = v*TUW_Text2.m_iFont/12;

		}else{
			TUWnd.m_iaV[n] = v*m_iRX/480;
		}
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// Åò═╜
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static byte cmdSet(
		int n
		,int y
		,int x
	){
		byte b;
	
		if(y<TUWnd.m_iaY[n]){
			b = 0;

		}else if(y>=TUWnd.m_iaY[n]+TUWnd.m_iaW[n]){
			b = 0;
	
		}else if(x<TUWnd.m_iaX[n]){
			b = 0;

		}else if(x>=TUWnd.m_iaX[n]+TUWnd.m_iaV[n]){
			b = 0;

		}else{
			// Returns 1 only when the point hits a text other than the current selection, and then
			// moves the selection to it.
			var n2 = searchTextIndex(n,y,x);

			if(n2==-1 || n2==m_ia2Pos[n]){
				b = 0;
	
			}else{
				swapTextColor(n);
	
				m_ia2Pos[n] = n2;
	
				swapTextColor(n);
	
				b = 1;
			}
		}

		return(b);
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ╩γ┼ûÅ╨
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static int searchTextIndex(
		int n
		,int y
		,int x
	){
		int i;
	
		for(i=0;i<256;i++){
			var n2 = getText(n,i);
		
			// The first empty text slot ends the search.
			if(n2==-1){
				break;
			}
		
			// The point is made relative to the window origin before testing the text rectangle.
			if(TUW_Text2.isRegion(n2,y-TUWnd.m_iaY[n],x-TUWnd.m_iaX[n])!=0){
				return(i);
			}
		}
	
		return(-1);
	}
}
