using System;

// The information windows and what they show; also a train drawn on the map and the passengers a building gives.
internal partial class MainCanvas
{
    // The information windows. Rows are 12 font units (0x2000) high; the text given here sets
    // how many characters a row can show. Text colours: white on a black shadow (0x1000000),
    // rows that swapTextColor highlights swap to white on the window colour.
    public void initWnd()
    {
        int i;
        int c = 0x1000000;
        m_iWndDate = TUWnd2.add(0, 0, 0x200C, 0x203C);
        TUWnd2.addText(m_iWndDate, 0, 0, 16777215, c, toJ("0000/00/00"));
        m_iWndTime = TUWnd2.add(0, 0x2042, 0x200C, 0x203C);
        TUWnd2.addText(m_iWndTime, 0, 0, 16777215, c, toJ("00:00:00.0"));
        m_iWndFund = TUWnd2.add(0x200C, 0, 0x200C, 0x2060);
        TUWnd2.addText(m_iWndFund, 0, 0, 16777215, c, toJ("$0              "));
        m_iWndCoordinateM = TUWnd2.add(0x200C, 0x4000, 0x200C, 0x2048);
        TUWnd2.addText(m_iWndCoordinateM, 0, 0, 16777215, c, toJ("Y0 X0       "));
        m_iWndCoordinateR = TUWnd2.add(0x200C, 0x4000, 0x200C, 0x2048);
        TUWnd2.addText(m_iWndCoordinateR, 0, 0, 16777215, c, toJ("Y0 X0       "));
        m_iWndCost = TUWnd2.add(0x2018, 0x4000, 0x200C, 0x2054);
        TUWnd2.addText(m_iWndCost, 0, 0, 16777215, c, toJ("Cost          "));
        m_iWndMsg = TUWnd2.add(432, 0, 0x200C, 480);
        TUWnd2.addText(m_iWndMsg, 0, 0, 16777215, c, toJ("                                                                                "));
        // Yes/No side by side under the window whose rows checkYesNoKey walks with m_iYesNoY
        m_iWndYesNo = TUWnd2.add(0x4000, 0x703C, 0x200C, 0x2078, 0x333333);
        TUWnd2.addText(m_iWndYesNo, 0, 0x2018, 16777215, 0x333333, toJ("Yes"));
        TUWnd2.addText(m_iWndYesNo, 0, 0x2048, 16777215, 0x333333, toJ("No "));
        // rows 0 type (m_iBuyTrain), 1 cars (m_iBuyTrainCom), 2 colour (m_iBuyTrainClr 1..3 = R,G,B)
        m_iWndBuyTrain = TUWnd2.add(0x7024, 0x703C, 0x2024, 0x2078, 0x333333);
        for (i = 0; i < 3; i++)
        {
            // 0x2000 | (i * 12) is row i in font units: row 1 gives 0x200C and row 2 gives 0x2018,
            // the same values the login rows use.
            TUWnd2.addText(m_iWndBuyTrain, 0x2000 | (i * 12), 0x2006, 16777215, 0x333333, toJ("                   "));
        }
        // rows 0 ID, 1 password (checkYesNoKey: num4 = 2), 2 how to type them
        m_iWndTitleLogin = TUWnd2.add(0x7024, 0x703C, 0x2024, 0x2078, 0x333333);
        TUWnd2.addText(m_iWndTitleLogin, 0, 0x2006, 16777215, 0x333333, toJ("ID                  "));
        TUWnd2.addText(m_iWndTitleLogin, 0x200C, 0x2006, 16777215, 0x333333, toJ("PASS                "));
        TUWnd2.addText(m_iWndTitleLogin, 0x2018, 0x2006, 16777215, 0x333333, toJ("Enter to type"));
        // row i shows train number m_iTrainS + i
        m_iWndTrainList = TUWnd2.add(0x2018, 0, 0x2048, 0x2054, 0x333333);
        for (i = 0; i < 6; i++)
        {
            TUWnd2.addText(m_iWndTrainList, 0x2000 | (i * 12), 0x2006, 16777215, 0x333333, toJ("             "));
        }
        // rows 0 number, type, cars; 1 passengers; 2 speed / B: income of the day, month, year
        m_iWndTrainState = TUWnd2.add(0x206C, 0, 0x2024, 0x2078);
        m_iWndTrainStateB = TUWnd2.add(0x2090, 0, 0x2024, 0x2078);
        for (i = 0; i < 3; i++)
        {
            TUWnd2.addText(m_iWndTrainState, 0x2000 | (i * 12), 0, 16777215, c, toJ("                    "));
            TUWnd2.addText(m_iWndTrainStateB, 0x2000 | (i * 12), 0, 16777215, c, toJ("                    "));
        }
        // the station a train is at; setTrainStateC places it
        m_iWndTrainStateC = TUWnd2.add(432, 0x4000, 0x200C, 0x206C);
        TUWnd2.addText(m_iWndTrainStateC, 0, 0, 16777215, c, toJ("                  "));
        m_iWndStationName = TUWnd2.add(0x2018, 0, 0x200C, 0x2084, 0x333333);
        TUWnd2.addText(m_iWndStationName, 0, 0, 16777215, -1, toJ("                  "));
        m_iWndStationNameS = TUWnd2.add(0x2018, 0, 0x200C, 0x2084, 0x333333);
        TUWnd2.addText(m_iWndStationNameS, 0, 0, 16777215, -1, toJ("                  "));
        // rows 0 m_PDH, 1 m_PDO, 2 m_PTM and m_PLM: with the name four rows, above the timetable in the large font
        m_iWndStationState = TUWnd2.add(0x2024, 0, 0x2024, 0x2084, 0x333333);
        for (i = 0; i < 3; i++)
        {
            TUWnd2.addText(m_iWndStationState, 0x2000 | (i * 12), 0, 16777215, -1, toJ("                      "));
        }
        // texts j * 7 + i: hour 12 * j + 2 * i above (j = 0) or below (j = 1) the two rows of
        // 72 slots that putDiaGraduation draws; putDiaMain sets their x. At the bottom of the window;
        // the spaces keep a label as wide as m_fontS, in which putDiaMain draws it, in any font.
        m_iWndDiaM = TUWnd2.add(304, 6, 176, 468, 0x333333);
        for (i = 0; i < 14; i++)
        {
            // i / 7 picks the band (y 0 or 138) and the hour: i = 9 gives 12 + 2 * 2 = 16. Both
            // bands show 12.
            TUWnd2.addText(m_iWndDiaM, i / 7 * 138, 0, 16777215, -1, toJ((i / 7 * 12 + i % 7 * 2) + "  "));
        }
        // at the right edge, on the first row of the platform's menu, above the junction's
        m_iWndDiaTime = TUWnd2.add(0x200E, 0xFFF, 0x200C, 0x2042, 0x333333);
        TUWnd2.addText(m_iWndDiaTime, 0, 0, 16777215, 0x333333, toJ("00:00-00:00"));
    }

