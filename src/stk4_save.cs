using System;
using System.Configuration;

// Save and load. The game is the MTP list: the 79 arrays in the order setSaveAry reads them, each
// written by SPWrite (its name and a 0, then per array its length in bytes and its values, big-endian).
// A DoJa scratchpad is a file stk4_<sp>.sav in the folder of the setting "SaveFolder" (empty: home).
internal partial class MainCanvas
{
    public static string m_sSaveFolder = ConfigurationSettings.AppSettings["SaveFolder"];

    public MTP newMTP(string s, object v)
    {
        MTP mtp = new MTP();
        mtp.m_sName = toJ(s);
        mtp.sb = v as sbyte[];
        mtp.sw = v as short[];
        mtp.sdw = v as int[];
        mtp.sqw = v as long[];
        return mtp;
    }

    public MTP[] getSaveAry()
    {
        MTP[] mtpa =
        {
            newMTP("m_sba", m_sba), newMTP("m_swa", m_swa), newMTP("m_sdwa", m_sdwa), newMTP("m_la", m_la),
            newMTP("m_sbaMapTyp", m_sbaMapTyp), newMTP("m_sbaMapVal", m_sbaMapVal), newMTP("RndMap", RndMap), newMTP("BuyTrainClr", BuyTrainClr),
            newMTP("Bunki.m_sbaDia", Bunki.m_sbaDia), newMTP("Bunki.m_z", Bunki.m_z), newMTP("Bunki.m_y", Bunki.m_y), newMTP("Bunki.m_x", Bunki.m_x),
            newMTP("Bunki.m_my", Bunki.m_my), newMTP("Bunki.m_mx", Bunki.m_mx),
            newMTP("Station.m_y", Station.m_y), newMTP("Station.m_x", Station.m_x), newMTP("Station.m_PDH", Station.m_PDH), newMTP("Station.m_PDO", Station.m_PDO),
            newMTP("Station.m_PLM", Station.m_PLM), newMTP("Station.m_PTM", Station.m_PTM), newMTP("Station.m_sName", Station.m_sName),
            newMTP("Train.m_n", Train.m_n), newMTP("Train.m_rc", Train.m_rc), newMTP("Train.m_rs", Train.m_rs), newMTP("Train.m_re", Train.m_re),
            newMTP("Train.m_NF", Train.m_NF), newMTP("Train.m_NP", Train.m_NP), newMTP("Train.m_aSS", Train.m_aSS), newMTP("Train.m_aPaH", Train.m_aPaH),
            newMTP("Train.m_aPaO", Train.m_aPaO), newMTP("Train.m_SP", Train.m_SP), newMTP("Train.m_Typ", Train.m_Typ), newMTP("Train.m_Clr", Train.m_Clr),
            newMTP("Train.m_IncomeD", Train.m_IncomeD), newMTP("Train.m_IncomeM", Train.m_IncomeM), newMTP("Train.m_IncomeY", Train.m_IncomeY),
            newMTP("Train_rs.m_ac", Train_rs.m_ac), newMTP("Train_rs.m_ari", Train_rs.m_ari), newMTP("Train_rs.m_arp", Train_rs.m_arp),
            newMTP("Train_rs.m_az", Train_rs.m_az), newMTP("Train_rs.m_ay", Train_rs.m_ay), newMTP("Train_rs.m_ax", Train_rs.m_ax),
            newMTP("Rail.m_iFZ", Rail.m_iFZ), newMTP("Rail.m_iFY", Rail.m_iFY), newMTP("Rail.m_iFX", Rail.m_iFX),
            newMTP("Rail.m_iTZ", Rail.m_iTZ), newMTP("Rail.m_iTY", Rail.m_iTY), newMTP("Rail.m_iTX", Rail.m_iTX),
            newMTP("Rail.m_iHS", Rail.m_iHS), newMTP("Rail.m_iSS", Rail.m_iSS), newMTP("Rail.m_iSE", Rail.m_iSE),
            newMTP("Form.m_st", Form.m_st), newMTP("Form.m_ari", Form.m_ari), newMTP("Form.m_arp", Form.m_arp), newMTP("Form.m_DD", Form.m_DD),
            newMTP("FoBuild.m_fo", FoBuild.m_fo), newMTP("FoBuild.m_ri", FoBuild.m_ri), newMTP("FoBuild.m_fz", FoBuild.m_fz), newMTP("FoBuild.m_fy", FoBuild.m_fy),
            newMTP("FoBuild.m_fx", FoBuild.m_fx), newMTP("FoBuild.m_tz", FoBuild.m_tz), newMTP("FoBuild.m_ty", FoBuild.m_ty), newMTP("FoBuild.m_tx", FoBuild.m_tx),
            newMTP("StBuild.m_st", StBuild.m_st), newMTP("StBuild.m_my", StBuild.m_my), newMTP("StBuild.m_mx", StBuild.m_mx),
            newMTP("Building.m_type", Building.m_type), newMTP("Building.m_my", Building.m_my), newMTP("Building.m_mx", Building.m_mx),
            newMTP("Building.m_in", Building.m_in), newMTP("Building.m_out", Building.m_out),
            newMTP("Heisoku.m_ti", Heisoku.m_ti), newMTP("Heisoku.m_si0", Heisoku.m_si0), newMTP("Heisoku.m_si1", Heisoku.m_si1),
            newMTP("Antenna.m_t", Antenna.m_t), newMTP("Antenna.m_z", Antenna.m_z), newMTP("Antenna.m_y", Antenna.m_y), newMTP("Antenna.m_x", Antenna.m_x),
            newMTP("Signal.m_st", Signal.m_st)
        };
        return mtpa;
    }

