using System;
using System.IO;
using Xunit;

// The game's model is static: no two tests may run at once.

public class SaveTests
{
    // a new game as the program starts it, saving into a folder of its own
    static Game newGame()
    {
        // CreateDirectory also returns an existing folder, so every test shares this folder and
        // can see the files left by the others.
        MainCanvas.m_sSaveFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "stk4save")).FullName;
        return new Game();
    }

    // a 128 x 128 map, a line of two rails with two platforms and stations, a train set on it
    static MainCanvas newWorld()
    {
        MainCanvas c = newGame().m_mc;
        c.addRail(0, 3000, 3000, 0, 3000, 6000);
        c.addRail(0, 3000, 6000, 0, 6000, 6000);
        c.constructFoBuild(0, 3000, 3200, 0, 3000, 3600);
        c.constructFoBuild(0, 4000, 6000, 0, 4400, 6000);
        Station.setName(c.constructStation(29, 33), MainCanvas.toJ("Central"));
        c.constructStation(41, 61);
        int[] dv = Rail.getAllDVYX(0, 3000, 3000);
        Train.setRail(Train.add(0, 0, 255, 2), 0, 3000, 3000, dv[0], dv[1]);
        c.setFund(123456789);
        return c;
    }

    /// <summary>
    /// Thirty frames of 60000 each, tracing m_la[0], m_la[1] and the first train's entries; a
    /// loaded game must give the same string.
    /// </summary>
    static string run(MainCanvas c)
    {
        string s = "";
        for (int i = 0; i < 30; i++)
        {
            c.nextFrame(60000);
            s += c.m_la[0] + " " + c.m_la[1] + " " + Train_rs.m_ari[Train.m_rs[0] * 2] + " " + Train_rs.m_arp[Train.m_rs[0] * 2] + "\n";
        }
        return s;
    }

    static string text(J_String s)
    {
        // The CLR lets an sbyte[] be read as a byte[] through the Array cast, which C# refuses
        // directly; bytes above 127 become '?' in ASCII.
        return System.Text.Encoding.ASCII.GetString((byte[])(Array)s.getBytes());
    }

    // nothing built yet: the lists are empty arrays
    [Fact]
    public void ANewGameSavesAndLoadsThroughTheMenu()
    {
        Game g = newGame();
        g.menu(5, 4).choose(g.m_mc.m_iWndCFCEtc, 0);
        Assert.Equal("Saved", StartTests.Text(g.m_mc.m_iWndMsg).Trim());
        long t = g.m_mc.m_lSaveDT;
        // a game minute on, Load: back at the time saved (and the frames of the keys)
        g.run(1).menu(5, 4).choose(g.m_mc.m_iWndCFCEtc, 1);
        // The keys of the second menu use a few frames of their own, hence the 5000 of slack.
        Assert.InRange(g.m_mc.m_la[0], t, t + 5000);
    }

    [Fact]
    public void AutoSavedGameLoadsIntoANewCanvasAndRunsOn()
    {
        MainCanvas c = newWorld();
        c.m_sba[6] = 1;
        c.nextFrame(60000);
        Assert.Equal(1, c.saveAuto());
        // A second call with no time passed must not save again.
        Assert.Equal(0, c.saveAuto()); // no time has passed since
        // Copies are taken before run(c) moves the game on, so they hold the state at the time of
        // the save.
        sbyte[] typ = (sbyte[])c.m_sbaMapTyp.Clone();
        int[] fy = (int[])Rail.m_iFY.Clone();
        long[] la = (long[])c.m_la.Clone();
        string trace = run(c);

        MainCanvas d = newGame().m_mc;
        // 64 x 64 differs from the saved 128 x 128, so the load must size the arrays from the
        // file.
        d.setMapSize(64, 64); // readDISAry takes the stored lengths
        Assert.Equal(1, d.loadGame());
        Assert.Equal(typ, d.m_sbaMapTyp);
        Assert.Equal(fy, Rail.m_iFY);
        Assert.Equal(la, d.m_la);
        Assert.Equal("Central", text(Station.getName(0)));
        Assert.Equal(trace, run(d));
    }

    [Fact]
    public void FileErrorsAreShownAndLeaveTheGameAsItWas()
    {
        newWorld().saveGame(2, 0);
        string path = Path.Combine(MainCanvas.m_sSaveFolder, "stk4_2.sav");
        byte[] b = File.ReadAllBytes(path);
        // Half the file is left, so the load meets its end early.
        Array.Resize(ref b, b.Length / 2);
        File.WriteAllBytes(path, b);

        MainCanvas d = newGame().m_mc;
        d.setMapSize(64, 64);
        d.setFund(5);
        // The reference is kept: a failed load must not even replace the array.
        sbyte[] typ = d.m_sbaMapTyp;
        Assert.Equal(0, d.loadGame());
        Assert.Equal("The saved game is damaged", text(TUW_Text.m_sa[TUWnd.getText(d.m_iWndMsg, 0)]));
        File.Delete(path);
        Assert.Equal(0, d.loadGame());
        Assert.Equal("No saved game", text(TUW_Text.m_sa[TUWnd.getText(d.m_iWndMsg, 0)]));
        Assert.Same(typ, d.m_sbaMapTyp);
        Assert.Equal(5, d.m_la[1]);
        Assert.Equal(0, Rail.size());
        // Save of the Function menu into a missing folder: said, nothing written, no "Saved"
        MainCanvas.m_sSaveFolder = Path.Combine(MainCanvas.m_sSaveFolder, "missing");
        d.runEtc(1);
        Assert.Equal("Cannot save the game", text(TUW_Text.m_sa[TUWnd.getText(d.m_iWndMsg, 0)]));
        Assert.False(File.Exists(Path.Combine(MainCanvas.m_sSaveFolder, "stk4_2.sav")));
    }
}
