/*
 * Sends a game over HTTP to a local Python server stub, then checks the bytes that the stub wrote
 * against a login head line and the game written by writeGame. Typed text always enters through
 * callbackIME. Login typing sets the row first, then calls setLoginIME. Other tests cover keeping
 * the login ID only on Yes, and the "Send failed" message when nothing listens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

public class NetTests
{
    static int freePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        // Port 0 lets the system pick a free port; the listener is stopped so the server can bind
        // that port.
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static MainCanvas newCanvas(int port)
    {
        MainCanvas c = new MainCanvas();
        c.m_sbaServerUrl = MainCanvas.toSZ("http://127.0.0.1:" + port + "/stk4");
        c.initWnd();
        return c;
    }

    static string msg(MainCanvas c)
    {
        return Encoding.ASCII.GetString((byte[])(Array)TUW_Text.m_sa[TUWnd.getText(c.m_iWndMsg, 0)].getBytes()).TrimEnd('\0');
    }

    static unsafe void type(MainCanvas c, int row, string s)
    {
        // Row -2 is the ID and row -1 the password; setLoginIME takes the typed text for that row.
        c.m_iYesNoY = row;
        fixed (sbyte* p = MainCanvas.toSZ(s))
        {
            Canvas.callbackIME(p);
        }

        c.setLoginIME();
    }

    [Fact]
    public void SendGamePostsLoginHeadAndGame()
    {
        string dir = Path.Combine(Path.GetTempPath(), "stk4-net-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        int port = freePort();
        // -u keeps the server output unbuffered, and the script path is five folders above the
        // test output folder.
        ProcessStartInfo si = new ProcessStartInfo("python3", "-u \"" + Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/server/server.py")) + "\" " + port);
        si.WorkingDirectory = dir;
        si.UseShellExecute = false;
        si.RedirectStandardOutput = true;
        using (Process p = Process.Start(si))
        {
            // Waits for the server's first line before sending.
            p.StandardOutput.ReadLine();
            MainCanvas c = newCanvas(port);
            Canvas.m_this = c;
            type(c, -2, "alice");
            type(c, -1, "secret");
            c.sendGame();
            p.Kill();
            DataOutputStream game = new DataOutputStream();
            // The expected game bytes come from a fresh stream, and only its first m_iLen bytes of
            // m_ca are compared.
            c.writeGame(game);
            byte[] head = Encoding.ASCII.GetBytes("id=alice&pass=secret&apl=stk4&cmd=send&prm=\n");
            byte[] got = File.ReadAllBytes(Path.Combine(dir, "received.dat"));
            Assert.Equal("Sent", msg(c));
            Assert.Equal(head, got.Take(head.Length));
            Assert.Equal(((byte[])(Array)game.m_ca).Take(game.m_iLen), got.Skip(head.Length));
            Directory.Delete(dir, true);
        }
    }

    // the login window: the ID typed stays on Yes, and No puts back the one from before
    [Fact]
    public unsafe void LoginKeepsTheIdOnYesOnly()
    {
        Game g = new Game();
        foreach (string s in new[] { "alice", "bob" })
        {
            // Function menu, entry 3 of its window, then two Ups to the ID row.
            g.menu(5, 4).choose(g.m_mc.m_iWndCFCEtc, 3).key(Game.Up, 2).key(Game.Enter);
            fixed (sbyte* p = MainCanvas.toSZ(s))
            {
                Canvas.callbackIME(p);
            }

            // Yes for alice, No for bob
            g.run(1).key(Game.Down, 2).key(Game.Right, s == "alice" ? 0 : 1).key(Game.Enter);
        }

        Assert.Equal("alice", StartTests.Bytes(g.m_mc.toString(g.m_mc.LoginID)));
    }

    [Fact]
    public void SendGameToStoppedServerSaysFailedAndGameGoesOn()
    {
        // No server listens on this port.
        MainCanvas c = newCanvas(freePort());
        c.sendGame();
        Assert.Equal("Send failed", msg(c));
    }
}
