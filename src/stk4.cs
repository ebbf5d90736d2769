using System;

internal partial class MainCanvas : Canvas
{
    public DJFont m_fontM;
    public DJFont m_fontS;
    public DJFont m_fontT;
    public int RND_type, RND_count;

    public int m_iState, m_iWndBG, m_iWndTitleBG, m_iWndTitleMenu, m_iWndTitleHajime, m_iWndTitleChoMapSize, m_iWndTitleChoTimeScale, m_iWndTitleSonotaA, m_iWndTitleSonotaB, m_iWndTitleLogin, m_iWndCmd, m_iWndCRail, m_iWndCRSecchi, m_iWndCRKouka, m_iWndCRKFusetsu, m_iWndCTrain, m_iWndCStation, m_iWndCSignal, m_iWndCTochi, m_iWndCFunc, m_iWndCFCPut, m_iWndCFCBalance, m_iWndCFCFont, m_iWndCFCEtc, m_iWndDate, m_iWndFund, m_iWndTime, m_iWndMsg, m_iWndCoordinateM, m_iWndCoordinateR, m_iWndPointCmd, m_iWndFormCmd, m_iWndStationName, m_iWndStationNameS, m_iWndStationCmd, m_iWndStationState, m_iWndTrainCmd, m_iWndTrainState, m_iWndTrainStateB, m_iWndTrainStateC, m_iWndDiaM, m_iWndDiaTime, m_iWndCost, m_iWndTrainList, m_iWndRank, m_iWndYesNo, m_iWndBuyTrain, m_iWndEntryMain, m_iWndEntryCmd, m_iWndRankResultMain, m_iWndRankResultCmd, m_iMsgWait;
    public int m_bRepaint, m_bPaint, m_bNextFrame, m_bWaitNF, m_bSend, m_bLogin;
    public static int m_b2IME;
    public J_String m_sNickName;
    public int m_iIdx, m_iArrowY, m_iArrowX, m_iArrowR, m_bCmd, m_bCCost, m_bCRail, m_bCRSecchi, m_bCRKouka, m_bCRKFusetsu, m_bCStation, m_bCTrain, m_bCSignal, m_bCTochi, m_bCFunc, m_bCFCPut, m_bCFCBalance, m_bCFCFont, m_bCFCEtc, m_iCmdNow, m_iCmdPrm, m_bCursorM, m_bCursorR, m_iYesNoY, m_iSubCmdPos;
    public long m_sqwCost;
    public int m_iFZ, m_iFY, m_iFX, m_iFCY, m_iFCX, m_iNY, m_iNX, m_iVV, m_iVH, m_iFT, m_iDia, m_bPointDia, m_bPointCmd, m_bFormDia, m_bFormCmd, m_bStation, m_bTrainCmd, m_bBuyTrain, m_bYesNo;
    public int m_bDblClk, m_iDiaPos, m_iDiaPF, m_iDiaPS, m_bDiaC, m_iTrainIdx, m_bTrainLock, m_bTrainView, m_iTrainC, m_iTrainS, m_bTrain;
    public uint m_dwCount;
    public int m_iBeforeHour, m_iBeforeDay, m_iBeforeMonth, m_iBeforeYear, m_iBuyTrain, m_iBuyTrainCom, m_iBuyTrainClr;
    public uint m_dwLastRefresh;
    public long m_lSaveDT;
    public int m_iNextCount, m_iScanKeyCount;
    public byte m_bPutMap, m_bPutRail3D;
    public int m_iPutRailFY, m_iPutRailFX, m_iPutRailTY, m_iPutRailTX;
    public int m_bPutSketch;
    public byte m_bPutTrainStC;
    public int m_iPutTrainStC;

    public static int[] m_iaKA = new int[19];
    public static sbyte[] m_sbaKey = new sbyte[19];
    public static short[] m_swaKey = new short[19];
    public static readonly J_String m_sIME = new J_String();
    public sbyte[] m_sbaSelectRegion, m_sba, m_sbaMapTyp, m_sbaMapVal;
    public short[] m_swa, RndMap;
    public int[] m_sdwa, m_iaRailList, BuyTrainClr;
    public long[] m_la;

    public sbyte[] LoginID, LoginPass, Plugin;
    public sbyte m_sbVer;

    public int[] m_sdwaMapIdx;
    public readonly TUGrph m_tug = new TUGrph();
    public Transform m_trans;
    public Primitive m_prCursorA, m_prCursorB, m_prCursorW, m_prCursorM, m_prArrow, m_prSelectRegion, 
        m_prSea, m_prPlatform, m_prPfPillar, m_prStBuild, m_prTrain1, m_prTrain2, m_prRail1, m_prRail2, m_prRailE, 
        m_prPier, m_prSky, m_prGround, m_prRoadH, m_prRoadC;
    public Group m_grCursor, m_grTrain, m_grRailG, m_grRailE;
    public Model[] m_modelBuilding;
    public int m_iMouseY, m_iMouseX, m_iMouseL, m_iMouseLY, m_iMouseLX, m_iMouseLRCY, m_iMouseLRCX, m_iMouseR, m_iMouseWheel, m_bMouseMove, m_bMouseClick, m_bCursorMap;
    public unsafe HBITMAP__* m_hBMP;
    public int m_iBMPWidth, m_iBMPHeight, m_iBlockSize, m_iDiaSizeY, m_iDiaSizeX;

    public override unsafe void processIMEEvent(sbyte* s)
    {
        m_sIME.op_Assign(s);
        m_b2IME = 3;
    }

    public void initKey()
    {
        m_iaKA[0] = 131072;
        m_iaKA[1] = 524288;
        m_iaKA[2] = 65536;
        m_iaKA[3] = 262144;
        m_iaKA[4] = 1048576;
        m_iaKA[5] = 2097153;
        m_iaKA[6] = 1024;
        m_iaKA[7] = 2097152;
        m_iaKA[8] = 4194304;
        m_iaKA[9] = 1;
        m_iaKA[10] = 2;
        m_iaKA[11] = 4;
        m_iaKA[12] = 8;
        m_iaKA[13] = 16;
        m_iaKA[14] = 32;
        m_iaKA[15] = 64;
        m_iaKA[16] = 128;
        m_iaKA[17] = 256;
        m_iaKA[18] = 512;
    }

    /// <summary>
    /// Returns 0 while the canvas has no size. Fonts are reloaded only when the smaller screen side
    /// changes, otherwise 1 with no work.
    /// </summary>
    public byte initFont()
    {
        int iScr;
        if (getHeight() < getWidth())
        {
            iScr = getHeight();
        }
        else
        {
            iScr = getWidth();
        }
        byte num;
        if (iScr == 0)
        {
            num = 0;
        }
        else if (DJFont.m_iScr == iScr)
        {
            num = 1;
        }
        else
        {
            DJFont.m_iScr = iScr;
            m_fontM = DJFont.getFont(3);
            m_fontS = DJFont.getFont(2);
            m_fontT = DJFont.getFont(1);
            num = 1;
        }
        return num;
    }

    /// <summary>
    /// Polls the keypad once and updates the per-key state in m_sbaKey, using m_swaKey as a timer.
    /// States: 0 means released, 1 means pressed this call, 2 means held, and 3 means an
    /// auto-repeat fired this call. Returns the raw keypad bitmask.
    /// </summary>
    public int m_scanKey(int ms)
    {
        int key;
        int num = getKeypadState();
        int num1 = 0;
        while (num1 < 19)
        {
            // Key slot num1 is "down" when its mask in m_iaKA is set. Slot order matters: slots 0
            // to 3 are the movement keys and slots 4 and 5 are accept and cancel in every check
            // method below.
            if ((num & m_iaKA[num1]) != 0)
            {
                if (m_sbaKey[num1] != 0)
                {
                    m_swaKey[num1] = (short)(m_swaKey[num1] + ms);
                    // Held keys add the elapsed ms to the timer. The first press only sets state 1
                    // and zeroes the timer, so the hold time starts on the next poll.
                    m_sbaKey[num1] = 2;
                    // The first repeat fires after 144 ms held. The timer is then set back to 128,
                    // so later repeats fire every further 16 ms. Example: at 30 ms per poll, state
                    // 3 appears at 150 ms, then at 150+30 → timer 158 ≥ 144 again, and so on.
                    if (m_swaKey[num1] >= 144)
                    {
                        m_swaKey[num1] = 128;
                        m_sbaKey[num1] = 3;
                    }
                }
                else
                {
                    m_sbaKey[num1] = 1;
                    m_swaKey[num1] = 0;
                }
            }
            else
            {
                // The first released poll only zeroes a positive hold timer.
                if (m_swaKey[num1] > 0)
                {
                    m_swaKey[num1] = 0;
                }
                else
                {
                    // After that, the timer counts down into negative values to measure time since
                    // release. The step is capped at timer+32768, so the short stops at -32768
                    // instead of wrapping to positive.
                    if (ms < m_swaKey[num1] + 32768)
                    {
                        key = ms;
                    }
                    else
                    {
                        key = m_swaKey[num1] + 32768;
                    }
                    m_swaKey[num1] = (short)(m_swaKey[num1] - key);
                }
                // Release always ends in state 0, whatever the timer did.
                m_sbaKey[num1] = 0;
            }
            num1++;
        }
        key = num;
        return key;
    }

    /// <summary>
    /// C-style length: index of the first 0, or the whole array when there is none.
    /// </summary>
    public int m_strlen(sbyte[] a)
    {
        int num;
        int num1 = 0;
        while (num1 < a.Length)
        {
            if (a[num1] != 0)
            {
                num1++;
            }
            else
            {
                num = num1;
                return num;
            }
        }
        num = a.Length;
        return num;
    }

    /// <summary>
    /// Deterministic generator driven only by RND_type and RND_count, so a game seeded with the
    /// same two values produces the same map. The result is n-dependent and n must not be 0.
    /// </summary>
    public int RND_get(int n)
    {
        // Out-of-range counters are wrapped back, and the type is nudged by n so the sequence does
        // not repeat exactly.
        if (this.RND_count < 1 || this.RND_count > 2047)
        {
            this.RND_count = this.RND_count % 2047;
            this.RND_type = this.RND_type + n;
        }
        if (this.RND_type < 0 || this.RND_type > ushort.MaxValue)
        {
            this.RND_type = this.RND_type % ushort.MaxValue;
        }
        this.RND_count = this.RND_count + 1;
        // The count is advanced before and after the division, so successive calls divide by
        // different values.
        int num = (1561650090 - this.RND_type) / this.RND_count;
        this.RND_count = this.RND_count + n;
        return num % n;
    }

    public int abs(int n)
    {
        int num;
        if (n <= 0)
        {
            num = -n;
        }
        else
        {
            num = n;
        }
        return num;
    }

    /// <summary>
    /// Decimal digit count of |n|, capped at 12 for n ≥ 100000000000. 0 counts as 1 digit.
    /// </summary>
    public int getKeta(long n)
    {
        if (n < 0)
        {
            n = -n;
        }
        int num;
        if (n < 10)
        {
            num = 1;
        }
        else if (n < 100)
        {
            num = 2;
        }
        else if (n < 1000)
        {
            num = 3;
        }
        else if (n < 10000)
        {
            num = 4;
        }
        else if (n < 100000)
        {
            num = 5;
        }
        else if (n < 1000000)
        {
            num = 6;
        }
        else if (n < 10000000)
        {
            num = 7;
        }
        else if (n < 100000000)
        {
            num = 8;
        }
        else if (n < 1000000000)
        {
            num = 9;
        }
        else if (n < 10000000000)
        {
            num = 10;
        }
        else if (n >= 100000000000)
        {
            num = 12;
        }
        else
        {
            num = 11;
        }
        return num;
    }

    public int getKeta(int n)
    {
        return getKeta((long)n);
    }

    public int getSign(int n)
    {
        int num;
        if (n <= 0)
        {
            if (n >= 0)
            {
                num = 0;
            }
            else
            {
                num = -1;
            }
        }
        else
        {
            num = 1;
        }
        return num;
    }

    /// <summary>
    /// Counts set bits in the low byte only.
    /// </summary>
    public int countBitByte(int a)
    {
        int num = 0;
        if ((a & 1) == 1)
        {
            num++;
        }
        if ((a & 2) == 2)
        {
            num++;
        }
        if ((a & 4) == 4)
        {
            num++;
        }
        if ((a & 8) == 8)
        {
            num++;
        }
        if ((a & 16) == 16)
        {
            num++;
        }
        if ((a & 32) == 32)
        {
            num++;
        }
        if ((a & 64) == 64)
        {
            num++;
        }
        if ((a & 128) == 128)
        {
            num++;
        }
        return num;
    }

    /// <summary>
    /// Hex digit count of |n|, capped at 8.
    /// </summary>
    public int getKetaHex(long n)
    {
        if (n < 0)
        {
            n = -n;
        }
        int num;
        if (n < 16)
        {
            num = 1;
        }
        else if (n < 256)
        {
            num = 2;
        }
        else if (n < 4096)
        {
            num = 3;
        }
        else if (n < 65536)
        {
            num = 4;
        }
        else if (n < 1048576)
        {
            num = 5;
        }
        else if (n < 16777216)
        {
            num = 6;
        }
        else if (n >= 268435456)
        {
            num = 8;
        }
        else
        {
            num = 7;
        }
        return num;
    }

    /// <summary>
    /// 2 to the power n by repeated doubling. Any n &lt;= 0 gives 1, and n &gt;= 31 overflows int.
    /// </summary>
    public int pow_2(int n)
    {
        int num = 1;
        do
        {
            n += -1;
            if (n < 0)
            {
                break;
            }
            num *= 2;
        } while (true);
        return num;
    }

    /// <summary>
    /// Fixed-point 2^(n/8) scaled by 256. The whole octaves come from pow_2 and the fractional
    /// eighth from a small ratio (253/232 ≈ 1.0905, 239/169 ≈ 1.414, …). Example: n=12 → 512 ×
    /// 239/169 = 724 ≈ 256 × 2^1.5. Negative n leaves a negative remainder, which falls to the else
    /// branch.
    /// </summary>
    public int pow_2_8(int n)
    {
        int num = this.pow_2(n / 8) * 256;
        int num1 = n % 8;
        int num2 = num1;
        int num3;
        if (num2 == 1)
        {
            num3 = num * 253 / 232;
        }
        else if (num2 == 2)
        {
            num3 = num * 44 / 37;
        }
        else if (num2 == 3)
        {
            num3 = num * 83 / 64;
        }
        else if (num2 == 4)
        {
            num3 = num * 239 / 169;
        }
        else if (num2 == 5)
        {
            num3 = num * 128 / 83;
        }
        else if (num2 == 6)
        {
            num3 = num * 37 / 22;
        }
        else if (num2 == 7)
        {
            num3 = num * 255 / 139;
        }
        else
        {
            num3 = num;
        }
        return num3;
    }

    /// <summary>
    /// Sets bit ib of a packed bit array to d. Example: ib = 10 → byte 1, mask 4. d must be 0 or 1,
    /// since larger values spill into other bits.
    /// </summary>
    public void setABit(sbyte[] asb, int ib, int d)
    {
        int num = ib / 8;
        int num1 = 1 << ib % 8;
        asb[num] = (sbyte)(asb[num] & (255 - num1));
        asb[num] = (sbyte)(asb[num] | (num1 * d));
    }

    /// <summary>
    /// Copies s into a from off, padding with 0 up to len bytes. The overload with one string
    /// passes 65535 so the whole array is covered.
    /// </summary>
    public void setSByteA(sbyte[] a, int off, int len, J_String s)
    {
        int num;
        sbyte[] bytes = null;
        bytes = s.getBytes();
        for (num = 0; num < a.Length && len > 0; num++)
        {
            if (num >= bytes.Length)
            {
                a[num + off] = 0;
            }
            else
            {
                a[num + off] = bytes[num];
            }
            len--;
        }
    }

    public void setSByteA(sbyte[] a, J_String s)
    {
        J_String _s = new J_String(s);
        this.setSByteA(a, 0, 65535, _s);
    }

    /// <summary>
    /// Unpacks n bytes starting at i into n×8 entries of 0 or 1, lowest bit first.
    /// </summary>
    public sbyte[] toASBFromABit(sbyte[] asb, int i, int n)
    {
        int num;
        sbyte[] aSBFromBit = null;
        aSBFromBit = new sbyte[n * 8];
        for (num = 0; num < n; num++)
        {
            this.toASBFromBit(aSBFromBit, num * 8, asb[num + i]);
        }
        return aSBFromBit;
    }

    public void toASBFromBit(sbyte[] asb, int i, int bt)
    {
        for (int j = 0; j < 8; j++)
        {
            asb[i + j] = (sbyte)this.toBitFromByte(bt, j);
        }
    }

    public int toBitFromByte(int bt, int i)
    {
        int num = 1 << (i & 31);
        return (bt & num) / num;
    }

    public J_String toString(sbyte[] a)
    {
        return new J_String(a, 0, this.m_strlen(a));
    }

    /// <summary>
    /// Empties every object store and sets train and station limits to 50. The map arrays stay
    /// empty until setMapSize.
    /// </summary>
    public MainCanvas()
    {
        TUWnd2.init();
        m_sba = new sbyte[16];
        m_swa = new short[7];
        m_sdwa = new int[20];
        m_la = new long[5];
        RndMap = new short[64];
        Station.resize(0);
        StBuild.resize(0);
        FoBuild.resize(0);
        Form.resize(0);
        Train_rs.resize(0);
        Train.resize(0);
        Antenna.resize(0);
        Rail.resize(0);
        Building.resize(0);
        Heisoku.resize(0);
        Signal.resize(0);
        Bunki.init(256);
        this.BuyTrainClr = new int[47];
        this.LoginID = new sbyte[15];
        this.LoginPass = new sbyte[15];
        this.Plugin = new sbyte[6];
        m_sbaMapTyp = new sbyte[0];
        m_sdwaMapIdx = new int[0];
        m_sbaMapVal = new sbyte[0];
        m_sbaSelectRegion = new sbyte[0];
        Train.m_max = 50;
        Station.m_max = 50;
    }

    public unsafe void getPostHed(ref J_String a, sbyte* apl, sbyte* cmd, J_String prm)
    {
        TUFile.getPostHed(ref a, this.toString(this.LoginID), this.toString(this.LoginPass), new J_String(apl), new J_String(cmd), prm);
    }

    /// <summary>
    /// Every per-cell array is rows×cols and indexed y×cols+x.
    /// </summary>
    public void setMapSize(int y, int x)
    {
        this.m_swa[0] = (short)y;
        this.m_swa[1] = (short)x;
        Sub.init(this.m_swa[0], this.m_swa[1]);
        this.m_sbaMapTyp = new sbyte[this.m_swa[0] * this.m_swa[1]];
        this.m_sdwaMapIdx = new int[this.m_swa[0] * this.m_swa[1]];
        this.m_sbaMapVal = new sbyte[this.m_swa[0] * this.m_swa[1]];
        this.m_sbaSelectRegion = new sbyte[this.m_swa[0] * this.m_swa[1]];
    }

    /// <summary>
    /// Reserves a branch-point slot. Returns -1 when none are free. With s == 0 only the reserved
    /// index is returned. Otherwise the rails and blocks are split at the point before the branch
    /// is added.
    /// </summary>
    public int addPoint(int z, int y, int x, int d, int s)
    {
        int num;
        int num1 = Bunki.addIndex();
        int num2 = num1;
        if (num1 == -1)
        {
            num = -1;
        }
        else if (s == 0)
        {
            num = num2;
        }
        else
        {
            Rail.division(z, y, x);
            Heisoku.division(z, y, x);
            num = Bunki.add(z, y, x, d);
        }
        return num;
    }

