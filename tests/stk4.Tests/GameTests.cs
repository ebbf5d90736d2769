/*
 * Runs the whole game headlessly through one Game helper: its constructor resets the static state
 * and starts a 128 by 128 game, key presses become pairs of 16 ms frames, and run makes one-second
 * frames. The menu and choose helpers move through the command windows by key presses, the way a
 * player would. The tests then read the model's static classes (Rail, Station, Antenna, Bunki,
 * Form, FoBuild) and the canvas arrays. Because that state is static, each test begins with a new
 * Game, and the tests never run in parallel. Each command follows the same order: clear when
 * building is needed, menu, a starting Enter, cursor moves, an ending Enter, then Enter again for
 * Yes.
 */
using System;
using Xunit;

// the model classes are static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the start joins it, without a window: keys go into m_btaKey and frames run.
internal class Game
{
    /// <summary>
    /// The canvas that every helper drives; the tests read its arrays and windows directly.
    /// </summary>
    public readonly MainCanvas m_mc;

    public Game()
    {
        // one game per process: Bunki.init keeps its first junction, text typed for another canvas waits
        Bunki.resize(0);
        MainCanvas.m_b2IME = 0;
        this.m_mc = new MainCanvas();
        // A zero window handle with a 600 by 800 size, then a 128 by 128 map, which is the size
        // the clear loop and the map-edge test assume.
        this.m_mc.startWindow(IntPtr.Zero, 600, 800);
        this.m_mc.newGame(128, 128);
    }

    // hold a key for one frame, then release it for one
    public Game key(int scan, int n = 1)
    {
        for (int i = 0; i < n; i++)
        {
            // A press frame and then a release frame, so key(Right, 3) runs six 16 ms frames.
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
            // One frame of 1000 ms advances the game clock by 60000 ms, so run(1) is one game
            // minute and run(60) is one game hour, as ClockRunsScaledAndPauses and
            // HourTurnOverGrowsTowns check.
            this.m_mc.paint();
            this.m_mc.frame(1000);
        }

        return this;
    }

    // the rail cursor, as the arrow keys would move it
    public Game at(int y, int x)
    {
        // Fine coordinates are hundredths of a mesh, and both the fine and the mesh copies are
        // set, so at(6400, 7000) gives mesh row 64 and column 70.
        this.m_mc.m_sdwa[15] = y;
        this.m_mc.m_sdwa[16] = x;
        this.m_mc.m_swa[4] = (short)(y / 100);
        this.m_mc.m_swa[5] = (short)(x / 100);
        return this;
    }

    /// <summary>
    /// Key indices written into m_btaKey; 65 and 59 are pressed directly in StartTests.
    /// </summary>
    public const int Enter = 28, Cancel = 309, Up = 328, Left = 331, Right = 333, Down = 336;

    // command menu entry (a, b): Enter on the map, then the entries
    public Game menu(int a, int b)
    {
        // Enter away from stations and junctions, the command starts where the cursor was
        short y = this.m_mc.m_swa[4];
        this.m_mc.m_swa[4] = 120;
        this.key(Enter);
        this.m_mc.m_swa[4] = y;
        // Picks entry a of the command window, then entry b of the sub-window that entry a opens.
        return this.choose(this.m_mc.m_iWndCmd, a).choose(this.m_mc.getCmdSubWnd(a), b);
    }

    // entry a of window n, from the entry the window remembers
    public Game choose(int n, int a)
    {
        int c = TUWnd.getTextCount(n);
        // Counts the Down presses from the remembered entry and wraps around; c is added first
        // because % can give a negative result in C#. Example: c = 5, remembered 3, a = 1 gives (1
        // - 3 + 5) % 5 = 3 presses.
        return this.key(Down, (a - TUWnd2.m_ia2Pos[n] + c) % c).key(Enter);
    }

