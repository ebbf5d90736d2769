/*
 * Builds the menu windows from comma-separated lists and runs the per-tick input state machine.
 * checkKey tests the mode flags in a fixed order, text from the prompt, the Yes/No window, the
 * station menu, the train list, a timetable, the function sub-menus, the command menu, train
 * placement, a command in force and finally the plain map cursor, and gives the tick's input to
 * exactly one handler. Commands have codes from sub-menu and entry; startCmd sets the cursor,
 * enterCmd takes the first point and then the cost and the Yes/No window, and runCmd carries the
 * command out. putMode draws the overlay for each of the same flags.
 */
using System;

// The command menu and the key handler of the mode in force.
internal partial class MainCanvas
{
    public static J_String toJ(string s)
    {
        // Encoding.ASCII turns every non-ASCII character into '?'.
        byte[] b = System.Text.Encoding.ASCII.GetBytes(s);
        sbyte[] a = new sbyte[b.Length];
        Buffer.BlockCopy(b, 0, a, 0, b.Length);
        return new J_String(a);
    }

    // a menu window at (y, x) in twelfths of the font height, one row per entry
    public int addCmdWnd(int y, int x, string s)
    {
        string[] sa = s.Split(',');
        int v = 0;
        for (int i = 0; i < sa.Length; i++)
        {
            v = Math.Max(v, sa[i].Length);
        }

        // The height is rows * 12 + 4 and the width is the longest entry * 6 + 4, so "Buy
        // train,Train list" gives 28 by 64; all four values carry 0x2000 like the position.
        int n = TUWnd2.add(0x2000 | y, 0x2000 | x, 0x2000 | (sa.Length * 12 + 4), 0x2000 | (v * 6 + 4), 3355494);
        for (int i = 0; i < sa.Length; i++)
        {
            // Rows are 12 apart, starting 2 from the top and 2 from the left.
            TUWnd2.addText(n, 0x2000 | (i * 12 + 2), 0x2000 | 2, 16777215, 3355494, toJ(sa[i]));
        }

        return n;
    }

    public void initCmdWnd()
    {
        // The order of these six entries is the order of getCmdSubWnd's array and the tens digit
        // of the command codes.
        this.m_iWndCmd = this.addCmdWnd(24, 6, "Rail,Station,Train,Signal,Land,Function");
        this.m_iWndCRail = this.addCmdWnd(36, 60, "Lay rail,Elevated rail up,Elevated rail level,Elevated rail down,Remove rail,Remove elevated rail");
        this.m_iWndCStation = this.addCmdWnd(48, 60, "Build platform,Remove platform,Build station,Remove station");
        this.m_iWndCTrain = this.addCmdWnd(60, 60, "Buy train,Train list");
        this.m_iWndCSignal = this.addCmdWnd(72, 60, "Set signal,Erase signal");
        this.m_iWndCTochi = this.addCmdWnd(84, 60, "Buy land,Sell land");
        this.m_iWndCFunc = this.addCmdWnd(96, 60, "View,Display,Balance,Font,Other");
        this.m_iWndCFCPut = this.addCmdWnd(108, 120, "Station names,Grid,Occupancy");
        this.m_iWndCFCFont = this.addCmdWnd(132, 120, "Large,Medium,Small");
        // The blank entry of 22 spaces sets the width to 22 * 6 + 4 = 136, and the five empty
        // entries give the six rows that putBalance fills.
        this.m_iWndCFCBalance = this.addCmdWnd(120, 120, "                      ,,,,,");
        this.m_iWndCFCEtc = this.addCmdWnd(144, 120, "Save,Load,Auto-save on/off,Login,Send");
        this.m_iWndStationCmd = this.addCmdWnd(96, 6, "Rename,Timetable,Close");
        this.m_iWndTrainCmd = this.addCmdWnd(60, 120, "Place,Follow,Sell");
        // the timetable's menus at the right edge (resize moves them inside), under or around m_iWndDiaTime
        this.m_iWndFormCmd = this.addCmdWnd(12, 0xFFF, "Stop,Long stop,Pass,Wait,Wait and reverse");
        this.m_iWndPointCmd = this.addCmdWnd(26, 0xFFF, "Straight,Diverge");
    }

