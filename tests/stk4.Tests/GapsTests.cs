/*
 * Calls MainCanvas methods directly, without frames or keys, on a canvas that make builds from a
 * screen width: fonts, windows and a 32 by 32 map. The tests cover boarding and leaving buildings,
 * the midnight rollover of the balances, how much of the time the screen shows, and the Yes/No key
 * handling. The key tests set static m_sbaKey slots and clear them again, so later tests do not
 * see them.
 */
using System;
using Xunit;

public class GapsTests
{
    static MainCanvas make(int w)
    {
        MainCanvas mc = new MainCanvas();
        mc.m_iSizeY = 480;
        mc.m_iSizeX = w;
        // Font scale 0 is set before initFont; the width set above decides the time format.
        DJFont.m_iScr = 0;
        mc.initFont();
        mc.initWnd();
        mc.setMapSize(32, 32);
        return mc;
    }

    static string text(int wnd, int row)
    {
        return new string(Array.ConvertAll(TUW_Text.m_sa[TUWnd.getText(wnd, row)].getBytes(), b => (char)b));
    }

    [Fact]
    public void ATrainAtAPlatformBoardsUpToItsCapacity()
    {
        MainCanvas mc = make(640);
        mc.constructBuilding(11, 10, 20);
        // A rail from (10, 5) to (10, 15), a platform from (10, 8) to (10, 12), and a train set at
        // (10, 8).
        mc.addRail(0, 1000, 500, 0, 1000, 1500);
        mc.constructFoBuild(0, 1000, 800, 0, 1000, 1200);
        int n = Train.add(0, 0, 16711680, 1);
        Train.setRail(n, 0, 1000, 800, 0, 400);
        mc.takeTrain(n);
        // The second call must leave the train full to its capacity.
        mc.takeTrain(n);
        Assert.Equal(Train.getCapacity(n), Train.getTakeP(n));
        Assert.True(mc.getBuildingOut(11, 10) > 0);
    }

    [Fact]
    public void PeopleLeaveTheirOwnKindOfBuildingUntilItIsEmpty()
    {
        MainCanvas mc = make(640);
        mc.constructBuilding(1, 1, 20);
        mc.constructBuilding(3, 3, 20);
        int home = mc.takeTrain_main(1, 1, 1, 0);
        // The type-1 building gives at least eight times what the type-3 one gives, and an empty
        // cell gives 0.
        Assert.True(mc.takeTrain_main(3, 3, 1, 1) * 8 < home);
        Assert.Equal(0, mc.takeTrain_main(5, 5, 1, 0));
        int i = 0;
        while (i < 100 && mc.takeTrain_main(1, 1, 1, 0) > 0)
        {
            i++;
        }
        // Repeated calls must empty the type-1 building within 100 tries.
        Assert.True(i < 100);
    }

    [Fact]
    public void AtMidnightTheDayAndMonthBalanceStartAgain()
    {
        MainCanvas mc = make(640);
        Station.add(1, 1);
        // 31 days minus one hour is 2674800000 ms, 23:00 on 1970/01/31; the hour added below
        // reaches midnight on 1970/02/01.
        mc.m_la[0] = 31L * 86400000 - 3600000;
        mc.putDT();
        mc.addFund(500);
        mc.addFund(-200);
        Station.m_PTM[0] = 7;
        mc.m_la[0] += 3600000;
        mc.putDT();
        Assert.Equal("1970/02/01", text(mc.m_iWndDate, 0));
        Assert.Equal("$300", text(mc.m_iWndFund, 0));
        // After midnight, slots 2 and 8 hold the 500 in and the 200 out, and slots 0, 1, 6 and 7
        // read 0.
        Assert.Equal(new[] { 0, 0, 500, 0, 0, 200 }, new[] { mc.m_sdwa[0], mc.m_sdwa[1], mc.m_sdwa[2], mc.m_sdwa[6], mc.m_sdwa[7], mc.m_sdwa[8] });
        Assert.Equal(new[] { 7, 0 }, new[] { Station.m_PLM[0], Station.m_PTM[0] });
    }

    [Theory]
    [InlineData(480, "09:05")]
    [InlineData(560, "09:05:07")]
    [InlineData(640, "09:05:07.8")]
    public void TheTimeShowsAsMuchAsTheScreenIsWide(int w, string s)
    {
        MainCanvas mc = make(w);
        // 32707800 ms = 9 h (32400000) + 5 min (300000) + 7 s (7000) + 800 ms, shown as 09:05:07.8
        // at full width.
        mc.m_la[0] = 32707800;
        mc.putDT();
        Assert.Equal(s, text(mc.m_iWndTime, 0));
    }

    [Fact]
    public void YesNoAnswersNoAfterAMoveRight()
    {
        MainCanvas mc = make(640);
        mc.startWndYesNo();
        MainCanvas.m_sbaKey[3] = 1;
        Assert.Equal(0, mc.checkYesNoKey(0, 0));
        MainCanvas.m_sbaKey[3] = 0;
        MainCanvas.m_sbaKey[4] = 1;
        Assert.Equal(2, mc.checkYesNoKey(0, 0));
        MainCanvas.m_sbaKey[4] = 0;
    }

    [Fact]
    public void CancelInThePasswordRowClosesTheLogin()
    {
        MainCanvas mc = make(640);
        mc.startWndYesNo();
        MainCanvas.m_sbaKey[0] = 1;
        mc.checkYesNoKey(mc.m_iWndTitleLogin, 1);
        MainCanvas.m_sbaKey[0] = 0;
        MainCanvas.m_sbaKey[5] = 1;
        Assert.Equal(-1, mc.checkYesNoKey(mc.m_iWndTitleLogin, 1));
        MainCanvas.m_sbaKey[5] = 0;
    }
}
