/// <summary>
/// Manages Heisoku entries, which are slots holding a train index in m_ti and up to two signal ids
/// in m_si0 and m_si1. Rails point to an entry through Rail.m_iHS. In m_ti, -2 marks a free slot
/// and -1 a live slot with no train. division splits the rails meeting at a point into separate
/// entries and places Antenna records and signals there, while merge and eraseSignalAntennaHeisoku
/// join them again. The build, rail and removal paths change Rail first, then re-run
/// checkSignalAntennaHeisoku at the affected points or checkRail so entries and antennas match the
/// track. delTrain and renewSignal push occupancy into Signal states.
/// </summary>
internal class Heisoku {
    public static short[] m_ti;
    public static short[] m_si0;
    public static short[] m_si1;

    public static short add() {

        short i = 0;

        // Reuses the first slot with m_ti of -2 and grows by one if there is none. There is no
        // cap.
        while (i < size()) {
            if (isValid(i) == 0) {
                break;
            }
            i++;
        }
        if (i == size()) {
            resize(i + 1);
        }
        m_ti[i] = -1;
        return i;
    }
    public static int addFoBuild(int ri, int fz, int fy, int fx, int tz, int ty, int tx, int si) {
        int foIndex;
        int form;
        int[] zyx = null;

        foIndex = Station.addFoBuild(ri, fz, fy, fx, tz, ty, tx, si);
        if (foIndex < 0) {
            return foIndex;
        }

        // The form's points are collected both before and after renewFormRIRP, so points it drops
        // and points it adds are both rechecked.
        form = FoBuild.m_fo[foIndex];
        zyx = Rail.getFormRZYX(form);
        Rail.renewFormRIRP(form);
        zyx = QUABEREXLib.arrayadd(zyx, Rail.getFormRZYX(form));
        checkSignalAntennaHeisoku(zyx);

        return foIndex;
    }
    public static void addsi_ri(int ri, int si) {
        addsi(Rail.getHS(ri), si);
    }
    public static void addsi(int n, int si) {
        // Only the low 14 bits select the entry. The first signal fills m_si0, and any later one
        // overwrites m_si1.
        n = n & 16383;
        if (m_si0[n] == -1) {
            m_si0[n] = (short)si;
        } else {
            m_si1[n] = (short)si;
        }
    }
    public static byte addSignalAntennaHeisoku(int z, int y, int x, int t) {
        return Antenna.setType(division(z, y, x), t);
    }
    public static void checkSignalAntennaHeisoku(int z, int y, int x) {
        int signalType;
        int index;

        index = Antenna.searchIndex(z, y, x);
        signalType = Rail.investigateAntenna(z, y, x);
        if (index < 0 && signalType < 0) {
            return;
        }
        // Reaching this line means at least one of index and signalType is non-negative.
        if (Antenna.getType(index) == signalType) {
            return;
        }
        if (index < 0 && 0 <= signalType) {
            //AntennaがないならつくるべきSignalがあるとき
            addSignalAntennaHeisoku(z, y, x, signalType);
        } else if (0 <= index && signalType < 0) {
            //AntennaがあるのにつくるべきSignalがないとき
            eraseSignalAntennaHeisoku(z, y, x);
        } else {
            //すでに信号機あるかもしれないとき
            Antenna.setType(index, signalType);
        }
    }
    public static void checkSignalAntennaHeisoku(int[] zyx) {
        int n;

        if(zyx == null) {
            return;
        }
        // zyx is a flat list of z,y,x triples.
        for (n = 0; n < zyx.Length; n += 3) {
            checkSignalAntennaHeisoku(zyx[n + 0], zyx[n + 1], zyx[n + 2]);
        }
    }
    public static void different(int[] ri) {

        if (ri == null) return;
        int hs = -1;
        int rn;

        for (int n = 0; n < ri.Length; n++) {
            rn = ri[n];
            
            if (Rail.isValid(rn) == 0) {
                continue;
            }
            
            // The first valid rail keeps its entry. Each later valid rail that still shares that
            // same entry gets a fresh one, so rails sharing a different entry are left as they
            // are.
            if (hs == -1) {
                hs = Rail.m_iHS[rn];
            }else{
                if(hs == Rail.m_iHS[rn]){
                    Rail.m_iHS[rn] = add();
                }
            }
        }
    }
    public static void eraseSignalAntennaHeisoku(int z, int y, int x) {
        // Merging happens only when Rail reports that an antenna was actually erased.
        if (Rail.eraseSignalAntenna(z, y, x) == 0) {
            return;
        }
        merge(z, y, x);
        Rail.merge(z, y, x);
    }
    public static int getTI_ri(int ri) {
        return m_ti[Rail.m_iHS[ri]];
    }
    public static void merge(int rf, int rt) {
        // The entry index returned by Rail.mergeHeisoku is freed.
        remove(Rail.mergeHeisoku(rf, rt));
    }
    public static void merge(int z, int y, int x) {
        int n;
        int[] ri = null;

        ri = Rail.getAll_StartEnd(z, y, x);
        if (ri == null) {
            return;
        }

        // Every rail whose entry differs from that of the first rail at the point is merged into
        // the first rail's entry.
        for (n = 1; n < ri.Length; n++) {
            if (Rail.getHS(ri[0]) != Rail.getHS(ri[n])) {
                merge(ri[n], ri[0]);
            }
        }
    }
    public static void renewForm(int fo) {
        Rail.renewFormRIRP(fo);
        division(Rail.getPosRZYX_um_Form(fo, 0));
        division(Rail.getPosRZYX_um_Form(fo, 1));
    }
    public static void checkRail() {
        for(int n=0; n<Rail.size();n++){
            if (Rail.isValid(n) == 0) {
                continue;
            }
            if (Rail.m_iHS[n] == -1) {
                // Gives each valid rail that has no entry (-1) a new entry of its own.
                Rail.changeHeisokuOne(n, add());
            }
        }
    }
    public static int addRail(int fz, int fy, int fx, int tz, int ty, int tx) {
        int ri = Rail.add(fz, fy, fx, tz, ty, tx);
        
        // The endpoints are re-read from Rail because later steps use the values stored there.
        fz=Rail.m_iFZ[ri];
        fy=Rail.m_iFY[ri];
        fx=Rail.m_iFX[ri];
        tz=Rail.m_iTZ[ri];
        ty=Rail.m_iTY[ri];
        tx=Rail.m_iTX[ri];

        // A rail with no entry gets a new one, plus type-0 antennas at both ends.
        if(Rail.m_iHS[ri] == -1) {
            Rail.m_iHS[ri] = add();
            Antenna.add(0, fz, fy, fx);
            Antenna.add(0, tz, ty, tx);
        }
        if (Antenna.getType(fz, fy, fx) > 0) {
            addsi_ri(ri, Rail.addSignal(ri));
        }
        if (Antenna.getType(tz, ty, tx) > 0) {
            // XOR with 16384 sets the flag bit that addsi and division mask off, used here for the
            // signal at the rail's to end.
            addsi_ri(ri, Rail.addSignal(ri ^ 16384));
        }

        return ri;
    }
    public static byte removeFoBuild(int fz,int fy,int fx, int tz,int ty,int tx){
        int v;
        byte r;
        int fz2,fy2,fx2,tz2,ty2,tx2;
        
        v=FoBuild.searchIndex(fz,fy,fx,tz,ty,tx);
        if(v<0){
            return 0;
        }

        // The stored build endpoints are copied before the removal and rechecked afterwards along
        // with the given ones.
        fz2=FoBuild.m_fz[v];
        fy2=FoBuild.m_fy[v];
        fx2=FoBuild.m_fx[v];
        tz2=FoBuild.m_tz[v];
        ty2=FoBuild.m_ty[v];
        tx2=FoBuild.m_tx[v];

        r = Rail.removeFoBuild(fz,fy,fx,tz,ty,tx);

        checkSignalAntennaHeisoku(fz,fy,fx);
        checkSignalAntennaHeisoku(tz,ty,tx);

        checkSignalAntennaHeisoku(fz2,fy2,fx2);
        checkSignalAntennaHeisoku(tz2,ty2,tx2);

        checkRail();
        
        return r;
    }
    public static byte removeFoBuild_rail(int ri){
        int v;
        int fz,fy,fx,tz,ty,tx;

        v=FoBuild.searchIndex_rail(ri);
        if(v<0){
            return 0;
        }

        fz=FoBuild.m_fz[v];
        fy=FoBuild.m_fy[v];
        fx=FoBuild.m_fx[v];
        tz=FoBuild.m_tz[v];
        ty=FoBuild.m_ty[v];
        tx=FoBuild.m_tx[v];

        // Returns 1 only when a build uses the rail and Rail removes it.
        if (Rail.removeFoBuild_rail(ri) != 0) {
            return 1;
        }
        return 0;
    }
    public static void delTrain(int ti) {
        int n;

        for (n = 0; n < size(); n++) {
            if (m_ti[n] == ti) {
                // Each entry held by ti is released to -1 and its signals are refreshed.
                m_ti[n] = -1;
                renewSignal(n);
            }
        }
    }
    public static int division(int z, int y, int x) {
        int n;
        int[] ri = null;
        int i2;

        // When no rail ends at the point, Rail.division is asked to split one there, and the
        // lookup is retried.
        ri = Rail.getAll_StartEnd(z, y, x);
        if (ri == null) {
            Rail.division(z, y, x);
            ri = Rail.getAll_StartEnd(z, y, x);
        }
        // A point with no rail or a single rail gives no boundary and returns -1. Two rails
        // already in different entries return the existing antenna.
        if (ri == null || ri.Length == 1) {
            return -1;
        }
        if (ri.Length == 2 && Rail.getHS(ri[0]) != Rail.getHS(ri[1])) {
            return Antenna.searchIndex(z, y, x);
        }
        
        // A type-1 antenna is added, the second rail moves to a new entry, both sides get signals,
        // and both entries' signal lists are rebuilt.
        i2 = Antenna.add(1, z, y, x);
        Rail.changeHeisokuOne(ri[1], add(), ri[0]);
        Rail.addSignal(ri[0]);
        Rail.addSignal(ri[1]);
        renewsi(Rail.m_iHS[ri[0] & 16383]);
        renewsi(Rail.m_iHS[ri[1] & 16383]);
        if (ri.Length == 2) {
            return i2;
        }
        // With three rails, the third gets a signal. The rail ids are then masked to 4095, and any
        // pair still sharing an entry with the third is split again under a type-2 antenna. Rails
        // past the third are not used.
        addsi_ri(ri[2], Rail.addSignal(ri[2]));
        renewsi(Rail.m_iHS[ri[1] & 16383]);
        for (n = 0; n < 3; n++) {
            ri[n] = ri[n] & 4095;
        }
        if (Rail.m_iHS[ri[0]] == Rail.m_iHS[ri[2]]) {
            Antenna.add(2, z, y, x);
            Rail.changeHeisokuOne(ri[0], add(), ri[2]);
        }
        if (Rail.m_iHS[ri[1]] == Rail.m_iHS[ri[2]]) {
            Antenna.add(2, z, y, x);
            Rail.changeHeisokuOne(ri[1], add(), ri[2]);
        }
        return i2;
    }
    /// <summary>divisionの配列ver</summary>
    public static int division(int[] zyx) {
        return (zyx == null) ? -1 : division(zyx[0], zyx[1], zyx[2]);
    }
    public static void erase_Rail(int rn) {
        remove(Rail.eraseHeisoku(rn));
    }
    public static int getTI_Rail(int rn) {
        return m_ti[Rail.m_iHS[rn]];
    }
    public static int searchAntenna(int z, int y, int x) {
        int[] ri = null;

        ri = Rail.getAll_StartEnd(z, y, x);
        // Returns 0 for exactly three rails, 1 for two or more rails whose first two lie in
        // different entries, and -1 otherwise.
        if (ri == null || ri.Length == 1) {
            return -1;
        }
        if (ri.Length == 3) {
            return 0;
        }
        if (Rail.getHS(ri[0]) != Rail.getHS(ri[1])) {
            return 1;
        }
        return -1;
    }
    public static void setTI_Rail(int rn, int v) {
        m_ti[Rail.m_iHS[rn]] = (short)v;
    }
    public static byte isValid(int n) {
        if (n < 0 || size() <= n) {
            return 0;
        }
        return (byte)((m_ti[n] == -2) ? 0 : 1);
    }
    public static byte remove(int n) {
        if (n < 0 || size() <= n) {
            return 0;
        }
        // Marks the slot free. The stored signal ids are left in place.
        m_ti[n] = -2;
        return 1;
    }
    public static void renewSignal(int n) {
        // An entry holding a train sets both signals to state 0, and any other entry sets them to
        // state 5.
        if(0 <= m_ti[n]) {
            Signal.setSt(m_si0[n], 0);
            Signal.setSt(m_si1[n], 0);
        }else {
            Signal.setSt(m_si0[n], 5);
            Signal.setSt(m_si1[n], 5);
        }
    }
    public static void renewsi(int n) {
        int[] signals=null;

        // Both ids are cleared first, so an entry with no signals ends at -1. Only the first two
        // signals Rail returns are kept.
        m_si0[n] = -1;
        m_si1[n] = -1;
        signals=Rail.getSignalAll(n);
        if (signals == null) {
            return;
        }
        m_si0[n] = (short)signals[0];
        if (signals.Length == 2) {
            m_si1[n] = (short)signals[1];
        }
    }
    public static void resize(int n) {
        // New m_ti slots are filled with -2 (free), and new signal slots with -1 (none).
        m_ti = QUABEREXLib.arrayresize(m_ti, n, -2);
        m_si0 = QUABEREXLib.arrayresize(m_si0, n, -1);
        m_si1 = QUABEREXLib.arrayresize(m_si1, n, -1);
    }
    public static int size() {
        // A null m_ti counts as empty, so add can grow the arrays on its first call.
        return (m_ti == null) ? 0 : m_ti.Length;
    }
};
