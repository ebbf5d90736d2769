using Xunit;

public class TrainTests
{
    // a line of 14 meshes with a platform at each end, houses and offices by both
    internal static Game WithLine()
    {
        Game g = new Game().clear();
        g.menu(0, 0).key(Game.Enter).key(Game.Right, 14).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        g.menu(1, 0).at(6400, 6400).key(Game.Enter).key(Game.Right, 2).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        g.menu(1, 0).at(6400, 7600).key(Game.Enter).key(Game.Right, 2).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        for (int i = 0; i < 4; i++)
        {
            g.m_mc.constructBuilding(58 + i, 66, 12);
            g.m_mc.constructBuilding(58 + i, 78, 24);
        }

        return g;
    }

    // buy through the menu and place at (6400, x) heading along the rail
    internal static Game WithTrain(int x)
    {
        return WithLine().menu(2, 0).key(Game.Enter).at(6400, x).key(Game.Enter).key(Game.Enter);
    }

    [Fact]
    public void BoughtTrainRunsStopsAtBothEndsAndEarns()
    {
        Game g = WithTrain(7000);
        Assert.Equal(1, Train.isArrange(0));
        // stops at one platform, reverses at the line's end, stops at the other
        int[] stops = new int[2];
        // The loop ends as soon as both platforms have a stop, at most 150 game minutes.
        for (int i = 0; i < 150 && (stops[0] == 0 || stops[1] == 0); i++)
        {
            if (g.run(1).m_mc.m_sdwa[0] > 0 && Train.m_SP[0] < 0)
            {
                // getMapIdx must give 0 or 1 here: a stop off both platforms would index outside
                // stops.
                stops[g.m_mc.getMapIdx(Train.getRY(0, 0) / 100, Train.getRX(0, 0) / 100)]++;
            }
        }

        Assert.True(stops[0] > 0 && stops[1] > 0);
        Assert.True(Train.m_IncomeD[0] != 0);
    }

    [Fact]
    public void TimetablePassMakesTheTrainRunThrough()
    {
        Game g = WithLine();
        // The cursor on the second platform, where the station and its timetable are opened.
        g.m_mc.m_swa[4] = 64;
        g.m_mc.m_swa[5] = 77;
        g.key(Game.Enter).choose(g.m_mc.m_iWndStationCmd, 1).choose(g.m_mc.m_iWndFormCmd, 2).key(Game.Cancel);
        // 4 is the timetable entry for the platform at the current dia time.
        Assert.Equal(4, Form.getDD(g.m_mc.m_iIdx, g.m_mc.getDiaTime()));
        g.menu(2, 0).key(Game.Enter).at(6400, 7200).key(Game.Enter).key(Game.Enter);
        // a train that stopped at a platform leaves it with m_NF -2
        int[] visits = new int[2];
        int[] stops = new int[2];
        for (int i = 0; i < 60 && stops[0] == 0; i++)
        {
            g.m_mc.paint();
            // Short 250 frames, so the train is seen on the passed platform and cannot skip it in
            // one step.
            g.m_mc.frame(250);
            int k = g.m_mc.getMapIdx(Train.getRY(0, 0) / 100, Train.getRX(0, 0) / 100);
            if (k >= 0)
            {
                visits[k]++;
                stops[k] += Train.m_NF[0] == -2 ? 1 : 0;
            }
        }

        // Platform 1 was reached but never left with -2: the train ran through.
        Assert.True(visits[1] > 0 && stops[1] == 0);
        Assert.True(stops[0] > 0);
    }

    [Fact]
    public void BuyingWithoutFundsIsRefused()
    {
        Game g = WithLine();
        g.m_mc.setFund(10);
        g.m_mc.m_la[3] = 0;
        g.menu(2, 0).key(Game.Enter);
        // With no train bought, isValid(0) would ask about an index that does not exist.
        Assert.Equal(0, Train.size() == 0 ? 0 : Train.isValid(0));
        Assert.Equal(0, g.m_mc.m_iCmdNow);
    }

    [Fact]
    public void NoInTheBuyWindowLeavesTheNextCommandItsOwn()
    {
        Game g = CommandTests.WithRail();
        // Right then Enter answers No; the Enter after the next command must place the antenna,
        // not buy.
        g.menu(2, 0).key(Game.Right).key(Game.Enter);
        g.menu(3, 0).at(6400, 6600).key(Game.Enter).key(Game.Enter);
        Assert.Equal(0, Train.size() == 0 ? 0 : Train.isValid(0));
        Assert.Equal(3, Antenna.getType(0, 6400, 6600));
    }

    [Fact]
    public void TrainListFollowsAndSells()
    {
        Game g = WithTrain(7000);
        Assert.Equal(1, Train.isArrange(0));
        g.menu(2, 1).key(Game.Enter).choose(g.m_mc.m_iWndTrainCmd, 1);
        Assert.Equal(1, g.m_mc.m_bTrainLock);
        g.run(1);
        // While followed, m_sdwa[18] keeps the train's x.
        Assert.Equal(Train.getRCX(0, 0), g.m_mc.m_sdwa[18]);
        long fund = g.m_mc.m_la[1];
        g.menu(2, 1).key(Game.Enter).choose(g.m_mc.m_iWndTrainCmd, 2).key(Game.Cancel);
        Assert.Equal(0, Train.isValid(0));
        Assert.True(g.m_mc.m_la[1] > fund);
        // selling the followed train frees the cursor
        int x = g.m_mc.m_swa[5];
        // The cursor moving by one shows the lock was released.
        g.key(Game.Right).run(1);
        Assert.Equal(x + 1, g.m_mc.m_swa[5]);
    }

    [Fact]
    public void EnterOnAJunctionWhileFollowingKeepsToThatJunction()
    {
        Game g = CommandTests.WithRail();
        g.menu(0, 0).at(6400, 6700).key(Game.Enter).key(Game.Up, 1).key(Game.Right, 4).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        int n = Bunki.searchIndex(6400, 6700);
        g.menu(2, 0).key(Game.Enter).at(6400, 6700).key(Game.Enter).key(Game.Enter);
        g.menu(2, 1).key(Game.Enter).choose(g.m_mc.m_iWndTrainCmd, 1);
        // a little past the junction point, still on its mesh
        for (int i = 0; i < 400 && Train.getRCX(0, 0) <= 6700; i++)
        {
            g.m_mc.paint();
            g.m_mc.frame(16);
        }

        Assert.Equal(67, Train.getRCX(0, 0) / 100);
        g.key(Game.Enter).run(1).choose(g.m_mc.m_iWndPointCmd, 1);
        Assert.Equal(0, Bunki.isStraight(n, g.m_mc.getDiaTime()));
        // Cancel closes the point window; the lock must still hold.
        g.key(Game.Cancel).run(1);
        Assert.Equal(1, g.m_mc.m_bTrainLock);
    }
}