    // the rows of m_iWndBuyTrain that checkYesNoKey changes (for the paint while m_bBuyTrain)
    public void putBuyTrain()
    {
        // m_iBuyTrain indexes BuyTrainClr, so it must stay within that table.
        int c = BuyTrainClr[m_iBuyTrain];
        TUWnd.setString(m_iWndBuyTrain, 0, toJ("Type " + m_iBuyTrain));
        // m_iBuyTrainCom counts from 0, so the car count shown and the price both use one more.
        TUWnd.setString(m_iWndBuyTrain, 1, toJ("Cars " + (m_iBuyTrainCom + 1) + " $" + getCostTrain(m_iBuyTrain, m_iBuyTrainCom + 1)));
        // The "*" marks the selected component. " *" and "  " are both two characters, so the
        // columns stay put whatever is selected, and m_iBuyTrainClr 0 marks none.
        TUWnd.setString(m_iWndBuyTrain, 2, toJ((m_iBuyTrainClr == 1 ? "*" : " ") + "R" + getClrR(c) + (m_iBuyTrainClr == 2 ? " *" : "  ") + "G" + getClrG(c) + (m_iBuyTrainClr == 3 ? " *" : "  ") + "B" + getClrB(c)));
        TUWnd2.put(m_iWndBuyTrain);
        TUWnd2.put(m_iWndYesNo);
    }

    public void setFund()
    {
        TUWnd.setString(m_iWndFund, 0, toJ("$" + m_la[1]));
    }

