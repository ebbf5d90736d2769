
	/// <summary>
	/// 線路と列車共通（RS）
	/// </summary>
	internal class Train_rs {
		/// <summary>
		/// RS接続状態
		/// <para> RSを前進方向に並べる。</para>
		/// <para> ac[] (前のrs, 次のrs)の順</para>
		/// <para> 前がない場合は自らの番号</para>
		/// <para> 次がない場合はpではなくnを指定</para>
		/// </summary>
		static public short[] m_ac;
		
		/// <summary>
		/// 線路、位置
		/// </summary>
		static public short[] m_ari;

		/// <summary>
		/// 線路、位置
		/// </summary>
		static public long[] m_arp;
		
		/// <summary>
		/// RS座標、Z
		/// </summary>
		static public int[] m_az;

		/// <summary>
		/// RS座標、Y
		/// </summary>
		static public int[] m_ay;

		/// <summary>
		/// RS座標、X
		/// </summary>
		static public int[] m_ax;

		/// <summary>
		/// AS-4情報
		/// </summary>
		static public int[] m_as4;


		/// <summary>
		/// RSを葬送の最後尾にramountでつなぐ
		/// </summary>
		/// <param name="rc">つなぐ数</param>
		/// <param name="fr">つなぐ先</param>
		/// <returns></returns>
		static public short add(int rc, int fr) {
			// 空きインデックスを探す
			short i;
			// Reuses the first free slot (prev link -2). With none free, the arrays grow by one.
			for (i = 0; i < size(); i++) {
				if (isValid(i) == 0) { break; }
			}
			if (i == size()) {
				// このインデックスがRS配列より大きい場合は配列を拡大
				resize(i + 1);
			}
			// この後リンクさせる。
			m_ac[i * 2] = (short)fr;
			// The prev link set above already takes this slot, so the recursive add below cannot
			// pick it again. An rc of 0 or less still allocates this one slot.
			rc--;
			if (rc > 0) {
				// Recursion depth equals the car count, and each deeper call links its slot back
				// to i.
				short next = add(rc, i);
				m_ac[i * 2 + 1] = next;
			} else {
				// 次の配線がない場合は片方を削除
				m_ac[i * 2 + 1] = -1;
			}
			return i;
		}


		/// <summary>
		/// 進行
		/// </summary>
		/// <param name="ed">進行対象のrsインデックス</param>
		/// <param name="l">進行する距離の符号反転</param>
		/// <param name="ti">進行する列車</param>
		/// <returns>1:連結器ストライク発生</returns>
		static public byte advance(int ed, long l, int ti) {
			int a;

			// ※ac配置での進行を仮定

			// 進行対象をlだけ逆方向に動かす。
			int rsp = ed;
			// Subtracts l from both ends of ed and of every RS before it, following the prev
			// links.
			while (rsp != -1) {
				int j = rsp * 2;
				m_arp[j] -= l;
				m_arp[j + 1] -= l;
				rsp = m_ac[rsp * 2];
			}


			// 時刻表進行
			byte ts = 0;
			byte cs = 0;
			byte tj;
			// After the passes rsp is the head, so the block claim below starts there and follows
			// the next links over the whole train.
			rsp = ed;    // Loop終了後の為に代入
			do {
				tj = 0;

				// 前進する可能性のRS先頭インデックス
				int fi = ed;
				while (fi != -1) {
					// 前進する可能性がある線路
					rsp = fi;
					a = fi * 2;

					// An end at 0 or below is put back on its start's rail, one car length
					// (rsetsu_s * 1000) ahead, which is the spacing setTrain uses.
					if (m_arp[a + 1] <= 0) {
						// 終端が駅を越えたら時刻表を進行させる。
						ts = 1;
						m_ari[a + 1] = m_ari[a];
						m_arp[a + 1] = m_arp[a] + Stk.rsetsu_s * 1000;
						// A value still below 0 means the start itself lies further back, so
						// another pass is needed unless the head has already stopped.
						if (m_arp[a + 1] < 0 && cs == 0) {
							// 複数のstrikeがあった場合、連結の駅先から進める。
							tj = 1;
						}
					}
					// The head (no prev) reaching 0 ends the walk, and 1 is returned.
					if (m_ac[fi * 2] == -1 && m_arp[a] <= 0) {
						// 開始が駅を越えたら終了
						cs = 1;
						break;
					} else {
						if (m_arp[a] <= 0) {
							// 始点が駅を越えたら連結から追加
							ts = 1;
							// Any other start takes the previous RS's end rail, one coupler gap
							// (kansetsu_s * 1000) ahead.
							int p = m_ac[a] * 2 + 1;
							m_ari[a] = m_ari[p];
							m_arp[a] = m_arp[p] + Stk.kansetsu_s * 1000;
							if (m_arp[a] < 0 && cs == 0) {
								// 複数のstrikeがあった場合、連結の駅先から進める。
								tj = 1;
							}
						}
						fi = m_ac[a];
					}
				}
			} while (tj != 0);

			// Any move onto another rail releases the train's blocks and takes them again along
			// the new rails.
			if (ts != 0) {
				Heisoku.delTrain(ti);
				setHeisoku(ti, rsp, 1);
			}

			return cs;
		}

		/// <summary>
		/// 全てのRSのインデックスを取り出す
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <returns></returns>
		static public int[] getAllRS(int st) {
			int[] ac = null;

			// Holds at most 99 RS; a longer chain would throw. st must be valid, since the do loop
			// records it before any check.
			ac = new int[99];
			int n = 0;
			do {
				ac[n] = st;
				n++;
				st = m_ac[st * 2 + 1];
			} while (st != -1);

			// Trimmed to the n entries found.
			ac = QUABEREXLib.arrayresize(ac, n);
			return ac;
		}

		/// <summary>
		/// 線路の方向角度(YX平面360度)を取得
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="n">列車の先頭から何番目のRSか (この場合、nの値は実際のacindexの半分となります)</param>
		/// <returns></returns>
		static public int getAngleYX360(int st, int n) {
			// n * 2 is the start end of the nth RS.
			int i = getIndex(st, n * 2);
			// With both ends on one rail, the rail's own angle is used, with bit 0x4000 toggled,
			// the bit reverse_main flips when turning round. Otherwise the vector between the two
			// ends is used.
			if (m_ari[i] == m_ari[i + 1]) {
				return Rail.getAngleYX360(m_ari[i] ^ 0x4000);
			} else {
				return QUABEREXLib.getAngleYX360(getVectorYX(st, n));
			}
		}

		/// <summary>
		/// 線路の方向角度(YX平面360度)を取得
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="n">列車の先頭から何番目のRSか (この場合、nの値は実際のacindexの半分となります)</param>
		/// <returns></returns>
		static public float getAngleYX360f(int st, int n) {
			int i = getIndex(st, n * 2);
			if (m_ari[i] == m_ari[i + 1]) {
				return Rail.getAngleYX360f(m_ari[i] ^ 0x4000);
			} else {
				return QUABEREXLib.getAngleYX360f(getVectorYXf(st, n));
			}
		}

		/// <summary>
		/// 線路の傾き取得
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="n">列車の先頭から何番目のRSか (この場合、nの値は実際のacindexの半分となります)</param>
		/// <returns></returns>
		static public float getAngleZ(int st, int n) {
			int i = getRSIndex(st, n);
			if (m_ari[i * 2] == m_ari[i * 2 + 1]) {
				return Rail.getAngleZ(m_ari[i * 2] ^ 0x4000);
			} else {
				// The height difference between the two ends, over 100.
				return QUABEREXLib.getAngle_f(getRZf(i * 2) - getRZf(i * 2 + 1), 100f);
			}
		}

		/// <summary>
		/// t[n/2].rs[(n&1)].z,y,x,ri,rpへのアクセス用関数
		/// </summary>
		/// <param name="st">列車先頭インデックス</param>
		/// <param name="p">rsの番号 連結しているtrainに沿ってのrsの番号</param>
		/// <returns></returns>
		static public int getIndex(int st, int p) {
			// p / 2 picks the RS and p & 1 the end: p = 5 is end 1 of the third RS.
			int q = getRSIndex(st, p / 2);
			// -1 comes only when p / 2 equals the chain length; beyond that getRSIndex reads
			// m_ac[-1] and throws.
			if (q == -1) return -1;
			return q * 2 + (p & 1);
		}

		static public int getRCZ(int st,int n) {
			int i = getRSIndex(st, n);
			// The midpoint of the two ends, truncated toward zero.
			int z = (m_az[i * 2] + m_az[i * 2 + 1]) / 2;
			return z;
		}

		static public int getRCY(int st, int n) {
			int i = getRSIndex(st, n);
			int y = (m_ay[i * 2] + m_ay[i * 2 + 1]) / 2;
			return y;
		}


		static public int getRCX(int st, int n) {
			int i = getRSIndex(st, n);
			int x = (m_ax[i * 2] + m_ax[i * 2 + 1]) / 2;
			return x;
		}

		/// <summary>
		/// RSの座標、Ｚ
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="p">rsの番号</param>
		/// <returns></returns>
		static public int getRZ(int st, int p) {
			int z = m_az[getIndex(st, p)];
			return z;
		}


		/// <summary>
		/// RSの座標、Ｙ
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="p">rsの番号</param>
		/// <returns></returns>
		static public int getRY(int st, int p) {
			int y = m_ay[getIndex(st, p)];
			return y;
		}


		/// <summary>
		/// RSの座標、Ｘ
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="p">rsの番号</param>
		/// <returns></returns>
		static public int getRX(int st, int p) {
			int x = m_ax[getIndex(st, p)];
			return x;
		}

		/// <summary>
		/// RSの線路、Ｒｉ
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="p">rsの番号</param>
		/// <returns></returns>
		static public int getRI(int st, int p) {
			int ri = m_ari[getIndex(st, p)];
			return ri;
		}


		/// <summary>
		/// RSの線路、Ｒｐ
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="p">rsの番号</param>
		/// <returns></returns>
		static public long getRP(int st, int p) {
			long rp = m_arp[getIndex(st, p)];
			return rp;
		}

		static public int[] getRYX(int st, int p) {
			// The position goes through um2cm before the rail lookup, whereas getRZYXf passes it
			// unconverted to a _um function.
			int[] yx = Rail.getPosRYX(getRailIndex(st, p), um2cm(getRailPos(st, p)));
			return yx;
		}

		static public float[] getRYXf(int st, int p) {
			float[] yx = Rail.getPosRYXf(getRailIndex(st, p), um2cmf(getRailPos(st, p)));
			return yx;
		}

		static public int getRailIndex(int st, int p) {
			int ri = m_ari[getIndex(st, p)];
			return ri;
		}

		static public long getRailPos(int st, int p) {
			long rp = m_arp[getIndex(st, p)];
			return rp;
		}

		/// <summary>
		/// 先頭インデックスからn番目を返す
		/// </summary>
		/// <param name="st"></param>
		/// <param name="n"></param>
		/// <returns></returns>
		static public int getRSIndex(int st, int n) {
			// n = 0 returns st itself; there is no bounds check.
			for (int i = 0; i < n; i++) {
				st = m_ac[st * 2 + 1];
			}
			return st;
		}

		static public int[] getVectorYX(int st, int n) {
			int[] vec = QUABEREXLib.subVector(getRYX(st, n * 2), getRYX(st, n * 2 + 1));
			return vec;
		}

		static public float[] getVectorYXf(int st, int n) {
			float[] vec = QUABEREXLib.subVector(getRYXf(st, n * 2), getRYXf(st, n * 2 + 1));
			return vec;
		}

		/// <summary>
		/// RSのrefが有効
		/// </summary>
		/// <param name="n"></param>
		/// <returns></returns>
		static public byte isAS4(int n) {
			byte rc;
			// Four corners stored as y,x pairs, eight ints per RS. Any two neighbouring corners
			// being equal, last to first included, gives 0, so the all -1 left by eraseAS4 gives
			// 0.
			if (m_as4[n * 8] == m_as4[n * 8 + 2] && m_as4[n * 8 + 1] == m_as4[n * 8 + 3]) {
				rc = 0;
			} else if (m_as4[n * 8 + 2] == m_as4[n * 8 + 4] && m_as4[n * 8 + 3] == m_as4[n * 8 + 5]) {
				rc = 0;
			} else if (m_as4[n * 8 + 4] == m_as4[n * 8 + 6] && m_as4[n * 8 + 5] == m_as4[n * 8 + 7]) {
				rc = 0;
			} else if (m_as4[n * 8 + 6] == m_as4[n * 8] && m_as4[n * 8 + 7] == m_as4[n * 8 + 1]) {
				rc = 0;
			} else {
				rc = 1;
			}

			return rc;
		}

		/// <summary>
		/// RSのどちらかのZが有効
		/// </summary>
		/// <param name="rs">RSのインデックス</param>
		/// <returns></returns>
		static public byte isElevated(int rs) {
			byte rc;
			// Only both ends at exactly 0 count as on the ground.
			if (m_az[rs * 2] == 0 && m_az[rs * 2 + 1] == 0) {
				rc = 0;
			} else {
				rc = 1;
			}

			return rc;
		}

		/// <summary>
		/// 先頭から終端までのRSのどこかのZが有効
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <returns></returns>
		static public byte isElevated_st(int st) {
			int i = st;
			while (i != -1) {
				if (isElevated(i) != 0) {
					return 1;
				}
				i = m_ac[i * 2 + 1];
			}

			return 0;
		}

		/// <summary>
		/// RSのインデックスが0以上、ｓｉｚｅより小さくて、-1でないと有効
		/// </summary>
		/// <param name="n"></param>
		/// <returns></returns>
		static public byte isValid(int n) {
			if (n < 0 || n >= size()) {
				return 0;
			} else if (m_ac[n * 2] == -2) {
				return 0;
			} else {
				return 1;
			}
		}

		/// <summary>
		/// 隣のRSの0番目に移動する
		/// </summary>
		/// <param name="ti"></param>
		/// <param name="st"></param>
		/// <param name="rb"></param>
		/// <returns></returns>
		static public byte moveRail(int ti, int st, int rb) {
			byte rc;
			short ri = m_ari[st * 2];
			long rp = m_arp[st * 2];
			m_ari[st * 2] = (short)rb;

			// rb & 4095 is the rail number, masked as setHeisoku_rs does. The start is moved
			// forward by that rail's length.
			m_arp[st * 2] += Rail.length_um(rb & 4095);

			// bs 0 only tests the blocks. On failure the old rail and position are put back and 0
			// is returned.
			rc = setHeisoku(ti, st, 0);
			if (rc == 0) {
				m_ari[st * 2] = ri;
				m_arp[st * 2] = rp;
			} else {
				// On success, every block the train holds is released before claiming along the
				// new rails.
				Heisoku.delTrain(ti);
				setHeisoku(ti, st, 1);
				rc = 1;
			}
			return rc;
		}

		/// <summary>
		/// 先頭インデックスから終端までのRSを無効にする
		/// </summary>
		/// <param name="st"></param>
		static public void remove(int st) {
			int i = st;
			while (i != -1) {
				remove_rs(i);
				// remove_rs leaves the next link alone, so it can still be read after the slot is
				// freed.
				i = m_ac[i * 2 + 1]; // 次のRSをインデックスに追加
			}
		}

		/// <summary>
		/// RSインデックスを無効化
		/// </summary>
		/// <param name="rs"></param>
		static public void remove_rs(int rs) {
			m_ac[rs * 2] = -2;
		}

		/// <summary>
		/// 線路のつながりの先頭を返す
		/// </summary>
		/// <param name="n"></param>
		/// <returns></returns>
		static public int getSI(int n) {
			if (isValid(n) == 0) {
				return -1;
			}
			// Follows the prev links to the head, whose prev is -1.
			while (m_ac[n*2] >= 0) {
				n = m_ac[n*2];
			}
			return n; 
		}

		static public byte setHeisoku(int ti, int st, byte bs) {
			int i = st;
			while (i != -1) {
				// Stops at the first RS another train blocks. With bs 1, the RS before it keep
				// their claims.
				if (setHeisoku_rs(ti, i, bs) == 0) {
					return 0;
				}
				i = m_ac[i * 2 + 1];
			}

			return 1;
		}


		/// <summary>
		/// 平行進路制御
		/// </summary>
		/// <param name="ti"></param>
		/// <param name="rs"></param>
		/// <param name="bs"></param>
		/// <returns></returns>
		static public byte setHeisoku_rs(int ti, int rs, byte bs) {
			// Each end's rail (ri & 4095) maps to a block. -1 means free, and the train's own ti
			// passes.
			int hs = Rail.m_iHS[m_ari[rs * 2] & 4095];
			int at = Rail.m_iHS[m_ari[rs * 2 + 1] & 4095];

			if (Heisoku.m_ti[hs] != -1 && Heisoku.m_ti[hs] != ti) {
				return 0;
			}
			if (Heisoku.m_ti[at] != -1 && Heisoku.m_ti[at] != ti) {
				return 0;
			}
			// Both blocks are tested before either is written, so a failing RS claims nothing.
			if (bs != 0) {
				Heisoku.m_ti[hs] = (short)ti;
				Heisoku.m_ti[at] = (short)ti;
				Heisoku.renewSignal(hs);
				Heisoku.renewSignal(at);
			}

			return 1;
		}

		/// <summary>
		/// RZ, RX, RYに時刻表情報を代入
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		static public void renewRZYX(int st) {
			int i = st;
			while (i != -1) {
				renewRZYX_rs(i);
				i = m_ac[i * 2 + 1]; // 次のRSをインデックスに追加
			}
		}

		public static void renewRZYX_rs(int rs) {
			int i;
			for (int j = 0; j < 2; j++) {
				{
					i = rs * 2 + j;
					int p = um2cm(m_arp[i]);
					m_az[i] = Rail.getPosRZ(m_ari[i], p);
					m_ay[i] = Rail.getPosRY(m_ari[i], p);
					m_ax[i] = Rail.getPosRX(m_ari[i], p);
				}
			}
		}

		/// <summary>
		/// rs.z.rx,ry,riからrz,rx,ryを出す
		/// </summary>
		/// <param name="st">列車の先頭インデックス</param>
		/// <param name="p">rsの番号</param>
		/// <returns></returns>
		static public float[] getRZYXf(int st, int p) {
			int i = getIndex(st, p);
			float[] zyx = Rail.getPosRZYXf_um(m_ari[i], m_arp[i]);
			return zyx;
		}

		/// <summary>
		/// RSの座標、Ｚ
		/// </summary>
		/// <param name="a">インデックス</param>
		/// <returns></returns>
		static public float getRZf(int a) {
			float z = Rail.getPosRZf_um(m_ari[a], m_arp[a]);
			return z;
		}

		/// <summary>
		/// 向きを逆転 返り値で先頭を入れる
		/// </summary>
		/// <param name="st"></param>
		/// <param name="ti"></param>
		static public int reverse(int st, int ti) {
			int[] ac = null;
			// A start below 0 is first passed through advance before the chain is turned.
			if (m_arp[st * 2] < 0) {
				advance(st, -m_arp[st * 2], ti);
			}
			ac = getAllRS(st);

			// The old tail becomes the head and is returned.
			st = setAllRS_r(ac);

			int i = st;
			while (i != -1) {
				// Each end is flipped, then the two ends are swapped so that entry rs * 2 is still
				// the front.
				reverse_main(i * 2);	// indexを渡す
				reverse_main(i * 2 + 1);
				reverseRIRP(i); // rsのindexを渡す
				i = m_ac[i * 2 + 1]; // 次のRSをインデックスに追加
			}
			return st;
		}

		/// <summary>
		/// 向きを逆転させるための、twを2倍された値を渡す
		/// riのxor、rpの置き換え
		/// </summary>
		/// <param name="a"></param>
		static public void reverse_main(int a) {
			m_ari[a] ^= 0x4000;
			// The position now counts from the other end of the rail: length 5000 and 1200 give
			// 3800.
			m_arp[a] = Rail.length_um(m_ari[a] & 4095) - m_arp[a];
		}

		/// <summary>
		/// RSのIndexを渡して逆転
		/// </summary>
		/// <param name="rs">RSのインデックス</param>
		public static void reverseRIRP(int rs) {
			rs *= 2;
			short sa;
			long p;
			sa = m_ari[rs];
			m_ari[rs] = m_ari[rs + 1];
			m_ari[rs + 1] = sa;
			p = m_arp[rs];
			m_arp[rs] = m_arp[rs + 1];
			m_arp[rs + 1] = p;
		}

		/// <summary>
		/// 指定した座標を範囲内に含むASｰ４を返す
		/// </summary>
		/// <param name="sy">座標Ｙ</param>
		/// <param name="sx">座標Ｘ</param>
		/// <returns></returns>
		static public int[] searchIndex_syx(int sy, int sx) {
			int[] ar = null;
			ar = new int[0];
			// When m_as4 is short it is only grown, and this call returns an empty array without
			// searching.
			if (m_as4 == null || m_as4.Length < (size() * 8)) {
				m_as4 = QUABEREXLib.arrayresize(m_as4, size() * 8);
			} else {
				for (int i = 0; i < size(); i++) {
					if (isValid(i) == 0) { continue; }
					if (isAS4(i) == 0) { continue; }
					if (QUABEREXLib.isPointInPolygon(sy, sx, m_as4, i * 8, 4) != 0) {
						// 指定座標が範囲内ならARに追加
						ar = QUABEREXLib.arrayadd(ar, i);
					}
				}
			}
			return ar;
		}

		/// <summary>
		/// RSの間をリンクして、先頭を返す
		/// </summary>
		/// <param name="rsa"></param>
		/// <returns></returns>
		static public int setAllRS(int[] rsa) {
			int last = -1;	// 前のRS
			for (int i = 0; i < rsa.Length; i++) {
				int j = rsa[i] * 2;
				// Each RS's prev is the one before it in rsa, and the first gets -1.
				m_ac[j] = (short)last;	// jの位置の数値を前のRSにする
				last = rsa[i];	// 次に進む
				if (m_ac[j] == -1) {
					// 先頭の場合
					continue;
				} else {
					// 先頭以外は前のRSとおしりをそれぞれあてがう
					m_ac[m_ac[j] * 2 + 1] = (short)rsa[i];
					m_ac[j + 1] = -1;
				}
			}
			return rsa[0];
		}

		/// <summary>
		/// RSの間をリンクして、先頭を返す
		/// </summary>
		/// <param name="rsa"></param>
		/// <returns></returns>
		static public int setAllRS_r(int[] rsa) {
			int a = setAllRS(QUABEREXLib.arrayreverse(rsa));
			return a;
		}
		/// <summary>
		/// 座標の変換 μｍからｃｍ
		/// </summary>
		/// <param name="um"></param>
		/// <returns>返還後の値</returns>
		static public int um2cm(long um) {
			// Integer division by Stk.dst2_m * 100000, the inverse of the scale setTrain
			// multiplies by.
			return (int)(um / Stk.dst2_m / 1000 / 10 / 10);
		}

		static public float um2cmf(long um) {
			return (float)((float)um / (double)Stk.dst2_m / 1000 / 10 / 10);
		}

		static public void resize(int i) {
			// New m_ac entries are -2, so they read as free slots. m_as4 keeps eight ints per RS.
			m_ac = QUABEREXLib.arrayresize(m_ac, i * 2, -2);
			m_ari = QUABEREXLib.arrayresize(m_ari, i * 2);
			m_arp = QUABEREXLib.arrayresize(m_arp, i * 2);
			m_az = QUABEREXLib.arrayresize(m_az, i * 2);
			m_ay = QUABEREXLib.arrayresize(m_ay, i * 2);
			m_ax = QUABEREXLib.arrayresize(m_ax, i * 2);
			m_as4 = QUABEREXLib.arrayresize(m_as4, i * 8);
		}

		/// <summary>
		/// RSが参照するAS-4情報を消去
		/// </summary>
		/// <param name="ri">RSのインデックス</param>
		static public void eraseAS4(int ri) {
			// m_as4 may be null or shorter than size() * 8, so it is grown before writing.
			if (m_as4 == null || m_as4.Length < (size() * 8)) {
				m_as4 = QUABEREXLib.arrayresize(m_as4, size() * 8);
			}

			for (int i = 0; i < 8; i++) {
				// All -1 makes the corners equal, so isAS4 returns 0.
				m_as4[ri * 8 + i] = -1;
			}
		}

		/// <summary>
		/// 先頭からn番目のRSのAS-4情報を消去
		/// </summary>
		/// <param name="st"></param>
		/// <param name="n"></param>
		static public void eraseAS4(int st, int n) {
			int i = getRSIndex(st, n);
			eraseAS4(i);
		}

		/// <summary>
		/// RSが参照するAS-4情報を設定
		/// </summary>
		/// <param name="ri">RSのインデックス</param>
		static public void setAS4(int ri, int[] syx) {
			// Free slots are ignored. syx must hold at least eight ints.
			if (isValid(ri) == 0) { return; }

			if (m_as4 == null || m_as4.Length < (size() * 8)) {
				m_as4 = QUABEREXLib.arrayresize(m_as4, size() * 8);
			}

			for (int i = 0; i < 8; i++) {
				m_as4[ri * 8 + i] = syx[i];
			}
		}

		/// <summary>
		/// 先頭からn番目のRSのAS-4情報を設定
		/// </summary>
		/// <param name="st"></param>
		/// <param name="n"></param>
		/// <param name="syx"></param>
		static public void setAS4(int st, int n, int[] syx) {
			int i = getRSIndex(st, n);
			setAS4(i, syx);
		}

		/// <summary>
		/// 全てのRSに時刻表情報を設定する
		/// </summary>
		/// <param name="st"></param>
		/// <param name="rb"></param>
		/// <param name="y"></param>
		/// <param name="x"></param>
		static public void setTrain(int st, int rb, int y, int x) {
			// The centimetre position is scaled by dst2_m * 100000 and moved back half a car, so
			// the given point is the middle of the first car.
			long p = Rail.getPos_cm_yx(rb, y, x) * Stk.dst2_m * 1000 * 100 - (Stk.rsetsu_s * 1000 / 2);
			int i = st;
			while (i != -1) {
				m_ari[i * 2] = (short)rb;
				m_ari[i * 2 + 1] = (short)rb;
				m_arp[i * 2] = p;
				m_arp[i * 2 + 1] = p + (Stk.rsetsu_s * 1000);
				// The next RS starts one car plus one coupler gap further on: with rsetsu_s 20 and
				// kansetsu_s 1, the starts are 21000 apart.
				p += (Stk.rsetsu_s * 1000 + Stk.kansetsu_s * 1000);
				i = m_ac[i * 2 + 1]; // 次のRSをインデックスに追加
			}
		}


		/// <returns>配列の要素数</returns>
		static public int size() { return m_ac.Length / 2; }
	}
