using System;
using System.Configuration;

// Log in and send the game to the server.
internal partial class MainCanvas
{
    // the server's address: appSettings "ServerUrl" in stk4.exe.config
    public sbyte[] m_sbaServerUrl = MainCanvas.toSZ(ConfigurationSettings.AppSettings["ServerUrl"]);

    public static sbyte[] toSZ(string s)
    {
        return (sbyte[])(Array)System.Text.Encoding.ASCII.GetBytes(s + "\0");
    }

    // text typed into the host prompt goes to the login window's row: ID (m_iYesNoY -2) or password (-1)
    public void setLoginIME()
    {
        if (m_b2IME == 3)
        {
            QUABEREXLib.toByteAryNull(this.m_iYesNoY == -2 ? this.LoginID : this.LoginPass, 0, m_sIME, 15);
            m_b2IME = 0;
        }
    }

    public unsafe void sendGame()
    {
        J_String hed = null;
        fixed (sbyte* url = this.m_sbaServerUrl, apl = MainCanvas.toSZ("stk4"), cmd = MainCanvas.toSZ("send"), ok = MainCanvas.toSZ("Sent"), ng = MainCanvas.toSZ("Send failed"))
        {
            try
            {
                HttpConnection hc = TUFile.getHttpConnection(url);
                DataOutputStream dos = hc.openDataOutputStream();
                this.getPostHed(ref hed, apl, cmd, new J_String());
                dos.write(hed.getBytes());
                this.writeGame(dos);
                this.saveGameNet_read_close(hc);
                this.putMsg(ok, 3000);
            }
            catch (System.Exception)
            {
                this.putMsg(ng, 3000);
            }
        }
    }
}
