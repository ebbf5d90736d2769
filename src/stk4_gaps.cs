using System;

// MainCanvas members that the first commit calls and does not hold.
internal partial class MainCanvas
{
    public void setFund()
    {
    }

    public void putDT()
    {
    }

    public void createTimeString(ref J_String a, int h, int m)
    {
    }

    public void createTimeString(ref J_String a, int h, int m, int s)
    {
    }

    public void createTimeString(ref J_String a, int h, int m, int s, int ms)
    {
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

    public void saveGame(int a, int b)
    {
    }
}

internal partial class Module1
{
    internal static unsafe HGLRC__* g_hRC;
}
