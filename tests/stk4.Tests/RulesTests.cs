/*
 * Checks game rules through the menus and through direct calls on the game's classes. Covered are
 * junctions and their time-slot switching, signal blocks, the free cost of land already held, the
 * train limit, fares, big-endian streams, and Shift JIS string lengths. Each test starts a new
 * Game first, which resets the static model.
 */
using System;
using Xunit;

// The rules the jobs rest on, through the game's own classes.
public class RulesTests
{
    [Fact]
    public void ARailLaidFromTheMiddleOfAnotherMakesAJunction()
    {
        Game g = CommandTests.WithRail();
        // a branch leaves at less than 27 degrees
        g.menu(0, 0).at(6400, 6700).key(Game.Enter).key(Game.Up, 1).key(Game.Right, 4).key(Game.Enter).key(Game.Enter).key(Game.Cancel, 2);
        int n = Bunki.searchIndex(6400, 6700);
        Assert.True(n >= 0);
        // The first rail is split at the junction, so three rail ends meet at (64, 67).
        Assert.Equal(3, Rail.getAll_RYX(6400, 6700).Length);
        // its window switches it for the 10-minute slot in force
        g.m_mc.m_swa[4] = 64;
        g.m_mc.m_swa[5] = 67;
        // Enter on the junction opens the point window, where entry 1 switches it for the current
        // slot only; with 144 slots of 10 minutes in a day, the next slot wraps with % 144 and
        // stays straight.
        g.key(Game.Enter).choose(g.m_mc.m_iWndPointCmd, 1);
        Assert.Equal(0, Bunki.isStraight(n, g.m_mc.getDiaTime()));
        Assert.Equal(1, Bunki.isStraight(n, (g.m_mc.getDiaTime() + 1) % 144));
    }

    [Fact]
    public void ASignalSplitsTheBlock()
    {
        Game g = CommandTests.WithRail();
        int n = Heisoku.size();
        g.menu(3, 0).at(6400, 6700).key(Game.Enter).key(Game.Enter);
        // A signal on the rail adds exactly one block.
        Assert.Equal(n + 1, Heisoku.size());
    }

    [Fact]
    public void LandAlreadyOwnedOrUnderRailCostsNothing()
    {
        Game g = CommandTests.WithRail();
        g.menu(4, 0).at(6300, 6400).key(Game.Enter).key(Game.Right, 3).key(Game.Enter);
        // The region lies over the rail and over land the clear made, and it costs 0.
        Assert.Equal(0, g.m_mc.m_sqwCost);
    }

    [Fact]
    public void TrainsPastTheMaximumAreRefused()
    {
        Game g = new Game();
        for (int i = 0; i < Train.m_max; i++)
        {
            // Each add returns its own index, from 0 up to m_max - 1.
            Assert.Equal(i, Train.add(i, 0, 0, 1));
        }

        Assert.Equal(-1, Train.add(Train.m_max, 0, 0, 1));
        // bought through the menu with the fleet full: nothing is charged
        long fund = g.m_mc.m_la[1], assets = g.m_mc.m_la[3];
        g.menu(2, 0).key(Game.Enter);
        Assert.Equal(fund, g.m_mc.m_la[1]);
        Assert.Equal(assets, g.m_mc.m_la[3]);
    }

    [Fact]
    public void FaresGrowWithDistanceAndNeedSixMeshes()
    {
        Game g = new Game();
        Train.add(0, 0, 0, 1);
        int a = Station.add(10, 10), b = Station.add(10, 14), c = Station.add(10, 30);
        g.m_mc.constructBuilding(12, 30, 24);
        g.m_mc.constructBuilding(12, 14, 24);
        long[] fund = new long[2];
        int[] st = { b, c };
        for (int i = 0; i < 2; i++)
        {
            // The source station and a count of 10 passengers are set again before each trip, so
            // both trips start alike.
            Train.m_aSS[0] = (sbyte)a;
            Train.m_aPaH[0] = 10;
            fund[i] = g.m_mc.m_la[1];
            g.m_mc.trainGetOff(0, st[i]);
            fund[i] = g.m_mc.m_la[1] - fund[i];
        }

        // Station b is four meshes from a, which pays nothing; c pays the distance times 10
        // passengers, divided by 5.
        Assert.Equal(0, fund[0]);
        Assert.Equal(g.m_mc.distance(a, c) * 10 / 5, fund[1]);
    }

    [Fact]
    public void DataStreamsAreBigEndian()
    {
        string f = System.IO.Path.GetTempFileName();
        sbyte[] name = MainCanvas.toSZ("scratchpad:///0;pos=" + f);
        unsafe
        {
            fixed (sbyte* p = name)
            {
                DataOutputStream dos = Connector.openDataOutputStream(p);
                dos.writeInt(0x01020304);
                dos.writeShort(-2);
                dos.writeLong(-1L << 40);
                dos.close();
            }
        }

        byte[] b = System.IO.File.ReadAllBytes(f);
        // The int is written high byte first as 1, 2, 3, 4, and the short -2 as 255, 254.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 255, 254 }, new ArraySegment<byte>(b, 0, 6));
        DataInputStream dis = new DataInputStream();
        unsafe
        {
            fixed (sbyte* p = name)
            {
                // 0x80000000 is GENERIC_READ and 3 is OPEN_EXISTING.
                dis.m_h = GraphicsNative.CreateFileA(p + 20, 0x80000000u, 0, IntPtr.Zero, 3, 0, IntPtr.Zero);
            }
        }

        Assert.Equal(0x01020304, dis.readInt());
        Assert.Equal(-2, dis.readShort());
        Assert.Equal(-1L << 40, dis.readLong());
        // All 14 bytes have been read (4 + 2 + 8), so the next read throws.
        Assert.Throws<EOFException>(() => dis.readByte());
        dis.close();
    }

    [Fact]
    public void ShiftJisCharactersCountOnceAndTakeTwoBytes()
    {
        // "A", KATAKANA A (0x83 0x41), "B"
        J_String s = new J_String(new sbyte[] { 65, unchecked((sbyte)0x83), 0x41, 66 });
        Assert.Equal(3, s.length());
        Assert.True(s.charAt(1) >= 256);
        Assert.Equal(66, s.charAt(2));
        Assert.Equal(1, new TUGrph().getCountOfByte(s, 1, 2));
    }
}