    // at a turn-over the counters of the period that ended start again
    public void putDT()
    {
        J_String s = null;
        Calendar c = Calendar.getInstance();
        c.setTimeInMillis(m_la[0]);
        int y = c.get(Calendar.YEAR);
        int mo = c.get(Calendar.MONTH);
        int d = c.get(Calendar.DATE);
        // m_iBeforeYear 0 means no date is remembered yet, so the first call resets nothing and
        // only stores the date.
        if (m_iBeforeYear != 0)
        {
            // Month and year are compared too, since the same day number recurs. A year change
            // passes all three tests, so the day, month and year counters all restart.
            if (d != m_iBeforeDay || mo != m_iBeforeMonth || y != m_iBeforeYear)
            {
                m_sdwa[0] = 0;
                m_sdwa[6] = 0;
                for (int i = 0; i < Train.size(); i++)
                {
                    Train.m_IncomeD[i] = 0;
                }
            }
            if (mo != m_iBeforeMonth || y != m_iBeforeYear)
            {
                m_sdwa[1] = 0;
                m_sdwa[7] = 0;
                for (int i = 0; i < Train.size(); i++)
                {
                    Train.m_IncomeM[i] = 0;
                }
                for (int i = 0; i < Station.size(); i++)
                {
                    // Last month's passengers are copied before the running count is zeroed;
                    // swapping the two lines would lose them.
                    Station.m_PLM[i] = Station.m_PTM[i];
                    Station.m_PTM[i] = 0;
                }
            }
            if (y != m_iBeforeYear)
            {
                m_sdwa[2] = 0;
                m_sdwa[8] = 0;
                for (int i = 0; i < Train.size(); i++)
                {
                    Train.m_IncomeY[i] = 0;
                }
            }
        }
        m_iBeforeHour = c.get(Calendar.HOUR_OF_DAY);
        m_iBeforeDay = d;
        m_iBeforeMonth = mo;
        m_iBeforeYear = y;
        // The month comes counted from 0, hence mo + 1.
        TUWnd.setString(m_iWndDate, 0, toJ(y + "/" + (mo + 1).ToString("00") + "/" + d.ToString("00")));
        getTimeString(ref s, m_la[0]);
        TUWnd.setString(m_iWndTime, 0, s);
    }

    public void createTimeString(ref J_String a, int h, int m)
    {
        a = toJ(h.ToString("00") + ":" + m.ToString("00"));
    }