    /// <summary>
    /// Advances the simulation by up to ms game milliseconds in event-sized steps and returns how
    /// much actually elapsed. The result can be less than ms when the loop stops to allow a
    /// repaint.
    /// </summary>
    public int advanceTrain(int ms)
    {
        int nF;
        int[] numArray;
        int num4 = 0;
        int num5 = 0;
        while (num4 < ms)
        {
            // After at least one step, stop once 500 ms of real time have passed since the last
            // refresh. This keeps a large ms from freezing the screen. nextFrame treats a short
            // return as "stop for now".
            if (num4 > 0 && GraphicsNative.timeGetTime() - this.m_dwLastRefresh >= 500)
            {
                this.m_bRepaint = 1;
                break;
            }
            else
            {
                // Each call advances to the next train event or 10 s clock boundary. numArray[0]
                // is the time used and the rest are indices of trains that need handling.
                numArray = this.advanceTrain_nextCount(ms - num4);
                num4 += numArray[0];
                num5 = 0;
                while (num5 < Train.size())
                {
                    // Only trains that are placed, not waiting (m_SP >= 0), not on the way, and
                    // that still have distance, speed or a pending form (m_NF < 0) are handled.
                    if (Train.isArrange(num5) != 0 && Train.m_SP[num5] >= 0 && Train.isOnTheWay(num5) == 0 && (Train.m_NP[num5] > 0 || Train.m_SP[num5] != 0 || Train.m_NF[num5] < 0))
                    {
                        // m_NF == -2 means the train has just left a form. m_NP was loaded with
                        // the form length in leave handling, so reaching zero means the train has
                        // cleared the platform and a new form search starts.
                        if (Train.m_NF[num5] == -2 && Train.m_NP[num5] <= 0)
                        {
                            Train.m_NF[num5] = -1;
                            Train.searchForm(num5);
                        }
                        else if (Train.m_NF[num5] >= 0 && Train.m_NP[num5] <= 0)
                        {
                            // m_NF >= 0 with no distance left means the train has reached form nF
                            // and must decide whether to stop.
                            nF = Train.m_NF[num5];
                            int diaTime = this.getDiaTime();
                            int dD = Form.getDD(nF, diaTime);
                            // The train passes without stopping when the timetable code for this
                            // slot is 4 or when the platform is shorter than the train.
                            if (dD == 4 || FoBuild.getFormTotalLength(nF) < Train.length_cm(num5))
                            {
                                Train.searchForm(num5);
                                if (num5 == this.m_iTrainIdx)
                                {
                                    this.m_bPutTrainStC = 0;
                                }
                            }
                            else
                            {
                                // Record the arrival first, then let passengers off at the form's
                                // station, then decide on reversing and the dwell time.
                                Train.arrive(num5, this.getDiaRecordTime(), nF);
                                this.trainGetOff(num5, Form.m_st[nF]);
                                // Reverse when the code's low three bits are 1 or the form is a
                                // stop form, so the train leaves the way it came.
                                if ((dD & 7) == 1 || Rail.isStopForm(nF) != 0)
                                {
                                    Train.reverse(num5, 0);
                                }
                                // Code 2 dwells 30 s and code 3 dwells 300 s. The wait is stored
                                // as a negative m_SP that counts up to zero in
                                // advanceTrain_nextCount.
                                if (dD == 2)
                                {
                                    Train.m_SP[num5] = -30000;
                                }
                                else if (dD == 3)
                                {
                                    Train.m_SP[num5] = -300000;
                                }
                                else
                                {
                                    // Otherwise scan forward slot by slot (wrapping at 144) for
                                    // the next slot coded 2 or higher, which is the next
                                    // departure. The loop assumes such a slot exists in the form's
                                    // 144 entries.
                                    int num8;
                                    do
                                    {
                                        num8 = diaTime % 144;
                                        dD = Form.getDD(nF, num8);
                                        diaTime++;
                                    }
                                    while (dD < 2);
                                    // For code 4, step back one slot, because the increment inside
                                    // the loop has already gone one past the match.
                                    if (dD == 4)
                                    {
                                        diaTime--;
                                    }
                                    // The wait is the current time of day minus the start of the
                                    // chosen slot (slot × 600000 ms), which is negative when the
                                    // slot is ahead. Example: 08:05 is 29100000 ms. Slot 49 is
                                    // 29400000, so the raw value is -300000 before the per-code
                                    // offset.
                                    Train.m_SP[num5] = (int)(this.m_la[0] % 86400000 - (long)diaTime * 1000 * 60 * 10);
                                    if (dD == 2)
                                    {
                                        Train.m_SP[num5] = Train.m_SP[num5] + 570000;
                                    }
                                    if (dD == 3)
                                    {
                                        Train.m_SP[num5] = Train.m_SP[num5] + 300000;
                                    }
                                    // Never wait less than 30 s, even when the target slot is
                                    // already due or past.
                                    if (-30000 < Train.m_SP[num5])
                                    {
                                        Train.m_SP[num5] = -30000;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Take the end of the train's current rail. Toggling bit 16384 turns
                            // it into the connection side used by Rail.getConnect. Connection 0 is
                            // the default continuation and 1 is the branch.
                            int rI = Train.getRI(num5, 0) ^ 16384;
                            int connect = Rail.getConnect(rI, 0);
                            int num10 = Rail.getConnect(rI, 1);
                            // A dead end makes the train reverse. A single connection is followed
                            // directly. At a branch, Bunki.isStraight for the current slot chooses
                            // between the two.
                            if (connect < 0)
                            {
                                Train.reverse(num5, 1);
                            }
                            else
                            {
                                if (num10 < 0)
                                {
                                    this.moveRail(num5, connect);
                                }
                                else if (Bunki.isStraight(Rail.getEndZYX(rI), this.getDiaTime()) == 0)
                                {
                                    this.moveRail(num5, num10);
                                }
                                else
                                {
                                    this.moveRail(num5, connect);
                                }
                            }
                        }
                    }
                    num5++;
                }
            }
        }
        // Request a repaint only if at least 16 ms of real time passed since the last refresh.
        if (GraphicsNative.timeGetTime() - this.m_dwLastRefresh >= 16)
        {
            this.m_bRepaint = 1;
        }
        // Running costs build up in m_la[2] in units of 1/300000. Only whole units are charged and
        // the rest is carried forward. Example: 750000 charges 2 and leaves 150000.
        this.addFund(-this.m_la[2] / 300000);
        this.m_la[2] = this.m_la[2] % 300000;
        return num4;
    }

    /// <summary>
    /// Moves train ti onto rail rb, which arrives with bit 16384 set from the caller and is toggled
    /// back here. When the followed train enters a mapped cell, the train state window is updated.
    /// </summary>
    public void moveRail(int ti, int rb)
    {
        Train.moveRail(ti, rb ^ 16384);
        if (ti == this.m_iTrainIdx && Train.m_NF[ti] != -2)
        {
            // Rail Y and X are in R units (100 per cell), so dividing by 100 gives the map cell. A
            // negative map index clears the station caption.
            int num = Train.getRY(ti, 0) / 100;
            int rX = Train.getRX(ti, 0) / 100;
            int mapIdx = this.getMapIdx(num, rX);
            if (mapIdx < 0)
            {
                this.m_bPutTrainStC = 0;
            }
            else
            {
                this.setTrainStateC(ti, mapIdx);
            }
        }
    }

    /// <summary>
    /// Lets passengers off train n at station st. Each train has 16 passenger groups at n*16+k.
    /// Each group holds H and O counts and the station it boarded at (m_aSS). A group with H+O == 0
    /// ends the list.
    /// </summary>
    public void trainGetOff(int n, int st)
    {
        int num;
        for (int num1 = 0; num1 < 16; num1++)
        {
            num = n * 16 + num1;
            int num2 = Train.m_aPaH[num];
            int num3 = Train.m_aPaO[num];
            if (num2 + num3 == 0)
            {
                break;
            }
            int num4 = Train.m_aSS[num];
            int num5 = this.distance(num4, st);
            // Passengers going back to the station they boarded at are removed from the train and
            // taken off that station's pending counts, which are floored at 0.
            if (st == num4)
            {
                Station.m_PDH[num4] = Station.m_PDH[num4] - num2;
                if (0 > Station.m_PDH[num4])
                {
                    Station.m_PDH[num4] = 0;
                }
                Station.m_PDO[num4] = Station.m_PDO[num4] - num3;
                if (0 > Station.m_PDO[num4])
                {
                    Station.m_PDO[num4] = 0;
                }
            }
            else
            {
                // Groups that have travelled fewer than 6 map cells (straight-line distance) stay
                // on board.
                if (num5 < 6)
                {
                    continue;
                }
                // H passengers are placed on cells of kind 0 and O passengers on kind 1 around the
                // destination. Any that find no room stay on board.
                int num8 = this.trainGetOff_main(st, 0, num2);
                int num9 = this.trainGetOff_main(st, 1, num3);
                Train.m_aPaH[num] = (short)(Train.m_aPaH[num] - num8);
                Train.m_aPaO[num] = (short)(Train.m_aPaO[num] - num9);
                Station.m_PTM[num4] = Station.m_PTM[num4] + (num8 + num9);
                Station.m_PTM[st] = Station.m_PTM[st] + (num8 + num9);
                // Each end station books the delivered passengers crosswise: the origin gets H and
                // the destination gets O for num8, and the reverse for num9.
                Station.m_PDH[num4] = Station.m_PDH[num4] + num8;
                Station.m_PDH[st] = Station.m_PDH[st] + num9;
                Station.m_PDO[num4] = Station.m_PDO[num4] + num9;
                Station.m_PDO[st] = Station.m_PDO[st] + num8;
                // Fare is distance × passengers / 5, added to funds directly. It is stored ×300000
                // in the income totals, the same scale advanceTrain_nextCount uses when it
                // subtracts running costs. Example: 10 cells × 12 passengers → 24.
                int num10 = num5 * (num8 + num9) / 5;
                this.addFund(num10);
                Train.m_IncomeD[n] = Train.m_IncomeD[n] + num10 * 300000;
                Train.m_IncomeM[n] = Train.m_IncomeM[n] + num10 * 300000;
                Train.m_IncomeY[n] = Train.m_IncomeY[n] + num10 * 300000;
                // A partly emptied group stays in its slot. An emptied group falls through and is
                // removed.
                if (Train.m_aPaH[num] + Train.m_aPaO[num] > 0)
                {
                    continue;
                }
            }
            // Remove slot num1 by shifting later groups down one place. The last slot's counts are
            // zeroed so it reads as the end marker. num1 is decremented so the group moved into
            // this slot is examined next.
            int num11 = num1;
            while (num11 < 15)
            {
                int num12 = n * 16 + num11;
                Train.m_aSS[num12] = Train.m_aSS[num12 + 1];
                Train.m_aPaO[num12] = Train.m_aPaO[num12 + 1];
                Train.m_aPaH[num12] = Train.m_aPaH[num12 + 1];
                num11++;
            }
            Train.m_aPaO[n * 16 + 15] = 0;
            Train.m_aPaH[n * 16 + 15] = 0;
            num1--;
        }
    }

    /// <summary>
    /// Places up to p passengers of kind t on map cells in rings of growing Manhattan radius 0 to
    /// 15 around station s. Returns how many were placed. Each ring visits cells with |dy|+|dx| =
    /// i. The mirrored X is skipped when the offset is 0 to avoid visiting a cell twice.
    /// </summary>
    public int trainGetOff_main(int s, int t, int p)
    {
        int num;
        int num1 = p;
        int num2 = Station.m_y[s];
        int num3 = Station.m_x[s];
        for (int i = 0; i < 16; i++)
        {
            for (int j = -i; j <= i; j++)
            {
                // Return as soon as everyone is placed, so the outer rings are not touched and
                // they are not given random draws or building counts.
                if (num1 == 0)
                {
                    num = p - num1;
                    return num;
                }
                int num4 = this.abs(j) - i;
                num1 -= this.trainGetOff_main_main(num2 + j, num3 + num4, i, t, num1);
                if (num4 != 0 && num1 > 0)
                {
                    num1 -= this.trainGetOff_main_main(num2 + j, num3 - num4, i, t, num1);
                }
            }
        }
        num = p - num1;
        return num;
    }

    public byte isMapRoad(int t)
    {
        byte num;
        if (t == 5)
        {
            num = 1;
        }
        else if (t == 6)
        {
            num = 1;
        }
        else if (t == 7)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Returns how many of pe passengers cell (y,x) absorbs for kind pt, at ring distance l. Cell
    /// types 9 to 20 are kind-0 buildings and 21 to 32 are kind-1 buildings. The offset from the
    /// range start is the building level.
    /// </summary>
    public int trainGetOff_main_main(int y, int x, int l, int pt, int pe)
    {
        int landValue;
        int mapTyp = this.getMapTyp(y, x);
        int num = 0;
        int num1 = -1;
        if (mapTyp >= 9 && mapTyp <= 20)
        {
            num1 = 0;
            num = mapTyp - 9;
        }
        if (mapTyp >= 21 && mapTyp <= 32)
        {
            num1 = 1;
            num = mapTyp - 21;
        }
        if (num1 == -1)
        {
            // Non-building cells accept only kind 1: road cells take at most 1 and station cells
            // (type 8) at most 5.
            if (pt == 1)
            {
                if (this.isMapRoad(mapTyp) != 0)
                {
                    if (1 < pe)
                    {
                        landValue = 1;
                    }
                    else
                    {
                        landValue = pe;
                    }
                    return landValue;
                }
                else if (mapTyp == 8)
                {
                    if (5 < pe)
                    {
                        landValue = 5;
                    }
                    else
                    {
                        landValue = pe;
                    }
                    return landValue;
                }
            }
            landValue = 0;
        }
        else
        {
            // Building capacity grows with free room (100 minus current occupancy), doubles per
            // level, and shrinks with distance. It is divided by a random 128 to 159. Example:
            // occupancy 20, level 2, ring 3 → 80×4×13/140 = 29.
            landValue = (100 - this.getBuildingIn(y, x)) * this.pow_2(num) * (16 - l) / (this.RND_get(32) + 128);
            if (landValue > pe)
            {
                landValue = pe;
            }
            // A building of the same kind as the passengers takes only 1/16 of that amount.
            if (num1 == pt)
            {
                landValue /= 16;
            }
            if (landValue <= 0)
            {
                landValue = 0;
            }
            else
            {
                // Occupancy rises by about 8/2^level per passenger plus 1, so higher buildings
                // fill more slowly.
                this.addBuildingIn(y, x, (landValue * 8 / this.pow_2(num)) + 1);
            }
        }
        return landValue;
    }

    /// <summary>
    /// Advances the clock in sub-steps and returns [elapsed, train indices…]. It stops at the first
    /// sub-step that produces a train event or lands on a multiple of 10000 ms. The array is
    /// trimmed to the number of events found.
    /// </summary>
    public int[] advanceTrain_nextCount(int ms)
    {
        int num;
        int num4;
        int sP;
        int num2;
        int num5;
        int num3 = 0;
        int[] numArray1 = new int[Train.size() + 1];
        while (ms > 0)
        {
            // Never step past the next 10 s clock boundary. Example: m_la[0] = 123456 → at most
            // 6544 ms. Train.researchNextCount may shorten the step further to the next train
            // event.
            num = 10000 - (int)(this.m_la[0] % 10000);
            if (num < ms)
            {
                num4 = num;
            }
            else
            {
                num4 = ms;
            }
            num = Train.researchNextCount(num4);
            ms -= num;
            this.m_la[0] = this.m_la[0] + (long)num;
            numArray1[0] = numArray1[0] + num;
            for (int i = 0; i < Train.size(); i++)
            {
                if (Train.isArrange(i) == 0)
                {
                    continue;
                }
                sP = Train.m_SP[i];
                // A negative m_SP is a dwell countdown. Exactly reaching 0 makes the train depart:
                // record it, board passengers, and load the form length to clear in m_NP. m_NF =
                // -2 marks "leaving form".
                if (sP < 0)
                {
                    Train.m_SP[i] = Train.m_SP[i] + num;
                    if (Train.m_SP[i] == 0)
                    {
                        if (Train.m_NF[i] >= 0)
                        {
                            Train.leave(i, this.getDiaRecordTime());
                            this.takeTrain(i);
                            Train.m_NP[i] = FoBuild.getFormTotalLength_um(Train.m_NF[i]);
                            Train.m_NF[i] = -2;
                            if (i == this.m_iTrainIdx)
                            {
                                this.m_bPutTrainStC = 0;
                            }
                        }
                        // A train that reaches zero is reported as an event even when it had no
                        // form (m_NF < 0), so the caller searches for one.
                        num3++;
                        numArray1[num3] = i;
                    }
                }
                else
                {
                    num2 = 0;
                    // The headroom to top speed decides whether the train accelerates this step.
                    // Running cost is base speed/100 plus 10 per car, and it is five times higher
                    // while accelerating.
                    int maxSP_um = Train.getMaxSP_um(i) - sP;
                    int cost = Train.getMaxSP_km(i) / 100 + (Train.m_rc[i] + 1) * 10;
                    if (maxSP_um > 0)
                    {
                        num2 = Train.getAcceleration(i);
                        cost *= 5;
                        // Speed rises by acceleration × dt but never above the train's maximum.
                        if (Train.getMaxSP_um(i) < sP + (num2 * num))
                        {
                            num5 = Train.getMaxSP_um(i);
                        }
                        else
                        {
                            num5 = sP + (num2 * num);
                        }
                        Train.m_SP[i] = num5;
                    }
                    // The distance uses the speed at the start of the step plus the acceleration
                    // term v·t + a·t²/2, computed in long to avoid int overflow on long steps.
                    if (Train.advance(i, (long)sP * (long)num + (long)num2 * (long)num * num / 2L) != 0)
                    {
                        num3++;
                        numArray1[num3] = i;
                    }
                    // The cost goes to the shared accumulator that advanceTrain settles in units
                    // of 300000, and the same scaled amount is taken off each income period.
                    this.m_la[2] = this.m_la[2] + (cost * num);
                    Train.m_IncomeD[i] = Train.m_IncomeD[i] - (cost * num);
                    Train.m_IncomeM[i] = Train.m_IncomeM[i] - (cost * num);
                    Train.m_IncomeY[i] = Train.m_IncomeY[i] - (cost * num);
                }
            }
            if (num3 > 0 || this.m_la[0] % 10000 == 0)
            {
                break;
            }
        }
        return QUABEREXLib.arrayresize(numArray1, num3 + 1);
    }

    /// <summary>
    /// The odd-v constant is about 1.414 times the even one (814587/576000), so odd v takes that
    /// much longer for the same s. s must not be 0.
    /// </summary>
    public int advanceTrain_timeRequired(int v, int s)
    {
        int num;
        if ((v & 1) != 1)
        {
            num = 576000 / s;
        }
        else
        {
            num = 814587 / s;
        }
        return num;
    }

    /// <summary>
    /// am holds (y,x) pairs, so its length must be even. Each cell becomes type 4 with map index -1
    /// whether or not it cost anything. Only priced cells charge funds and add their land value to
    /// the asset total m_la[3].
    /// </summary>
    public void buyTochi(int[] am)
    {
        int num1 = 0;
        while (num1 < am.Length)
        {
            int price = this.getPrice(am[num1], am[num1 + 1]);
            this.setMapTyp(am[num1], am[num1 + 1], 4, -1);
            if (price == 0)
            {
                num1 += 2;
            }
            else
            {
                this.addFund(-price);
                this.m_la[3] = this.m_la[3] + (long)this.getLandValue(am[num1], am[num1 + 1]);
                num1 += 2;
            }
        }
    }

    /// <summary>
    /// Buys the rectangle from the start cell to the cursor. Mode 0 sets every buyable cell to type
    /// 0 and totals the price in m_sqwCost, which is then charged and added to assets.
    /// </summary>
    public void buyTochi()
    {
        this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], 0);
        this.m_la[3] = this.m_la[3] + this.m_sqwCost;
        this.addFund(-this.m_sqwCost);
    }

    /// <summary>
    /// Mode -3 turns every type-0 cell in the rectangle into type 1 and totals their land value.
    /// The seller gets 95% back and the assets drop by the full value.
    /// </summary>
    public void sellTochi()
    {
        this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -3);
        this.m_la[3] = this.m_la[3] - this.m_sqwCost;
        this.addFund(this.m_sqwCost * 95 / 100);
    }

    /// <summary>
    /// Affordability counts funds plus asset value (m_la[1]+m_la[3]), so funds may go negative
    /// after the purchase. Returns 1 only when Train.add succeeds.
    /// </summary>
    public byte buyTrain()
    {
        int costTrain = this.getCostTrain(this.m_iBuyTrain, this.m_iBuyTrainCom + 1);
        byte num;
        if (this.m_la[1] + this.m_la[3] < (long)costTrain)
        {
            num = 0;
        }
        else
        {
            int iTrainC = this.m_iTrainC + this.m_iTrainS;
            byte num1;
            if (Train.add(iTrainC, this.m_iBuyTrain, this.BuyTrainClr[this.m_iBuyTrain], this.m_iBuyTrainCom + 1) < 0)
            {
                num1 = 0;
            }
            else
            {
                // A bought train adds 80% of its price to assets. sellTrain removes the same 80%
                // and refunds 70%.
                this.m_la[3] = this.m_la[3] + (costTrain * 8 / 10);
                this.addFund(-costTrain);
                num1 = 1;
            }
            num = num1;
        }
        return num;
    }

    /// <summary>
    /// Price per car is 20000 × 2^(n/4), rounded down by the fixed-point steps. Example: n=0 →
    /// 256×20000/256000 = 20 → 20000 per car. n=4 → pow_2_8(8) = 512 → 40000 per car.
    /// </summary>
    public int getCostTrain(int n, int c)
    {
        return (int)(this.pow_2_8(n * 2) * 20000L / 256000L * 1000L * c);
    }

    public void sellTrain(int n)
    {
        int costTrain = this.getCostTrain(Train.m_Typ[n], Train.m_rc[n]);
        this.m_la[3] = this.m_la[3] - (costTrain * 8 / 10);
        this.addFund(costTrain * 7 / 10);
        Train.sell(n);
    }

    /// <summary>
    /// Any new movement key advances the arrow to the next direction pair in allDVYX, wrapping to
    /// the first. Returns 1 for accept, -1 for cancel and 0 otherwise.
    /// </summary>
    public int checkArrowKey()
    {
        int[] allDVYX;
        if (m_sbaKey[0] == 1 || m_sbaKey[1] == 1 || m_sbaKey[2] == 1 || m_sbaKey[3] == 1)
        {
            if (this.m_iArrowR < 0)
            {
                allDVYX = Rail.getAllDVYX(this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16]);
            }
            else
            {
                allDVYX = Rail.getAllDVYX(this.m_iArrowR);
            }
            int num = 2 + QUABEREXLib.searchIndex2(allDVYX, this.m_iArrowY, this.m_iArrowX);
            int num1 = num;
            if (num == allDVYX.Length)
            {
                num1 = 0;
            }
            this.m_iArrowY = allDVYX[num1];
            this.m_iArrowX = allDVYX[num1 + 1];
            this.repaint();
        }
        int num2;
        if (m_sbaKey[4] == 1)
        {
            num2 = 1;
        }
        else if (m_sbaKey[5] != 1)
        {
            num2 = 0;
        }
        else
        {
            num2 = -1;
        }
        return num2;
    }

