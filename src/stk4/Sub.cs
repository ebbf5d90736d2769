/// <summary>
/// Maps coordinates to mesh cells on a grid of m_iMY by m_iMX cells, each 100 units wide, and
/// returns cell lists as flat arrays of (row, column) pairs. init must set the grid size first,
/// since every bounds check reads it. getAllMesh_RYX and RtoM list the cells touching a point, and
/// extendMesh9 widens cells to their 3x3 neighbourhood. getUseMeshRail lists the cells a straight
/// run between two points passes through, with getUseMeshRail_add filtering and deduplicating each
/// cell it appends.
/// </summary>
internal class Sub{

	// ---------- ---------- ---------- ---------- ---------- --------
	// mβüÅŹ
	// ---------- ---------- ---------- ---------- ---------- --------
	public static int m_iMY;
	public static int m_iMX;

	// ---------- ---------- ---------- ---------- ---------- --------
	// ♣·‗µþ▄
	// ---------- ---------- ---------- ---------- ---------- --------
	public static void init(
		int my
		,int mx
	){
		m_iMY = my;
		m_iMX = mx;
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// mβÅØ¢ûó╩┼{
	// ---------- ---------- ---------- ---------- ---------- --------

	public static int[] getAllMesh_RYX(
		int y
		,int x
	){
		int i;
		int[] a = null;
	
		a = new int[2*4];
		i = 0;

		{
			var my = y/100;
			var mx = x/100;

			/////////////////////////////////////
			if(y%100==0 && x%100==0){
				if(my>0 && mx>0){
					a[i] = my-1;
					i = i+1;
					a[i] = mx-1;
					i = i+1;
				}
		
				if(my<m_iMY && mx>0){
					a[i] = my;
					i = i+1;
					a[i] = mx-1;
					i = i+1;
				}
		
				if(my>0 && mx<m_iMX){
					a[i] = my-1;
					i = i+1;
					a[i] = mx;
					i = i+1;
				}
		
				if(my<m_iMY && mx<m_iMX){
					a[i] = my;
					i = i+1;
					a[i] = mx;
					i = i+1;
				}
			}else if(y%100==0){	// 8gÆ¢â¸¼½
				if(my>0){
					a[i] = my-1;
					i = i+1;
					a[i] = mx;
					i = i+1;
				}
		
				if(my<m_iMY){
					a[i] = my;
					i = i+1;
					a[i] = mx;
					i = i+1;
				}
			}else{	//8gèì╠®
				if(mx>0){
					a[i] = my;
					i = i+1;
					a[i] = mx-1;
					i = i+1;
				}
		
				if(mx<m_iMX){
					a[i] = my;
					i = i+1;
					a[i] = mx;
					i = i+1;
				}
			}
		}

		// a has room for four pairs and is cut to the i entries actually written.
		return(QUABEREXLib.arrayresize(
			a
			,i
		));
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int[] extendMesh9(
		int my
		,int mx
	){
		int[] a = null;

		a = QUABEREXLib.arrayadd(
			a
			,my
			,mx
		);

		// The centre cell comes first, followed by up to eight neighbours kept inside 0..m_iMY-1
		// and 0..m_iMX-1; a grid corner cell yields four pairs in total.
		if(my>0 && mx>0){
			a = QUABEREXLib.arrayadd(
				a
				,my-1
				,mx-1
			);
		}

		if(my>0){
			a = QUABEREXLib.arrayadd(
				a
				,my-1
				,mx
			);
		}

		if(my>0 && mx<m_iMX-1){
			a = QUABEREXLib.arrayadd(
				a
				,my-1
				,mx+1
			);
		}

		if(mx>0){
			a = QUABEREXLib.arrayadd(
				a
				,my
				,mx-1
			);
		}

		if(mx<m_iMX-1){
			a = QUABEREXLib.arrayadd(
				a
				,my
				,mx+1
			);
		}

		if(my<m_iMY-1 && mx>0){
			a = QUABEREXLib.arrayadd(
				a
				,my+1
				,mx-1
			);
		}

		if(my<m_iMY-1){
			a = QUABEREXLib.arrayadd(
				a
				,my+1
				,mx
			);
		}

		if(my<m_iMY-1 && mx<m_iMX-1){
			a = QUABEREXLib.arrayadd(
				a
				,my+1
				,mx+1
			);
		}

		return(a);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int[] extendMesh9(
		int[] a
	){
		int i;
		int[] a2 = null;

		for(i=0;i<a.Length;i=i+2){
			a2 = QUABEREXLib.arrayadd(
				a2
				,extendMesh9(
					a[i]
					,a[i+1]
				)
			);
		}

		// Neighbourhoods of adjacent cells overlap, so the concatenated list repeats pairs before
		// it is handed to eraseRepeat2.
		return(QUABEREXLib.eraseRepeat2(
			a2
		));
	}

	// ---------- ---------- ---------- ---------- ---------- --------
	// ùωÜ═mβÅØ¢ûó╩┼{
	// ---------- ---------- ---------- ---------- ---------- --------
	// ---------- ---------- ---------- ---------- ---------- --------
	public static int[] getUseMeshRail(
		int fy
		,int fx
		,int ty
		,int tx
	){
		int[] a = null;
	
		a = new int[0];

		{
			int d;
			int f;
			int g;
			int h;
			int i;
			int l;
			var ty2 = ty/100-fy/100;
			var tx2 = tx/100-fx/100;

			///////////////////////////////////////
			// ÅÂGéÃ¢µ═

			if(QUABEREXLib.abs(ty2)<QUABEREXLib.abs(tx2)){
				if(tx2<0){
					{
						var n = ty;
						ty = fy;
						fy = n;
					}
			
					{
						var n = tx;
						tx = fx;
						fx = n;
					}
				}
			}else{
				if(ty2<0){
					{
						var n = ty;
						ty = fy;
						fy = n;
					}
			
					{
						var n = tx;
						tx = fx;
						fx = n;
					}
				}
			}

			/////////////////////////

			var fm_my = fy/100;
			var fm_mx = fx/100;
			var to_my = ty/100;
			var to_mx = tx/100;

			var ys = to_my-fm_my;
			var xs = to_mx-fm_mx;
			// The step (dy,dx) is the cell span divided by getGCD, so each step moves to the next
			// whole (row, column) point on the line from the start cell to the end cell.
			var gcd = QUABEREXLib.getGCD(ys,xs);

			var dy = ys/gcd;
			var dx = xs/gcd;

			var my = fm_my;
			var mx = fm_mx;

			/////////////////////////

			for(;;){
				////////
				// ÃÄÖÀ⌐þ

				a = getUseMeshRail_add(
					a
					,my-1
					,mx-1
				);

				a = getUseMeshRail_add(
					a
					,my-1
					,mx
				);

				a = getUseMeshRail_add(
					a
					,my
					,mx-1
				);

				a = getUseMeshRail_add(
					a
					,my
					,mx
				);

				////////////////////////
				// ìxÆ¢úÿ¡¿è⌐é▐

				if(my==to_my && mx==to_mx){
					break;
				}

				// Between two corners, the walk moves one column at a time, and i is the truncated
				// row where the line leaves column h. Both the entering and the leaving row are
				// added. For example, from (0,0) to (1,3) with a getGCD result of 1, this adds
				// (0,0), (0,1), (0,2), (1,2) before the end corner.
				if(QUABEREXLib.abs(dy)<QUABEREXLib.abs(dx)){
					f = 1;
					h = mx;
					i = my;

					for(;;){
						if(!(h!=mx+dx)) break;
						a = getUseMeshRail_add(
							a
							,i
							,h
						);

						i = (int)(my+(float)f*dy/dx);
			
						a = getUseMeshRail_add(
							a
							,i
							,h
						);
			
						// A run with dy of 0 lies along the boundary at row my, so the row above
						// it is added too.
						if(dy==0){
							a = getUseMeshRail_add(
								a
								,my+f*dy/QUABEREXLib.abs(dx)-1
								,h
							);
						}

						f = f+1;
						h = h+1;
					}

				}else{
					d = 1;
					g = my;
					l = mx;

					for(;;){
						if(!(g!=my+dy)) break;
						a = getUseMeshRail_add(
							a
							,g
							,l
						);

						l = (int)(mx+(float)d*dx/dy);
			
						a = getUseMeshRail_add(
							a
							,g
							,l
						);
			
						// A run with dx of 0 lies along the boundary at column mx, so the column
						// to its left is added too.
						if(dx==0){
							a = getUseMeshRail_add(
								a
								,g
								,mx+d*dx/QUABEREXLib.abs(dy)-1
							);
						}

						d = d+1;
						g = g+1;
					}
				}

				my = my+dy;
				mx = mx+dx;
			}
		}

		return(a);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int[] getUseMeshRail_add(
		int[] ra
		,int my
		,int mx
	){
		int i;
		int[] ra2;
	
		/////////////////////////////
		// ãÇê¯

		if(my<0 || mx<0){
			ra2 = ra;

		}else if(my>=m_iMY || mx>=m_iMX){
			ra2 = ra;

		}else{
			var a = null as int[];
			var found = false;

			for(i=0;i<ra.Length;i=i+2){
				if(ra[i]==my && ra[i+1]==mx){
					found = true;
					break;
				}
			}

			if(found){
				ra2 = ra;

			}else{
				a = new int[2];

				a[0] = my;
				a[1] = mx;

				ra2 = QUABEREXLib.arrayadd(
					ra
					,a
				);
			}
		}

		return(ra2);
	}

	// ---------- ---------- ---------- ---------- ---------- --------

	public static int[] RtoM(
		int y
		,int x
	){
		int[] a = null;

		a = new int[0];

		{
			var my = y/100;
			var mx = x/100;

			a = QUABEREXLib.arrayadd(
				a
				,my
				,mx
			);

			if(my*100==y && my>0){
				a = QUABEREXLib.arrayadd(
					a
					,my-1
					,mx
				);
			}

			if(mx*100==x && mx>0){
				a = QUABEREXLib.arrayadd(
					a
					,my
					,mx-1
				);
			}
		}

		// Six entries mean the point is on a corner with both the cell above and the cell to the
		// left added, so the diagonal cell is added too: (300,500) gives (3,5), (2,5), (3,4),
		// (2,4). Only lower bounds are checked in this method.
		if(a.Length==6){
			a = QUABEREXLib.arrayadd(
				a
				,y/100-1
				,x/100-1
			);
		}

		return(a);
	}
}