    // clear land away from towns, sea and rivers, for building on
    public Game clear()
    {
        for (int i = 0; i < 128 * 128; i++)
        {
            // All 16384 cells get type 2 and index -1.
            this.m_mc.m_sbaMapTyp[i] = 2;
            this.m_mc.m_sdwaMapIdx[i] = -1;
        }

        this.m_mc.m_swa[4] = 64;
        this.m_mc.m_swa[5] = 64;
        // Only the mesh cursor is set above, so the fine position is derived from it here.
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
        // The new map must hold cells of type 3 and cells of type 9 or more.
        Assert.Contains(mc.m_sbaMapTyp, t => t == 3);
        Assert.Contains(mc.m_sbaMapTyp, t => t >= 9);
        // The texts of the fund and date windows are read only after a paint.
        mc.paint();
        Assert.Equal("$100000000", Text(mc.m_iWndFund));
        Assert.Equal("1970/01/01", Text(mc.m_iWndDate));
    }

    [Fact]
    public void ClockRunsScaledAndPauses()
    {
        Game g = new Game();
        g.run(1);
        // After one real second the clock reads 60000 ms, that is one game minute.
        Assert.Equal(60000, g.m_mc.m_la[0]);
        // After key 65 a further second leaves the clock where it was.
        g.key(65);
        long t = g.m_mc.m_la[0];
        g.run(1);
        Assert.Equal(t, g.m_mc.m_la[0]);
    }

    [Fact]
    public void HourTurnOverGrowsTowns()
    {
        Game g = new Game();
        // Slot 19 is taken before and after one game hour, and it must have changed.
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
        // Starting from column 126, three Right presses stop at 127, the last column of the
        // 128-wide map.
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
        // Row 0 of the window gives an index into the shared text table.
        return Bytes(TUW_Text.m_sa[TUWnd.getText(iWnd, 0)]);
    }

    internal static string Bytes(J_String s)
    {
        // C# will not cast sbyte[] to byte[] directly, but the runtime allows it through Array, so
        // the same array is read as bytes.
        return System.Text.Encoding.ASCII.GetString((byte[])(Array)s.getBytes());
    }
}

public class BuildTests
{
    // rail from the cursor 6 meshes to the right
    internal static Game Rail6(Game g)
    {
        // Command 0, 0, then an Enter to set the start, six meshes right and an Enter to set the
        // end; this leaves the Yes/No prompt open, with the cost in m_sqwCost.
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
        // The check uses <= rather than equality, because the fund may fall by more than the cost
        // over the frames of the keys.
        Assert.True(g.m_mc.m_la[1] <= fund - cost);
    }

    [Fact]
    public void ElevatedRailRisesFromTheGroundAndGoesOnLevel()
    {
        // Command 0, 1 from (64, 64) to (64, 70); the last two Enters set the end and answer Yes.
        Game g = new Game().clear().menu(0, 1).key(Game.Enter).key(Game.Right, 6).key(Game.Enter).key(Game.Enter);
        Assert.Equal(1, Rail.isElevated(0));
        int z = Rail.m_iTZ[0];
        Assert.True(z > 0 && Rail.m_iFZ[0] == 0);
        // Back on the map, command 0, 2 runs from (64, 70), the end of rail 0, four meshes on; its
        // far end must have the same height z.
        g.key(Game.Cancel, 2).menu(0, 2).at(6400, 7000).key(Game.Enter).key(Game.Right, 4).key(Game.Enter).key(Game.Enter);
        Assert.Equal(z, Rail.m_iTZ[1]);
    }

    [Fact]
    public void NoAndCancelLeaveTheWorld()
    {
        Game g = Rail6(new Game().clear());
        long fund = g.m_mc.m_la[1];
        // Right moves the Yes/No choice to No; the second attempt is then cancelled at the prompt,
        // and neither lays rail nor changes the fund.
        g.key(Game.Right).key(Game.Enter);
        g = Rail6(g.key(Game.Cancel, 3));
        g.key(Game.Cancel);
        Assert.Equal(0, Rail.size());
        Assert.Equal(fund, g.m_mc.m_la[1]);
    }
}

public class CommandTests
{
    // a rail from mesh (64, 64) to (64, 70), then back on the map with the cursor at (64, 64)
    internal static Game WithRail()
    {
        // The rail is accepted and the two Cancels return to the map; the cursor is put back
        // because the keys left it at column 70.
        Game g = BuildTests.Rail6(new Game().clear()).key(Game.Enter).key(Game.Cancel, 2);
        g.m_mc.m_swa[4] = 64;
        g.m_mc.m_swa[5] = 64;
        return g;
    }

