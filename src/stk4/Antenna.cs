/// <summary>
/// Keeps a table of antennas in four parallel static arrays indexed by slot: m_t holds the type and
/// m_z, m_y, m_x the position. A type of -1 marks a free slot, and every lookup skips free slots.
/// remove frees a slot without shrinking the arrays, and add reuses the lowest free slot before
/// growing by one. add and move never place an antenna on a position that another live slot holds.
/// </summary>
internal class Antenna{

	// ---------- ---------- ---------- ---------- ---------- --------
	// mβÅØ¢ûó╩┼{
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static int add(
		int t
		,int z
		,int y
		,int x
	){
		int n2;
	
		{
			var n = searchIndex(z,y,x);

			// A taken position stores nothing and returns -1-type, which is always negative: type
			// 0 gives -1, type 3 gives -4.
			if(n!=-1){
				n2 = -1-m_t[n];
			}else{
				var n3 = 0;

				for(;;){
					if(!(n3<size())) break;

					if(isValid(n3)!=0){
						n3 = n3+1;
						continue;
					}else{
						break;
					}
				}

				// No free slot was found, so the scan stopped at size(); the arrays grow by one
				// and n3 becomes the new last slot.
				if(n3==size()){
					resize(n3+1);
				}

				// The casts keep only the low 8 and 16 bits, so a t of -1 would leave the new slot
				// reading as free.
				m_t[n3] = (sbyte)t;
				m_z[n3] = (short)z;
				m_y[n3] = y;
				m_x[n3] = x;

				n2 = n3;
			}
		}

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int getType(
		int z
		,int y
		,int x
	){
		int n2 = getType(
			searchIndex(
				z
				,y
				,x
			)
		);

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int getType(
		int n
	){
		int n2;
	
		if(isValid(n)!=0){
			n2 = m_t[n];
	
		}else{
			n2 = -1;
		}

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static byte isElevated(
		int n
	){
		byte b2;
	
		// n is not range-checked here.
		if(m_z[n]!=0){
			b2 = 1;
			
		}else{
			b2 = 0;
		}

		return(b2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static byte isValid(
		int n
	){
		byte b;
	
		if(n<0){
			b = 0;

		}else if(n>=size()){
			b = 0;

		}else{
			if(m_t[n]==-1){
				b = 0;

			}else{
				b = 1;
			}
		}

		return(b);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int move(
		int fz
		,int fy
		,int fx
		,int tz
		,int ty
		,int tx
	){
		int n2;
	
		////////
		var n = searchIndex(
			fz
			,fy
			,fx
		);

		// Returns -1 if nothing is at the source, -2 if the source type is not 0, -3 if the target
		// is occupied, and otherwise the unchanged slot number.
		if(n<0){
			n2 = -1;

		}else if(m_t[n]!=0){
			n2 = -2;

		}else{
			var n3 = searchIndex(
				tz
				,ty
				,tx
			);
	
			if(n3>=0){
				// An occupied target removes the moving antenna, and also removes the target one
				// when its type is 0.
				@remove(
					n
				);

				if(m_t[n3]==0){
					@remove(
						n3
					);
				}

				n2 = -3;

			}else{
				m_z[n] = (short)tz;
				m_y[n] = ty;
				m_x[n] = tx;

				n2 = n;
			}
		}

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static byte remove(
		int z
		,int y
		,int x
	){
		byte b2 = remove(
			searchIndex(
				z
				,y
				,x
			)
		);

		return(b2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static byte remove(
		int[] zyx
	){
		byte b2 = remove(
			searchIndex(
				zyx
			)
		);

		return(b2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static byte remove(
		int n
	){
		byte b;
	
		if(n<0){
			b = 0;

		}else if(n>=size()){
			b = 0;

		}else{
			// Only the type is cleared; the position data stays, but every lookup ignores it. An
			// already free slot still reports 1.
			m_t[n] = -1;

			b = 1;
		}

		return(b);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static void resize(
		int n
	){
		// All four arrays must keep one length, since size() reads only m_t. Only m_t gets -1, the
		// free marker, as the extra argument.
		m_t = QUABEREXLib.arrayresize(
			m_t
			,n
			,-1
		);

		m_z = QUABEREXLib.arrayresize(
			m_z
			,n
		);
		m_y = QUABEREXLib.arrayresize(
			m_y
			,n
		);
		m_x = QUABEREXLib.arrayresize(
			m_x
			,n
		);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int searchIndex(
		int z
		,int y
		,int x
	){
		int n2;
	
		////////
		var n = size()-1;

		n2 = -1;

		for(;;){
			if(!(n>=0)) break;

			if(isValid(n)!=0){
				if(m_z[n]==z && m_y[n]==y && m_x[n]==x){
					n2 = n;
					break;
				}
			}

			n = n-1;
		}

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int searchIndex(
		int[] zyx
	){
		int n2 = searchIndex(
			zyx[0]
			,zyx[1]
			,zyx[2]
		);

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static byte setType(
		int n
		,int t
	){
		byte b;
	
		if(isValid(n)==0){
			b = 0;
	
		}else{
			m_t[n] = (sbyte)t;
			b = 1;
		}

		return(b);
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ⁿ┐Øp
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static int size(
	){
		int n2;

		if(m_t==null){
			n2 = 0;

		}else{
			n2 = m_t.Length;
		}

		return(n2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ⌐┌╚Ù
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static sbyte[] m_t;
	public static short[] m_z;
	public static int[] m_y;
	public static int[] m_x;
}