    public void createTimeString(ref J_String a, int h, int m, int s)
    {
        a = toJ(h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00"));
    }

    public void createTimeString(ref J_String a, int h, int m, int s, int ms)
    {
        // ms / 100 leaves the tenths digit: 750 ms shows ".7".
        a = toJ(h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00") + "." + ms / 100);
    }

    // putCursorR: before the first point (m_iFY == -1) only the cursor, then also the cost (-1: not possible)
    public void putCoordinateR()
    {
        // Integer division: 1234 shows as 12.
        TUWnd.setString(m_iWndCoordinateR, 0, toJ("Y" + m_sdwa[15] / 100 + " X" + m_sdwa[16] / 100));
        TUWnd2.put(m_iWndCoordinateR);
        // Until the first point, m_iWndCost keeps its old text and is not drawn.
        if (m_iFY == -1)
        {
            return;
        }
        TUWnd.setString(m_iWndCost, 0, toJ(m_sqwCost == -1 ? "Cost -" : "Cost $" + m_sqwCost));
        TUWnd2.put(m_iWndCost);
    }

    // the map cursor in m_iWndCoordinateM, as putCoordinateR does for the rail cursor
    public void putCoordinateM()
    {
        TUWnd.setString(m_iWndCoordinateM, 0, toJ("Y" + m_swa[4] + " X" + m_swa[5]));
        TUWnd2.put(m_iWndCoordinateM);
    }

    // "number type cars", "-" when the train is not on a rail, "---" for a free number
    public void putTrainList()
    {
        // The row count comes from the texts initWnd added (six), not from a constant here.
        for (int i = 0; TUWnd.getText(m_iWndTrainList, i) != -1; i++)
        {
            int n = Train.toIndex(m_iTrainS + i);
            // Numbers are shown from 1. A toIndex result below 0 leaves the "---" text.
            J_String s = toJ((m_iTrainS + i + 1) + " ---");
            if (n >= 0)
            {
                s = toJ((m_iTrainS + i + 1) + " T" + Train.m_Typ[n] + " x" + Train.m_rc[n] + (Train.isArrange(n) == 0 ? " -" : ""));
            }
            TUWnd.setString(m_iWndTrainList, i, s);
        }
    }

    // one thick line per car between its two ends
    public void putTrainRS(int n)
    {
        int w = 3;
        // The line is at least 3 wide, else two fifths of the block: 20 gives 8, and 7 gives 14 /
        // 5 = 2, so 3.
        if (3 < m_iBlockSize * 2 / 5)
        {
            w = m_iBlockSize * 2 / 5;
        }
        m_tug.setColor(Train.m_Clr[n]);
        // Follows the next links until -1. Each car's ends are entries rs * 2 and rs * 2 + 1.
        for (int rs = Train.m_rs[n]; rs != -1; rs = Train_rs.m_ac[rs * 2 + 1])
        {
            m_tug.drawLineD(getSXfromRX(Train_rs.m_ax[rs * 2]), getPYfromRY(Train_rs.m_ay[rs * 2]), getSXfromRX(Train_rs.m_ax[rs * 2 + 1]), getPYfromRY(Train_rs.m_ay[rs * 2 + 1]), w);
        }
    }

    public J_String getStationName(int my, int mx)
    {
        return Station.getName(my, mx);
    }

    // one bar per ten-minute slot in the grid of putDiaGraduation, coloured by its value
    // (Form.m_DD 0..4, Bunki bits 0/1); the cursor m_iDiaPos (from m_iDiaPF when set) framed,
    // and its time set in m_iWndDiaTime, which putMode draws over the timetable's menu
    public void putDiaData(sbyte[] dd, int off)
    {
        int i;
        // dd & 7 keeps the index within the eight entries for any byte, negative ones included.
        int[] clr = { 8947848, 16746496, 52224, 3381759, 4473924, 8947848, 8947848, 8947848 };
        int y = TUWnd.m_iaY[m_iWndDiaM] + getFontSize() + m_iDiaSizeY + m_iDiaSizeY / 2;
        int x = TUWnd.m_iaX[m_iWndDiaM] + m_iDiaSizeX * 3;
        // 144 slots of ten minutes make a day.
        for (i = 0; i < 144; i++)
        {
            m_tug.setColor(clr[dd[off + i] & 7]);
            putDiaData_plan(y, x, i, i);
        }
        // Without m_iDiaPF the range is the single slot at m_iDiaPos.
        int f = m_iDiaPF == -1 ? m_iDiaPos : m_iDiaPF;
        m_tug.setColor(16711680);
        for (i = Math.Min(f, m_iDiaPos); i <= Math.Max(f, m_iDiaPos); i++)
        {
            // Column is i % 144 % 72 and row is i % 144 / 72 (0 or 1); the second row is ten slot
            // heights lower. Slot 80 is column 8 of row 1.
            m_tug.m_g.drawRect(x + i % 144 % 72 * m_iDiaSizeX, y - m_iDiaSizeY / 2 + i % 144 / 72 * m_iDiaSizeY * 10, m_iDiaSizeX, m_iDiaSizeY * 4);
        }
        f = Math.Min(f, m_iDiaPos) % 144;
        // The end is one slot past the last selected one: slots 13 to 13 show "02:10-02:20", and
        // slot 143 ends at "24:00".
        i = Math.Max(m_iDiaPF, m_iDiaPos) % 144 + 1;
        TUWnd.setString(m_iWndDiaTime, 0, toJ((f / 6).ToString("00") + ":" + f % 6 + "0-" + (i / 6).ToString("00") + ":" + i % 6 + "0"));
    }

    // the name of the station at the cursor in iWnd, its passengers in m_iWndStationState
    public void putStationState(int iWnd)
    {
        int st = searchStationIndex();
        // With no station at the cursor, both windows keep their previous text.
        if (st < 0)
        {
            return;
        }
        TUWnd.setString(iWnd, 0, Station.getName(st));
        TUWnd.setString(m_iWndStationState, 0, toJ("Homes      " + Station.m_PDH[st]));
        TUWnd.setString(m_iWndStationState, 1, toJ("Offices    " + Station.m_PDO[st]));
        TUWnd.setString(m_iWndStationState, 2, toJ("Month " + Station.m_PTM[st] + ", last " + Station.m_PLM[st]));
    }

    // The mirror of trainGetOff_main_main, in eighths of a passenger as takeTrain counts:
    // people leave houses (t 0) and offices (t 1) by the room left in Building.m_out,
    // the other kind of building gives a sixteenth.
    public int takeTrain_main(int y, int x, int l, int t)
    {
        int mapTyp = getMapTyp(y, x);
        int level = 0;
        int kind = -1;
        // Types 9..20 are houses and 21..32 are offices, each with levels 0..11.
        if (mapTyp >= 9 && mapTyp <= 20)
        {
            kind = 0;
            level = mapTyp - 9;
        }
        if (mapTyp >= 21 && mapTyp <= 32)
        {
            kind = 1;
            level = mapTyp - 21;
        }
        if (kind == -1)
        {
            return 0;
        }
        // An l of 16 or more, or an out of 100 or more, gives no passengers. Out 40 and l 4 give
        // 60 * 12 = 720, times pow_2(level), over RND_get(32) + 128.
        int p = (100 - getBuildingOut(y, x)) * pow_2(level) * (16 - l) / (RND_get(32) + 128);
        if (kind != t)
        {
            p /= 16;
        }
        if (p <= 0)
        {
            return 0;
        }
        // The level factor is divided out again and 1 is added, so each call that gives people
        // raises the building's count by at least 1.
        addBuildingOut(y, x, p / pow_2(level) + 1);
        return p;
    }
}

internal partial class Module1
{
    internal static unsafe HGLRC__* g_hRC;
}
