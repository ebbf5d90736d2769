using System;
using System.Configuration;

// Log in and send the game to the server.
internal partial class MainCanvas
{
    // the server's address: appSettings "ServerUrl" in stk4.exe.config
    public sbyte[] m_sbaServerUrl = MainCanvas.toSZ(ConfigurationSettings.AppSettings["ServerUrl"]);

    public static sbyte[] toSZ(string s)
    {
        // Appends a NUL so callers get a zero-terminated byte string; characters outside ASCII
        // become '?'. A null setting still yields the terminator alone.
        return (sbyte[])(Array)System.Text.Encoding.ASCII.GetBytes(s + "\0");
    }

    // the text from the host prompt (m_sIME) into the login window's row: ID (m_iYesNoY -2) or password (-1)
    public void setLoginIME()
    {
        QUABEREXLib.toByteAryNull(this.m_iYesNoY == -2 ? this.LoginID : this.LoginPass, 0, m_sIME, 15);
    }

    // posts the head (ID, password, command) and the game; a failure closes the connection and shows a message
    public unsafe void sendGame()
    {
        J_String hed = null;
        HttpConnection hc = null;
        // fixed pins the three arrays so the pointers stay valid for the whole send.
        fixed (sbyte* url = this.m_sbaServerUrl, apl = MainCanvas.toSZ("stk4"), cmd = MainCanvas.toSZ("send"))
        {
            try
            {
                hc = TUFile.getHttpConnection(url);
                DataOutputStream dos = hc.openDataOutputStream();
                this.getPostHed(ref hed, apl, cmd, new J_String());
                dos.write(hed.getBytes());
                this.writeGame(dos);
                this.saveGameNet_read_close(hc);
                this.putMsg(toJ("Sent"), 2000);
            }
            catch (System.Exception)
            {
                // hc is still null when getHttpConnection itself threw.
                if (hc != null)
                {
                    hc.close();
                }
                this.putMsg(toJ("Send failed"), 2000);
            }
        }
    }
}