    // the sub-windows of m_iWndCmd, by entry
    public int getCmdSubWnd(int i)
    {
        int[] a = { this.m_iWndCRail, this.m_iWndCStation, this.m_iWndCTrain, this.m_iWndCSignal, this.m_iWndCTochi, this.m_iWndCFunc };
        // i is the main entry minus one, 0 to 5; any other value is out of range of the array.
        return a[i];
    }

    // following a train pauses while a command, or a window that Enter opened on the map, uses the cursor
    public int m_bCmdLock;

    // command codes: entry + 1 of a sub-window, times 10 per sub-window
    public void startCmd(int c)
    {
        // Train following is saved in m_bCmdLock and paused; endCmd restores it only when a
        // command was in force.
        this.m_bCmdLock = this.m_bTrainLock;
        this.m_bTrainLock = 0;
        this.m_iCmdNow = c;
        this.m_iFT = -1;
        this.m_iFY = -1;
        this.m_iaRailList = null;
        this.m_bCursorR = 0;
        this.m_bCursorM = 1;
        this.m_iCmdPrm = 32767;
        switch (c)
        {
            case 11:
                this.m_iFT = 0;
                this.m_bCursorR = 1;
                break;
            case 12:
            case 13:
            case 14:
                this.m_iFT = 10;
                // Codes 12, 13 and 14 give m_iCmdPrm 4, 0 and -4; every other command keeps 32767.
                this.m_iCmdPrm = (13 - c) * 4;
                this.m_bCursorR = 1;
                break;
            case 21:
                this.m_iFT = 300;
                this.m_bCursorR = 1;
                break;
            case 22:
                this.m_iFT = 301;
                this.m_bCursorR = 1;
                break;
            case 34:
            case 41:
            case 42:
                this.m_bCursorR = 1;
                break;
            case 51:
                this.m_iFT = 100;
                break;
            case 52:
                this.m_iFT = 101;
                break;
        }

        // Commands that work on rails use the rail cursor in place of the map cursor, which is
        // hidden, and setRYXfromAYX is called on the switch.
        if (this.m_bCursorR != 0)
        {
            this.m_bCursorM = 0;
            this.setRYXfromAYX();
        }
    }

    // the train that the place command puts on a rail
    public int m_iPlaceIdx;

    public void startPlace(int n)
    {
        this.m_iPlaceIdx = n;
        this.startCmd(34);
    }

    public void endCmd()
    {
        if (this.m_iCmdNow != 0)
        {
            this.m_bTrainLock = this.m_bCmdLock;
        }

        this.m_iCmdNow = 0;
        this.m_iFY = -1;
        this.m_iFT = -1;
        this.m_iaRailList = null;
        this.m_bCursorR = 0;
        this.m_bCursorM = 1;
    }

    public byte isTwoPointCmd()
    {
        // Codes up to 22 and the land codes 51 and 52 take a first point and then a second; 23,
        // 24, 41 and 42 act on the cursor alone.
        return (byte)(this.m_iCmdNow <= 22 || this.m_iCmdNow == 51 || this.m_iCmdNow == 52 ? 1 : 0);
    }