    [Fact]
    public void PlatformOnTheRailMakesANamedStation()
    {
        // Command 1, 0 from (64, 64) over two meshes along the rail leaves a Yes/No prompt open.
        Game g = WithRail().menu(1, 0).key(Game.Enter).key(Game.Right, 2).key(Game.Enter);
        Assert.True(g.m_mc.m_bYesNo != 0);
        g.key(Game.Enter).key(Game.Cancel, 2);
        Assert.Equal(1, Station.count());
        Assert.Equal("Station 1", StartTests.Bytes(Station.getName(0)));
    }
}

public class StationTests
{
    internal static Game WithPlatform()
    {
        // The platform spans (64, 64) to (64, 66), and the cursor is left at (64, 65), on top of
        // it.
        Game g = CommandTests.WithRail().menu(1, 0).key(Game.Enter).key(Game.Right, 2).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        g.m_mc.m_swa[4] = 64;
        g.m_mc.m_swa[5] = 65;
        return g;
    }

    [Fact]
    public unsafe void StationWindowRenamesThroughTheHostPrompt()
    {
        // Enter on the platform opens the station window.
        Game g = WithPlatform().key(Game.Enter);
        Assert.True(g.m_mc.m_bStation != 0);
        g.key(Game.Enter);
        Assert.Equal(1, g.m_mc.m_bPrompt);
        // The name goes to callbackIME as a C string, so it needs the trailing zero.
        fixed (byte* p = System.Text.Encoding.ASCII.GetBytes("Central\0"))
        {
            Canvas.callbackIME((sbyte*)p);
        }

        g.key(Game.Cancel);
        Assert.Equal("Central", StartTests.Bytes(Station.getName(0)));
        Assert.Equal("Central", StartTests.Text(g.m_mc.m_iWndStationName));
    }

    [Fact]
    public void StationBuildingAndItsRemoval()
    {
        Game g = WithPlatform();
        g.m_mc.m_swa[4] = 70;
        long fund = g.m_mc.m_la[1];
        // Command 1, 2 at mesh (65, 65); once it is accepted the cell becomes type 8, and the fund
        // drops by exactly the cost shown.
        g.menu(1, 2).at(6500, 6500).key(Game.Enter);
        long cost = g.m_mc.m_sqwCost;
        Assert.True(cost >= 15000);
        g.key(Game.Enter);
        Assert.Equal(8, g.m_mc.getMapTyp(65, 65));
        Assert.Equal(1, Station.count());
        Assert.Equal(fund - cost, g.m_mc.m_la[1]);
        // Command 1, 3 at the same mesh, with one Enter to select and one for Yes, sets the cell
        // back to type 0.
        g.key(Game.Cancel).at(7000, 7000).menu(1, 3).at(6500, 6500).key(Game.Enter).key(Game.Enter);
        Assert.Equal(0, g.m_mc.getMapTyp(65, 65));
        // again where none stands: refused, nothing charged
        fund = g.m_mc.m_la[1];
        g.key(Game.Enter);
        Assert.Equal(0, g.m_mc.m_bYesNo);
        Assert.Equal("Cannot build here", StartTests.Text(g.m_mc.m_iWndMsg).Trim());
        Assert.Equal(fund, g.m_mc.m_la[1]);
    }

    [Fact]
    public void PlatformRemoval()
    {
        Game g = WithPlatform();
        Assert.Equal(1, FoBuild.isValid(0));
        g.m_mc.m_swa[4] = 70;
        // Command 1, 1 over (64, 64) to (64, 66), then Yes, makes platform 0 invalid.
        g.menu(1, 1).at(6400, 6400).key(Game.Enter).key(Game.Right, 2).key(Game.Enter).key(Game.Enter);
        Assert.Equal(0, FoBuild.isValid(0));
    }

