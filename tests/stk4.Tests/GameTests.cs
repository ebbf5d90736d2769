using System;
using Xunit;

// the model classes are static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the start joins it, without a window: keys go into m_btaKey and frames run.
internal class Game
{
    public readonly MainCanvas m_mc = new MainCanvas();

    public Game()
    {
        this.m_mc.startWindow(IntPtr.Zero, 600, 800);
        this.m_mc.newGame(128, 128);
    }

    // hold a key for one frame, then release it for one
    public Game key(int scan, int n = 1)
    {
        for (int i = 0; i < n; i++)
        {
            this.m_mc.m_btaKey[scan] = 1;
            this.m_mc.frame(16);
            this.m_mc.m_btaKey[scan] = 0;
            this.m_mc.frame(16);
        }

        return this;
    }

    // real seconds, painted as the window does
    public Game run(int n)
    {
        for (int i = 0; i < n; i++)
        {
            this.m_mc.paint();
            this.m_mc.frame(1000);
        }

        return this;
    }

    public const int Enter = 28, Cancel = 309, Up = 328, Left = 331, Right = 333, Down = 336;

    // command menu entry (a, b): Enter on the map, down a times, Enter, down b times, Enter
    public Game menu(int a, int b)
    {
        return this.key(Enter).key(Down, a).key(Enter).key(Down, b).key(Enter);
    }

    // clear land away from towns, sea and rivers, for building on
    public Game clear()
    {
        for (int i = 0; i < 128 * 128; i++)
        {
            this.m_mc.m_sbaMapTyp[i] = 2;
        }

        this.m_mc.m_swa[4] = 64;
        this.m_mc.m_swa[5] = 64;
        this.m_mc.setRYXfromAYX();
        return this;
    }
}

public class StartTests
{
    [Fact]
    public void NewGameMakesSeaTownsAndShowsDateTimeFund()
    {
        Game g = new Game();
        MainCanvas mc = g.m_mc;
        Assert.Contains(mc.m_sbaMapTyp, t => t == 3);
        Assert.Contains(mc.m_sbaMapTyp, t => t >= 9);
        mc.paint();
        Assert.Equal("$100000000", Text(mc.m_iWndFund));
        Assert.Equal("1970/01/01", Text(mc.m_iWndDate));
    }

    [Fact]
    public void ClockRunsScaledAndPauses()
    {
        Game g = new Game();
        g.run(1);
        Assert.Equal(60000, g.m_mc.m_la[0]);
        g.key(65);
        long t = g.m_mc.m_la[0];
        g.run(1);
        Assert.Equal(t, g.m_mc.m_la[0]);
    }

    [Fact]
    public void HourTurnOverGrowsTowns()
    {
        Game g = new Game();
        int n = g.m_mc.m_sdwa[19];
        g.run(60);
        Assert.NotEqual(n, g.m_mc.m_sdwa[19]);
        Assert.Equal("01:00:00.0", Text(g.m_mc.m_iWndTime));
    }

    [Fact]
    public void CursorMovesAndStaysInsideTheMap()
    {
        Game g = new Game();
        g.m_mc.m_swa[5] = 126;
        g.key(Game.Right, 3);
        Assert.Equal(127, g.m_mc.m_swa[5]);
        g.key(Game.Left);
        Assert.Equal(126, g.m_mc.m_swa[5]);
    }

    [Fact]
    public void ZoomKeysChangeTheBlockSize()
    {
        Game g = new Game();
        int b = g.m_mc.m_iBlockSize;
        g.key(59);
        Assert.True(g.m_mc.m_iBlockSize > b);
    }

    public static string Text(int iWnd)
    {
        return Bytes(TUW_Text.m_sa[TUWnd.getText(iWnd, 0)]);
    }

    internal static string Bytes(J_String s)
    {
        return System.Text.Encoding.ASCII.GetString((byte[])(Array)s.getBytes());
    }
}

public class BuildTests
{
    // rail from the cursor 6 meshes to the right
    internal static Game Rail6(Game g)
    {
        return g.menu(0, 0).key(Game.Enter).key(Game.Right, 6).key(Game.Enter);
    }

    [Fact]
    public void RailIsLaidAfterYesForTheShownCost()
    {
        Game g = Rail6(new Game().clear());
        long cost = g.m_mc.m_sqwCost;
        long fund = g.m_mc.m_la[1];
        Assert.True(cost > 0);
        g.key(Game.Enter);
        Assert.Equal(1, Rail.size());
        Assert.True(g.m_mc.m_la[1] <= fund - cost);
    }

    [Fact]
    public void NoAndCancelLeaveTheWorld()
    {
        Game g = Rail6(new Game().clear());
        long fund = g.m_mc.m_la[1];
        g.key(Game.Right).key(Game.Enter);
        g = Rail6(g.key(Game.Cancel, 3));
        g.key(Game.Cancel);
        Assert.Equal(0, Rail.size());
        Assert.Equal(fund, g.m_mc.m_la[1]);
    }
}
