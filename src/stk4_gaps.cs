using System;

// MainCanvas members that the first commit calls and does not hold.
internal partial class MainCanvas
{
    public void initWnd()
    {
        this.m_iWndMsg = TUWnd2.add(0x2000 | 0, 0, 0x2000 | 12, 480, -1);
        TUWnd2.addText(this.m_iWndMsg, 0, 0, 16777215, 1, toJ(""));
        this.m_iWndDate = this.addCmdWnd(0, 0, "          ");
        this.m_iWndTime = this.addCmdWnd(0, 70, "        ");
        this.m_iWndFund = this.addCmdWnd(0, 130, "                ");
        this.m_iWndCoordinateM = this.addCmdWnd(300, 0, "             ");
        this.m_iWndCoordinateR = this.addCmdWnd(300, 0, "             ");
        this.m_iWndCost = this.addCmdWnd(200, 200, "                ");
        this.m_iWndYesNo = this.addCmdWnd(212, 200, "Yes,No");
        this.initCmdWnd();
    }

    public void setFund()
    {
        TUWnd.setString(this.m_iWndFund, 0, toJ("Fund " + this.m_la[1]));
    }

    public void putDT()
    {
        J_String s = null;
        this.getTimeString(ref s, this.m_la[0]);
        TUWnd.setString(this.m_iWndTime, 0, s);
    }

    public void createTimeString(ref J_String a, int h, int m)
    {
        a = toJ(h + ":" + m.ToString("00"));
    }

    public void createTimeString(ref J_String a, int h, int m, int s)
    {
        a = toJ(h + ":" + m.ToString("00") + ":" + s.ToString("00"));
    }

    public void createTimeString(ref J_String a, int h, int m, int s, int ms)
    {
        a = toJ(h + ":" + m.ToString("00") + ":" + s.ToString("00"));
    }

    public void putCoordinateR()
    {
    }

    public void checkFunctionKey()
    {
    }

    public void putTrainList()
    {
    }

    public void putTrainRS(int n)
    {
    }

    public J_String getStationName(int my, int mx)
    {
        return Station.getName(my, mx);
    }

    public void putDiaData(sbyte[] dd, int off)
    {
    }

    public void putStationState(int iWnd)
    {
    }

    public int takeTrain_main(int y, int x, int l, int t)
    {
        return 0;
    }

    public void putMap3D()
    {
    }

    public Primitive createPrimitive(int t, int type)
    {
        return null;
    }
}

internal partial class Module1
{
    internal static unsafe HGLRC__* g_hRC;
}