    public int checkCursorKeyM(int ms)
    {
        int num;
        int num1;
        int num2;
        // m_sba[5] is the view mode (0 is 2D; 1, 2 and 3 are set by toTV, toQV and to3D). In modes
        // 2 and up the cursor moves smoothly in m_sdwa[12]/[13], which hold map position ×1000 per
        // cell. Speed scales with elapsed ms, m_swa[2] and the direction table for the current
        // camera angle.
        if (this.m_sba[5] >= 2)
        {
            if (m_sbaKey[0] > 0)
            {
                this.m_sdwa[12] = this.m_sdwa[12] - ((this.m_swa[2] * ms) * this.get3DVY());
                this.m_sdwa[13] = this.m_sdwa[13] - ((this.m_swa[2] * ms) * this.get3DVX());
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (m_sbaKey[1] > 0)
            {
                this.m_sdwa[12] = this.m_sdwa[12] + ((this.m_swa[2] * ms) * this.get3DVY());
                this.m_sdwa[13] = this.m_sdwa[13] + ((this.m_swa[2] * ms) * this.get3DVX());
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (m_sbaKey[2] > 0)
            {
                this.m_sdwa[12] = this.m_sdwa[12] - ((this.m_swa[2] * ms) * this.get3DVX());
                this.m_sdwa[13] = this.m_sdwa[13] + ((this.m_swa[2] * ms) * this.get3DVY());
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (m_sbaKey[3] > 0)
            {
                this.m_sdwa[12] = this.m_sdwa[12] + ((this.m_swa[2] * ms) * this.get3DVX());
                this.m_sdwa[13] = this.m_sdwa[13] - ((this.m_swa[2] * ms) * this.get3DVY());
                this.m_iMsgWait = 0;
                this.repaint();
            }
            // Clamp the smooth cursor to [0, cells×1000-1] on each axis. The -1 keeps the derived
            // cell index in m_swa[4]/[5] below the row and column counts.
            if (0 <= this.m_sdwa[12])
            {
                num = this.m_sdwa[12];
            }
            else
            {
                num = 0;
            }
            this.m_sdwa[12] = num;
            if (0 <= this.m_sdwa[13])
            {
                num1 = this.m_sdwa[13];
            }
            else
            {
                num1 = 0;
            }
            this.m_sdwa[13] = num1;
            if (((this.m_swa[0] * 10) * 100) - 1 < this.m_sdwa[12])
            {
                num2 = ((this.m_swa[0] * 10) * 100) - 1;
            }
            else
            {
                num2 = this.m_sdwa[12];
            }
            this.m_sdwa[12] = num2;
            if (((this.m_swa[1] * 10) * 100) - 1 >= this.m_sdwa[13])
            {
                num = this.m_sdwa[13];
            }
            else
            {
                num = ((this.m_swa[1] * 10) * 100) - 1;
            }
            this.m_sdwa[13] = num;
            // Derive the cell from the fine position. Example: 12345/10/100 = cell 12.
            this.m_swa[4] = (short)((int)this.m_sdwa[12] / 10 / 100);
            this.m_swa[5] = (short)((int)this.m_sdwa[13] / 10 / 100);
        }
        else
        {
            // "& 1" is true for state 1 (new press) and state 3 (repeat), so a held key steps the
            // cursor once, pauses, then repeats. Checks written as "== 1" fire only on the first
            // press, and "> 0" fires on every poll while held.
            if ((m_sbaKey[0] & 1) == 1)
            {
                if (this.m_swa[4] + 1 < this.m_swa[0])
                {
                    this.m_swa[4] = (short)(this.m_swa[4] + 1);
                    // Moving the cursor near the bottom margin (font height plus one block)
                    // scrolls the view centre m_sdwa[17] by one cell, which is 100 R units.
                    if (this.getCursorY(this.m_swa[4]) >= ((this.getHeight() - this.getFontSize()) - this.m_iBlockSize))
                    {
                        this.m_sdwa[17] = this.m_sdwa[17] + 100;
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((m_sbaKey[1] & 1) == 1)
            {
                if (this.m_swa[4] > 0)
                {
                    this.m_swa[4] = (short)(this.m_swa[4] - 1);
                    // The top margin grows by two font heights for each unit in the low two bits
                    // of m_sba[4], so the cursor stays clear of title rows.
                    int num3 = this.m_sba[4] & 3;
                    num3 = num3 * (this.getFontSize() * 2);
                    if (this.getCursorY(this.m_swa[4]) < (num3 + this.getFontSize()))
                    {
                        this.m_sdwa[17] = this.m_sdwa[17] - 100;
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((m_sbaKey[2] & 1) == 1)
            {
                if (this.m_swa[5] > 0)
                {
                    this.m_swa[5] = (short)(this.m_swa[5] - 1);
                    if (this.getCursorX(this.m_swa[5]) < this.m_iBlockSize)
                    {
                        this.m_sdwa[18] = this.m_sdwa[18] - 100;
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((m_sbaKey[3] & 1) == 1)
            {
                if (this.m_swa[5] + 1 < this.m_swa[1])
                {
                    this.m_swa[5] = (short)(this.m_swa[5] + 1);
                    if (this.getCursorX(this.m_swa[5]) > (this.getWidth() - (this.m_iBlockSize * 2)))
                    {
                        this.m_sdwa[18] = this.m_sdwa[18] + 100;
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (this.m_bMouseMove != 0)
            {
                this.m_bMouseMove = 0;
                // Mouse Y is flipped (height-1-y) before converting, because the map's screen Y
                // grows upward while mouse Y grows downward.
                this.m_swa[4] = (short)this.getMYfromSY((this.getHeight() - this.m_iMouseY) - 1);
                this.m_swa[5] = (short)this.getMXfromSX(this.m_iMouseX);
                this.repaint();
            }
            // In 2D the fine 3D position is resynced from the cell, so switching views keeps the
            // cursor in place.
            this.m_sdwa[12] = (this.m_swa[4] * 10) * 100;
            this.m_sdwa[13] = (this.m_swa[5] * 10) * 100;
        }
        // m_iMouseL > 1 is treated as a drag. The view centre follows the mouse delta from the
        // press point, converted from pixels to R units (100 per block). X is subtracted the other
        // way round because the view moves opposite to the drag.
        if (this.m_iMouseL > 1 && this.m_bCursorMap != 0)
        {
            num2 = this.m_iMouseLRCY + ((this.m_iMouseY - this.m_iMouseLY) * 100) / this.m_iBlockSize;
            int num4 = this.m_iMouseLRCX + ((this.m_iMouseLX - this.m_iMouseX) * 100) / this.m_iBlockSize;
            if (this.m_sdwa[17] != num2 || this.m_sdwa[18] != num4)
            {
                this.m_sdwa[17] = num2;
                this.m_sdwa[18] = num4;
                this.repaint();
            }
        }
        // Returns 1 for accept (key or click), -1 for cancel, and 0 otherwise. Function keys are
        // only checked when neither accept nor cancel fired.
        if (m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
        {
            this.m_iMsgWait = 0;
            num = 1;
        }
        else if (m_sbaKey[5] == 1 || this.m_iMouseR == 1)
        {
            this.m_iMsgWait = 0;
            num = -1;
        }
        else
        {
            this.checkFunctionKey();
            num = 0;
        }
        return num;
    }

    public int checkCursorKeyR(int ms)
    {
        int num;
        int num1;
        int num2;
        if (this.m_sba[5] >= 2)
        {
            if (m_sbaKey[0] > 0)
            {
                this.m_sdwa[12] = this.m_sdwa[12] - ((this.m_swa[2] * ms) * this.get3DVY());
                this.m_sdwa[13] = this.m_sdwa[13] - ((this.m_swa[2] * ms) * this.get3DVX());
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (m_sbaKey[1] > 0)
            {
                this.m_sdwa[12] = this.m_sdwa[12] + ((this.m_swa[2] * ms) * this.get3DVY());
                this.m_sdwa[13] = this.m_sdwa[13] + ((this.m_swa[2] * ms) * this.get3DVX());
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (m_sbaKey[2] > 0)
            {
                this.m_sdwa[12] = this.m_sdwa[12] - ((this.m_swa[2] * ms) * this.get3DVX());
                this.m_sdwa[13] = this.m_sdwa[13] + ((this.m_swa[2] * ms) * this.get3DVY());
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (m_sbaKey[3] > 0)
            {
                this.m_sdwa[12] = this.m_sdwa[12] + ((this.m_swa[2] * ms) * this.get3DVX());
                this.m_sdwa[13] = this.m_sdwa[13] - ((this.m_swa[2] * ms) * this.get3DVY());
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (0 <= this.m_sdwa[12])
            {
                num = this.m_sdwa[12];
            }
            else
            {
                num = 0;
            }
            this.m_sdwa[12] = num;
            if (0 <= this.m_sdwa[13])
            {
                num1 = this.m_sdwa[13];
            }
            else
            {
                num1 = 0;
            }
            this.m_sdwa[13] = num1;
            if (((this.m_swa[0] * 10) * 100) - 1 < this.m_sdwa[12])
            {
                num2 = ((this.m_swa[0] * 10) * 100) - 1;
            }
            else
            {
                num2 = this.m_sdwa[12];
            }
            this.m_sdwa[12] = num2;
            if (((this.m_swa[1] * 10) * 100) - 1 >= this.m_sdwa[13])
            {
                num = this.m_sdwa[13];
            }
            else
            {
                num = ((this.m_swa[1] * 10) * 100) - 1;
            }
            this.m_sdwa[13] = num;
            this.m_swa[4] = (short)((int)this.m_sdwa[12] / 10 / 100);
            this.m_swa[5] = (short)((int)this.m_sdwa[13] / 10 / 100);
            // Snap the fine position to the nearest rail grid point (multiples of 100 R). Example:
            // m_sdwa[12] = 12345 → 1234 + 50 = 1284 → 12 → 1200.
            this.m_sdwa[15] = ((((int)this.m_sdwa[12] / 10) + 50) / 100) * 100;
            this.m_sdwa[16] = ((((int)this.m_sdwa[13] / 10) + 50) / 100) * 100;
        }
        else
        {
            if ((m_sbaKey[0] & 1) == 1)
            {
                // Rail grid points run from 0 to rows×100 inclusive, one more than the number of
                // cells, so the bound uses <= here.
                if (this.m_sdwa[15] + 100 <= (this.m_swa[0] * 100))
                {
                    this.m_sdwa[15] = this.m_sdwa[15] + 100;
                    if (this.getSYfromRY(this.m_sdwa[15]) >= ((this.getHeight() - this.getFontSize()) - this.m_iBlockSize))
                    {
                        this.m_sdwa[17] = this.m_sdwa[17] + 100;
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((m_sbaKey[1] & 1) == 1)
            {
                if (this.m_sdwa[15] > 0)
                {
                    this.m_sdwa[15] = this.m_sdwa[15] - 100;
                    int num3 = this.m_sba[4] & 3;
                    num3 = num3 * (this.getFontSize() * 2);
                    if (this.getSYfromRY(this.m_sdwa[15]) < (num3 + this.getFontSize()))
                    {
                        this.m_sdwa[17] = this.m_sdwa[17] - 100;
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((m_sbaKey[2] & 1) == 1)
            {
                if (this.m_sdwa[16] > 0)
                {
                    this.m_sdwa[16] = this.m_sdwa[16] - 100;
                    if (this.getSXfromRX(this.m_sdwa[16]) < this.m_iBlockSize)
                    {
                        this.m_sdwa[18] = this.m_sdwa[18] - 100;
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((m_sbaKey[3] & 1) == 1)
            {
                // "+50 <" gives the same inclusive limit of cols×100 on the X axis, because the
                // point moves in steps of 100.
                if (this.m_sdwa[16] + 50 < (this.m_swa[1] * 100))
                {
                    this.m_sdwa[16] = this.m_sdwa[16] + 100;
                    if (this.getSXfromRX(this.m_sdwa[16]) > (this.getWidth() - (this.m_iBlockSize * 2)))
                    {
                        this.m_sdwa[18] = this.m_sdwa[18] + 100;
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (this.m_bMouseMove != 0)
            {
                this.m_bMouseMove = 0;
                int rYfromSY = this.getRYfromSY((this.getHeight() - this.m_iMouseY) - 1);
                int rXfromSX = this.getRXfromSX(this.m_iMouseX);
                this.m_sdwa[15] = ((rYfromSY + 50) / 100) * 100;
                this.m_sdwa[16] = ((rXfromSX + 50) / 100) * 100;
                this.repaint();
            }
            // The cell cursor and fine 3D position are derived from the rail point, so all three
            // cursor forms stay consistent.
            this.m_swa[4] = (short)(this.m_sdwa[15] / 100);
            this.m_swa[5] = (short)(this.m_sdwa[16] / 100);
            this.m_sdwa[12] = (this.m_swa[4] * 10) * 100;
            this.m_sdwa[13] = (this.m_swa[5] * 10) * 100;
        }
        if (this.m_iMouseL > 1 && this.m_bCursorMap != 0)
        {
            num2 = this.m_iMouseLRCY + ((this.m_iMouseY - this.m_iMouseLY) * 100) / this.m_iBlockSize;
            int num4 = this.m_iMouseLRCX + ((this.m_iMouseLX - this.m_iMouseX) * 100) / this.m_iBlockSize;
            if (this.m_sdwa[17] != num2 || this.m_sdwa[18] != num4)
            {
                this.m_sdwa[17] = num2;
                this.m_sdwa[18] = num4;
                this.repaint();
            }
        }
        if (m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
        {
            this.m_iMsgWait = 0;
            num = 1;
        }
        else if (m_sbaKey[5] == 1 || this.m_iMouseR == 1)
        {
            this.m_iMsgWait = 0;
            num = -1;
        }
        else
        {
            this.checkFunctionKey();
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Train list scrolling: m_iTrainC is the highlighted row and m_iTrainS the first listed train.
    /// Scrolling stops when m_iTrainS+m_iTrainC reaches Train.m_max-1.
    /// </summary>
    public int checkTrainListKey()
    {
        int num;
        int num1 = Train.m_max;
        if ((int)(m_sbaKey[0] & 1) == 1)
        {
            TUW_Text.swapColor(TUWnd.getText(this.m_iWndTrainList, this.m_iTrainC));
            int num2 = this.m_iTrainC;
            this.m_iTrainC = this.m_iTrainC - 1;
            if (num2 == 0)
            {
                this.m_iTrainC = 0;
                if (this.m_iTrainS > 0)
                {
                    this.m_iTrainS = this.m_iTrainS - 1;
                    this.putTrainList();
                }
            }
            TUWnd.swapTextColor(this.m_iWndTrainList, this.m_iTrainC);
            this.repaint();
        }
        if ((int)(m_sbaKey[1] & 1) == 1)
        {
            TUW_Text.swapColor(TUWnd.getText(this.m_iWndTrainList, this.m_iTrainC));
            this.m_iTrainC = this.m_iTrainC + 1;
            // A missing text row (-1) means the cursor is past the visible list, so scroll the
            // list instead of moving the highlight.
            if (TUWnd.getText(this.m_iWndTrainList, this.m_iTrainC) == -1)
            {
                this.m_iTrainC = this.m_iTrainC - 1;
                if (this.m_iTrainS + this.m_iTrainC < num1 - 1)
                {
                    this.m_iTrainS = this.m_iTrainS + 1;
                    this.putTrainList();
                }
            }
            TUWnd.swapTextColor(this.m_iWndTrainList, this.m_iTrainC);
            this.repaint();
        }
        if ((int)(m_sbaKey[2] & 1) == 1)
        {
            this.repaint();
        }
        if ((int)(m_sbaKey[3] & 1) == 1)
        {
            this.repaint();
        }
        if (m_sbaKey[4] == 1)
        {
            num = 1;
        }
        else if (m_sbaKey[5] != 1)
        {
            num = 0;
        }
        else
        {
            num = -1;
        }
        return num;
    }

    /// <summary>
    /// Moves the timetable cursor by m_iDiaPS slots. With step 1 it wraps within 0..143. With
    /// larger steps it stays inside the window from m_iDiaPF to m_iDiaPF+144, and a step that would
    /// leave it is undone.
    /// </summary>
    public int checkDiaKey(int iWnd)
    {
        if ((int)(m_sbaKey[2] & 1) == 1)
        {
            this.m_iDiaPos -= this.m_iDiaPS;
            if (1 < this.m_iDiaPS && this.m_iDiaPos < this.m_iDiaPF)
            {
                this.m_iDiaPos += this.m_iDiaPS;
            }
            if (this.m_iDiaPS == 1 && this.m_iDiaPos < 0)
            {
                this.m_iDiaPos = 143;
            }
            this.repaint();
        }
        if ((int)(m_sbaKey[3] & 1) == 1)
        {
            this.m_iDiaPos += this.m_iDiaPS;
            if (this.m_iDiaPF == -1 && this.m_iDiaPos == 144)
            {
                this.m_iDiaPos = 0;
            }
            if (1 < this.m_iDiaPS && this.m_iDiaPF != -1 && this.m_iDiaPF <= this.m_iDiaPos - 144)
            {
                this.m_iDiaPos -= this.m_iDiaPS;
            }
            if (this.m_iDiaPF + 144 < this.m_iDiaPos)
            {
                this.m_iDiaPos -= this.m_iDiaPS;
            }
            this.repaint();
        }
        return this.checkWndKey(iWnd);
    }

    /// <summary>
    /// A left click is a release (m_iMouseL == -1) at the same spot as the press, not yet used. Any
    /// movement between press and release turns it into a drag instead.
    /// </summary>
    public byte isMouseClickL()
    {
        byte num;
        if (this.m_iMouseL == -1 && this.m_bMouseClick == 0 && this.m_iMouseLY == this.m_iMouseY && this.m_iMouseLX == this.m_iMouseX)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Shared menu handling. Returns position+1 on accept, -(position+1) on cancel and 0 otherwise,
    /// so item 0 is never confused with no input.
    /// </summary>
    public int checkWndKey(int iWnd)
    {
        if (m_sbaKey[1] == 1)
        {
            TUWnd2.cmdDown(iWnd);
            this.repaint();
        }
        if (m_sbaKey[0] == 1)
        {
            TUWnd2.cmdUp(iWnd);
            this.repaint();
        }
        if (this.m_bMouseMove != 0)
        {
            this.m_bMouseMove = 0;
            if (TUWnd2.cmdSet(iWnd, this.m_iMouseY, this.m_iMouseX) != 0)
            {
                this.repaint();
            }
        }
        // Each wheel notch moves the menu cursor by one, and all notches are consumed this call.
        while (this.m_iMouseWheel > 0)
        {
            this.m_iMouseWheel = this.m_iMouseWheel - 1;
            TUWnd2.cmdUp(iWnd);
            this.repaint();
        }
        while (this.m_iMouseWheel < 0)
        {
            this.m_iMouseWheel = this.m_iMouseWheel + 1;
            TUWnd2.cmdDown(iWnd);
            this.repaint();
        }
        int num;
        if (m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
        {
            // Marking the click as used stops isMouseClickL from reporting the same release again.
            this.m_bMouseClick = 1;
            num = TUWnd2.m_ia2Pos[iWnd] + 1;
        }
        else if (m_sbaKey[5] == 1 || this.m_iMouseR == 1)
        {
            num = -TUWnd2.m_ia2Pos[iWnd] - 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Handles the yes/no dialog and the rows above it. m_iYesNoY == 0 is the yes/no row. Negative
    /// values select rows in iWnd at text index m_iYesNoY+num4. num4 is 2 for the login window and
    /// 3 otherwise, which is also how far up the cursor may go.
    /// </summary>
    public int checkYesNoKey(int iWnd, int bSub)
    {
        int num;
        int num4 = 3;
        if (iWnd == this.m_iWndTitleLogin)
        {
            num4 = 2;
        }
        if (iWnd != 0 && (m_sbaKey[0] & 1) == 1 || (m_sbaKey[1] & 1) == 1)
        {
            // While buying with a colour channel selected, up and down change that byte of the
            // train colour and are clamped to 0..255. Channel 1 maps to byte 2, 2 to byte 1 and 3
            // to byte 0, matching getClrR/G/B.
            if (this.m_bBuyTrain != 0 && this.m_iBuyTrainClr != 0)
            {
                int clrByte = 3 - this.m_iBuyTrainClr;
                int byteFromInt = this.getByteFromInt(this.BuyTrainClr[this.m_iBuyTrain], clrByte);
                if ((m_sbaKey[0] & 1) == 1)
                {
                    if (byteFromInt < 255)
                    {
                        this.BuyTrainClr[this.m_iBuyTrain] = this.BuyTrainClr[this.m_iBuyTrain] + (1 << (clrByte * 8));
                    }
                }
                else if (byteFromInt > 0)
                {
                    this.BuyTrainClr[this.m_iBuyTrain] = this.BuyTrainClr[this.m_iBuyTrain] - (1 << (clrByte * 8));
                }
            }
            else
            {
                // Moving off the yes/no row greys its unselected option (6710886). Returning
                // restores it to white (16777215) and re-highlights the current choice.
                if (this.m_iYesNoY == 0)
                {
                    TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
                    TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 6710886);
                }
                else
                {
                    TUWnd.swapTextColor(iWnd, this.m_iYesNoY + num4);
                }
                if ((m_sbaKey[0] & 1) == 1)
                {
                    if (-num4 < this.m_iYesNoY)
                    {
                        this.m_iYesNoY = this.m_iYesNoY - 1;
                    }
                }
                else if (this.m_iYesNoY < 0)
                {
                    this.m_iYesNoY = this.m_iYesNoY + 1;
                }
                if (this.m_iYesNoY == 0)
                {
                    TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 16777215);
                    TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
                }
                else
                {
                    TUWnd.swapTextColor(iWnd, this.m_iYesNoY + num4);
                }
            }
            this.repaint();
        }
        // Left and right act on the current row: they toggle yes/no, or while buying they step the
        // colour channel (0 to 3), the car count (0 to max-1) or the train type (0 to 46, one per
        // BuyTrainClr entry).
        if ((m_sbaKey[2] & 1) == 1 || (m_sbaKey[3] & 1) == 1)
        {
            if (this.m_iYesNoY == 0)
            {
                TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
                TUWnd2.m_ia2Pos[this.m_iWndYesNo] = 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo];
                TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
            }
            else if (this.m_iYesNoY == -1)
            {
                if (this.m_bBuyTrain != 0)
                {
                    if ((m_sbaKey[2] & 1) == 1)
                    {
                        if (this.m_iBuyTrainClr > 0)
                        {
                            this.m_iBuyTrainClr = this.m_iBuyTrainClr - 1;
                        }
                    }
                    else if (this.m_iBuyTrainClr < 3)
                    {
                        this.m_iBuyTrainClr = this.m_iBuyTrainClr + 1;
                    }
                }
            }
            else if (this.m_iYesNoY == -2)
            {
                if (this.m_bBuyTrain != 0)
                {
                    if ((m_sbaKey[2] & 1) == 1)
                    {
                        if (this.m_iBuyTrainCom > 0)
                        {
                            this.m_iBuyTrainCom = this.m_iBuyTrainCom - 1;
                        }
                    }
                    else if (this.m_iBuyTrainCom < (this.getMaxCompose() - 1))
                    {
                        this.m_iBuyTrainCom = this.m_iBuyTrainCom + 1;
                    }
                }
            }
            else if (this.m_bBuyTrain != 0)
            {
                if ((m_sbaKey[2] & 1) == 1)
                {
                    if (this.m_iBuyTrain > 0)
                    {
                        this.m_iBuyTrain = this.m_iBuyTrain - 1;
                    }
                }
                else if (this.m_iBuyTrain < 46)
                {
                    this.m_iBuyTrain = this.m_iBuyTrain + 1;
                }
            }
            this.repaint();
        }
        if (this.m_bMouseMove != 0)
        {
            this.m_bMouseMove = 0;
            if (iWnd != 0 && TUWnd2.cmdSet(iWnd, this.m_iMouseY, this.m_iMouseX) != 0)
            {
                this.repaint();
            }
            if (TUWnd2.cmdSet(this.m_iWndYesNo, this.m_iMouseY, this.m_iMouseX) != 0)
            {
                this.repaint();
            }
        }
        // Accepting from a row above yes/no returns right away when bSub is 0, and the dialog
        // stays open. When bSub is set and the current choice is not the first, it returns 0.
        // Otherwise the cursor goes back to the yes/no row and the dialog closes.
        if (m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
        {
            this.m_iBuyTrainClr = 0;
            if (this.m_iYesNoY == 0)
            {
                TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
            }
            else
            {
                if (bSub == 0)
                {
                    num = TUWnd2.m_ia2Pos[this.m_iWndYesNo] + 1;
                    return num;
                }
                TUWnd.swapTextColor(iWnd, this.m_iYesNoY + num4);
                if (TUWnd2.m_ia2Pos[this.m_iWndYesNo] != 0)
                {
                    num = 0;
                    return num;
                }
                TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 16777215);
                this.m_iYesNoY = 0;
            }
            this.m_bYesNo = 0;
            // Accept returns choice+1 and cancel returns -(choice+1), so 0 always means "nothing
            // yet".
            num = TUWnd2.m_ia2Pos[this.m_iWndYesNo] + 1;
        }
        else if (m_sbaKey[5] == 1 || this.m_iMouseR == 1)
        {
            if (this.m_iYesNoY == 0)
            {
                TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
            }
            else
            {
                TUWnd.swapTextColor(iWnd, this.m_iYesNoY + num4);
                TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 16777215);
                if (bSub != 0)
                {
                    this.m_iYesNoY = 0;
                }
            }
            this.m_bBuyTrain = 0;
            this.m_bYesNo = 0;
            num = -TUWnd2.m_ia2Pos[this.m_iWndYesNo] - 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Builds directly and ends the selection (m_iFY = -1).
    /// </summary>
    public void constructRail(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        this.addRail(fz, fy, fx, tz, ty, tx);
        this.m_iFY = -1;
    }

    public void constructRail()
    {
        this.extendRail(1);
        this.addFund(-this.m_sqwCost);
        this.saveAuto();
    }

    /// <summary>
    /// Builds a station building at (my,mx) for station si. Land that is not type 0 is bought at
    /// land value first. Then 15000 is paid while assets rise by only 12000.
    /// </summary>
    public int constructStation(int my, int mx, int si)
    {
        int num = Station.addStBuild(my, mx, si);
        int num1 = num;
        int num2;
        if (num == -1)
        {
            num2 = -1;
        }
        else
        {
            if (this.getMapTyp(my, mx) != 0)
            {
                int landValue = this.getLandValue(my, mx);
                this.m_la[3] = this.m_la[3] + landValue;
                this.addFund(-landValue);
            }
            this.setMapTyp(my, mx, 8, num);
            this.m_la[3] = this.m_la[3] + 12000;
            this.addFund(-15000);
            num2 = num1;
        }
        return num2;
    }

    public int constructStation(int my, int mx)
    {
        return this.constructStation(my, mx, this.searchStIndexNeighbor(my, mx));
    }

    public int constructStation()
    {
        return this.constructStation(this.m_swa[4], this.m_swa[5]);
    }

    /// <summary>
    /// Checks the cell itself first, then its eight neighbours row by row from the top left. The
    /// first station found wins.
    /// </summary>
    public int searchStIndexNeighbor(int my, int mx)
    {
        int num;
        int num1 = this.getStIndex(my, mx);
        int num2 = num1;
        if (num1 >= 0)
        {
            num = num2;
        }
        else
        {
            num1 = this.getStIndex(my - 1, mx - 1);
            int num3 = num1;
            if (num1 >= 0)
            {
                num = num3;
            }
            else
            {
                num1 = this.getStIndex(my - 1, mx);
                int num4 = num1;
                if (num1 >= 0)
                {
                    num = num4;
                }
                else
                {
                    num1 = this.getStIndex(my - 1, mx + 1);
                    int num5 = num1;
                    if (num1 >= 0)
                    {
                        num = num5;
                    }
                    else
                    {
                        num1 = this.getStIndex(my, mx - 1);
                        int num6 = num1;
                        if (num1 >= 0)
                        {
                            num = num6;
                        }
                        else
                        {
                            num1 = this.getStIndex(my, mx + 1);
                            int num7 = num1;
                            if (num1 >= 0)
                            {
                                num = num7;
                            }
                            else
                            {
                                num1 = this.getStIndex(my + 1, mx - 1);
                                int num8 = num1;
                                if (num1 >= 0)
                                {
                                    num = num8;
                                }
                                else
                                {
                                    num1 = this.getStIndex(my + 1, mx);
                                    int num9 = num1;
                                    if (num1 >= 0)
                                    {
                                        num = num9;
                                    }
                                    else
                                    {
                                        num1 = this.getStIndex(my + 1, mx + 1);
                                        int num10 = num1;
                                        if (num1 >= 0)
                                        {
                                            num = num10;
                                        }
                                        else
                                        {
                                            num = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return num;
    }

    public int getStIndex(int my, int mx)
    {
        int num;
        int mapTyp = this.getMapTyp(my, mx);
        if (mapTyp == 4 || mapTyp == 8)
        {
            if (this.getMapIdx(my, mx) < 0)
            {
                num = -1;
            }
            else
            {
                num = Form.m_st[this.getMapIdx(my, mx)];
            }
        }
        else
        {
            num = -1;
        }
        return num;
    }

    /// <summary>
    /// Adds a form on rail ri, found from the endpoints when ri &lt; 0, and maps every cell along
    /// it to the form. Costs 5000 and adds 4000 to assets.
    /// </summary>
    public int constructFoBuild(int ri, int fz, int fy, int fx, int tz, int ty, int tx, int si)
    {
        int num;
        if (ri < 0)
        {
            ri = Rail.searchIndex(fz, fy, fx, tz, ty, tx);
            if (ri < 0)
            {
                num = -1;
                return num;
            }
        }
        int num1 = Heisoku.addFoBuild(ri, fz, fy, fx, tz, ty, tx, si);
        int num2 = num1;
        if (num1 < 0)
        {
            num = num2;
        }
        else
        {
            this.setMapIdx(Sub.getUseMeshRail(fy, fx, ty, tx), FoBuild.m_fo[num2]);
            this.m_la[3] = this.m_la[3] + 4000;
            this.addFund(-5000);
            num = num2;
        }
        return num;
    }

    public int constructFoBuild(int ri, int fz, int fy, int fx, int tz, int ty, int tx)
    {
        return this.constructFoBuild(ri, fz, fy, fx, tz, ty, tx, -1);
    }

    public int constructFoBuild(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        return this.constructFoBuild(-1, fz, fy, fx, tz, ty, tx);
    }

    public int constructFoBuild()
    {
        return this.constructFoBuild(this.m_iFZ, this.m_iFY, this.m_iFX, this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16]);
    }

    /// <summary>
    /// Builds a fresh map: every cell starts as type 2 with value 0, then each 128×128 block is
    /// generated. m_swa[4]/[5] start at the far corner so createMap_main can pull the start cursor
    /// toward the origin.
    /// </summary>
    public void createMap()
    {
        short num;
        int num1;
        int num2;
        for (int i = 0; i < this.m_swa[0]; i++)
        {
            for (int j = 0; j < this.m_swa[1]; j++)
            {
                this.setMapTyp(i, j, 2);
                this.m_sbaMapVal[i * this.m_swa[1] + j] = 0;
            }
        }
        this.m_swa[4] = this.m_swa[0];
        this.m_swa[5] = this.m_swa[1];
        this.m_iIdx = 0;
        // Building storage is sized for 96 per 128×128 block, which matches the 64+32 buildings
        // createMap_main places in each block.
        Building.resize((((this.m_swa[0] / 128) * this.m_swa[1]) / 128) * 96);
        for (num1 = 0; num1 < this.m_swa[0]; num1 = num1 + 128)
        {
            for (num2 = 0; num2 < this.m_swa[1]; num2 = num2 + 128)
            {
                this.createMap_main(num1, num2);
                this.repaint();
            }
        }
        Rail.resize(0);
        num = 0;
        // Fill RndMap with 0..63 and then swap each entry with a random one. Every value stays
        // present exactly once, which develop relies on.
        while (num < 64)
        {
            this.RndMap[num] = num;
            num++;
        }
        num = 0;
        while (num < 64)
        {
            short num4 = this.RndMap[num];
            int num5 = this.RND_get(64);
            this.RndMap[num] = this.RndMap[num5];
            this.RndMap[num5] = num4;
            num++;
        }
    }

    /// <summary>
    /// Generates block (sy,sx), which must lie inside the map, since several loops run until a
    /// count is reached. First a 5×5 patch of type 3, then growth and scattering of type 3, then
    /// building clusters.
    /// </summary>
    public void createMap_main(int sy, int sx)
    {
        int num;
        int num1;
        int num2;
        int num3;
        int num4;
        int num5;
        int num6;
        int num7;
        int num8;
        int num9;
        int num10;
        int num11;
        int num12;
        int num13;
        int num14;
        int num15;
        int num16;
        int num17;
        int num18;
        int num21;
        int num25;
        int num30;
        num = sy + this.RND_get(124);
        num30 = sx + this.RND_get(124);
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                this.setMapTyp(num + i, num30 + j, 3);
            }
        }
        num1 = 0;
        // Grows type 3 by spreading: each type-2 cell next to type 3 converts with a 1-in-8 draw
        // per neighbour. Repeated until 128 cells convert. Neighbours read outside the block
        // count, but only cells inside it change.
        while (num1 < 128)
        {
            for (num4 = sy; num4 < sy + 128; num4 = num4 + 1)
            {
                for (num3 = sx; num3 < sx + 128; num3 = num3 + 1)
                {
                    if (this.getMapTyp(num4, num3) == 2)
                    {
                        if ((this.getMapTyp(num4 - 1, num3) == 3 && this.RND_get(8) == 0 || this.getMapTyp(num4 + 1, num3) == 3 && this.RND_get(8) == 0 || this.getMapTyp(num4, num3 - 1) == 3 && this.RND_get(8) == 0 || this.getMapTyp(num4, num3 + 1) == 3 && this.RND_get(8) == 0))
                        {
                            this.setMapTyp(num4, num3, 3);
                            num1 = num1 + 1;
                        }
                    }
                }
            }
        }
        num2 = 0;
        while (num2 < 128)
        {
            num11 = sy + this.RND_get(128);
            num25 = sx + this.RND_get(128);
            if (this.getMapTyp(num11, num25) == 2)
            {
                this.setMapTyp(num11, num25, 3);
                num2 = num2 + 1;
            }
        }
        num5 = 0;
        while (num5 < 256)
        {
            for (num6 = sy; num6 < sy + 128; num6 = num6 + 1)
            {
                for (num7 = sx; num7 < sx + 128; num7 = num7 + 1)
                {
                    if (this.getMapTyp(num6, num7) == 2)
                    {
                        if ((this.getMapTyp(num6 - 1, num7) == 3 && this.RND_get(8) == 0 || this.getMapTyp(num6 + 1, num7) == 3 && this.RND_get(8) == 0 || this.getMapTyp(num6, num7 - 1) == 3 && this.RND_get(8) == 0 || this.getMapTyp(num6, num7 + 1) == 3 && this.RND_get(8) == 0))
                        {
                            this.setMapTyp(num6, num7, 3);
                            num5 = num5 + 1;
                        }
                    }
                }
            }
        }
        num7 = 0;
        num6 = 0;
        // Drops clusters at random centres 6 to 121 cells into the block until 64 type 9/10 and 32
        // type 21/22 buildings exist. Type-21 buildings need a building neighbour (type >= 9).
        while (num7 < 64 || num6 < 32)
        {
            num8 = 0;
            num9 = sy + this.RND_get(116) + 6;
            num10 = sx + this.RND_get(116) + 6;
            for (num12 = 0; num12 < 12 && num7 < 64; num12 = num12 + 1)
            {
                num13 = num9 + this.RND_get(7) - 3;
                num14 = num10 + this.RND_get(7) - 3;
                if (this.getMapTyp(num13, num14) == 2)
                {
                    num17 = this.m_iIdx;
                    this.m_iIdx = this.m_iIdx + 1;
                    // RND_get(5)/4 is 1 only for a draw of 4, so type 10 is rarer than 9. For type
                    // 21, /3 gives 22 for draws 3 and 4.
                    this.constructBuilding(num13, num14, this.RND_get(5) / 4 + 9, num17);
                    num7 = num7 + 1;
                    num8 = num8 + 1;
                }
            }
            for (num15 = 0; num15 < 8 && num6 < 32; num15 = num15 + 1)
            {
                num16 = num9 + this.RND_get(3) - 1;
                num18 = num10 + this.RND_get(3) - 1;
                if (this.getMapTyp(num16, num18) == 2)
                {
                    if ((this.getMapTyp(num16 - 1, num18) >= 9 || this.getMapTyp(num16 + 1, num18) >= 9 || this.getMapTyp(num16, num18 - 1) >= 9 || this.getMapTyp(num16, num18 + 1) >= 9))
                    {
                        num21 = this.m_iIdx;
                        this.m_iIdx = this.m_iIdx + 1;
                        this.constructBuilding(num16, num18, this.RND_get(5) / 3 + 21, num21);
                        num6 = num6 + 1;
                        num8 = num8 + 1;
                    }
                }
            }
            // A cluster with more than 5 buildings becomes the start cursor if it is closer to the
            // origin (smaller y+x) than the current one.
            if (num8 > 5 && num9 + num10 < this.m_swa[4] + this.m_swa[5])
            {
                this.m_swa[4] = (short)num9;
                this.m_swa[5] = (short)num10;
                this.setRYXfromAYX();
            }
        }
    }

    public Model createModel(int t)
    {
        Model model = null;
        model = new Model();
        model.m_gr = new Group();
        model.m_prT = this.createPrimitive(t, 3);
        model.m_prQ = this.createPrimitive(t, 4);
        if (model.m_prT != null)
        {
            model.m_gr.addElement(model.m_prT);
        }
        if (model.m_prQ != null)
        {
            model.m_gr.addElement(model.m_prQ);
        }
        model.setColor(this.readBuildingColor(t));
        model.useColor(0);
        return model;
    }

    /// <summary>
    /// ia is a list of records: a vertex count k followed by k×3 coordinates. Only records with 3
    /// vertices (type 3) or 4 vertices (otherwise) are copied, and null is returned when there are
    /// none.
    /// </summary>
    public Primitive createPrimitive(int[] ia, int type)
    {
        int num;
        Primitive primitive = null;
        Primitive primitive1 = null;
        int[] vertexArray = null;
        int num1 = 0;
        int num2 = 4;
        if (type == 3)
        {
            num2 = 3;
        }
        int num3 = 0;
        while (num3 < ia.Length)
        {
            if (ia[num3] == num2)
            {
                num1++;
            }
            num3 += ia[num3] * 3 + 1;
        }
        if (num1 == 0)
        {
            primitive1 = null;
        }
        else
        {
            primitive = new Primitive(type, 2560, num1);
            vertexArray = primitive.getVertexArray();
            num = 0;
            int num4 = 0;
            while (num < ia.Length)
            {
                if (ia[num] == num2)
                {
                    for (int i = num4 * num2 * 3; i < ((num4 + 1) * num2) * 3; i++)
                    {
                        num++;
                        vertexArray[i] = ia[num];
                    }
                    num4++;
                }
                else
                {
                    num += ia[num] * 3;
                }
                num++;
            }
            this.createNormalArray(primitive);
            primitive1 = primitive;
        }
        return primitive1;
    }

    /// <summary>
    /// Colour lists alternate colour and -1. Types 11 to 20 take the base list with the first four
    /// colour entries lowered by (t-9)×264204. Types 23 to 32 lower all five by (t-21)×526344.
    /// </summary>
    public int[] readBuildingColor(int t)
    {
        int[] numArray;
        int[] numArray1 = null;
        numArray = null;
        int[] numArray2 = null;
        int[] numArray3 = null;
        int[] numArray4;
        int[] numArray5 = null;
        numArray4 = null;
        int[] numArray6;
        if (t == 9)
        {
            numArray1 = new int[32];
            numArray1[0] = 4473941;
            numArray1[1] = -1;
            numArray1[2] = 4473941;
            numArray1[3] = -1;
            numArray1[4] = 4473941;
            numArray1[5] = -1;
            numArray1[6] = 4473941;
            numArray1[7] = -1;
            numArray1[8] = 4473941;
            numArray1[9] = -1;
            numArray1[10] = 4473941;
            numArray1[11] = -1;
            numArray1[12] = 4473941;
            numArray1[13] = -1;
            numArray1[14] = 4473941;
            numArray1[15] = -1;
            numArray1[16] = 10057557;
            numArray1[17] = -1;
            numArray1[18] = 10057557;
            numArray1[19] = -1;
            numArray1[20] = 10057557;
            numArray1[21] = -1;
            numArray1[22] = 10057557;
            numArray1[23] = -1;
            numArray1[24] = 10057557;
            numArray1[25] = -1;
            numArray1[26] = 10057557;
            numArray1[27] = -1;
            numArray1[28] = 10057557;
            numArray1[29] = -1;
            numArray1[30] = 10057557;
            numArray1[31] = -1;
            numArray6 = numArray1;
        }
        else if (t == 10)
        {
            numArray = new int[40];
            numArray[0] = 14540219;
            numArray[1] = -1;
            numArray[2] = 14540219;
            numArray[3] = -1;
            numArray[4] = 14540219;
            numArray[5] = -1;
            numArray[6] = 6693393;
            numArray[7] = -1;
            numArray[8] = 8930355;
            numArray[9] = -1;
            numArray[10] = 14540260;
            numArray[11] = -1;
            numArray[12] = 14540260;
            numArray[13] = -1;
            numArray[14] = 14540260;
            numArray[15] = -1;
            numArray[16] = 2236979;
            numArray[17] = -1;
            numArray[18] = 4473941;
            numArray[19] = -1;
            numArray[20] = 14540219;
            numArray[21] = -1;
            numArray[22] = 14540219;
            numArray[23] = -1;
            numArray[24] = 14540219;
            numArray[25] = -1;
            numArray[26] = 6693393;
            numArray[27] = -1;
            numArray[28] = 8930355;
            numArray[29] = -1;
            numArray[30] = 14540260;
            numArray[31] = -1;
            numArray[32] = 14540260;
            numArray[33] = -1;
            numArray[34] = 14540260;
            numArray[35] = -1;
            numArray[36] = 2236979;
            numArray[37] = -1;
            numArray[38] = 4473941;
            numArray[39] = -1;
            numArray6 = numArray;
        }
        else if (t == 21)
        {
            numArray2 = new int[20];
            numArray2[0] = 13421772;
            numArray2[1] = -1;
            numArray2[2] = 13421772;
            numArray2[3] = -1;
            numArray2[4] = 13421772;
            numArray2[5] = -1;
            numArray2[6] = 10066329;
            numArray2[7] = -1;
            numArray2[8] = 3355545;
            numArray2[9] = -1;
            numArray2[10] = 12298905;
            numArray2[11] = -1;
            numArray2[12] = 12298905;
            numArray2[13] = -1;
            numArray2[14] = 16777215;
            numArray2[15] = -1;
            numArray2[16] = 16777215;
            numArray2[17] = -1;
            numArray2[18] = 6706500;
            numArray2[19] = -1;
            numArray6 = numArray2;
        }
        else if (t == 22)
        {
            numArray3 = new int[14];
            numArray3[0] = 16772829;
            numArray3[1] = -1;
            numArray3[2] = 16772829;
            numArray3[3] = -1;
            numArray3[4] = 15654348;
            numArray3[5] = -1;
            numArray3[6] = 15654348;
            numArray3[7] = -1;
            numArray3[8] = 11184810;
            numArray3[9] = -1;
            numArray3[10] = 10092441;
            numArray3[11] = -1;
            numArray3[12] = 10092441;
            numArray3[13] = -1;
            numArray6 = numArray3;
        }
        else
        {
            if (t < 21)
            {
                t -= 9;
                numArray4 = new int[10];
                numArray4[0] = 16772829;
                numArray4[1] = -1;
                numArray4[2] = 13421772;
                numArray4[3] = -1;
                numArray4[4] = 16772829;
                numArray4[5] = -1;
                numArray4[6] = 13421772;
                numArray4[7] = -1;
                numArray4[8] = 11184810;
                numArray4[9] = -1;
                int num = 0;
                while (num < 8)
                {
                    numArray4[num] = numArray4[num] - (t * 264204);
                    num = num + 2;
                }
                numArray6 = numArray4;
            }
            else
            {
                t -= 21;
                numArray5 = new int[10];
                numArray5[0] = 12303291;
                numArray5[1] = -1;
                numArray5[2] = 11184810;
                numArray5[3] = -1;
                numArray5[4] = 12303291;
                numArray5[5] = -1;
                numArray5[6] = 11184810;
                numArray5[7] = -1;
                numArray5[8] = 13421772;
                numArray5[9] = -1;
                for (int i = 0; i < 10; i = i + 2)
                {
                    numArray5[i] = numArray5[i] - (t * 526344);
                }
                numArray6 = numArray5;
            }
        }
        return numArray6;
    }

    public Vector3D createNormalArray(int[] ia, int idx)
    {
        Vector3D vector3D = null;
        Vector3D vector3D1 = null;
        vector3D = new Vector3D((float)(ia[idx + 3] - ia[idx]), (float)(ia[idx + 4] - ia[idx + 1]), (float)(ia[idx + 5] - ia[idx + 2]));
        vector3D1 = new Vector3D((float)(ia[idx + 6] - ia[idx]), (float)(ia[idx + 7] - ia[idx + 1]), (float)(ia[idx + 8] - ia[idx + 2]));
        vector3D.cross(vector3D1);
        return vector3D;
    }

    /// <summary>
    /// Face normal from the cross product (v1-v0)×(v2-v0), scaled to 4096 fixed point and then
    /// normalised. The stride is 9 ints per triangle and 12 per quad.
    /// </summary>
    public void createNormalArray(Primitive pr)
    {
        int[] normalArray;
        int num = 12;
        Vector3D vector3D = null;
        if (pr.getPrimitiveType() == 3)
        {
            num = 9;
        }
        normalArray = pr.getNormalArray();
        for (int i = 0; i < pr.size(); i++)
        {
            vector3D = this.createNormalArray(pr.getVertexArray(), i * num);
            normalArray[i * 3] = (int)(vector3D.getX() * 4096d);
            normalArray[i * 3 + 1] = (int)(vector3D.getY() * 4096d);
            normalArray[i * 3 + 2] = (int)(vector3D.getZ() * 4096d);
            Primitive.normalize(normalArray, i * 3);
        }
    }

    /// <summary>
    /// Grows the city around stations and then updates land values. It runs once per game hour from
    /// nextFrame.
    /// </summary>
    public void develop()
    {
        for (int i = 0; i < Station.size(); i++)
        {
            if (Station.m_y[i] != -1)
            {
                int num13 = 0;
                int num14 = 256;
                int num15 = 0;
                // Stations whose m_y is -1 are skipped. By default growth uses the H demand,
                // 256-wide spread and type-9 buildings. If O demand is larger, it uses half the O
                // demand, 128-wide spread, type-21 buildings and a -1 level penalty.
                int num16 = Station.m_PDH[i];
                if (Station.m_PDH[i] < Station.m_PDO[i])
                {
                    num13 = 1;
                    num16 = Station.m_PDO[i] / 2;
                    num15 = -1;
                    num14 = 128;
                }
                // At least 5 pending passengers are needed before a building attempt.
                if (num16 >= 5)
                {
                    // The product of two draws divided by 2048, with a random sign, clusters
                    // offsets near the station. The largest reach is 255×255/2048 = 31 cells for
                    // spread 256 and 127×127/2048 = 7 cells for spread 128.
                    int num1 = this.RND_get(num14) * this.RND_get(num14) / 2048 * (this.RND_get(2) * 2 - 1);
                    int num9 = this.RND_get(num14) * this.RND_get(num14) / 2048 * (this.RND_get(2) * 2 - 1);
                    int num17 = num1 + Station.m_y[i];
                    int num18 = num9 + Station.m_x[i];
                    int num19 = this.eviction(num17, num18);
                    // For type-21 growth, a neighbour that is already type 21 or higher cancels
                    // the -1 penalty. Each neighbour of type 22 or higher doubles the demand, up
                    // to 16 times.
                    if (num13 == 1)
                    {
                        if (this.getMapTyp(num17 - 1, num18) >= 21)
                        {
                            num15 = 0;
                        }
                        if (this.getMapTyp(num17 + 1, num18) >= 21)
                        {
                            num15 = 0;
                        }
                        if (this.getMapTyp(num17, num18 - 1) >= 21)
                        {
                            num15 = 0;
                        }
                        if (this.getMapTyp(num17, num18 + 1) >= 21)
                        {
                            num15 = 0;
                        }
                        if (this.getMapTyp(num17 - 1, num18) >= 22)
                        {
                            num16 *= 2;
                        }
                        if (this.getMapTyp(num17 + 1, num18) >= 22)
                        {
                            num16 *= 2;
                        }
                        if (this.getMapTyp(num17, num18 - 1) >= 22)
                        {
                            num16 *= 2;
                        }
                        if (this.getMapTyp(num17, num18 + 1) >= 22)
                        {
                            num16 *= 2;
                        }
                    }
                    int roadNeighbor = this.getRoadNeighbor(num17, num18);
                    // Adjacent roads shorten the distance penalty: the weight is 8 for no roads, 2
                    // for one, 1 for two or three, and 0 for four.
                    int num20 = 8 / (roadNeighbor * 2 + 1);
                    // Cap the demand so demand×500 + demand×250 stays below int.MaxValue. 2863311
                    // × 750 = 2147483250.
                    if (num16 > 2863311)
                    {
                        num16 = 2863311;
                    }
                    // Level is the fourth root of demand×250 to demand×750, divided by a weighted
                    // distance plus 5. The cost of clearing the target cell is then subtracted,
                    // and the -1 penalty and road bonus are applied.
                    int num21 = (int)(Math.Sqrt(Math.Sqrt((double)(this.RND_get(num16 * 500) + num16 * 250))) / (double)(this.abs(num1) * num20 + 5 + this.abs(num9) * num20) - num19 + num15);
                    num21 = num21 + roadNeighbor;
                    // Building needs a level of at least 1 and either enough to pay the clearing
                    // cost or a type-3 cell. The level is capped at 12, giving types 9 to 20 or 21
                    // to 32. The station's demand of that kind is then reset to 0.
                    if (num21 >= 1 && (num21 >= num19 || this.getMapTyp(num17, num18) == 3))
                    {
                        if (num21 >= 12)
                        {
                            num21 = 12;
                        }
                        if (num13 == 0)
                        {
                            Station.m_PDH[i] = 0;
                        }
                        else
                        {
                            Station.m_PDO[i] = 0;
                        }
                        this.constructBuilding(num17, num18, num21 - 1 + num13 * 12 + 9);
                    }
                }
            }
        }
        // Each call visits one cell in every 8×8 block, chosen by RndMap at phase m_sdwa[19].
        // Example: RndMap[k] = 19 → row 2, column 3 of each block. RndMap is a permutation of 0 to
        // 63, so 64 calls cover every cell once.
        for (int j = 0; j < this.m_swa[0] / 8; j++)
        {
            for (int k = 0; k < this.m_swa[1] / 8; k++)
            {
                int num22 = this.RndMap[this.m_sdwa[19]];
                int num23 = j * 8 + num22 / 8;
                int num26 = k * 8 + num22 % 8;
                num22 = num23 * this.m_swa[1] + num26;
                // Station cells move their value one step toward sqrt(PLM)/4, the upward step
                // stopping below 127, the sbyte limit.
                if (this.m_sbaMapTyp[num22] == 8 || this.m_sbaMapTyp[num22] == 4 && Station.searchIndex_myx(num23, num26) >= 0)
                {
                    int num25 = Station.searchIndex_myx(num23, num26);
                    if (num25 < 0)
                    {
                        continue;
                    }
                    if (this.m_sbaMapVal[num22] < Math.Sqrt((double)Station.m_PLM[num25]) / 4 && this.m_sbaMapVal[num22] < 127)
                    {
                        this.addMapVal(num22, 1);
                    }
                    else
                    {
                        this.addMapVal(num22, -1);
                    }
                }
                else
                {
                    // Other cells rise to at most their highest neighbour minus 1, or minus 2 when
                    // not a road. This makes value spread outward from stations and decay with
                    // distance. Values are never lowered here.
                    int num24 = this.searchNeiLandVal(num22) - 1;
                    if (this.isMapRoad(this.m_sbaMapTyp[num22]) == 0)
                    {
                        num24 -= 1;
                    }
                    if (this.m_sbaMapVal[num22] < num24)
                    {
                        this.setMapVal(num22, num24);
                    }
                    // Only cells with value above 1 can turn into road.
                    if (this.m_sbaMapVal[num22] > 1)
                    {
                        int roadExtends = this.getRoadExtends(num22);
                        if (roadExtends != -1)
                        {
                            this.setMapTyp(num23, num26, roadExtends);
                        }
                    }
                }
            }
        }
        // Advance the phase and wrap at 64 to stay inside RndMap.
        int[] numArray = this.m_sdwa;
        numArray[19] = numArray[19] + 1;
        if (this.m_sdwa[19] == 64)
        {
            this.m_sdwa[19] = 0;
        }
    }

    /// <summary>
    /// Places building a at (my,mx), setting cell type and index to match.
    /// </summary>
    public void constructBuilding(int my, int mx, int t, int a)
    {
        this.setMapTyp(my, mx, t);
        this.setMapIdx(my, mx, a);
        Building.add_main(my, mx, t, a);
    }

    public void constructBuilding(int my, int mx, int t)
    {
        this.setMapTyp(my, mx, t);
        this.setMapIdx(my, mx, Building.add(my, mx, t));
    }

    public int searchNeiLandVal(int yx)
    {
        int landVal;
        int mapVal;
        int num;
        int num1 = yx / this.m_swa[1];
        num = yx % this.m_swa[1];
        landVal = -1;
        mapVal = this.getMapVal(num1 - 1, num);
        if (landVal < mapVal)
        {
            landVal = mapVal;
        }
        mapVal = this.getMapVal(num1 + 1, num);
        if (landVal < mapVal)
        {
            landVal = mapVal;
        }
        mapVal = this.getMapVal(num1, num - 1);
        if (landVal < mapVal)
        {
            landVal = mapVal;
        }
        mapVal = this.getMapVal(num1, num + 1);
        if (landVal < mapVal)
        {
            landVal = mapVal;
        }
        return landVal;
    }

    public int diffVector(int a, int b)
    {
        int num = this.abs(a - b);
        int num1;
        if (num >= 4)
        {
            num1 = 8 - num;
        }
        else
        {
            num1 = num;
        }
        return num1;
    }

    public int distance(int a, int b)
    {
        int num;
        int num1;
        int num2 = Station.m_y[a] - Station.m_y[b];
        num1 = Station.m_x[a] - Station.m_x[b];
        num = (int)Math.Sqrt((double)((num2 * num2) + (num1 * num1)));
        return num;
    }

    /// <summary>
    /// Only in 2D. Draws a triangle along the arrow direction, scaled from a length-100 vector to
    /// the block size: the tip two units ahead and the base across the direction.
    /// </summary>
    public void drawArrow()
    {
        int num1;
        int[] numArray;
        int[] numArray1;
        int[] numArray2;
        if (this.m_sba[5] > 0)
        {
            return;
        }
        int num2 = (this.m_iBlockSize + 1) / 2;
        numArray2 = this.getArrowVYX();
        int num3 = (numArray2[0] * num2) / 50;
        int num4 = (numArray2[1] * num2) / 50;
        int pYfromRY = this.getPYfromRY(this.m_sdwa[15]);
        num1 = this.getSXfromRX(this.m_sdwa[16]);
        numArray1 = new int[3];
        numArray = new int[3];
        numArray1[0] = pYfromRY - num3 * 2;
        numArray[0] = num1 + num4 * 2;
        pYfromRY = pYfromRY + num3 / 4;
        num1 = num1 - num4 / 4;
        numArray[1] = num1 + num3 / 2;
        numArray1[1] = pYfromRY + num4 / 2;
        numArray[2] = num1 - num3 / 2;
        numArray1[2] = pYfromRY - num4 / 2;
        this.m_tug.setColor(16711680);
        this.m_tug.m_g.fillPolygon(numArray, numArray1, 3);
    }

    /// <summary>
    /// Returns the level a new building must reach to replace the cell. Off-map, owned (4), road,
    /// station (8) and type-0 cells return int.MaxValue, so they are never replaced. Type-3 cells
    /// return 2 and buildings return 2^(level+1).
    /// </summary>
    public int eviction(int y, int x)
    {
        int num;
        int mapTyp = this.getMapTyp(y, x);
        if (mapTyp == -1)
        {
            num = 2147483647;
        }
        else if (mapTyp == 4 || this.isMapRoad(mapTyp) != 0 || mapTyp == 8 || mapTyp == 0)
        {
            num = 2147483647;
        }
        else if (mapTyp == 2 || mapTyp == 1)
        {
            num = 0;
        }
        else if (mapTyp == 3)
        {
            num = 2;
        }
        else if (mapTyp >= 21)
        {
            num = this.pow_2(mapTyp - 21) * 2;
        }
        else
        {
            num = this.pow_2(mapTyp - 9) * 2;
        }
        return num;
    }

    /// <summary>
    /// Returns -1 when no rail is at the point, -2 when there are several, and otherwise the angle
    /// between (w,v) and that rail.
    /// </summary>
    public int getDiffAngle(int z, int y, int x, int w, int v)
    {
        int num;
        int[] all_RZYX = null;
        all_RZYX = Rail.getAll_RZYX(z, y, x);
        if (all_RZYX != null)
        {
            num = (int)(all_RZYX.Length != 1 ? -2 : Rail.diffAngleYX360(w, v, all_RZYX[0]));
        }
        else
        {
            num = -1;
        }
        return num;
    }

    /// <summary>
    /// Plans a straight rail from the start point (m_iFZ/FY/FX) toward the cursor and sets
    /// m_sqwCost. With s != 0 it builds the rail and moves the start to its end. With s == 0 it
    /// only draws a preview.
    /// </summary>
    public void extendRail(int s)
    {
        int num;
        int num1;
        int num2;
        int num3;
        int num4;
        int num5;
        int num6;
        int num7;
        int num8;
        int num9;
        int num10;
        int num11;
        int num12;
        int[] numArray;
        int[] numArray1;
        int[] numArray2 = null;
        numArray1 = null;
        numArray = null;
        int num14 = this.m_iCmdPrm;
        this.m_sqwCost = 0;
        int num15 = this.m_iFY / 100;
        int num16 = this.m_iFX / 100;
        int num17 = this.m_sdwa[15] / 100;
        int num18 = this.m_sdwa[16] / 100;
        int num19 = num17 - num15;
        int num20 = num18 - num16;
        // Reduce the direction by its GCD so each step moves to the next grid point exactly on the
        // line. Example: (6,4) → step (3,2).
        int num21 = QUABEREXLib.getGCD(num19, num20);
        num5 = num19 / num21;
        num6 = num20 / num21;
        num9 = QUABEREXLib.getAngleYX360(num5, num6);
        num11 = this.getDiffAngle(this.m_iFZ, this.m_iFY, this.m_iFX, num5, num6);
        // Allowed only when the start has no rail (-1), or one rail within 27° of straight on or
        // of reversing (≥ 153°). Several rails (-2) also pass.
        if (num11 <= 27 || num11 >= 153)
        {
            int num22 = 0;
            if (num14 != 32767)
            {
                // m_iCmdPrm is the height change per unit of step length. 32767 means level.
                num22 = (int)((double)((float)num14) * (double)FastMath.sqrt(num5 * num5 + num6 * num6));
            }
            num = this.m_iFZ;
            num3 = this.m_iFY;
            num2 = this.m_iFX;
            this.m_sqwCost = 0;
            num12 = 0;
            num11 = 0;
            num3 = num15 * 100;
            num2 = num16 * 100;
            num12 = num12 + num5;
            num11 = num11 + num6;
            do
            {
                num = num + num22;
                num15 = num15 + num5;
                num16 = num16 + num6;
                num3 = num15 * 100;
                num2 = num16 * 100;
                num12 = num12 + num5;
                num11 = num11 + num6;
                numArray2 = Rail.searchRailEnd(num, num3, num2);
                // Reaching an existing rail end stops the rail there. If that rail meets at more
                // than 30°, the rail stops one step short instead.
                if (numArray2 != null)
                {
                    for (num10 = 0; num10 < numArray2.Length; num10++)
                    {
                        if (QUABEREXLib.diffAngle90(num9, Rail.getAngleYX360(numArray2[num10])) > 30)
                        {
                            num15 = num15 - num5;
                            num16 = num16 - num6;
                            break;
                        }
                    }
                    break;
                }
                numArray1 = Rail.getAll_RZYX(num, num3, num2);
                // Crossing a rail where Bunki.isSet returns 0 stops the rail one step short.
                if (numArray1 != null && Bunki.isSet(num, num3, num2, num9, Rail.getVectorY(numArray1[0]), Rail.getVectorX(numArray1[0])) == 0)
                {
                    num15 = num15 - num5;
                    num16 = num16 - num6;
                    break;
                }
                numArray = this.getUseMeshRail_Buy(this.m_iFY, this.m_iFX, num3, num2);
                num8 = numArray.Length;
                // Scan the bought path from the end for a station cell (type 8). Running into a
                // station stops the rail one step short.
                while (num8 > 0 && this.getMapTyp(numArray[num8 - 2], numArray[num8 - 1]) != 8)
                {
                    num8 = num8 - 2;
                }
                if (num8 != 0)
                {
                    num15 = num15 - num5;
                    num16 = num16 - num6;
                    break;
                }
                else if ((num15 != num17 || num16 != num18) && (num >= 0 && this.abs(num12) < 128 && this.abs(num11) < 128))
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            while (true);
            this.m_sdwa[14] = num;
            num3 = num15 * 100;
            num2 = num16 * 100;
            num7 = num - this.m_iFZ;
            num4 = num3 - this.m_iFY;
            num1 = num2 - this.m_iFX;
            // Cost is half the 3D length of the planned segment.
            this.m_sqwCost = this.m_sqwCost + QUABEREXLib.sqrt_sqw((num7 * num7) + (num4 * num4) + (num1 * num1)) / 2;
            if (s != 0)
            {
                this.addRail(this.m_iFZ, this.m_iFY, this.m_iFX, num, num3, num2);
                this.m_iFZ = num;
                this.m_iFY = num3;
                this.m_iFX = num2;
                // The cursor and view are shifted by the same amount as the start, so repeating
                // the command continues in the same direction.
                this.m_iFCY = this.m_iFCY + num4;
                this.m_iFCX = this.m_iFCX + num1;
                this.m_sdwa[14] = num + num7;
                this.m_sdwa[15] = num3 + num4;
                this.m_sdwa[16] = num2 + num1;
                this.m_sdwa[17] = this.m_sdwa[17] + num4;
                this.m_sdwa[18] = this.m_sdwa[18] + num1;
            }
            else
            {
                byte num23 = 0;
                if (num14 != 32767)
                {
                    num23 = 1;
                }
                this.putRail(this.m_iFY, this.m_iFX, num3, num2, 16776960, num23);
            }
        }
    }

    /// <summary>
    /// Adds a rail and its bookkeeping: branch points at both ends, blocks and signals, train block
    /// state, and land purchase along the path.
    /// </summary>
    public void addRail(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int num;
        int num1;
        num = ty - fy;
        num1 = tx - fx;
        int num2 = QUABEREXLib.getGCD(num, num1);
        num = num / num2;
        num1 = num1 / num2;
        // The direction is reduced and scaled ×4 to give a probe point a few steps along the rail.
        // The far end is checked in the opposite direction (+180° mod 360).
        num = num * 4;
        num1 = num1 * 4;
        num2 = QUABEREXLib.getAngleYX360(ty - fy, tx - fx);
        if (Bunki.isSet(fz, fy, fx, num2, fy + num, fx + num1) != 0)
        {
            this.addPoint(fz, fy, fx, num2, 1);
        }
        num2 = num2 + 180;
        num2 = num2 % 360;
        if (Bunki.isSet(tz, ty, tx, num2, ty - num, tx - num1) != 0)
        {
            this.addPoint(tz, ty, tx, num2, 1);
        }
        Heisoku.addRail(fz, fy, fx, tz, ty, tx);
        Heisoku.checkSignalAntennaHeisoku(fz, fy, fx);
        Heisoku.checkSignalAntennaHeisoku(tz, ty, tx);
        Train.renewHeisoku();
        // Only cells not already owned (type 4) are bought, so rails along owned land cost no
        // extra land.
        this.buyTochi(this.getUseMeshRail_Buy(fy, fx, ty, tx));
    }

    public int getCostAddRail(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int costForMapCost;
        int num = this.getCostConstructRail(fz, fy, fx, tz, ty, tx);
        int[] useMeshRail = Sub.getUseMeshRail(fy, fx, ty, tx);
        costForMapCost = num + this.getCostBuyGround(useMeshRail);
        return costForMapCost;
    }

    /// <summary>
    /// Elevated rails (either end above z 0) cost twice their length and ground rails half, a ratio
    /// of 4.
    /// </summary>
    public int getCostConstructRail(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int length = QUABEREXLib.getLength(fy, fx, ty, tx);
        if (fz > 0 || tz > 0)
        {
            length *= 2;
        }
        else
        {
            length /= 2;
        }
        return length;
    }

    public int getCostBuyGround(int[] am)
    {
        int num = 0;
        for (int i = 0; i < am.Length; i += 2)
        {
            num += this.getPrice(am[i], am[i + 1]);
        }
        return num;
    }

    public int[] getUseMeshRail_Buy(int fy, int fx, int ty, int tx)
    {
        int num;
        int[] array;
        int[] numArray;
        int[] useMeshRail = null;
        array = null;
        useMeshRail = Sub.getUseMeshRail(fy, fx, ty, tx);
        array = new int[0];
        for (num = 0; num < useMeshRail.Length; num += 2)
        {
            if (this.getMapTyp(useMeshRail[num], useMeshRail[num + 1]) != 4)
            {
                array = QUABEREXLib.arrayadd(array, useMeshRail[num]);
                array = QUABEREXLib.arrayadd(array, useMeshRail[num + 1]);
            }
        }
        numArray = array;
        return numArray;
    }

    public int getAngle(int pa, int pb)
    {
        int num;
        int num1;
        int num2;
        int direction = this.getDirection(pa);
        num2 = this.getDirection(pb);
        num = this.abs(direction - num2);
        if (num >= 2)
        {
            num1 = 4 - num;
        }
        else
        {
            num1 = num;
        }
        return num1;
    }

    public int getClrR(int c)
    {
        return this.getByteFromInt(c, 2);
    }

    public int getClrG(int c)
    {
        return this.getByteFromInt(c, 1);
    }

    public int getClrB(int c)
    {
        return this.getByteFromInt(c, 0);
    }

    public int getByteFromInt(int v, int n)
    {
        int num;
        if (n != 0)
        {
            if (n != 1)
            {
                num = v >> 16;
            }
            else
            {
                num = v >> 8 & 255;
            }
        }
        else
        {
            num = v & 255;
        }
        return num;
    }

    /// <summary>
    /// Time of day in ms, where anything before 03:00 is pushed past 24:00. This keeps a night's
    /// records after the previous evening's. Example: 01:00 → 3600000 + 86400000 = 90000000.
    /// </summary>
    public int getDiaRecordTime()
    {
        int num = (int)(this.m_la[0] % 86400000);
        if (num < 10800000)
        {
            num += 86400000;
        }
        return num;
    }

    /// <summary>
    /// One M unit is 18432000000 U and one R unit is 288000000 U, so 64 R make one M. Division
    /// truncates.
    /// </summary>
    public int getMfU(long a)
    {
        return (int)(a / 18432000000);
    }

    public int getRfU(long a)
    {
        // Adds half an R unit (144000000) before dividing, so this rounds to the nearest R.
        return (int)((a + 144000000) / 288000000);
    }

    public long getUfM(int a)
    {
        // Returns the middle of M cell a: a × 18432000000 plus half a cell.
        return a * 1152L * 1000L * 1000L * 16L + 9216000000L;
    }

    public long getUfR(int a)
    {
        return a * 1152L * 1000L * 250L;
    }

    /// <summary>
    /// Screen→map: subtract the screen centre, scale by 100 R per block, and add the view centre.
    /// Example: height 480, block 20, y = 340 → 500 + m_sdwa[17].
    /// </summary>
    public int getMYfromSY(int y)
    {
        return this.getMYfromRY(this.getRYfromSY(y));
    }

    public int getMYfromRY(int y)
    {
        return y / 100;
    }

    public int getRYfromSY(int y)
    {
        y = y - this.getHeight() / 2;
        y = (y * 100) / this.m_iBlockSize;
        y = y + this.m_sdwa[17];
        return y;
    }

    public int getRYfromPY(int y)
    {
        return this.getRYfromSY(this.getHeight() - y - 1);
    }

    public int getRYfromMY(int y)
    {
        return y * 100;
    }

    public int getRYfromMYC(int y)
    {
        return this.getRYfromMY(y) + 50;
    }

    public int getSYfromMY(int y)
    {
        return this.getSYfromRY(y * 100);
    }

    public int getPYfromMY(int y)
    {
        return (this.getHeight() - this.getSYfromMY(y)) - 1;
    }

    public int getPYfromMY_AY()
    {
        return this.getPYfromMY(this.m_swa[4]);
    }

    public int getSYfromRY(int y)
    {
        y = y - this.m_sdwa[17];
        y = (y * this.m_iBlockSize) / 100;
        y = y + this.getHeight() / 2;
        return y;
    }

    public int getPYfromRY(int y)
    {
        return (this.getHeight() - this.getSYfromRY(y)) - 1;
    }

    public int getMXfromSX(int x)
    {
        return this.getMXfromRX(this.getRXfromSX(x));
    }

    public int getMXfromRX(int x)
    {
        return x / 100;
    }

    public int getRXfromSX(int x)
    {
        x = x - this.getWidth() / 2;
        x = (x * 100) / this.m_iBlockSize;
        x = x + this.m_sdwa[18];
        return x;
    }

    public int getRXfromMX(int x)
    {
        return x * 100;
    }

    public int getRXfromMXC(int x)
    {
        return this.getRXfromMX(x) + 50;
    }

    public int getSXfromMX(int x)
    {
        return this.getSXfromRX(x * 100);
    }

    public int getSXfromMX_AX()
    {
        return this.getSXfromMX(this.m_swa[5]);
    }

    public int getSXfromRX(int x)
    {
        x = x - this.m_sdwa[18];
        x = (x * this.m_iBlockSize) / 100;
        x = x + this.getWidth() / 2;
        return x;
    }

    /// <summary>
    /// Bitmap coordinates are proportional to map position. Y is flipped (rows×100 minus RY). long
    /// avoids overflow in the product.
    /// </summary>
    public int getBYfromPY(int y)
    {
        return (int)(((long)this.m_iBMPHeight * (long)((this.m_swa[0] * 100) - this.getRYfromPY(y))) / (long)(this.m_swa[0] * 100));
    }

    public int getBXfromSX(int x)
    {
        return (int)(((long)this.m_iBMPWidth * (long)this.getRXfromSX(x)) / (long)(this.m_swa[1] * 100));
    }

    public int getBHfromSH(int h)
    {
        return (this.m_iBMPHeight * h) / this.m_iBlockSize / this.m_swa[0];
    }

    public int getBWfromSW(int w)
    {
        return (this.m_iBMPWidth * w) / this.m_iBlockSize / this.m_swa[1];
    }

    /// <summary>
    /// Timetable slot of the day, 0 to 143, each 10 minutes (600000 ms). Example: 08:05 →
    /// 29100000/600000 = 48.
    /// </summary>
    public int getDiaTime()
    {
        return (int)(this.m_la[0] / 1000 / 60 / 10 % 144);
    }

    /// <summary>
    /// Direction 0 to 3 from bit pairs four apart (1|16, 2|32, 4|64, 8|128). No match also gives 0.
    /// </summary>
    public int getDirection(int p)
    {
        int num;
        if ((p & 17) != 0)
        {
            num = 0;
        }
        else if ((p & 34) != 0)
        {
            num = 1;
        }
        else if ((p & 68) != 0)
        {
            num = 2;
        }
        else if ((p & 136) != 0)
        {
            num = 3;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Small fonts apply only when m_sba[15] is set and m_iState is 13 or more. Value 1 selects the
    /// S font and any other value the T font.
    /// </summary>
    public DJFont getDJFont()
    {
        DJFont dJFont;
        if (this.m_sba[15] != 0 && this.m_iState >= 13)
        {
            dJFont = (this.m_sba[15] != 1 ? this.m_fontT : this.m_fontS);
        }
        else
        {
            dJFont = this.m_fontM;
        }
        return dJFont;
    }

    public int getFontSize()
    {
        return this.getDJFont().getHeight();
    }

    /// <summary>
    /// Whole hours since clock zero, not hour of day. nextFrame takes % 24 where an hour of day is
    /// needed.
    /// </summary>
    public int getHour(int ams)
    {
        return (int)((this.m_la[0] + ams) / 1000 / 60 / 60);
    }

    public int getHour()
    {
        return this.getHour(0);
    }

    public int getLandValue(int y, int x)
    {
        // Map values outside the map are -1, which still gives a land value of 64.
        return this.getLandValue(this.getMapVal(y, x));
    }

    /// <summary>
    /// Land value is 2^(v/8) × 64, so eight steps of map value double the price. Example: v=0 → 64,
    /// v=8 → 128, v=16 → 256.
    /// </summary>
    public int getLandValue(int v)
    {
        return this.pow_2_8(v) / 4;
    }

    public int getTextWidth()
    {
        return this.getWidth() * 2 / this.getFontSize();
    }

    /// <summary>
    /// Index of the lowest set bit of d, 0 to 7, or -1 when d is 0.
    /// </summary>
    public int getVector(int d)
    {
        int num;
        if ((d & 1) != 0)
        {
            num = 0;
        }
        else if ((d & 2) != 0)
        {
            num = 1;
        }
        else if ((d & 4) != 0)
        {
            num = 2;
        }
        else if ((d & 8) != 0)
        {
            num = 3;
        }
        else if ((d & 16) != 0)
        {
            num = 4;
        }
        else if ((d & 32) != 0)
        {
            num = 5;
        }
        else if ((d & 64) != 0)
        {
            num = 6;
        }
        else if ((d & 128) != 0)
        {
            num = 7;
        }
        else
        {
            num = -1;
        }
        return num;
    }

    /// <summary>
    /// Circular distance between directions on a ring of 8, at most 4.
    /// </summary>
    public int getVectorDiff(int v, int w)
    {
        int num = this.abs(v - w);
        if (num > 4)
        {
            num = 8 - num;
        }
        return num;
    }

    public int getVectorDiffFromD(int a, int b)
    {
        return this.getVectorDiff(this.getVector(a), this.getVector(b));
    }

    public int getBuildingIn(int y, int x)
    {
        int num;
        if (y < 0 || y >= this.m_swa[0] || x < 0 || x >= this.m_swa[1])
        {
            num = -1;
        }
        else
        {
            num = Building.m_in[this.m_sdwaMapIdx[(y * this.m_swa[1]) + x]];
        }
        return num;
    }

    public int getBuildingOut(int y, int x)
    {
        int num;
        if (y < 0 || y >= this.m_swa[0] || x < 0 || x >= this.m_swa[1])
        {
            num = -1;
        }
        else
        {
            num = (int)Building.m_out[this.m_sdwaMapIdx[y * this.m_swa[1] + x]];
        }
        return num;
    }

    public int getMapVal(int y, int x)
    {
        int num;
        if (y < 0 || y >= this.m_swa[0] || x < 0 || x >= this.m_swa[1])
        {
            num = -1;
        }
        else
        {
            num = this.m_sbaMapVal[y * this.m_swa[1] + x];
        }
        return num;
    }

    public int getMapTyp(int y, int x)
    {
        int num;
        if (y < 0 || y >= this.m_swa[0] || x < 0 || x >= this.m_swa[1])
        {
            num = -1;
        }
        else
        {
            num = this.m_sbaMapTyp[(y * this.m_swa[1]) + x];
        }
        return num;
    }

    public int getMapIdx(int y, int x)
    {
        int num;
        if (y < 0 || y >= this.m_swa[0] || x < 0 || x >= this.m_swa[1])
        {
            num = -1;
        }
        else
        {
            num = this.m_sdwaMapIdx[(y * this.m_swa[1]) + x];
        }
        return num;
    }

    /// <summary>
    /// Decides whether cell a becomes road: 5 when only horizontal neighbours qualify (17), 6 when
    /// only vertical ones do (68), 7 when both do (85 = 17|68), and -1 otherwise. Owned land (4),
    /// type 7 and stations are never changed.
    /// </summary>
    public int getRoadExtends(int a)
    {
        int num;
        int num1 = this.m_sbaMapTyp[a];
        if (num1 == 4 || num1 == 7 || num1 == 8)
        {
            num = -1;
        }
        else
        {
            int num2 = this.getRoadExtends_main(a, -1, 0) | this.getRoadExtends_main(a, 1, 0) | this.getRoadExtends_main(a, 0, -1) | this.getRoadExtends_main(a, 0, 1);
            if (num2 == 17)
            {
                num = 5;
            }
            else if (num2 == 68)
            {
                num = 6;
            }
            else if (num2 == 85)
            {
                num = 7;
            }
            else
            {
                num = -1;
            }
        }
        return num;
    }

    /// <summary>
    /// Checks the neighbour at offset (w,v). A road already running in that direction qualifies. So
    /// does a station (8) or mapped form cell whose next cell in the same direction is also a
    /// station or mapped form, but two form cells in a row do not qualify.
    /// </summary>
    public int getRoadExtends_main(int a, int w, int v)
    {
        int num;
        int num1 = a / this.m_swa[1] + w;
        num = a % this.m_swa[1] + v;
        int num2 = this.getMapTyp(num1, num);
        if ((num2 == 6 || num2 == 7) && w != 0)
        {
            return 68;
        }
        if ((num2 == 5 || num2 == 7) && v != 0)
        {
            return 17;
        }
        byte num3 = 0;
        if (num2 == 8)
        {
            num3 = 1;
        }
        else if (num2 != 4 || this.getMapIdx(num1, num) == -1)
        {
            return 0;
        }
        num1 = num1 + w;
        num = num + v;
        if (this.getMapTyp(num1, num) != 8 && (this.getMapTyp(num1, num) != 4 || this.getMapIdx(num1, num) == -1 || num3 == 0))
        {
            return 0;
        }
        if (v != 0)
        {
            num = 17;
        }
        else
        {
            num = 68;
        }
        return num;
    }

    /// <summary>
    /// Counts roads beside (y,x): type 5 above or below and type 6 left or right.
    /// </summary>
    public int getRoadNeighbor(int y, int x)
    {
        int num = 0;
        if (this.getMapTyp(y - 1, x) == 5)
        {
            num += 1;
        }
        if (this.getMapTyp(y + 1, x) == 5)
        {
            num += 1;
        }
        if (this.getMapTyp(y, x - 1) == 6)
        {
            num += 1;
        }
        if (this.getMapTyp(y, x + 1) == 6)
        {
            num += 1;
        }
        return num;
    }

    public int[] getArrowVYX()
    {
        return QUABEREXLib.getVector_Len(this.m_iArrowY, this.m_iArrowX, 100);
    }

    /// <summary>
    /// Recomputes the block size after changing zoom m_swa[2] by a, wrapping to 7 below 1. The size
    /// is the larger of "whole map fits" and min(w,h)×8/zoom/20. Example: 480 px, 256 rows, zoom 4
    /// → max(1, 48) = 48.
    /// </summary>
    public byte renewBlockSize(int a)
    {
        int num;
        int num1;
        int num2;
        int iDiaSizeY;
        byte num3;
        byte num4 = 0;
        if (this.m_swa[0] != 0)
        {
            this.m_iDiaSizeY = this.getHeight() / 80;
            this.m_iDiaSizeX = this.getWidth() / 80;
            int num5 = this.m_iBlockSize;
            this.m_swa[2] = (short)(this.m_swa[2] + a);
            if (this.m_swa[2] < 1)
            {
                this.m_swa[2] = 7;
            }
            if (this.getHeight() >= this.getWidth())
            {
                num = this.getWidth();
            }
            else
            {
                num = this.getHeight();
            }
            num1 = num;
            if (1 > num1 / this.m_swa[0])
            {
                num2 = 1;
            }
            else
            {
                num2 = num1 / this.m_swa[0];
            }
            int num6 = num2;
            if (((num1 * 8) / this.m_swa[2]) / 20 <= num6)
            {
                iDiaSizeY = num6;
            }
            else
            {
                iDiaSizeY = ((num1 * 8) / this.m_swa[2]) / 20;
            }
            this.m_iBlockSize = iDiaSizeY;
            // In 2D the cursor is pushed back inside the margins after a zoom. The loops assume
            // the view and map are large enough for a valid position to exist.
            if (this.m_sba[5] == 0)
            {
                if (this.m_bCursorR != 0)
                {
                    while (this.getPYfromRY(this.m_sdwa[15]) < (this.getFontSize() + this.m_iBlockSize))
                    {
                        this.m_sdwa[15] = this.m_sdwa[15] - 100;
                    }
                    while (this.getPYfromRY(this.m_sdwa[15]) > (this.getHeight() - this.getFontSize()))
                    {
                        this.m_sdwa[15] = this.m_sdwa[15] + 100;
                    }
                    while (this.getSXfromRX(this.m_sdwa[16]) > (this.getWidth() - (this.m_iBlockSize * 2)))
                    {
                        this.m_sdwa[16] = this.m_sdwa[16] - 100;
                    }
                    while (this.getSXfromRX(this.m_sdwa[16]) < this.m_iBlockSize)
                    {
                        this.m_sdwa[16] = this.m_sdwa[16] + 100;
                    }
                }
                else
                {
                    while (this.getPYfromMY_AY() < (this.getFontSize() + this.m_iBlockSize))
                    {
                        this.m_swa[4] = (short)(this.m_swa[4] - 1);
                    }
                    while (this.getPYfromMY_AY() > (this.getHeight() - this.getFontSize()))
                    {
                        this.m_swa[4] = (short)(this.m_swa[4] + 1);
                    }
                    while (this.getSXfromMX_AX() > (this.getWidth() - (this.m_iBlockSize * 2)))
                    {
                        this.m_swa[5] = (short)(this.m_swa[5] - 1);
                    }
                    while (this.getSXfromMX_AX() < this.m_iBlockSize)
                    {
                        this.m_swa[5] = (short)(this.m_swa[5] + 1);
                    }
                }
            }
            // Returns 1 when the size changed, and also when zooming out (a > 0) at the
            // fit-whole-map floor.
            if (num5 == this.m_iBlockSize && (this.m_iBlockSize != num6 || a <= 0))
            {
                num3 = 0;
            }
            else
            {
                num3 = 1;
            }
            byte num7 = num3;
            num4 = num7;
        }
        return num4;
    }

    public void renewDiaPos()
    {
        this.m_iDiaPos = this.getDiaTime();
    }

    /// <summary>
    /// Runs ms of game time unless ms is 0 or m_sba[2] is non-zero, in which case nothing advances
    /// and 0 is returned. While a paint is in progress the frame is deferred via m_bWaitNF. Returns
    /// the time actually advanced.
    /// </summary>
    public int nextFrame(int ms)
    {
        int num;
        int num1;
        long hour;
        int num2;
        int num3;
        if ((ms == 0 || this.m_sba[2] > 0))
        {
            num3 = 0;
        }
        else if (this.m_bPaint == 1)
        {
            this.m_bWaitNF = 1;
            num3 = 0;
        }
        else
        {
            this.m_bNextFrame = 1;
            this.m_bWaitNF = 0;
            num = 0;
            do
            {
                // Advance at most one hour per pass.
                if (ms - num < 3600000)
                {
                    num1 = ms - num;
                }
                else
                {
                    num1 = 3600000;
                }
                num2 = num1;
                hour = this.getHour(num2);
                // If the step would cross an hour, cut it at the boundary so the hourly updates
                // run once for every hour passed. Example: clock 3500000, ms 200000 → step 100000.
                if (hour != this.getHour())
                {
                    num2 = (int)(3600000 - this.m_la[0] % 3600000);
                }
                hour = this.getHour();
                int num4 = this.advanceTrain(num2);
                num = num + num4;
                // Passenger decay, city growth and the date display are applied after the hour is
                // crossed, using the hour-of-day of the hour just finished.
                if (this.getHour() != hour)
                {
                    this.renewPassenger((int)(hour % 24));
                    this.develop();
                    this.putDT();
                }
                // The run stops exactly when the clock equals 8035200000 ms (93 × 86400000). Each
                // step is cut to the hour, so the clock lands on this value instead of jumping
                // past it.
                if (this.m_la[0] == 8035200000)
                {
                    break;
                }
                // advanceTrain returns less than asked when it stopped for a repaint, so the rest
                // of ms is dropped and not caught up.
                if (num4 != num2)
                {
                    break;
                }
            }
            while (ms > num);
            this.putDT();
            this.m_bNextFrame = 0;
            // A repaint requested during simulation is issued only after m_bNextFrame is cleared
            // and no paint is running.
            if (this.m_bRepaint == 1 && this.m_bPaint == 0)
            {
                this.m_bRepaint = 0;
                this.repaint();
            }
            num3 = num;
        }
        return num3;
    }

    public void getTimeString(ref J_String a, long t)
    {
        Calendar _calendar = null;
        _calendar = Calendar.getInstance();
        _calendar.setTimeInMillis(t);
        this.getTimeString_main(ref a, _calendar);
    }

    /// <summary>
    /// Narrower screens get fewer calendar fields: 2 below 23 text units, 3 at 23 to 24, and 4 from
    /// 25 up.
    /// </summary>
    public void getTimeString_main(ref J_String a, Calendar c)
    {
        int textWidth = this.getTextWidth();
        if (25 > textWidth)
        {
            if (23 > textWidth)
            {
                this.createTimeString(ref a, c.get(4), c.get(5));
            }
            else
            {
                this.createTimeString(ref a, c.get(4), c.get(5), c.get(6));
            }
        }
        else
        {
            this.createTimeString(ref a, c.get(4), c.get(5), c.get(6), c.get(7));
        }
    }

    /// <summary>
    /// Uses the view centre truncated to whole cells, so the 2D cell cursor lines up with the drawn
    /// grid.
    /// </summary>
    public int getCursorY(int y)
    {
        return (y - this.m_sdwa[17] / 100) * this.m_iBlockSize + this.getHeight() / 2;
    }

    public int getCursorX(int x)
    {
        return (x - this.m_sdwa[18] / 100) * this.m_iBlockSize + this.getWidth() / 2;
    }

    /// <summary>
    /// Draws the rail-point cursor in 2D, then the preview for the current command m_iFT. m_iFY ==
    /// -1 means no start point is set yet.
    /// </summary>
    public void putCursorR(Graphics g)
    {
        int sYfromRX;
        int pYfromRY;
        int num1;
        if (this.m_sba[5] == 0)
        {
            pYfromRY = this.getPYfromRY(this.m_sdwa[15]);
            sYfromRX = this.getSXfromRX(this.m_sdwa[16]);
            this.m_tug.setColor(0);
            g.drawRect(sYfromRX - 4, pYfromRY - 4, 9, 9);
            g.drawRect(sYfromRX - 2, pYfromRY - 2, 5, 5);
            this.m_tug.setColor(16777215);
            g.drawRect(sYfromRX - 3, pYfromRY - 3, 7, 7);
        }
        this.m_sdwa[14] = this.m_iFZ;
        if (this.m_iFY == -1)
        {
            this.putCoordinateR();
        }
        else
        {
            if (this.m_sba[5] == 0)
            {
                num1 = this.getPYfromRY(this.m_iFY);
                sYfromRX = this.getSXfromRX(this.m_iFX);
                this.m_tug.setColor(16711680);
                g.drawRect(sYfromRX - 5, num1 - 5, 11, 11);
                g.drawRect(sYfromRX - 3, num1 - 3, 7, 7);
                this.m_tug.setColor(0);
                g.drawRect(sYfromRX - 4, num1 - 4, 9, 9);
            }
            if (this.m_iFT == 0 || this.m_iFT == 10)
            {
                this.extendRail(0);
            }
            if (this.m_iFT == 50 || this.m_iFT == 60)
            {
                byte num2 = 0;
                if (this.m_iFZ > 0 || this.m_sdwa[14] > 0)
                {
                    num2 = 1;
                }
                this.putRail(this.m_iFY, this.m_iFX, this.m_sdwa[15], this.m_sdwa[16], 255, num2);
            }
            if (this.m_iFT == 100)
            {
                this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -1);
            }
            if (this.m_iFT == 101)
            {
                this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -2);
            }
            if (this.m_iFT == 300)
            {
                num1 = 16776960;
                // m_sqwCost == -1 means no valid target (see renewCostForm), and the preview turns
                // red.
                if (this.m_sqwCost == -1)
                {
                    num1 = 16711680;
                }
                this.putRail(this.m_iFY, this.m_iFX, this.m_sdwa[15], this.m_sdwa[16], num1, 0);
            }
            if (this.m_iFT == 301)
            {
                pYfromRY = 255;
                if (this.m_sqwCost == -1)
                {
                    pYfromRY = 16711680;
                }
                this.putRail(this.m_iFY, this.m_iFX, this.m_sdwa[15], this.m_sdwa[16], pYfromRY, 0);
            }
            this.putCoordinateR();
        }
    }

    /// <summary>
    /// Price is land value plus any clearing cost: 100 for type 3, or 2^L×(L+2)×200 for a building
    /// of level L. Example: L=3 → 8000. Owned types 0 and 4 cost nothing.
    /// </summary>
    public int getPrice(int my, int mx)
    {
        int num;
        int mapTyp = this.getMapTyp(my, mx);
        int landValue = this.getLandValue(my, mx);
        if (mapTyp == 0)
        {
            num = 0;
        }
        else if (mapTyp == 4)
        {
            num = 0;
        }
        else if (mapTyp == 3)
        {
            num = landValue + 100;
        }
        else if (mapTyp >= 9 && mapTyp <= 20)
        {
            mapTyp -= 9;
            num = landValue + this.pow_2(mapTyp) * (mapTyp + 2) * 200;
        }
        else if (mapTyp < 21 || mapTyp > 32)
        {
            num = landValue;
        }
        else
        {
            mapTyp -= 21;
            num = landValue + this.pow_2(mapTyp) * (mapTyp + 2) * 200;
        }
        return num;
    }

    /// <summary>
    /// Walks the rectangle from (y,x) to (w,v) inclusive in either direction, totalling m_sqwCost.
    /// Modes: s &gt;= -1 covers buyable cells (-1 only previews, s &gt;= 0 writes type s). -2 and
    /// -3 cover owned type-0 cells at land value, and -3 turns them into type 1. s &lt;= -10 counts
    /// type-4 cells at 20 each.
    /// </summary>
    public void selectRegion(int y, int x, int w, int v, int s)
    {
        int num;
        int num1;
        // In 3D the cells are marked in m_sbaSelectRegion for the 3D renderer instead of drawn, so
        // the old marks are cleared first.
        if (this.m_sba[5] > 0)
        {
            for (int i = 0; i < this.m_swa[0] * this.m_swa[1]; i++)
            {
                this.m_sbaSelectRegion[i] = 0;
            }
        }
        this.m_sqwCost = 0;
        this.m_tug.setColor(6710886);
        num = y;
        while (true)
        {
            num1 = x;
            while (true)
            {
                if (s >= -1)
                {
                    if (isBuyLand(num, num1) != 0)
                    {
                        if (m_sba[5] > 0)
                        {
                            m_sbaSelectRegion[((num * m_swa[1]) + num1)] = 1;
                        }
                        else
                        {
                            m_tug.m_g.drawRect(getSXfromMX(num1), (getPYfromMY(num) - m_iBlockSize), m_iBlockSize, m_iBlockSize);
                        }
                        m_sqwCost += getPrice(num, num1);
                        if (s >= 0)
                        {
                            setMapTyp(num, num1, s);
                        }
                    }
                }
                else if (s > -10)
                {
                    if (getMapTyp(num, num1) == 0)
                    {
                        if (m_sba[5] > 0)
                        {
                            m_sbaSelectRegion[((num * m_swa[1]) + num1)] = 1;
                        }
                        else
                        {
                            m_tug.m_g.drawRect(getSXfromMX(num1), (getPYfromMY(num) - m_iBlockSize), m_iBlockSize, m_iBlockSize);
                        }
                        m_sqwCost += getLandValue(num, num1);
                        if (s == -3)
                        {
                            setMapTyp(num, num1, 1);
                        }
                    }
                }
                else if (getMapTyp(num, num1) == 4)
                {
                    if (m_sba[5] > 0)
                    {
                        m_sbaSelectRegion[((num * m_swa[1]) + num1)] = 1;
                    }
                    else
                    {
                        m_tug.m_g.drawRect(getSXfromMX(num1), (getPYfromMY(num) - m_iBlockSize), m_iBlockSize, m_iBlockSize);
                    }
                    m_sqwCost += 20;
                }
                // The end check comes before the step, so a rectangle with v == x still visits its
                // one column. getSign(0) would otherwise never move.
                if (num1 == v)
                {
                    break;
                }
                num1 += getSign(v - x);
            }
            if (num == w)
            {
                break;
            }
            num += getSign(w - y);
        }
    }

    /// <summary>
    /// Unowned land is buyable. Type 0, owned land (4) and stations (8) are not.
    /// </summary>
    public byte isBuyLand(int y, int x)
    {
        byte num;
        int mapTyp = this.getMapTyp(y, x);
        if (mapTyp == 0)
        {
            num = 0;
        }
        else if (mapTyp == 4)
        {
            num = 0;
        }
        else if (mapTyp == 8)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return num;
    }

    public byte isPlugin(int n)
    {
        byte num;
        int num1 = 0;
        while (num1 < this.Plugin.Length)
        {
            if ((int)this.Plugin[num1] != n)
            {
                num1++;
            }
            else
            {
                num = 1;
                return num;
            }
        }
        num = 0;
        return num;
    }

    /// <summary>
    /// Plugin 4 raises the car limit from 8 to 99.
    /// </summary>
    public int getMaxCompose()
    {
        int num;
        if (this.isPlugin(4) == 0)
        {
            num = 8;
        }
        else
        {
            num = 99;
        }
        return num;
    }

    /// <summary>
    /// 2D map drawing order: ground, ground-level rails, their signals, antennas, trains, then the
    /// same again for raised objects on top, then names and the highlighted rail list. Drawing in
    /// this order keeps raised objects visible over ground ones.
    /// </summary>
    public unsafe void putMap(Graphics g)
    {
        Train.renewRZYX();
        if (this.m_bTrainLock != 0)
        {
            this.setCursorTrain();
        }
        if (this.m_sba[5] > 0)
        {
            this.putMap3D();
        }
        else
        {
            this.m_tug.setColor(102);
            g.fillRect(0, 0, this.getWidth(), this.getHeight());
            // In sketch mode the bitmap is stretched over the view and only stations and owned
            // land are painted over it.
            if (this.m_bPutSketch == 1)
            {
                IntPtr hDC__ = GraphicsNative.CreateCompatibleDC(this.m_g.m_hDC);
                GraphicsNative.SelectObject(hDC__, (void*)this.m_hBMP);
                GraphicsNative.StretchBlt(this.m_g.m_hDC, 0, 0, this.getWidth(), this.getHeight(), hDC__, this.getBXfromSX(0), this.getBYfromPY(0), this.getBWfromSW(this.getWidth()), this.getBHfromSH(this.getHeight()), 13369376u);
                GraphicsNative.DeleteDC(hDC__);
            }
            for (int i = 0; i < this.m_swa[0]; i++)
            {
                int sYfromMY = this.getSYfromMY(i);
                // Rows and columns entirely off screen are skipped, and the loop stops at the
                // first one past the far edge.
                if (sYfromMY > -this.m_iBlockSize)
                {
                    if (sYfromMY >= this.getHeight())
                    {
                        break;
                    }
                    int height = this.getHeight() - sYfromMY - 1;
                    for (int j = 0; j < this.m_swa[1]; j++)
                    {
                        int sXfromMX = this.getSXfromMX(j);
                        if (sXfromMX > -this.m_iBlockSize)
                        {
                            if (sXfromMX >= this.getWidth())
                            {
                                break;
                            }
                            this.m_tug.setColor(12298820);
                            int num = 0;
                            // Grid lines take one pixel from the cell fill when blocks are larger
                            // than 6 px and m_sba[11] == 1.
                            if (this.m_iBlockSize > 6 && this.m_sba[11] == 1)
                            {
                                num = 1;
                                g.drawLine(sXfromMX, height, sXfromMX + this.m_iBlockSize - 1, height);
                                g.drawLine(sXfromMX, height, sXfromMX, height - this.m_iBlockSize + 1);
                            }
                            int mapTyp = this.getMapTyp(i, j);
                            if (this.m_bPutSketch == 1 && mapTyp != 8 && mapTyp != 4)
                            {
                                continue;
                            }
                            int num1 = this.m_iBlockSize - num;
                            switch (mapTyp)
                            {
                                case 0:
                                    {
                                        this.m_tug.setColor(14535782);
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                case 1:
                                    {
                                        this.m_tug.setColor(11180339);
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                case 2:
                                    {
                                        this.m_tug.setColor(6741299);
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                case 3:
                                    {
                                        this.m_tug.setColor(4495701);
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                case 4:
                                    {
                                        if (this.getMapIdx(i, j) == -1)
                                        {
                                            if (this.m_bPutSketch == 1)
                                            {
                                                continue;
                                            }
                                            this.m_tug.setColor(12630160);
                                        }
                                        else
                                        {
                                            int num9 = Form.m_st[this.getMapIdx(i, j)];
                                            int min;
                                            if (Station.m_PDH[num9] < Station.m_PDO[num9])
                                            {
                                                min = Station.m_PDH[num9];
                                            }
                                            else
                                            {
                                                min = Station.m_PDO[num9];
                                            }
                                            if (min >= 0)
                                            {
                                                this.m_tug.setColor(13421772);
                                            }
                                            else
                                            {
                                                // Negative station counts (set by takeTrain) tint
                                                // the cell by their size.
                                                this.m_tug.setColor(min * 769 + 16764006);
                                            }
                                        }
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                case 5:
                                case 6:
                                case 7:
                                    {
                                        this.m_tug.setColor(11184810);
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                case 8:
                                    {
                                        this.m_tug.setColor(16777215);
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                case 9:
                                case 10:
                                case 11:
                                case 12:
                                case 13:
                                case 14:
                                case 15:
                                case 16:
                                case 17:
                                case 18:
                                case 19:
                                case 20:
                                    {
                                        int num2 = 12303359;
                                        num2 = num2 - (this.getMapTyp(i, j) - 9) * 1118464;
                                        this.m_tug.setColor(num2);
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                case 21:
                                case 22:
                                case 23:
                                case 24:
                                case 25:
                                case 26:
                                case 27:
                                case 28:
                                case 29:
                                case 30:
                                case 31:
                                case 32:
                                    {
                                        int num3 = 16759739;
                                        num3 = num3 - ((this.getMapTyp(i, j) - 21) * 4369);
                                        this.m_tug.setColor(num3);
                                        g.fillRect(sXfromMX + 1, height - num1, num1, num1);
                                        continue;
                                    }
                                default:
                                    {
                                        continue;
                                    }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    continue;
                }
            }
            for (int k = 0; k < Rail.size(); k++)
            {
                if (Rail.isValid(k) != 0 && Rail.isElevated(k) == 0)
                {
                    this.putRail2D(k, 16777215, Rail.isElevated(k));
                }
            }
            for (int l = 0; l < Rail.size(); l++)
            {
                if (Rail.isValid(l) != 0 && Rail.isElevated(l) == 0)
                {
                    this.putSignal2D(l);
                    // Each rail has signals for both directions: the index as is and with bit
                    // 16384 toggled.
                    this.putSignal2D(l ^ 16384);
                }
            }
            this.m_tug.setColor(16777164);
            int min1 = 2;
            if (min1 > this.m_iBlockSize / 8)
            {
                min1 = 2;
            }
            else
            {
                min1 = this.m_iBlockSize / 8;
            }
            int num4 = min1;
            for (int m = 0; m < Antenna.size(); m++)
            {
                if (Antenna.isValid(m) != 0 && Antenna.isElevated(m) == 0)
                {
                    int pYfromRY = this.getPYfromRY(Antenna.m_y[m]);
                    int sXfromRX = this.getSXfromRX(Antenna.m_x[m]);
                    if (pYfromRY >= 0 && pYfromRY < this.getHeight() && sXfromRX >= 0 && sXfromRX < this.getWidth())
                    {
                        g.fillRect(sXfromRX - num4 / 2, pYfromRY - num4 / 2, num4, num4);
                    }
                }
            }
            for (int n = 0; n < Train.size(); n++)
            {
                if (Train.isArrange(n) != 0 && Train.isElevated(n) == 0)
                {
                    this.putTrainRS(n);
                }
            }
            for (int o = 0; o < Rail.size(); o++)
            {
                if (Rail.isValid(o) != 0 && Rail.isElevated(o) != 0)
                {
                    this.putRail2D(o, 16777215, Rail.isElevated(o));
                }
            }
            for (int p = 0; p < Rail.size(); p++)
            {
                if (Rail.isValid(p) != 0 && Rail.isElevated(p) != 0)
                {
                    this.putSignal2D(p);
                    this.putSignal2D(p ^ 16384);
                }
            }
            this.m_tug.setColor(16777164);
            for (int q = 0; q < Antenna.size(); q++)
            {
                if (Antenna.isValid(q) != 0 && Antenna.isElevated(q) != 0)
                {
                    int pYfromRY1 = this.getPYfromRY(Antenna.m_y[q]);
                    int sXfromRX1 = this.getSXfromRX(Antenna.m_x[q]);
                    if (pYfromRY1 >= 0 && pYfromRY1 < this.getHeight() && sXfromRX1 >= 0 && sXfromRX1 < this.getWidth())
                    {
                        g.fillRect(sXfromRX1 - num4 / 2, pYfromRY1 - num4 / 2, num4, num4);
                    }
                }
            }
            for (int r = 0; r < Train.size(); r++)
            {
                if (Train.isArrange(r) != 0 && Train.isElevated(r) != 0)
                {
                    this.putTrainRS(r);
                }
            }
            if (this.m_sba[9] == 1)
            {
                this.m_tug.setFont(this.m_fontT);
                for (int s = 0; s < this.m_swa[0]; s++)
                {
                    int sYfromMY1 = this.getSYfromMY(s);
                    if (sYfromMY1 > -this.m_iBlockSize)
                    {
                        if (sYfromMY1 >= this.getHeight())
                        {
                            break;
                        }
                        int height1 = (this.getHeight() - sYfromMY1) - 1;
                        for (int t = 0; t < this.m_swa[1]; t++)
                        {
                            int sXfromMX1 = this.getSXfromMX(t);
                            if (sXfromMX1 > -this.m_iBlockSize)
                            {
                                if (sXfromMX1 >= this.getWidth())
                                {
                                    break;
                                }
                                int num5 = 0;
                                if (this.m_iBlockSize > 6)
                                {
                                    num5 = 1;
                                }
                                int num6 = this.m_iBlockSize - num5;
                                int num7 = Station.searchIndex_myx(s, t);
                                if (num7 < 0)
                                {
                                    continue;
                                }
                                this.m_tug.drawStringEx(this.getStationName(s, t), sXfromMX1, height1 - num6, 65535, 65535, 13141, 31321855);
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                this.m_tug.setFont(this.getDJFont());
            }
            // m_iaRailList is read in steps of 5, with the rail index first in each group.
            for (int u = 0; this.m_iaRailList != null && u < this.m_iaRailList.Length; u = u + 5)
            {
                int num8 = this.m_iaRailList[u];
                this.putRail2D(num8, 255, Rail.isElevated(num8));
            }
        }
    }

    public float get3DPosY()
    {
        return (float)(FastMath.sin((float)((float)this.m_swa[3] * 360d / 16d)) * 6928d);
    }

    public float get3DPosX()
    {
        return (float)(FastMath.cos((float)((float)this.m_swa[3] * 360d / 16d)) * 6928d);
    }

    /// <summary>
    /// Step direction for camera angle m_swa[3] (0 to 15): a 16-entry table of about 2×sin. It
    /// turns a quarter every 4 entries (0, 2, 0, -2 at 0, 4, 8, 12). Index 15 falls to the last
    /// else.
    /// </summary>
    public int get3DVY()
    {
        int num;
        if (this.m_swa[3] == 0)
        {
            num = 0;
        }
        else if (this.m_swa[3] == 1)
        {
            num = 1;
        }
        else if (this.m_swa[3] == 2)
        {
            num = 2;
        }
        else if (this.m_swa[3] == 3)
        {
            num = 2;
        }
        else if (this.m_swa[3] == 4)
        {
            num = 2;
        }
        else if (this.m_swa[3] == 5)
        {
            num = 2;
        }
        else if (this.m_swa[3] == 6)
        {
            num = 2;
        }
        else if (this.m_swa[3] == 7)
        {
            num = 1;
        }
        else if (this.m_swa[3] == 8)
        {
            num = 0;
        }
        else if (this.m_swa[3] == 9)
        {
            num = -1;
        }
        else if (this.m_swa[3] == 10)
        {
            num = -2;
        }
        else if (this.m_swa[3] == 11)
        {
            num = -2;
        }
        else if (this.m_swa[3] == 12)
        {
            num = -2;
        }
        else if (this.m_swa[3] == 13)
        {
            num = -2;
        }
        else if (this.m_swa[3] != 14)
        {
            num = -1;
        }
        else
        {
            num = -2;
        }
        return num;
    }

    /// <summary>
    /// Matching 2×cos table: 2, 0, -2, 0 at indices 0, 4, 8, 12.
    /// </summary>
    public int get3DVX()
    {
        int num;
        if (this.m_swa[3] == 0)
        {
            num = 2;
        }
        else if (this.m_swa[3] == 1)
        {
            num = 2;
        }
        else if (this.m_swa[3] == 2)
        {
            num = 2;
        }
        else if (this.m_swa[3] == 3)
        {
            num = 1;
        }
        else if (this.m_swa[3] == 4)
        {
            num = 0;
        }
        else if (this.m_swa[3] == 5)
        {
            num = -1;
        }
        else if (this.m_swa[3] == 6)
        {
            num = -2;
        }
        else if (this.m_swa[3] == 7)
        {
            num = -2;
        }
        else if (this.m_swa[3] == 8)
        {
            num = -2;
        }
        else if (this.m_swa[3] == 9)
        {
            num = -2;
        }
        else if (this.m_swa[3] == 10)
        {
            num = -2;
        }
        else if (this.m_swa[3] == 11)
        {
            num = -1;
        }
        else if (this.m_swa[3] == 12)
        {
            num = 0;
        }
        else if (this.m_swa[3] == 13)
        {
            num = 1;
        }
        else if (this.m_swa[3] != 14)
        {
            num = 2;
        }
        else
        {
            num = 2;
        }
        return num;
    }

    public unsafe void putMsg(sbyte* s, int t)
    {
        this.putMsg(new J_String(s), t);
    }

    public void putMsg(J_String s, int t)
    {
        J_String _s = new J_String(s);
        TUWnd.setString(this.m_iWndMsg, 0, _s);
        this.m_iMsgWait = t;
    }

    public void putPlan()
    {
        this.extendRail(0);
    }

    /// <summary>
    /// The timetable is drawn as two rows of 72 slots. A span crossing slot 72 is split. Example:
    /// 70..75 → 70..71 on row one and 0..3 on row two.
    /// </summary>
    public void putDiaData_plan(int y, int x, int f, int t)
    {
        if (f < 72 && t >= 72)
        {
            this.putDiaData_plan_main(y, x, f, 71);
            this.putDiaData_plan_main(y, x, 72, t);
        }
        else
        {
            this.putDiaData_plan_main(y, x, f, t);
        }
    }

    /// <summary>
    /// Slots 72 and up go to the second row, 10 slot-heights lower.
    /// </summary>
    public void putDiaData_plan_main(int y, int x, int f, int t)
    {
        if (f >= 72)
        {
            f -= 72;
            t -= 72;
            y += this.m_iDiaSizeY * 10;
        }
        m_tug.m_g.fillRect(x + f * this.m_iDiaSizeX + 1, y + 1, m_iDiaSizeX * (t - f + 1) - 2, m_iDiaSizeY * 3 - 2);
    }

    /// <summary>
    /// Two bands, each 72 slots wide, with a tick every 3 slots and a double line every 12.
    /// </summary>
    public void putDiaGraduation()
    {
        int num = TUWnd.m_iaX[this.m_iWndDiaM] + this.m_iDiaSizeX * 3;
        this.m_tug.setColor(16777215);
        for (int i = 0; i < 2; i++)
        {
            int num1 = TUWnd.m_iaY[this.m_iWndDiaM] + this.getFontSize() + this.m_iDiaSizeY + (this.m_iDiaSizeY * i * 10);
            for (int j = 0; j <= this.m_iDiaSizeY * 4; j = j + this.m_iDiaSizeY * 4)
            {
                this.m_tug.m_g.drawLine(num, num1 + j, num + this.m_iDiaSizeX * 72, num1 + j);
            }
            for (int k = 0; k <= this.m_iDiaSizeX * 72; k = k + this.m_iDiaSizeX * 3)
            {
                this.m_tug.m_g.drawLine(num + k, num1, num + k, num1 + this.m_iDiaSizeY * 4);
                if (k % (this.m_iDiaSizeX * 3 * 4) == 0)
                {
                    this.m_tug.m_g.drawLine(num + k + 1, num1, num + k + 1, num1 + this.m_iDiaSizeY * 4);
                }
            }
        }
    }

    public void putDiaMain()
    {
        int iDiaSizeX;
        for (int i = 0; i < 7; i = i + 1)
        {
            for (int j = 0; j < 2; j = j + 1)
            {
                iDiaSizeX = this.m_iDiaSizeX * (i * 12) + 3;
                if (j == 0 && i < 6)
                {
                    iDiaSizeX = iDiaSizeX + this.m_fontS.getHeight() / 4;
                }
                TUWnd.setTextX(this.m_iWndDiaM, j * 7 + i, iDiaSizeX);
            }
        }
        this.m_tug.setFont(this.m_fontS);
        TUWnd2.put(this.m_iWndDiaM);
        this.m_tug.setFont(this.getDJFont());
        this.putDiaGraduation();
    }

    public void putPointDia()
    {
        putDiaMain();
        putDiaData(toASBFromABit(Bunki.m_sbaDia, searchPointIndex() * 18, 18), 0);
        if (this.m_bPointCmd != 0)
        {
            TUWnd2.put(this.m_iWndPointCmd);
        }
    }

    public void putFormDia()
    {
        putDiaMain();
        putDiaData(Form.m_DD, m_iIdx * 144);
        putStationState(this.m_iWndStationNameS);
        if (this.m_bFormCmd != 0)
        {
            TUWnd2.put(this.m_iWndFormCmd);
            TUWnd2.put(this.m_iWndStationNameS);
            TUWnd2.put(this.m_iWndStationState);
        }
    }

    public void putStation()
    {
        int stationIndex = searchStationIndex();
        putStationState(this.m_iWndStationName);
        TUWnd2.put(this.m_iWndStationName);
        TUWnd2.put(this.m_iWndStationState);
        TUWnd2.put(this.m_iWndStationCmd);
    }

    public byte isScreen(int y, int x)
    {
        byte num;
        if (y < 0)
        {
            num = 0;
        }
        else if (y >= this.getHeight())
        {
            num = 0;
        }
        else if (x < 0)
        {
            num = 0;
        }
        else if (x >= this.getWidth())
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return num;
    }

    /// <summary>
    /// In 3D the endpoints are only stored for the 3D renderer to draw later.
    /// </summary>
    public void putRail(int fy, int fx, int ty, int tx, int c, byte el)
    {
        if (this.m_sba[5] == 0)
        {
            this.putRail2D(fy, fx, ty, tx, c, el);
            return;
        }
        this.m_bPutRail3D = 1;
        this.m_iPutRailFY = fy;
        this.m_iPutRailFX = fx;
        this.m_iPutRailTY = ty;
        this.m_iPutRailTX = tx;
    }

    /// <summary>
    /// Draws rail rn. When m_sba[12] is set and the rail's block holds a train, a thinner overlay
    /// is added in that train's colour.
    /// </summary>
    public void putRail2D(int rn, int c, byte el)
    {
        this.putRail2D(Rail.m_iFY[rn], Rail.m_iFX[rn], Rail.m_iTY[rn], Rail.m_iTX[rn], c, el);
        if (this.m_sba[12] == 0) return;
        int d = Heisoku.m_ti[Rail.m_iHS[rn]];
        if (d < 0) return;
        m_tug.setColor(Train.m_Clr[d]);
        int num;
        if (2 > m_iBlockSize * 3 / 10)
        {
            num = 2;
        }
        else
        {
            num = m_iBlockSize * 3 / 10;
        }
        m_tug.drawLineD(getSXfromRX(Rail.m_iFX[rn]), getPYfromRY(Rail.m_iFY[rn]), getSXfromRX(Rail.m_iTX[rn]), getPYfromRY(Rail.m_iTY[rn]), num);
    }

    /// <summary>
    /// Draws widest first so each narrower line shows on top: the raised base (≥6 px or 2/3 block),
    /// the rail in colour c (≥4 or 3/5), then a black core (≥3 or 2/5).
    /// </summary>
    public void putRail2D(int fy, int fx, int ty, int tx, int c, byte el)
    {
        fy = this.getPYfromRY(fy);
        fx = this.getSXfromRX(fx);
        ty = this.getPYfromRY(ty);
        tx = this.getSXfromRX(tx);
        if (el != 0)
        {
            this.m_tug.setColor(11158562);
            int num = 6;
            if (6 > this.m_iBlockSize * 2 / 3)
            {
                num = 6;
            }
            else
            {
                num = this.m_iBlockSize * 2 / 3;
            }
            this.m_tug.drawLineD(fx, fy, tx, ty, num);
        }
        this.m_tug.setColor(c);
        int num1 = 4;
        if (4 > this.m_iBlockSize * 3 / 5)
        {
            num1 = 4;
        }
        else
        {
            num1 = this.m_iBlockSize * 3 / 5;
        }
        this.m_tug.drawLineD(fx, fy, tx, ty, num1);
        this.m_tug.setColor(0);
        int num2 = 3;
        if (3 > this.m_iBlockSize * 2 / 5)
        {
            num2 = 3;
        }
        else
        {
            num2 = this.m_iBlockSize * 2 / 5;
        }
        this.m_tug.drawLineD(fx, fy, tx, ty, num2);
    }

    /// <summary>
    /// Places the signal 1/8 block along the rail from its start, then 1/5 block to the side (angle
    /// + 270°). Only states 0 and 5 set a colour. Other states use whatever colour is current.
    /// </summary>
    public void putSignal2D(int rn)
    {
        int[] startRYX = null;
        int num;
        int num1 = Rail.getSignal(rn);
        if (num1 != -1)
        {
            startRYX = Rail.getStartRYX(rn);
            num = 360 - (int)((double)Rail.getAngle(rn));
            startRYX[0] = this.getPYfromRY(startRYX[0]) + (int)((double)FastMath.sin((float)num) * ((double)((float)this.m_iBlockSize)) / 8);
            startRYX[1] = this.getSXfromRX(startRYX[1]) + (int)((double)FastMath.cos((float)num) * ((double)((float)this.m_iBlockSize)) / 8);
            num = (num + 270) % 360;
            startRYX[0] = startRYX[0] + (int)((double)FastMath.sin((float)num) * ((double)((float)this.m_iBlockSize)) / 5);
            startRYX[1] = startRYX[1] + (int)((double)FastMath.cos((float)num) * ((double)((float)this.m_iBlockSize)) / 5);
            switch (Signal.m_st[num1])
            {
                case 0:
                    {
                        this.m_tug.setColor(16711680);
                        break;
                    }
                case 5:
                    {
                        this.m_tug.setColor(65280);
                        break;
                    }
            }
            int min = 1;
            if (1 > this.m_iBlockSize / 6)
            {
                min = 1;
            }
            else
            {
                min = this.m_iBlockSize / 6;
            }
            int num2 = min;
            this.m_tug.m_g.fillRect(startRYX[1] - this.m_iBlockSize / 10, startRYX[0] - this.m_iBlockSize / 10, num2, num2);
        }
    }

    public void putRail3D(int fy, int fx, int ty, int tx, int c)
    {
    }

    /// <summary>
    /// Syncs every cursor form to the followed train: view centre and rail point in R, fine
    /// position ×10, and the cell.
    /// </summary>
    public void setCursorTrain()
    {
        this.m_sdwa[17] = Train.getRCY(this.m_iTrainIdx, 0);
        this.m_sdwa[18] = Train.getRCX(this.m_iTrainIdx, 0);
        this.m_sdwa[15] = this.m_sdwa[17];
        this.m_sdwa[16] = this.m_sdwa[18];
        this.m_sdwa[12] = this.m_sdwa[17] * 10;
        this.m_sdwa[13] = this.m_sdwa[18] * 10;
        this.m_swa[4] = (short)(this.m_sdwa[12] / 100 / 10);
        this.m_swa[5] = (short)(this.m_sdwa[13] / 100 / 10);
    }

    /// <summary>
    /// Rebuilds the cell→object index after loading. The order matters: buildings first, then all
    /// owned cells (4) reset to -1, then forms along their rails, then station buildings, which
    /// overwrite anything below them.
    /// </summary>
    public void setMapIdxAll()
    {
        for (int i = 0; i < Building.size(); i++)
        {
            if (Building.isValid(i) != 0)
            {
                setMapIdx(Building.m_my[i], Building.m_mx[i], i);
            }
        }
        for (int j = 0; j < m_swa[0]; j++)
        {
            for (int k = 0; k < m_swa[1]; k++)
            {
                if (getMapTyp(j, k) == 4)
                    setMapIdx(j, k, -1);
            }
        }
        for (int l = 0; l < FoBuild.size(); l++)
        {
            if (FoBuild.isValid(l) != 0)
            {
                setMapIdx(Sub.getUseMeshRail(FoBuild.m_fy[l], FoBuild.m_fx[l], FoBuild.m_ty[l], FoBuild.m_tx[l]), FoBuild.m_fo[l]);
            }
        }

        for (int i1 = 0; i1 < StBuild.size(); i1++)
        {
            if (StBuild.isValid(i1) != 0)
            {
                setMapIdx(StBuild.m_my[i1], StBuild.m_mx[i1], i1);
            }
        }
    }

    /// <summary>
    /// Reads a zero-terminated string of at most 4096 bytes. A read error ends it like a
    /// terminator. Returns the length without the terminator.
    /// </summary>
    public int readDIS(DataInputStream dis, J_String s)
    {
        int num;
        sbyte[] numArray = null;
        numArray = new sbyte[4096];
        int num1 = 0;
        while (true)
        {
            try
            {
                if (num1 >= numArray.Length)
                {
                    break;
                }
                else
                {
                    numArray[num1] = dis.readByte();
                    if ((int)numArray[num1] != 0)
                    {
                        num1++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                break;
            }
        }
        s = new J_String(numArray, 0, num1);
        num = num1;
        return num;
    }

    public void readDIS(DataInputStream dis, long[] v)
    {
        try
        {
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = dis.readLong();
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void readDIS(DataInputStream dis, int[] v)
    {
        try
        {
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = dis.readInt();
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void readDIS(DataInputStream dis, short[] v)
    {
        try
        {
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = dis.readShort();
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void readDIS(DataInputStream dis, sbyte[] v)
    {
        try
        {
            dis.read(v);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// The size prefix is in bytes (8 per long here), matching writeDOSAry. The array is
    /// reallocated only when the element count differs, so a correctly sized array is filled in
    /// place.
    /// </summary>
    public long[] readDISAry(DataInputStream dis, long[] v)
    {
        int num = dis.readInt();
        if (num / 8 != v.Length)
        {
            v = new long[num / 8];
        }
        this.readDIS(dis, v);
        return v;
    }

    public int[] readDISAry(DataInputStream dis, int[] v)
    {
        int num = dis.readInt();
        if (num / 4 != v.Length)
        {
            v = new int[num / 4];
        }
        this.readDIS(dis, v);
        return v;
    }

    public short[] readDISAry(DataInputStream dis, short[] v)
    {
        int num = dis.readInt();
        if (num / 2 != v.Length)
        {
            v = new short[num / 2];
        }
        this.readDIS(dis, v);
        return v;
    }

    public sbyte[] readDISAry(DataInputStream dis, sbyte[] v)
    {
        int num = dis.readInt();
        if (num != v.Length)
        {
            v = new sbyte[num];
        }
        this.readDIS(dis, v);
        return v;
    }

    /// <summary>
    /// Removes rails at cell (my,mx): ground only (height 0) when be == 0, or raised only
    /// (1..32767) otherwise. Forms and branch points go first, and trains on the listed rails are
    /// unplaced before the rails are erased.
    /// </summary>
    public void removeRail(byte be, int my, int mx)
    {
        int num;
        int[] railList;
        int num1;
        int num3;
        int num2;
        int num4;
        int num5;
        this.removeFoBuild(my, mx);
        Bunki.removeM(my, mx, be);
        if (be != 0)
        {
            num2 = 1;
            num1 = 32767;
        }
        else
        {
            num2 = 0;
            num1 = 0;
        }
        Train.setNonPlacement_Rail(this.m_iaRailList);
        // m_iaRailList holds groups of five ints with the rail index first.
        for (int i = 0; i < this.m_iaRailList.Length; i = i + 5)
        {
            int num6 = this.m_iaRailList[i];
            if (Rail.isValid(num6) == 0)
            {
                continue;
            }
            int num7 = Rail.m_iFY[num6];
            num4 = Rail.m_iFX[num6];
            num3 = Rail.m_iTY[num6];
            num5 = Rail.m_iTX[num6];
            Rail.erase(num6);
            railList = Sub.getUseMeshRail(num7, num4, num3, num5);
            num = 0;
            while (num < railList.Length)
            {
                this.removeFoBuild_setIdx_main(railList[num], railList[num + 1]);
                // A cell left with no rail in the height range reverts to type 0 (owned empty
                // land), not unowned land.
                if ((int)Rail.getAllM_main((int)railList[num], (int)railList[num + 1], num2, num1).Length == 0)
                {
                    this.setMapTyp(railList[num], railList[num + 1], 0);
                }
                num = num + 2;
            }
        }
        this.addFund(-20);
    }

    public void removeRail(byte be, byte re)
    {
        if (re == 0)
        {
            this.removeRail(be, this.m_swa[4], this.m_swa[5]);
        }
        else
        {
            int i = this.m_iFY;
            while (true)
            {
                int j = this.m_iFX;
                while (true)
                {
                    if (this.getMapTyp(i, j) == 4 && Rail.getAllM(i, j, be).Length > 0)
                    {
                        this.removeRail(be, i, j);
                    }
                    if (j == this.m_swa[5])
                    {
                        break;
                    }
                    j = j + this.getSign(this.m_swa[5] - this.m_iFX);
                }
                if (i == this.m_swa[4])
                {
                    break;
                }
                i = i + this.getSign(this.m_swa[4] - this.m_iFY);
            }
        }
        this.saveAuto();
    }

    /// <summary>
    /// Clears form indexes in a square reaching one cell past the longer side of the form, around
    /// both ends. Each clear costs 1000, so this costs 2000 in all.
    /// </summary>
    public void removeFoBuild()
    {
        Heisoku.removeFoBuild(this.m_iFZ, this.m_iFY, this.m_iFX, this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16]);
        int num = this.m_iFY / 100;
        int num1 = this.m_iFX / 100;
        int num2 = this.m_sdwa[15] / 100;
        int num3 = this.m_sdwa[16] / 100;
        int num4 = Math.Abs(num - num2);
        if (Math.Abs(num - num2) <= Math.Abs(num1 - num3))
            num4 = Math.Abs(num1 - num3);
        int num5 = num4 + 1;
        this.removeFoBuild_setIdx(num, num1, num5);
        this.removeFoBuild_setIdx(num2, num3, num5);
    }

    /// <summary>
    /// Costs 1000 only when some form was actually removed at the cell.
    /// </summary>
    public void removeFoBuild(int my, int mx)
    {
        int num;
        int[] allM;
        byte removed = 0;
        allM = Rail.getAllM(my, mx, 0, 32767);
        for (num = 0; num < allM.Length; num++)
        {
            removed = (byte)(removed | Heisoku.removeFoBuild_rail(allM[num]));
        }
        if (removed != 0)
        {
            removeFoBuild_setIdx(my, mx, 1);
        }
    }

    public void removeFoBuild_setIdx(int my, int mx, int s)
    {
        for (int i = Math.Max(0, my - s); i < Math.Min(my + s + 1, m_swa[0]); i++)
        {
            for (int j = Math.Max(0, mx - s); j < Math.Min(mx + s + 1, m_swa[1]); j++)
            {
                removeFoBuild_setIdx_main(i, j);
            }
        }
        addFund(-1000);
    }

    /// <summary>
    /// Owned cells point at the first remaining form, or -1 when none is left. Other cell types are
    /// left alone.
    /// </summary>
    public void removeFoBuild_setIdx_main(int my, int mx)
    {
        int[] allM;
        if (getMapTyp(my, mx) != 4) return;
        allM = FoBuild.getAllM_main(my, mx, 0, 32767);
        if (allM.Length == 0)
        {
            setMapIdx(my, mx, -1);
            return;
        }
        setMapIdx(my, mx, FoBuild.m_fo[allM[0]]);
    }

    public void removeStBuild()
    {
        Station.removeStBuild(m_swa[4], m_swa[5]);
        setMapTyp(m_swa[4], m_swa[5], 0);
        addFund(-1000);
    }

    /// <summary>
    /// Hourly decay: each building's in-count falls by in/16+2 and is floored at 0. A positive
    /// out-count falls the same way. At hour 0 a non-positive out-count may turn the building into
    /// type 1 by a random draw.
    /// </summary>
    public void renewPassenger(int nt)
    {
        for (int i = 0; i < this.m_swa[0]; i++)
        {
            for (int j = 0; j < this.m_swa[1]; j++)
            {
                int mapTyp = this.getMapTyp(i, j);
                int num = -1;
                if (mapTyp >= 9 && mapTyp <= 20)
                {
                    num = mapTyp - 9;
                }
                if (mapTyp >= 21 && mapTyp <= 32)
                {
                    num = mapTyp - 21;
                }
                if (num == -1)
                {
                    continue;
                }
                this.addBuildingIn(i, j, -this.getBuildingIn(i, j) / 16 - 2);
                if (this.getBuildingIn(i, j) < 0)
                {
                    this.setBuildingIn(i, j, 0);
                }
                if (this.getBuildingOut(i, j) > 0)
                {
                    this.addBuildingOut(i, j, -this.getBuildingOut(i, j) / 16 - 2);
                }
                else if (nt == 0 && this.RND_get(30000) < -this.getBuildingOut(i, j))
                {
                    this.setMapTyp(i, j, 1);
                }
            }
        }
    }

    /// <summary>
    /// Autosaves only when m_sba[6] is set and the clock has moved since the last save (m_lSaveDT).
    /// Returns 1 when a save was made.
    /// </summary>
    public byte saveAuto()
    {
        byte num;
        if (this.m_sba[6] == 0)
        {
            num = 0;
        }
        else if (this.m_lSaveDT == this.m_la[0])
        {
            num = 0;
        }
        else
        {
            this.saveGame(2, 0);
            num = 1;
        }
        return num;
    }

    /// <summary>
    /// The response (up to 1024 bytes) is read and discarded. finally closes the stream and then
    /// the connection even when connect or read throws.
    /// </summary>
    public void saveGameNet_read_close(HttpConnection hc)
    {
        InputStream inputStream;
        sbyte[] numArray = null;
        inputStream = null;
        try
        {
            hc.connect();
            numArray = new sbyte[1024];
            inputStream = hc.openInputStream();
            inputStream.read(numArray);
        }
        finally
        {
            if (inputStream != null)
            {
                inputStream.close();
            }
            hc.close();
        }
    }

    /// <summary>
    /// Reads one saved block: name, then each array that mtp already has. The same arrays must be
    /// non-null as when it was written, or the stream gets out of step.
    /// </summary>
    public int SPRead(DataInputStream dis, MTP mtp)
    {
        int num;
        J_String s = null;
        int num1 = 0;
        s = null;
        num1 = this.readDIS(dis, s) + 1;
        if (mtp.sb != null)
        {
            mtp.sb = this.readDISAry(dis, mtp.sb);
        }
        if (mtp.sw != null)
        {
            mtp.sw = this.readDISAry(dis, mtp.sw);
        }
        if (mtp.sdw != null)
        {
            mtp.sdw = this.readDISAry(dis, mtp.sdw);
        }
        if (mtp.sqw != null)
        {
            mtp.sqw = this.readDISAry(dis, mtp.sqw);
        }
        num = num1 + mtp.size() + 4;
        return num;
    }

    public void SPWrite(DataOutputStream dos, MTP mtp)
    {
        try
        {
            this.writeDOS(dos, mtp.m_sName);
            if (mtp.sb != null)
            {
                this.writeDOSAry(dos, mtp.sb);
            }
            if (mtp.sw != null)
            {
                this.writeDOSAry(dos, mtp.sw);
            }
            if (mtp.sdw != null)
            {
                this.writeDOSAry(dos, mtp.sdw);
            }
            if (mtp.sqw != null)
            {
                this.writeDOSAry(dos, mtp.sqw);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Binds each loaded array to its field by position. The slot numbers must match the array list
    /// that is written and read with SPWrite/SPRead, or fields receive the wrong data.
    /// </summary>
    public void setSaveAry(MTP[] mtpa)
    {
        this.m_sba = mtpa[0].sb;
        this.m_swa = mtpa[1].sw;
        this.m_sdwa = mtpa[2].sdw;
        this.m_la = mtpa[3].sqw;
        this.m_sbaMapTyp = mtpa[4].sb;
        this.m_sbaMapVal = mtpa[5].sb;
        this.RndMap = mtpa[6].sw;
        this.BuyTrainClr = mtpa[7].sdw;
        Bunki.m_sbaDia = mtpa[8].sb;
        Bunki.m_z = mtpa[9].sw;
        Bunki.m_y = mtpa[10].sdw;
        Bunki.m_x = mtpa[11].sdw;
        Bunki.m_my = mtpa[12].sw;
        Bunki.m_mx = mtpa[13].sw;
        Station.m_y = mtpa[14].sw;
        Station.m_x = mtpa[15].sw;
        Station.m_PDH = mtpa[16].sdw;
        Station.m_PDO = mtpa[17].sdw;
        Station.m_PLM = mtpa[18].sdw;
        Station.m_PTM = mtpa[19].sdw;
        Station.m_sName = mtpa[20].sb;
        Train.m_n = mtpa[21].sw;
        Train.m_rc = mtpa[22].sb;
        Train.m_rs = mtpa[23].sw;
        Train.m_re = mtpa[24].sw;
        Train.m_NF = mtpa[25].sw;
        Train.m_NP = mtpa[26].sqw;
        Train.m_aSS = mtpa[27].sw;
        Train.m_aPaH = mtpa[28].sw;
        Train.m_aPaO = mtpa[29].sw;
        Train.m_SP = mtpa[30].sdw;
        Train.m_Typ = mtpa[31].sb;
        Train.m_Clr = mtpa[32].sdw;
        Train.m_IncomeD = mtpa[33].sqw;
        Train.m_IncomeM = mtpa[34].sqw;
        Train.m_IncomeY = mtpa[35].sqw;
        Train_rs.m_ac = mtpa[36].sw;
        Train_rs.m_ari = mtpa[37].sw;
        Train_rs.m_arp = mtpa[38].sqw;
        Train_rs.m_az = mtpa[39].sdw;
        Train_rs.m_ay = mtpa[40].sdw;
        Train_rs.m_ax = mtpa[41].sdw;
        Rail.m_iFZ = mtpa[42].sw;
        Rail.m_iFY = mtpa[43].sdw;
        Rail.m_iFX = mtpa[44].sdw;
        Rail.m_iTZ = mtpa[45].sw;
        Rail.m_iTY = mtpa[46].sdw;
        Rail.m_iTX = mtpa[47].sdw;
        Rail.m_iHS = mtpa[48].sw;
        Rail.m_iSS = mtpa[49].sw;
        Rail.m_iSE = mtpa[50].sw;
        Form.m_st = mtpa[51].sw;
        Form.m_ari = mtpa[52].sw;
        Form.m_arp = mtpa[53].sqw;
        Form.m_DD = mtpa[54].sb;
        FoBuild.m_fo = mtpa[55].sw;
        FoBuild.m_ri = mtpa[56].sw;
        FoBuild.m_fz = mtpa[57].sw;
        FoBuild.m_fy = mtpa[58].sdw;
        FoBuild.m_fx = mtpa[59].sdw;
        FoBuild.m_tz = mtpa[60].sw;
        FoBuild.m_ty = mtpa[61].sdw;
        FoBuild.m_tx = mtpa[62].sdw;
        StBuild.m_st = mtpa[63].sw;
        StBuild.m_my = mtpa[64].sw;
        StBuild.m_mx = mtpa[65].sw;
        Building.m_type = mtpa[66].sb;
        Building.m_my = mtpa[67].sw;
        Building.m_mx = mtpa[68].sw;
        Building.m_in = mtpa[69].sb;
        Building.m_out = mtpa[70].sb;
        Heisoku.m_ti = mtpa[71].sw;
        Heisoku.m_si0 = mtpa[72].sw;
        Heisoku.m_si1 = mtpa[73].sw;
        Antenna.m_t = mtpa[74].sb;
        Antenna.m_z = mtpa[75].sw;
        Antenna.m_y = mtpa[76].sdw;
        Antenna.m_x = mtpa[77].sdw;
        Signal.m_st = mtpa[78].sb;
    }

    /// <summary>
    /// Boards passengers at train n's current form. It works in eighths of a passenger (&lt;&lt; 3)
    /// so partial takes from many cells add up, then stores whole passengers (&gt;&gt; 3) in the
    /// next free group slot.
    /// </summary>
    public void takeTrain(int n)
    {
        int num;
        int num1;
        int num2;
        int num3;
        int num5;
        int num8;
        int num9;
        int _s = Train.searchTakeIndex(n);
        if (_s == -1)
        {
            return;
        }
        int capacity = (Train.getCapacity(n) - Train.getTakeP(n)) << 3;
        _s = _s + n * 16;
        int num10 = Train.searchStIndex(n);
        if (num10 < 0)
        {
            return;
        }
        int num11 = Form.m_st[num10];
        int num12 = Station.m_y[num11];
        int num13 = Station.m_x[num11];
        Train.m_aSS[_s] = (sbyte)num11;
        num2 = 0;
        num = 0;
        // Rings of radius 1 to 15 around the station, taking kind 0 then kind 1 from each cell
        // until capacity runs out. A break leaves only the current ring, and later rings then add
        // nothing.
        for (int i = 1; i < 16; i++)
        {
            for (num8 = -i; num8 <= i; num8++)
            {
                num1 = this.abs(num8) - i;
                num3 = takeTrain_main(num12 + num8, num13 + num1, i, 0);
                num5 = capacity - num2 - num;
                if (num5 < num3)
                {
                    num = num + num5;
                    break;
                }
                num = num + num3;
                num3 = takeTrain_main(num12 + num8, num13 + num1, i, 1);
                num5 = capacity - num2 - num;
                if (num5 < num3)
                {
                    num2 = num2 + num5;
                    break;
                }
                num2 = num2 + num3;
                if (num1 == 0)
                {
                    continue;
                }
                num3 = takeTrain_main(num12 + num8, num13 - num1, i, 0);
                num5 = capacity - num2 - num;
                if (num5 < num3)
                {
                    num = num + num5;
                    break;
                }
                num = num + num3;
                num3 = takeTrain_main(num12 + num8, num13 - num1, i, 1);
                num5 = capacity - num2 - num;
                if (num5 < num3)
                {
                    num2 = num2 + num5;
                    break;
                }
                num2 = num2 + num3;
            }
        }
        Train.m_aPaH[_s] = (short)(num >> 3);
        Train.m_aPaO[_s] = (short)(num2 >> 3);
        // Above a 200 take rate, both station counts are set negative (200 minus rate). putMap
        // uses the negative value to tint the station's form cells.
        int takeRate = Train.getTakeRate(n);
        if (takeRate > 200)
        {
            num9 = 200 - takeRate;
            Station.m_PDH[num11] = num9;
            Station.m_PDO[num11] = num9;
        }
    }

    /// <summary>
    /// Strings are written with a trailing 0, which readDIS uses as the end mark.
    /// </summary>
    public void writeDOS(DataOutputStream dos, J_String s)
    {
        writeDOS(dos, s.getBytes());
        dos.writeByte(0);
    }

    public void writeDOS(DataOutputStream dos, long[] dt)
    {
        int num = 0;
        do
        {
            if (num >= dt.Length)
            {
                break;
            }
            dos.writeLong(dt[num]);
            num++;
        }
        while (true);
    }

    public void writeDOS(DataOutputStream dos, int[] dt)
    {
        int num = 0;
        do
        {
            if (num >= dt.Length)
            {
                break;
            }
            dos.writeInt(dt[num]);
            num++;
        }
        while (true);
    }

    public void writeDOS(DataOutputStream dos, short[] dt)
    {
        int num = 0;
        do
        {
            if (num >= dt.Length)
            {
                break;
            }
            dos.writeShort(dt[num]);
            num++;
        }
        while (true);
    }

    public void writeDOS(DataOutputStream dos, sbyte[] dt)
    {
        dos.write(dt, 0, dt.Length);
    }

    public void writeDOSAry(DataOutputStream dos, long[] dt)
    {
        dos.writeInt((dt.Length * 8));
        writeDOS(dos, dt);
    }

    public void writeDOSAry(DataOutputStream dos, int[] dt)
    {
        dos.writeInt((dt.Length * 4));
        writeDOS(dos, dt);
    }

    public void writeDOSAry(DataOutputStream dos, short[] dt)
    {
        dos.writeInt((dt.Length * 2));
        writeDOS(dos, dt);
    }

    public void writeDOSAry(DataOutputStream dos, sbyte[] dt)
    {
        dos.writeInt(dt.Length);
        writeDOS(dos, dt);
    }

    public int searchPointIndex()
    {
        return Bunki.searchIndex(m_sdwa[15], m_sdwa[16]);
    }

    public int searchPointIndexR(int[] yx)
    {
        int num;
        num = Bunki.searchIndex(getMYfromRY((int)yx[0]), getMXfromRX((int)yx[1]));
        return num;
    }

    public int[] searchFormIndex(int y, int x)
    {
        int[] formIndex;
        formIndex = Form.searchIndex(y, x);
        return formIndex;
    }

    public int searchFormIndex(int[] myx)
    {
        int index;
        for (int i = 0; i < myx.Length; i += 2)
        {
            if (getMapTyp(myx[i], myx[i + 1]) != 4)
            {
                continue;
            }
            index = getMapIdx(myx[i], myx[i + 1]);
            if (index >= 0)
            {
                return index;
            }
        }
        return -1;
    }

    public int searchFormIndex()
    {
        int index;
        index = searchFormIndex(Sub.RtoM(m_sdwa[15], m_sdwa[16]));
        return index;
    }

    public int searchStBuildIndex(int[] myx)
    {
        int index;
        for (int i = 0; i < myx.Length; i += 2)
        {
            if (getMapTyp(myx[i], myx[i + 1]) != 8)
            {
                continue;
            }
            index = getMapIdx(myx[i], myx[i + 1]);
            return index;
        }
        return -1;
    }

    public int searchStationIndex(int[] myx)
    {
        int index;
        index = searchStBuildIndex(myx);
        if (index >= 0)
        {
            return StBuild.m_st[index];
        }
        index = searchFormIndex(myx);
        if (index >= 0)
        {
            return Form.m_st[index];
        }
        return -1;
    }

    public int searchStationIndex(int y, int x)
    {
        int stationIndex;
        stationIndex = searchStationIndex(Sub.RtoM(y, x));
        return stationIndex;
    }

    public int searchStationIndex()
    {
        int stationIndex;
        stationIndex = searchStationIndex(m_sdwa[15], m_sdwa[16]);
        return stationIndex;
    }

    /// <summary>
    /// Incoming money adds to m_sdwa[0..2] and outgoing money to m_sdwa[6..8]. The three counters
    /// are updated together, and funds are then set through setFund.
    /// </summary>
    public void addFund(long l)
    {
        if (l < 0)
        {
            m_sdwa[6] = (int)(m_sdwa[6] - l);
            m_sdwa[7] = (int)(m_sdwa[7] - l);
            m_sdwa[8] = (int)(m_sdwa[8] - l);
        }
        else
        {
            m_sdwa[0] = (int)(m_sdwa[0] + l);
            m_sdwa[1] = (int)(m_sdwa[1] + l);
            m_sdwa[2] = (int)(m_sdwa[2] + l);
        }
        setFund(m_la[1] + l);
    }

    public void setFund(long l)
    {
        m_la[1] = l;
        setFund();
    }

    public void setMapTyp(int y, int x, int t, int p)
    {
        if (y < 0 || y >= m_swa[0] || x < 0 || x >= m_swa[1])
        {
            return;
        }
        m_sbaMapTyp[(y * m_swa[1]) + x] = (sbyte)t;
        m_sdwaMapIdx[(y * m_swa[1]) + x] = p;
    }

    /// <summary>
    /// This overload always resets the cell's index to 0.
    /// </summary>
    public void setMapTyp(int y, int x, int t)
    {
        setMapTyp(y, x, t, 0);
    }

    public void addBuildingIn(int y, int x, int a)
    {
        if (y < 0 || y >= m_swa[0] || x < 0 || x >= m_swa[1])
        {
            return;
        }
        Building.m_in[m_sdwaMapIdx[y * m_swa[1] + x]] += (sbyte)a;
    }

    /// <summary>
    /// The out-count is floored at 0 after the change.
    /// </summary>
    public void addBuildingOut(int y, int x, int p)
    {
        if (y < 0 || y >= m_swa[0] || x < 0 || x >= m_swa[1])
        {
            return;
        }
        int num = m_sdwaMapIdx[y * m_swa[1] + x];
        Building.m_out[num] += (sbyte)p;
        if (Building.m_out[num] < 0)
        {
            Building.m_out[num] = 0;
        }
    }

    public void setBuildingIn(int y, int x, int p)
    {
        if (y < 0 || y >= m_swa[0] || x < 0 || x >= m_swa[1])
        {
            return;
        }
        Building.m_in[m_sdwaMapIdx[y * m_swa[1] + x]] = (sbyte)p;
    }

    public void setMapIdx(int[] yx, int p)
    {
        for (int i = 0; i < yx.Length; i = i + 2)
        {
            setMapIdx(yx[i], yx[i + 1], p);
        }
    }

    public void setMapIdx(int y, int x, int p)
    {
        if (y < 0 || y >= m_swa[0] || x < 0 || x >= m_swa[1])
        {
            return;
        }
        m_sdwaMapIdx[y * m_swa[1] + x] = p;
    }

    /// <summary>
    /// Changes to owned cells (0, 4, 8) also move the asset total m_la[3] by the change in land
    /// value.
    /// </summary>
    public void addMapVal(int yx, int a)
    {
        setMapVal(yx, m_sbaMapVal[yx] + a);
    }

    public void setMapVal(int yx, int p)
    {
        int mapTyp;
        int x;
        int y = yx / m_swa[1];
        x = yx % m_swa[1];
        mapTyp = getMapTyp(y, x);
        if (mapTyp == 0 || mapTyp == 4 || mapTyp == 8)
        {
            m_la[3] -= getLandValue(y, x);
            m_la[3] += getLandValue(p);
        }
        m_sbaMapVal[yx] = (sbyte)p;
    }

    public void setPrimitiveTrainClr(int c)
    {
        int[] colorArray = null;
        colorArray = m_prTrain1.getColorArray();
        colorArray[4] = c;
        colorArray[3] = c;
        colorArray[2] = c;
        colorArray[1] = c;
        colorArray[0] = c;
    }

    public void setRYXfromAYX()
    {
        m_sdwa[15] = getRYfromMY(m_swa[4]);
        m_sdwa[16] = getRXfromMX(m_swa[5]);
    }

    public void eraseSignal(int z, int y, int x)
    {
        Heisoku.eraseSignalAntennaHeisoku(z, y, x);
    }

    public void setSignal(int z, int y, int x)
    {
        if (Heisoku.addSignalAntennaHeisoku(z, y, x, 3) != 0)
        {
            this.addFund(-1000);
        }
    }

    /// <summary>
    /// Updates the caption only for the followed train and only when the form changes, then
    /// right-aligns it near the bottom.
    /// </summary>
    public void setTrainStateC(int ti, int fo)
    {
        J_String _s = null;
        if (ti != m_iTrainIdx || m_iPutTrainStC == fo)
        {
            return;
        }
        m_bPutTrainStC = 1;
        m_iPutTrainStC = fo;
        _s = Station.getName(Form.m_st[fo]);
        TUWnd.setString(m_iWndTrainStateC, 0, _s);
        TUWnd.m_iaX[m_iWndTrainStateC] = getWidth() - 2 - getFontSize() * _s.getBytes().Length / 2;
        TUWnd.m_iaY[m_iWndTrainStateC] = getHeight() - getFontSize() * ((int)(m_sba[4] & 3) * 13 + 6) / 6;
    }

    /// <summary>
    /// Finds a rail under both the start and the cursor. Cost is 20 per unit of length, and the
    /// ends take that rail's heights. -1 means no shared rail.
    /// </summary>
    public void renewCostForm()
    {
        int[] all_RZYX = null;
        int[] atFirst = null;
        all_RZYX = Rail.getAll_RZYX(m_iFZ, m_sdwa[15], m_sdwa[16]);
        if (all_RZYX == null)
        {
            m_sqwCost = -1;
            return;
        }
        atFirst = Rail.getAll_RZYX(m_iFZ, m_iFY, m_iFX);
        for (int i = 0; i < all_RZYX.Length; i++)
        {
            for (int j = 0; j < atFirst.Length; j++)
            {
                if (all_RZYX[i] != atFirst[j])
                {
                    continue;
                }
                m_iCmdPrm = all_RZYX[i];
                m_sqwCost = (long)(QUABEREXLib.lengthYX_f(m_iFY, m_iFX, m_sdwa[15], m_sdwa[16]) * 20d);
                m_iFZ = Rail.getZ(all_RZYX[i], m_iFY, m_iFX);
                m_sdwa[14] = Rail.getZ(all_RZYX[i], m_sdwa[15], m_sdwa[16]);
                return;
            }
        }
        m_sqwCost = -1;
    }

    /// <summary>
    /// Same check for forms. Any shared form costs a flat 1000.
    /// </summary>
    public void renewCostRForm()
    {
        int[] all_RYX = null;
        int[] atFirst = null;
        all_RYX = FoBuild.getAll_RYX(m_sdwa[15], m_sdwa[16]);
        if (all_RYX == null)
        {
            m_sqwCost = -1;
            return;
        }
        atFirst = FoBuild.getAll_RYX(m_iFY, m_iFX);
        for (int i = 0; i < all_RYX.Length; i++)
        {
            for (int j = 0; j < atFirst.Length; j++)
            {
                if (all_RYX[i] != atFirst[j])
                {
                    continue;
                }
                m_iCmdPrm = all_RYX[i];
                m_sqwCost = 1000;
                return;
            }
        }
        m_sqwCost = -1;
    }

    /// <summary>
    /// Opens the dialog on its first choice with the cursor on the yes/no row.
    /// </summary>
    public void startWndYesNo()
    {
        m_bYesNo = 1;
        TUWnd2.m_ia2Pos[m_iWndYesNo] = 0;
        m_iYesNoY = 0;
        TUWnd.swapTextColor(m_iWndYesNo, 0);
    }

    /// <summary>
    /// Returning to 2D centres the view on the cursor cell.
    /// </summary>
    public void to2D()
    {
        if (m_sba[5] == 0)
        {
            return;
        }
        m_sba[5] = 0;
        m_sdwa[17] = m_swa[4] * 100;
        m_sdwa[18] = m_swa[5] * 100;
    }

    public unsafe void toTV()
    {
        m_sba[5] = 1;
        GraphicsNative.wglMakeCurrent(m_gl.m_hDC, (IntPtr)Module1.g_hRC);
    }

    /// <summary>
    /// The 3D cursor starts at the middle of the current cell (+500 of 1000).
    /// </summary>
    public unsafe void toQV()
    {
        m_sba[5] = 2;
        m_sdwa[12] = m_swa[4] * 100 * 10 + 500;
        m_sdwa[13] = m_swa[5] * 100 * 10 + 500;
        GraphicsNative.wglMakeCurrent(m_gl.m_hDC, (IntPtr)Module1.g_hRC);
    }

    public unsafe void to3D()
    {
        m_sba[5] = 3;
        m_sdwa[12] = m_swa[4] * 100 * 10 + 500;
        m_sdwa[13] = m_swa[5] * 100 * 10 + 500;
        GraphicsNative.wglMakeCurrent(m_gl.m_hDC, (IntPtr)Module1.g_hRC);
    }

    /// <summary>
    /// Cycles the view mode 0 → 1 → 2 → 3 → 0.
    /// </summary>
    public void change3D()
    {
        if (m_sba[5] == 0)
        {
            toTV();
        }
        else if (m_sba[5] == 1)
        {
            toQV();
        }
        else if (m_sba[5] == 2)
        {
            to3D();
        }
        else
        {
            to2D();
        }
        repaint();
    }

    /// <summary>
    /// Returns the rails found at both the start point and the cursor.
    /// </summary>
    public int[] getAllRail_FR()
    {
        int[] atCursor = null;
        int[] atFirst = null;
        int[] result = null;
        atFirst = Rail.getAll_StartEnd(m_iFY, m_iFX);
        atCursor = Rail.getAll_StartEnd(m_sdwa[15], m_sdwa[16]);
        result = new int[0];
        if (atCursor != null)
        {
            for (int i = 0; i < atFirst.Length; i++)
            {
                int x = atFirst[i];
                for (int j = 0; j < atCursor.Length; j++)
                {
                    if (x == atCursor[j])
                    {
                        result = QUABEREXLib.arrayadd(result, x);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Result is a flat list: each rail index followed by Rail.getCrossM for that rail.
    /// </summary>
    public int[] getRailListM(int y, int x, int lo, int hi)
    {
        int[] railListM = null;
        int[] allM = null;
        allM = Rail.getAllM(y, x, lo, hi);
        int length = 0;
        if (allM != null)
        {
            length = allM.Length;
        }
        railListM = new int[0];
        for (int i = 0; i < length; i++)
        {
            railListM = QUABEREXLib.arrayadd(railListM, allM[i]);
            railListM = QUABEREXLib.arrayadd(railListM, Rail.getCrossM(allM[i], y, x));
        }
        return railListM;
    }

    public int[] getRailListM(int lo, int hi)
    {
        int[] railListM = null;
        railListM = getRailListM(m_swa[4], m_swa[5], lo, hi);
        return railListM;
    }

    /// <summary>
    /// Over a rectangle, duplicate groups of five are removed so a rail crossing several cells is
    /// listed once.
    /// </summary>
    public int[] getRailListM(int lo, int hi, byte re)
    {
        int[] list = null;
        int[] numArray = null;
        if (re == 0)
        {
            return getRailListM(lo, hi);
        }
        int i = m_iFY;
        while (true)
        {
            int j = m_iFX;
            while (true)
            {
                list = QUABEREXLib.arrayadd(list, getRailListM(i, j, lo, hi));
                if (j == m_swa[5])
                {
                    break;
                }
                j = j + getSign(m_swa[5] - m_iFX);
            }
            if (i == m_swa[4])
            {
                break;
            }
            i = i + getSign(m_swa[4] - m_iFY);
        }
        numArray = QUABEREXLib.eraseRepeatN(list, 5);
        return numArray;
    }

    /// <summary>
    /// Next direction after v, cyclically, whose bit is set in d. d must have a bit in 0 to 7 set
    /// or the loop never ends.
    /// </summary>
    public int nextVector(int d, int v)
    {
        int num;
        do
        {
            v++;
            if (v == 8)
            {
                v = 0;
            }
            num = 1 << v;
        }
        while ((num & d) == 0);
        return v;
    }

    /// <summary>
    /// Splits a comma-separated C string into at most 16 fields of 256 bytes each. Each field keeps
    /// up to 255 characters and is 0-terminated. Returns the field count, and stops at 16 fields
    /// even if text remains.
    /// </summary>
    public unsafe int division(CharArray16x256* cpp, sbyte* buf)
    {
        int num;
        int num1 = 0;
        num = 0;
        int num2 = 0;
        while (*(sbyte*)((nint)buf + num2) != 0)
        {
            if (*(sbyte*)((nint)buf + num2) != 44)
            {
                if (num1 < 255)
                {
                    *(sbyte*)((nint)cpp + num * 256 + num1) = *(sbyte*)((nint)buf + num2);
                    num1++;
                }
            }
            else
            {
                *(sbyte*)((nint)cpp + num * 256 + num1) = 0;
                num++;
                num1 = 0;
                if (num == 16)
                {
                    return 16;
                }
            }
            num2++;
        }
        *(sbyte*)((nint)cpp + num * 256 + num1) = 0;
        return num + 1;
    }
}