    // the preview's cost of the command in force
    public void renewCost()
    {
        int c = this.m_iCmdNow;
        if (c <= 14)
        {
            this.extendRail(0);
        }
        else if (c == 51 || c == 52)
        {
            // 50 - c passes -1 for buying land and -2 for selling it.
            this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], 50 - c);
        }
        else if (c == 21)
        {
            this.renewCostForm();
        }
        else if (c == 22)
        {
            this.renewCostRForm();
        }
        else if (c == 15 || c == 16)
        {
            // removeRail takes the listed rails at the first cell holding one of them and charges 20
            this.m_iaRailList = this.getRailListM(c == 16 ? 1 : 0, c == 16 ? 32767 : 0, (byte)(this.m_iFY == -1 ? 0 : 1));
            // An empty list gives -1, so the removal is refused.
            this.m_sqwCost = this.m_iaRailList.Length > 0 ? 20 : -1;
        }
        else if (c == 23)
        {
            // own land, or land that can be bought: not a rail or a station
            int t = this.getMapTyp(this.m_swa[4], this.m_swa[5]);
            // Land of type 0 costs 15000; land of another type costs 15000 plus its value when it
            // can be bought and -1 otherwise.
            this.m_sqwCost = t != 0 && this.isBuyLand(this.m_swa[4], this.m_swa[5]) == 0 ? -1 : 15000 + (t != 0 ? this.getLandValue(this.m_swa[4], this.m_swa[5]) : 0);
        }
        else if (c == 24)
        {
            // Only a cell of map type 8 can be removed, for 1000.
            this.m_sqwCost = this.getMapTyp(this.m_swa[4], this.m_swa[5]) == 8 ? 1000 : -1;
        }
        else if (c == 41)
        {
            this.m_sqwCost = Rail.getAll_RZYX(this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16]) == null ? -1 : 1000;
        }
        else if (c == 42)
        {
            // Erasing costs 0 where a signal exists and -1 where none does.
            this.m_sqwCost = Antenna.searchIndex(this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16]) < 0 ? -1 : 0;
        }
    }

    public void runCmd()
    {
        switch (this.m_iCmdNow)
        {
            case 11:
            case 12:
            case 13:
            case 14:
                this.constructRail();
                // Rail construction returns before the reset below, so it keeps m_iFY and
                // m_iaRailList; every other command clears the first point. Only the station and
                // land commands save automatically.
                return;
            case 15:
            case 16:
                this.removeRail((byte)(this.m_iCmdNow - 15), (byte)1);
                break;
            case 21:
                this.constructFoBuild();
                this.saveAuto();
                break;
            case 22:
                this.removeFoBuild();
                this.saveAuto();
                break;
            case 23:
                this.constructStation();
                this.saveAuto();
                break;
            case 24:
                this.removeStBuild();
                this.saveAuto();
                break;
            case 41:
                this.setSignal(this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16]);
                break;
            case 42:
                this.eraseSignal(this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16]);
                break;
            case 51:
                this.buyTochi();
                this.saveAuto();
                break;
            case 52:
                this.sellTochi();
                this.saveAuto();
                break;
        }

        this.m_iFY = -1;
        this.m_iaRailList = null;
    }

    // Enter with a command in force: the first point, or the Yes/No window
    public void enterCmd()
    {
        if (this.m_iCmdNow == 34)
        {
            // Placing a train: the first Enter takes the rail under the cursor, and its first
            // listed direction becomes the arrow; m_iFY != -1 then hands the keys to checkArrowKey
            // in checkKey.
            this.m_sdwa[14] = this.getRailZ();
            int[] d = Rail.getAllDVYX(this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16]);
            if (d == null || d.Length == 0)
            {
                this.putMsg(toJ("No rail here"), 2000);
                return;
            }

            this.m_iArrowR = -1;
            this.m_iArrowY = d[0];
            this.m_iArrowX = d[1];
            this.m_iFY = this.m_sdwa[15];
            return;
        }

        if (this.isTwoPointCmd() != 0 && this.m_iFY == -1)
        {
            if (this.m_bCursorR != 0)
            {
                // The first point takes a rail's height only for the elevated-rail codes (m_iFT
                // 10); every other command records height 0.
                this.m_iFZ = this.m_iFT == 10 ? this.getRailZ() : 0;
                this.m_iFY = this.m_sdwa[15];
                this.m_iFX = this.m_sdwa[16];
            }
            else
            {
                this.m_iFY = this.m_swa[4];
                this.m_iFX = this.m_swa[5];
            }

            return;
        }

        if (this.m_iCmdNow == 41 || this.m_iCmdNow == 42)
        {
            // Signals take the height of the rail under the cursor before the cost is checked.
            this.m_sdwa[14] = this.getRailZ();
        }

        this.renewCost();
        // -1 always refuses; 0 refuses too, except for erasing a signal, which is free. runCmd
        // runs only after Yes in checkKey.
        if (this.m_sqwCost < 0 || (this.m_iCmdNow != 42 && this.m_sqwCost == 0))
        {
            this.putMsg(toJ("Cannot build here"), 2000);
            return;
        }

        TUWnd.setString(this.m_iWndCost, 0, toJ("Cost $" + this.m_sqwCost));
        this.startWndYesNo();
    }

    // the height of a rail at the rail cursor, 0 where there is none
    public int getRailZ()
    {
        int[] a = Rail.getAll_RYX(this.m_sdwa[15], this.m_sdwa[16]);
        return (a != null && a.Length > 0) ? Rail.getZ(a[0], this.m_sdwa[15], this.m_sdwa[16]) : 0;
    }

    public void checkKey(int ms)
    {
        int r;
        if (this.m_iMsgWait > 0)
        {
            // The message time counts down by the real milliseconds of the tick and stops at 0.
            this.m_iMsgWait = Math.Max(0, this.m_iMsgWait - ms);
        }

        if (m_b2IME != 0)
        {
            this.takeIME();
            return;
        }

        if (this.m_bYesNo != 0)
        {
            // b is nonzero when the Yes/No window belongs to buying a train or to login, which
            // have windows of their own.
            int b = this.m_bBuyTrain | this.m_bLogin;
            // In the login window, m_sbaKey[4] equal to 1 while m_iYesNoY is nonzero asks for the
            // host prompt instead of answering.
            if (this.m_bLogin != 0 && this.m_iYesNoY != 0 && m_sbaKey[4] == 1)
            {
                this.m_bPrompt = 1;
                return;
            }

            r = this.checkYesNoKey(this.m_bBuyTrain != 0 ? this.m_iWndBuyTrain : this.m_bLogin != 0 ? this.m_iWndTitleLogin : 0, b);
            if (this.m_bLogin != 0 && r != 0)
            {
                // Yes (r == 1) keeps the edited ID and password; No or cancel restores the copies
                // taken when the window opened.
                if (r != 1)
                {
                    this.LoginID = this.m_sbaLoginID;
                    this.LoginPass = this.m_sbaLoginPass;
                }

                this.m_bLogin = 0;
                this.m_bYesNo = 0;
                this.repaint();
                return;
            }

            if (r == 1 && b != 0)
            {
                this.m_bBuyTrain = 0;
                if (this.buyTrain() != 0)
                {
                    // After a successful purchase, the new train is placed at once, starting the
                    // place command for the train at list position m_iTrainC + m_iTrainS.
                    this.startPlace(Train.toIndex(this.m_iTrainC + this.m_iTrainS));
                }
                else
                {
                    this.putMsg(toJ("Not enough funds"), 2000);
                }
            }
            else if (r == 1)
            {
                this.runCmd();
            }

            if (r != 0)
            {
                this.m_bBuyTrain = 0;
                this.m_bYesNo = 0;
                this.repaint();
            }

            return;
        }

        if (this.m_bStation != 0)
        {
            // 1 Rename asks for the prompt; 2 Timetable opens only when searchFormIndex finds a
            // platform. Otherwise, including Timetable with no platform, Close and cancel, the
            // menu closes and following resumes.
            r = this.checkWndKey(this.m_iWndStationCmd);
            if (r == 1)
            {
                this.m_bPrompt = 1;
            }
            else if (r == 2 && (this.m_iIdx = this.searchFormIndex()) >= 0)
            {
                TUWnd2.endCmd(this.m_iWndStationCmd);
                TUWnd2.startCmd(this.m_iWndFormCmd);
                this.m_bStation = 0;
                this.m_bFormDia = 1;
                this.m_bFormCmd = 1;
                this.repaint();
            }
            else if (r != 0)
            {
                TUWnd2.endCmd(this.m_iWndStationCmd);
                this.m_bStation = 0;
                this.m_bTrainLock = this.m_bCmdLock;
                this.repaint();
            }

            return;
        }

        if (this.m_bTrain != 0)
        {
            this.checkTrainKey();
            return;
        }

        if (this.m_bFormDia != 0 || this.m_bPointDia != 0)
        {
            this.checkDiaCmdKey();
            return;
        }

        if (this.m_bCFCPut != 0 || this.m_bCFCFont != 0 || this.m_bCFCEtc != 0 || this.m_bCFCBalance != 0)
        {
            this.checkFuncKey();
            return;
        }

        if (this.m_bCmd != 0)
        {
            this.checkCmdKey();
            return;
        }

        if (this.m_iCmdNow == 34 && this.m_iFY != -1)
        {
            // Yes sets the train on the rail in the arrow's direction and ends the command; cancel
            // only goes back to choosing the rail.
            r = this.checkArrowKey();
            if (r == 1)
            {
                Train.setRail(this.m_iPlaceIdx, this.m_sdwa[14], this.m_sdwa[15], this.m_sdwa[16], this.m_iArrowY, this.m_iArrowX);
                this.endCmd();
            }
            else if (r == -1)
            {
                this.m_iFY = -1;
            }

            this.repaint();
            return;
        }

        if (this.m_iCmdNow != 0)
        {
            if (this.m_bCursorR != 0)
            {
                r = this.checkCursorKeyR(ms);
            }
            else
            {
                r = this.checkCursorKeyM(ms);
            }

            // The first cancel drops the first point, and a cancel with no first point ends the
            // command. The removal commands recompute the rail list on every other tick, so the
            // preview follows the cursor.
            if (r == 1)
            {
                this.enterCmd();
            }
            else if (r == -1)
            {
                if (this.m_iFY != -1)
                {
                    this.m_iFY = -1;
                    this.m_iaRailList = null;
                }
                else
                {
                    this.endCmd();
                }
            }
            else if (this.m_iCmdNow == 15 || this.m_iCmdNow == 16)
            {
                this.renewCost();
            }

            this.repaint();
            return;
        }

        r = this.checkCursorKeyM(ms);
        // Enter on the map with no mode opens the first that applies: a junction's timetable, a
        // station's menu, or the command menu.
        if (r == 1)
        {
            this.setRYXfromAYX();
            this.m_iDiaPS = 1;
            this.m_iDiaPF = -1;
            this.renewDiaPos();
            if (this.searchPointIndex() >= 0)
            {
                this.m_bPointDia = 1;
                this.m_bPointCmd = 1;
                TUWnd2.startCmd(this.m_iWndPointCmd);
            }
            else if (this.searchStationIndex(this.m_sdwa[15] += 50, this.m_sdwa[16] += 50) >= 0)
            {
                this.m_bStation = 1;
                TUWnd2.startCmd(this.m_iWndStationCmd);
            }
            else
            {
                this.m_bCmd = 1;
                TUWnd2.startCmd(this.m_iWndCmd);
            }

            // The station and junction windows pause train following here; the command menu leaves
            // that to startCmd.
            if (this.m_bCmd == 0)
            {
                this.m_bCmdLock = this.m_bTrainLock;
                this.m_bTrainLock = 0;
            }

            this.repaint();
        }
    }

    public void checkCmdKey()
    {
        int r;
        int iWnd = this.m_iWndCmd;
        // m_iSubCmdPos is 0 while the main menu is open and the main entry (1 to 6) while a
        // sub-menu is open.
        int s = this.m_iSubCmdPos;
        if (s > 0)
        {
            iWnd = this.getCmdSubWnd(s - 1);
        }

        r = this.checkWndKey(iWnd);
        if (r == 0)
        {
            return;
        }

        TUWnd2.endCmd(iWnd);
        // For example, entry 2 (Station) opens the station sub-menu; its entry 3 then runs
        // startCmd(23). Function (6) and Train (3) go to their own handlers.
        if (r > 0 && s == 0)
        {
            this.m_iSubCmdPos = r;
            TUWnd2.startCmd(this.getCmdSubWnd(r - 1));
        }
        else if (r > 0)
        {
            this.m_bCmd = 0;
            this.m_iSubCmdPos = 0;
            if (s == 6)
            {
                this.startFunc(r);
            }
            else if (s == 3)
            {
                this.startTrain(r);
            }
            else
            {
                this.startCmd(s * 10 + r);
            }
        }
        else if (s > 0)
        {
            // Cancel in a sub-menu returns to the main menu; cancel in the main menu closes it.
            this.m_iSubCmdPos = 0;
            TUWnd2.startCmd(this.m_iWndCmd);
        }
        else
        {
            this.m_bCmd = 0;
        }

        this.repaint();
    }

    public void startTrain(int r)
    {
        this.m_iTrainS = 0;
        this.m_iTrainC = 0;
        if (r == 1)
        {
            // Buying takes the first train number with no train; with trains 0, 1 and 2 in use,
            // m_iTrainC becomes 3.
            while (Train.toIndex(this.m_iTrainC) >= 0)
            {
                this.m_iTrainC++;
            }

            this.m_bBuyTrain = 1;
            this.startWndYesNo();
        }
        else
        {
            this.m_bTrain = 1;
            this.putTrainList();
            TUWnd.swapTextColor(this.m_iWndTrainList, 0);
        }
    }

    // the train list, then the chosen train's commands
    public void checkTrainKey()
    {
        int r;
        if (this.m_bTrainCmd == 0)
        {
            r = this.checkTrainListKey();
            // Enter opens the train's menu only when a train exists at list position m_iTrainS +
            // m_iTrainC.
            if (r == 1 && (this.m_iTrainIdx = Train.toIndex(this.m_iTrainS + this.m_iTrainC)) >= 0)
            {
                this.m_bTrainCmd = 1;
                TUWnd2.startCmd(this.m_iWndTrainCmd);
            }
            else if (r == -1)
            {
                TUWnd.swapTextColor(this.m_iWndTrainList, this.m_iTrainC);
                this.m_bTrain = 0;
            }

            return;
        }

        r = this.checkWndKey(this.m_iWndTrainCmd);
        if (r == 1)
        {
            this.m_bTrain = 0;
            this.startPlace(this.m_iTrainIdx);
        }
        else if (r == 2)
        {
            // Follow toggles following; Sell stops it and refreshes the list, which stays open.
            this.m_bTrainLock = 1 - this.m_bTrainLock;
            this.m_bTrain = 0;
        }
        else if (r == 3)
        {
            this.sellTrain(this.m_iTrainIdx);
            this.m_bTrainLock = 0;
            this.putTrainList();
        }

        if (r != 0)
        {
            if (this.m_bTrain == 0)
            {
                TUWnd.swapTextColor(this.m_iWndTrainList, this.m_iTrainC);
            }

            TUWnd2.endCmd(this.m_iWndTrainCmd);
            this.m_bTrainCmd = 0;
            this.repaint();
        }
    }

    // a platform's stop pattern or a junction's switching for the 10-minute slot m_iDiaPos
    public void checkDiaCmdKey()
    {
        int r = this.checkDiaKey(this.m_bFormDia != 0 ? this.m_iWndFormCmd : this.m_iWndPointCmd);
        if (r > 0 && this.m_bFormDia != 0)
        {
            // The menu order Stop, Long stop, Pass, Wait, Wait and reverse is stored as the codes
            // 2, 3, 4, 0 and 1.
            int[] a = { 2, 3, 4, 0, 1 };
            // Each platform has 144 slots, 24 hours of 10 minutes.
            Form.m_DD[this.m_iIdx * 144 + this.m_iDiaPos] = (sbyte)a[r - 1];
        }
        else if (r > 0)
        {
            // Each junction has 18 bytes, or 144 bits, one per slot; Straight stores bit 0 and
            // Diverge bit 1.
            this.setABit(Bunki.m_sbaDia, this.searchPointIndex() * 18 * 8 + this.m_iDiaPos, r - 1);
        }
        else if (r < 0)
        {
            TUWnd2.endCmd(this.m_bFormDia != 0 ? this.m_iWndFormCmd : this.m_iWndPointCmd);
            this.m_bFormDia = 0;
            this.m_bFormCmd = 0;
            this.m_bPointDia = 0;
            this.m_bPointCmd = 0;
            this.m_bTrainLock = this.m_bCmdLock;
        }

        if (r != 0)
        {
            this.repaint();
        }
    }

    // number and F keys on the map: 1 zoom in, 3 zoom out, 5 next view, 7 pause; the wheel zooms
    public void checkFunctionKey()
    {
        if (m_sbaKey[10] == 1 || this.m_iMouseWheel > 0)
        {
            this.renewBlockSize(-1);
            this.repaint();
        }

        if (m_sbaKey[12] == 1 || this.m_iMouseWheel < 0)
        {
            this.renewBlockSize(1);
            this.repaint();
        }

        // The wheel total is cleared on every call, so notches do not add up across ticks.
        this.m_iMouseWheel = 0;
        if (m_sbaKey[14] == 1)
        {
            this.change3D();
        }

        if (m_sbaKey[16] == 1)
        {
            this.m_sba[2] = (sbyte)(1 - this.m_sba[2]);
            this.putMsg(toJ(this.m_sba[2] != 0 ? "Paused" : "Running"), 2000);
            this.repaint();
        }
    }

    public void startFunc(int r)
    {
        switch (r)
        {
            case 1:
                this.change3D();
                break;
            case 2:
                this.m_bCFCPut = 1;
                TUWnd2.startCmd(this.m_iWndCFCPut);
                break;
            case 3:
                // Balance has no command window; checkFuncKey closes it on key 4, key 5 or a left
                // click.
                this.m_bCFCBalance = 1;
                break;
            case 4:
                this.m_bCFCFont = 1;
                TUWnd2.startCmd(this.m_iWndCFCFont);
                break;
            case 5:
                this.m_bCFCEtc = 1;
                TUWnd2.startCmd(this.m_iWndCFCEtc);
                break;
        }
    }

    public void checkFuncKey()
    {
        int r;
        // With neither Display nor Font open, the window is Other; it is used only when Balance is
        // not open.
        int iWnd = this.m_bCFCPut != 0 ? this.m_iWndCFCPut : this.m_bCFCFont != 0 ? this.m_iWndCFCFont : this.m_iWndCFCEtc;
        if (this.m_bCFCBalance != 0)
        {
            r = (m_sbaKey[4] == 1 || m_sbaKey[5] == 1 || this.isMouseClickL() != 0) ? -1 : 0;
        }
        else if ((r = this.checkWndKey(iWnd)) != 0)
        {
            TUWnd2.endCmd(iWnd);
        }

        if (r > 0 && this.m_bCFCPut != 0)
        {
            // Station names, Grid and Occupancy toggle m_sba[9], [11] and [12].
            int[] a = { 9, 11, 12 };
            this.m_sba[a[r - 1]] = (sbyte)(1 - this.m_sba[a[r - 1]]);
        }
        else if (r > 0 && this.m_bCFCFont != 0)
        {
            // Large, Medium and Small store 0, 1 and 2, and resize lays the windows out again for
            // the new font.
            this.m_sba[15] = (sbyte)(r - 1);
            this.resize(this.getHeight(), this.getWidth());
        }
        else if (r > 0)
        {
            this.runEtc(r);
        }

        if (r != 0)
        {
            this.m_bCFCPut = 0;
            this.m_bCFCFont = 0;
            this.m_bCFCEtc = 0;
            this.m_bCFCBalance = 0;
            this.repaint();
        }
    }

    public void runEtc(int r)
    {
        if (r == 1 && this.saveGame(2, 0) != 0)
        {
            this.putMsg(toJ("Saved"), 2000);
        }
        else if (r == 2 && this.loadGame() != 0)
        {
            // A successful load lays the windows out again for the loaded state.
            this.resize(this.getHeight(), this.getWidth());
        }
        else if (r == 4)
        {
            this.m_bLogin = 1;
            // Copies are taken so that No or cancel in checkKey can restore the ID and password.
            this.m_sbaLoginID = (sbyte[])this.LoginID.Clone();
            this.m_sbaLoginPass = (sbyte[])this.LoginPass.Clone();
            this.putLogin();
            this.startWndYesNo();
        }
        else if (r == 5)
        {
            this.sendGame();
        }
        else if (r == 3)
        {
            this.m_sba[6] = (sbyte)(1 - this.m_sba[6]);
            this.putMsg(toJ(this.m_sba[6] != 0 ? "Auto-save on" : "Auto-save off"), 2000);
        }
    }

    // the text that the host prompt handed to processIMEEvent
    public void takeIME()
    {
        m_b2IME = 0;
        if (this.m_bLogin != 0)
        {
            this.setLoginIME();
            this.putLogin();
        }
        else if (this.m_bStation != 0)
        {
            Station.setName(this.searchStationIndex(), m_sIME);
            this.putStation();
        }

        this.repaint();
    }

    // the ID and password as they were when the login window opened: No and cancel put them back
    public sbyte[] m_sbaLoginID, m_sbaLoginPass;

    public void putLogin()
    {
        J_String s = toJ("ID ");
        s.op_AdditionAssignment(this.toString(this.LoginID));
        TUWnd.setString(this.m_iWndTitleLogin, 0, s);
        // The password shows one '*' per character that m_strlen counts.
        TUWnd.setString(this.m_iWndTitleLogin, 1, toJ("PASS " + new string('*', this.m_strlen(this.LoginPass))));
    }

    // what the mode in force draws over the map
    public void putMode(Graphics g)
    {
        if (this.m_bCursorR != 0)
        {
            this.putCursorR(g);
            TUWnd2.put(this.m_iWndCoordinateR);
        }
        else if (this.m_sba[5] == 0)
        {
            // The land commands also draw the region from the first point while one is set.
            if (this.m_iFY != -1 && (this.m_iFT == 100 || this.m_iFT == 101))
            {
                this.putCursorR(g);
            }

            this.m_tug.setColor(16777215);
            // A one-block outline at the map cursor; its top is one block above the cell's point.
            g.drawRect(this.getSXfromMX(this.m_swa[5]), this.getPYfromMY(this.m_swa[4]) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
        }

        if (this.m_iCmdNow == 0 && this.m_bCmd == 0)
        {
            this.putCoordinateM();
        }

        if (this.m_bCmd != 0)
        {
            TUWnd2.put(this.m_iWndCmd);
            if (this.m_iSubCmdPos > 0)
            {
                TUWnd2.put(this.getCmdSubWnd(this.m_iSubCmdPos - 1));
            }
        }

        if (this.m_bCFCPut != 0)
        {
            TUWnd2.put(this.m_iWndCFCPut);
        }

        if (this.m_bCFCFont != 0)
        {
            TUWnd2.put(this.m_iWndCFCFont);
        }

        if (this.m_bCFCEtc != 0)
        {
            TUWnd2.put(this.m_iWndCFCEtc);
        }

        if (this.m_bCFCBalance != 0)
        {
            this.putBalance();
        }

        if (this.m_bStation != 0)
        {
            this.putStation();
        }

        if (this.m_bFormDia != 0)
        {
            // the menu over the station's windows where the font leaves no room for both
            this.putFormDia();
            TUWnd2.put(this.m_iWndFormCmd);
        }

        if (this.m_bPointDia != 0)
        {
            this.putPointDia();
        }

        if (this.m_bFormDia != 0 || this.m_bPointDia != 0)
        {
            TUWnd2.put(this.m_iWndDiaTime);
        }

        // the list over the state windows where the font leaves no room for both
        if (this.m_bTrainCmd != 0 || (this.m_bTrainLock != 0 && this.m_bCmd == 0))
        {
            // The state windows show during the train menu, and while following with the command
            // menu closed.
            this.putTrainState(this.m_iTrainIdx);
        }

        if (this.m_bTrain != 0)
        {
            TUWnd2.put(this.m_iWndTrainList);
            if (this.m_bTrainCmd != 0)
            {
                TUWnd2.put(this.m_iWndTrainCmd);
            }
        }

        if (this.m_iCmdNow == 34 && this.m_iFY != -1)
        {
            this.drawArrow();
        }

        if (this.m_bYesNo != 0)
        {
            if (this.m_bBuyTrain != 0)
            {
                this.putBuyTrain();
            }
            else if (this.m_bLogin != 0)
            {
                TUWnd2.put(this.m_iWndTitleLogin);
                TUWnd2.put(this.m_iWndYesNo);
            }
            else
            {
                TUWnd2.put(this.m_iWndCost);
                TUWnd2.put(this.m_iWndYesNo);
            }
        }
    }

    // the chosen train: number, type and cars, passengers, speed; its income; the station it is at
    public void putTrainState(int n)
    {
        if (Train.isValid(n) == 0)
        {
            return;
        }

        TUWnd.setString(this.m_iWndTrainState, 0, toJ("No." + (Train.m_n[n] + 1) + " T" + Train.m_Typ[n] + " x" + Train.m_rc[n]));
        TUWnd.setString(this.m_iWndTrainState, 1, toJ("Passengers " + Train.getTakeP(n)));
        // Speed is m_SP divided by m_timesc and by 10, so m_SP 1000000 at m_timesc 1000 shows 100
        // km/h; negative speeds show 0.
        TUWnd.setString(this.m_iWndTrainState, 2, toJ("Speed " + Math.Max(0, Train.m_SP[n]) / Train.m_timesc / 10 + " km/h"));
        // Income is shown divided by 300000, so 3000000 shows $10.
        TUWnd.setString(this.m_iWndTrainStateB, 0, toJ("Income day $" + Train.m_IncomeD[n] / 300000));
        TUWnd.setString(this.m_iWndTrainStateB, 1, toJ("Income month $" + Train.m_IncomeM[n] / 300000));
        TUWnd.setString(this.m_iWndTrainStateB, 2, toJ("Income year $" + Train.m_IncomeY[n] / 300000));
        TUWnd2.put(this.m_iWndTrainState);
        TUWnd2.put(this.m_iWndTrainStateB);
        if (this.m_bPutTrainStC != 0)
        {
            TUWnd2.put(this.m_iWndTrainStateC);
        }
    }

    // income m_sdwa[0..2] and costs m_sdwa[6..8] of the day, month and year, as addFund keeps them
    public void putBalance()
    {
        string[] sa = { "day", "month", "year" };
        for (int i = 0; i < 3; i++)
        {
            TUWnd.setString(this.m_iWndCFCBalance, i, toJ("Income " + sa[i] + " $" + this.m_sdwa[i]));
            TUWnd.setString(this.m_iWndCFCBalance, i + 3, toJ("Costs  " + sa[i] + " $" + this.m_sdwa[i + 6]));
        }

        TUWnd2.put(this.m_iWndCFCBalance);
    }
}
