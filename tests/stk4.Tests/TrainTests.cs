using Xunit;

public class TrainTests
{
    // a line of 14 meshes with a platform at each end and houses and offices around both
    internal static Game WithLine()
    {
        Game g = new Game().clear();
        g.menu(0, 0).key(Game.Enter).key(Game.Right, 14).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        g.m_mc.m_swa[4] = 70;
        g.menu(1, 0).at(6400, 6400).key(Game.Enter).key(Game.Right, 2).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        g.menu(1, 0).at(6400, 7600).key(Game.Enter).key(Game.Right, 2).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        for (int i = 0; i < 4; i++)
        {
            g.m_mc.constructBuilding(61 + i, 66, 12);
            g.m_mc.constructBuilding(61 + i, 78, 24);
        }

        return g;
    }

    [Fact]
    public void BoughtTrainRunsStopsAndEarns()
    {
        Game g = WithLine();
        long fund = g.m_mc.m_la[1];
        g.menu(2, 0).key(Game.Enter);
        System.Console.WriteLine("trains " + Train.size() + " fund " + (fund - g.m_mc.m_la[1]) + " cmd " + g.m_mc.m_iCmdNow + " stations " + Station.count());
        g.at(6400, 7000).key(Game.Enter).key(Game.Enter);
        System.Console.WriteLine("arr " + Train.isArrange(0) + " cmd " + g.m_mc.m_iCmdNow);
        long f = g.m_mc.m_la[1];
        for (int i = 0; i < 40; i++)
        {
            g.run(10);
            System.Console.WriteLine("t " + g.m_mc.m_la[0] + " NF " + Train.m_NF[0] + " SP " + Train.m_SP[0] + " NP " + Train.m_NP[0] + " fund " + (g.m_mc.m_la[1] - f) + " inc " + g.m_mc.m_sdwa[0] + " pa " + Train.getTakeP(0));
        }
        Assert.True(false);
    }
}