    // the name Connector.openDataOutputStream takes: a 20-byte "scratchpad:///<sp>;pos=" and the file
    public static sbyte[] getSaveName(int sp)
    {
        string s = m_sSaveFolder;
        if (s == null || s.Length == 0)
        {
            s = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }
        return (sbyte[])(Array)System.Text.Encoding.GetEncoding(932).GetBytes("scratchpad:///" + sp + ";pos=" + System.IO.Path.Combine(s, "stk4_" + sp + ".sav") + "\0");
    }

    public void writeGame(DataOutputStream dos)
    {
        MTP[] mtpa = getSaveAry();
        for (int i = 0; i < mtpa.Length; i++)
        {
            SPWrite(dos, mtpa[i]);
        }
    }

    // sp: the scratchpad (2: the game, as saveAuto writes it); pos: the game's offset in it, always 0,
    // where the file starts. m_lSaveDT: the game time saved, so that saveAuto saves only after time moved.
    public unsafe byte saveGame(int sp, int pos)
    {
        DataOutputStream dos = null;
        fixed (sbyte* s = getSaveName(sp))
        {
            dos = Connector.openDataOutputStream(s);
        }
        if (dos.m_h == (IntPtr)(-1))
        {
            putMsg(toJ("Cannot save the game"), 3000);
            return 0;
        }
        writeGame(dos);
        dos.close();
        m_lSaveDT = m_la[0];
        return 1;
    }

    // reads scratchpad 2 into new arrays and puts them in place only when all 79 were read
    public unsafe byte loadGame()
    {
        int i;
        MTP[] mtpa = getSaveAry();
        DataInputStream dis = new DataInputStream();
        fixed (sbyte* s = getSaveName(2))
        {
            // GENERIC_READ, FILE_SHARE_READ, OPEN_EXISTING
            dis.m_h = GraphicsNative.CreateFileA(s + 20, 0x80000000u, 1u, IntPtr.Zero, 3u, 0x80u, IntPtr.Zero);
        }
        if (dis.m_h == (IntPtr)(-1))
        {
            putMsg(toJ("No saved game"), 3000);
            return 0;
        }
        try
        {
            for (i = 0; i < mtpa.Length; i++)
            {
                // empty arrays of the same types: readDISAry makes them the stored lengths
                if (mtpa[i].sb != null)
                {
                    mtpa[i].sb = new sbyte[0];
                }
                if (mtpa[i].sw != null)
                {
                    mtpa[i].sw = new short[0];
                }
                if (mtpa[i].sdw != null)
                {
                    mtpa[i].sdw = new int[0];
                }
                if (mtpa[i].sqw != null)
                {
                    mtpa[i].sqw = new long[0];
                }
                // SPRead gives the length the record has: with another name the file is not a game
                if (SPRead(dis, mtpa[i]) != mtpa[i].m_sName.getBytes().Length + mtpa[i].size() + 5)
                {
                    throw new EOFException();
                }
            }
        }
        catch (System.Exception)
        {
            putMsg(toJ("The saved game is damaged"), 3000);
            return 0;
        }
        finally
        {
            dis.close();
        }
        setMapSize(mtpa[1].sw[0], mtpa[1].sw[1]);
        Train.resize(0);
        Rail.resize(0);
        setSaveAry(mtpa);
        Train.resizeDia();
        Rail.checkSize();
        setMapIdxAll();
        renewBlockSize(0);
        setFund();
        m_iBeforeYear = 0;
        putDT();
        m_lSaveDT = m_la[0];
        m_bRepaint = 1;
        return 1;
    }
}