    [Fact]
    public void APlatformOverTwoRailsKeepsItsEndWhenTheOtherRailIsSplit()
    {
        // rail 0 leftwards from (64, 70), rail 1 from there to (66, 74), a platform over both
        Game g = new Game().clear();
        g.menu(0, 0).at(6400, 7000).key(Game.Enter).key(Game.Left, 6).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        g.menu(0, 0).at(6400, 7000).key(Game.Enter).key(Game.Up, 2).key(Game.Right, 4).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        g.menu(1, 0).at(6400, 6700).key(Game.Enter).key(Game.Right, 3).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        g.menu(1, 0).at(6400, 7000).key(Game.Enter).key(Game.Up, 2).key(Game.Right, 4).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        // The first entry of form 0 refers to rail 0, and its getRP value is kept so it can be
        // compared after the split.
        Assert.Equal(0, Form.getRI(0, 0));
        long p = Form.getRP(0, 0);
        // a branch from rail 1 splits it; the end on rail 0 stays
        g.menu(0, 0).at(6500, 7200).key(Game.Enter).key(Game.Right, 6).key(Game.Enter).key(Game.Enter);
        Assert.True(Bunki.searchIndex(6500, 7200) >= 0);
        Assert.Equal(0, Form.getRI(0, 0));
        Assert.Equal(p, Form.getRP(0, 0));
    }
}

public class SignalLandTests
{
    [Fact]
    public void SignalIsSetOnTheRailAndErased()
    {
        Game g = CommandTests.WithRail();
        g.m_mc.m_swa[4] = 70;
        long fund = g.m_mc.m_la[1];
        // A signal (command 3, 0) at (64, 66), placed on the rail and answered Yes, costs 1000.
        g.menu(3, 0).at(6400, 6600).key(Game.Enter).key(Game.Enter).key(Game.Cancel);
        Assert.Equal(fund - 1000, g.m_mc.m_la[1]);
        Assert.Equal(3, Antenna.getType(0, 6400, 6600));
        g.menu(3, 1).at(6400, 6600).key(Game.Enter).key(Game.Enter);
        // Erasing it leaves type -1 and gives nothing back, so the fund stays at the earlier
        // amount minus 1000.
        Assert.Equal(-1, Antenna.getType(0, 6400, 6600));
        Assert.Equal(fund - 1000, g.m_mc.m_la[1]);
    }

    [Fact]
    public void LandIsBoughtAndSoldByRegion()
    {
        Game g = new Game().clear();
        long fund = g.m_mc.m_la[1];
        g.menu(4, 0).key(Game.Enter).key(Game.Right, 2).key(Game.Down, 1).key(Game.Enter);
        long cost = g.m_mc.m_sqwCost;
        Assert.True(cost > 0);
        g.key(Game.Enter);
        Assert.Equal(fund - cost, g.m_mc.m_la[1]);
        Assert.Equal(0, g.m_mc.getMapTyp(63, 66));
        g.key(Game.Cancel).menu(4, 1).at(6400, 6400).key(Game.Enter).key(Game.Right, 2).key(Game.Down, 1).key(Game.Enter).key(Game.Enter);
        // A sale returns 95% of the price paid, so with a cost of 1000 the fund ends at fund -
        // 1000 + 950.
        Assert.Equal(fund - cost + cost * 95 / 100, g.m_mc.m_la[1]);
        Assert.Equal(1, g.m_mc.getMapTyp(63, 66));
    }

    [Fact]
    public void RailIsRemovedInARegion()
    {
        // two rails over several meshes of the region: both go for the cost shown
        Game g = CommandTests.WithRail();
        g.m_mc.m_swa[4] = 70;
        // The second rail runs from (66, 63) eight meshes right to (66, 71); & gives 1 only when
        // both rails are valid.
        g.menu(0, 0).at(6600, 6300).key(Game.Enter).key(Game.Right, 8).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        Assert.Equal(1, Rail.isValid(0) & Rail.isValid(1));
        long fund = g.m_mc.m_la[1];
        // Command 0, 4 starts the region at (63, 63); its other corner is taken at (65, 71) after
        // a Down and an Up.
        g.menu(0, 4).at(6300, 6300).key(Game.Enter).at(6500, 7100).key(Game.Down).key(Game.Up).key(Game.Enter);
        long cost = g.m_mc.m_sqwCost;
        g.key(Game.Enter);
        // | gives 0 only when both rails are invalid.
        Assert.Equal(0, Rail.isValid(0) | Rail.isValid(1));
        Assert.Equal(fund - cost, g.m_mc.m_la[1]);
    }
}
