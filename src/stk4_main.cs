/*
 * Starts the game in a Windows Forms window and drives it from a 16 ms timer. The MainWnd
 * constructor binds the window to MainCanvas with startWindow, starts a 128 by 128 game and starts
 * the timer. Each tick passes the real milliseconds since the last tick to MainCanvas.frame, which
 * reads the key table and mouse fields that the input overrides have set since then. Painting
 * draws through MainCanvas.paint and then copies the window's bitmap. When the game sets
 * m_bPrompt, a hidden text box at the bottom is shown and its text goes back through
 * Canvas.callbackIME.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// The start and the game window: a System.Windows.Forms form that passes keys, mouse and paint to MainCanvas.
internal class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        Application.Run(new MainWnd());
    }
}

internal class MainWnd : System.Windows.Forms.Form
{
    public readonly MainCanvas m_mc = new MainCanvas();
    public readonly Timer m_timer = new Timer();
    public readonly TextBox m_tb = new TextBox();
    /// <summary>
    /// The timeGetTime value at the last tick; unsigned subtraction gives the right elapsed time
    /// even across the counter's wraparound.
    /// </summary>
    public uint m_dwLast;

    public MainWnd()
    {
        this.Text = "stk4";
        this.ClientSize = new Size(800, 600);
        // The form does not erase its background, because OnPaint covers the whole client area.
        this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
        // KeyPreview lets the form's key handlers see keys even while the text box has focus.
        this.KeyPreview = true;
        this.m_tb.Visible = false;
        this.m_tb.Dock = DockStyle.Bottom;
        this.m_tb.KeyDown += this.onPromptKey;
        this.Controls.Add(this.m_tb);
        // startWindow must come before newGame, because newGame calls resize, which needs the
        // window handle and the graphics set up here.
        this.m_mc.startWindow(this.Handle, this.ClientSize.Height, this.ClientSize.Width);
        GraphicsNative.RegisterWindow(this.Handle, this);
        this.m_mc.newGame(128, 128);
        this.m_dwLast = GraphicsNative.timeGetTime();
        this.m_timer.Interval = 16;
        this.m_timer.Tick += this.onTimer;
        this.m_timer.Start();
    }

    public void onTimer(object sender, EventArgs e)
    {
        uint now = GraphicsNative.timeGetTime();
        int ms = (int)(now - this.m_dwLast);
        this.m_dwLast = now;
        this.m_mc.frame(ms);
        // Game code only raises the flag during frame; the text box is shown here, outside the
        // game's own code, and the flag is cleared first so it is shown once.
        if (this.m_mc.m_bPrompt != 0)
        {
            this.m_mc.m_bPrompt = 0;
            this.prompt();
        }
    }

    // the host's text prompt: a line at the bottom of the window; Enter hands the text to callbackIME
    public void prompt()
    {
        this.m_tb.Text = "";
        this.m_tb.Visible = true;
        this.m_tb.Focus();
    }

    public unsafe void onPromptKey(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            // The text is encoded with code page 932 and given a terminating 0, and it stays
            // pinned while callbackIME reads it. Escape hides the box without handing over any
            // text.
            byte[] b = System.Text.Encoding.GetEncoding(932).GetBytes(this.m_tb.Text + "\0");
            fixed (byte* p = b)
            {
                Canvas.callbackIME((sbyte*)p);
            }
        }

        if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
        {
            // SuppressKeyPress keeps the Enter or Escape from reaching the text box after it has
            // been hidden.
            e.SuppressKeyPress = true;
            this.m_tb.Visible = false;
            this.Focus();
        }
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // OnResize can run before startWindow has set m_tug.m_g, and a minimized window has a zero
        // size; both cases skip the layout.
        if (this.m_mc.m_tug.m_g != null && this.ClientSize.Width > 0 && this.ClientSize.Height > 0)
        {
            this.m_mc.resize(this.ClientSize.Height, this.ClientSize.Width);
            this.Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // The game draws the frame first; the bitmap that GetWindowBitmap returns for this window
        // is then copied at the origin.
        this.m_mc.paint();
        e.Graphics.DrawImage(GraphicsNative.GetWindowBitmap(this.Handle), 0, 0);
    }

    // Scan codes as WndProc read them from lParam bits 16-24 (extended keys + 256).
    public static int getScanCode(Keys k)
    {
        switch (k)
        {
            case Keys.Up: return 328;
            case Keys.Left: return 331;
            case Keys.Right: return 333;
            case Keys.Down: return 336;
            case Keys.Enter: return 28;
            case Keys.Escape: return 309;
            case Keys.Back: return 309;
            case Keys.Divide: return 309;
            case Keys.Subtract: return 74;
            case Keys.Multiply: return 55;
            case Keys.NumPad0: return 82;
            case Keys.NumPad1: return 79;
            case Keys.NumPad2: return 80;
            case Keys.NumPad3: return 81;
            case Keys.NumPad4: return 75;
            case Keys.NumPad5: return 76;
            case Keys.NumPad6: return 77;
            case Keys.NumPad7: return 71;
            case Keys.NumPad8: return 72;
            case Keys.NumPad9: return 73;
        }

        if (k >= Keys.F1 && k <= Keys.F9)
        {
            // F1 to F9 map to 59 to 67 in order, so F3 gives 61.
            return 59 + (k - Keys.F1);
        }

        return -1;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // arrows, Enter and Escape reach OnKeyDown instead of moving focus
        return false;
    }

    protected override bool IsInputKey(Keys keyData)
    {
        // Every key counts as input to the form, so none are taken for focus moves.
        return true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        int n = getScanCode(e.KeyCode);
        // A press is ignored while the prompt is visible, but OnKeyUp always clears the key, so no
        // key stays stuck down.
        if (n >= 0 && !this.m_tb.Visible)
        {
            this.m_mc.m_btaKey[n] = 1;
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        int n = getScanCode(e.KeyCode);
        if (n >= 0)
        {
            this.m_mc.m_btaKey[n] = 0;
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        this.m_mc.m_iMouseY = e.Y;
        this.m_mc.m_iMouseX = e.X;
        this.m_mc.m_bMouseMove = 1;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        this.m_mc.m_iMouseY = e.Y;
        this.m_mc.m_iMouseX = e.X;
        if (e.Button == MouseButtons.Left)
        {
            this.m_mc.m_iMouseL = 1;
            this.m_mc.m_iMouseLY = e.Y;
            this.m_mc.m_iMouseLX = e.X;
            // The press point and the m_sdwa[17] and [18] values at the moment of the press are
            // kept, so later mouse moves can be measured from them.
            this.m_mc.m_iMouseLRCY = this.m_mc.m_sdwa[17];
            this.m_mc.m_iMouseLRCX = this.m_mc.m_sdwa[18];
            this.m_mc.m_bMouseClick = 0;
            this.m_mc.m_bCursorMap = 1;
        }
        else if (e.Button == MouseButtons.Right)
        {
            this.m_mc.m_iMouseR = 1;
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            // -1 marks a release; frame turns it into 0 after checkKey has seen it for one tick.
            this.m_mc.m_iMouseL = -1;
        }
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        // One notch gives 120, so notches add up as whole steps until checkFunctionKey resets the
        // total.
        this.m_mc.m_iMouseWheel += e.Delta / 120;
    }
}

internal partial class MainCanvas
{
    // game ms per real ms
    public int m_iTimeScale;
    /// <summary>
    /// Set by game code to ask for the host's text prompt; MainWnd.onTimer clears it and shows the
    /// box.
    /// </summary>
    public int m_bPrompt;

    public unsafe void startWindow(IntPtr hWnd, int h, int w)
    {
        Canvas.m_this = this;
        this.m_hWnd = hWnd;
        // One window DC is shared by the 2D graphics and the OpenGL context that is created on it.
        this.m_g.m_hDC = GraphicsNative.GetDC(hWnd);
        this.m_g.m_hDCO = this.m_g.m_hDC;
        this.m_gl.m_hDC = this.m_g.m_hDC;
        Module1.g_hRC = (HGLRC__*)GraphicsNative.wglCreateContext(this.m_gl.m_hDC);
        this.m_tug.m_g = this.m_g;
        // The static window classes get the same text graphics object before any window is laid
        // out.
        TUWnd.m_tug = this.m_tug;
        TUW_Text.m_tug = this.m_tug;
        this.initKey();
        DJFont.m_iScr = 0;
        this.resize(h, w);
    }

    public void resize(int h, int w)
    {
        GraphicsNative.SetWindowSize(this.m_hWnd, w, h);
        this._wm_size(h, w);
        // The font is set up before TUWnd2._wm_size, which is given the new font size.
        this.initFont();
        this.m_tug.setFont(this.getDJFont());
        TUWnd2._wm_size(h, w, this.getFontSize());
        // a window that would run past the right or the bottom edge is moved inside
        for (int n = 0; n < 256; n++)
        {
            // For h = 600, a window 100 high at y = 550 moves to 500; a window taller than the
            // client area goes to 0.
            TUWnd.m_iaY[n] = Math.Max(0, Math.Min(TUWnd.m_iaY[n], h - TUWnd.m_iaW[n]));
            TUWnd.m_iaX[n] = Math.Max(0, Math.Min(TUWnd.m_iaX[n], w - TUWnd.m_iaV[n]));
        }

        // the train's two state windows one above the other, and above the message line, when the bottom edge moved them
        TUWnd.m_iaY[this.m_iWndTrainStateB] = Math.Min(TUWnd.m_iaY[this.m_iWndTrainStateB], TUWnd.m_iaY[this.m_iWndMsg] - TUWnd.m_iaW[this.m_iWndTrainStateB]);
        // The lower state window is placed first because the upper one is placed against it.
        TUWnd.m_iaY[this.m_iWndTrainState] = Math.Min(TUWnd.m_iaY[this.m_iWndTrainState], TUWnd.m_iaY[this.m_iWndTrainStateB] - TUWnd.m_iaW[this.m_iWndTrainState]);

        this.renewBlockSize(0);
    }

    public void newGame(int y, int x)
    {
        this.setMapSize(y, x);
        // m_sba[15] = 2 selects the third font, Small, the same value the Font menu's third entry
        // sets; m_sba[9] = 1 turns station names on, the first entry of the Display menu.
        this.m_swa[2] = 7;
        this.m_iState = 13;
        this.m_sba[15] = 2;
        this.createMap();
        this.m_sdwa[17] = this.m_swa[4] * 100;
        this.m_sdwa[18] = this.m_swa[5] * 100;
        this.m_sba[9] = 1;
        this.m_la[0] = 0;
        Train.m_timesc = 1000;
        for (int i = 0; i < this.BuyTrainClr.Length; i++)
        {
            this.BuyTrainClr[i] = 14696448;
        }

        // 60 game ms per real ms: one real second is one game minute, and a 16 ms tick advances
        // the game by 960 ms.
        this.m_iTimeScale = 60;
        this.initWnd();
        this.initCmdWnd();
        this.renewBlockSize(0);
        this.setFund(100000000);
        this.putDT();
        this.m_bCursorM = 1;
        this.m_bRepaint = 1;
        // The final resize moves the menu windows just created into the client area, including
        // those placed at x 0xFFF.
        this.resize(this.getHeight(), this.getWidth());
    }

    // one timer tick: keys, the handler of the mode in force, the clock
    public void frame(int ms)
    {
        this.m_scanKey(ms);
        // A held left button counts ticks upward from 1, so handlers can tell a new press from a
        // long one.
        if (this.m_iMouseL > 0)
        {
            this.m_iMouseL++;
        }

        this.checkKey(ms);
        if (this.m_iMouseL == -1)
        {
            this.m_iMouseL = 0;
        }

        // The right-click flag lasts only one tick.
        this.m_iMouseR = 0;
        this.nextFrame(ms * this.m_iTimeScale);
        if (this.m_bRepaint != 0)
        {
            this.m_bRepaint = 0;
            this.repaint();
        }
    }

    public void paint()
    {
        // m_bPaint is set only while the frame is being drawn.
        this.m_bPaint = 1;
        this.m_g.@lock();
        this.m_tug.setFont(this.getDJFont());
        this.putMap(this.m_g);
        this.putMode(this.m_g);
        TUWnd2.put(this.m_iWndDate);
        TUWnd2.put(this.m_iWndTime);
        TUWnd2.put(this.m_iWndFund);
        // The message line is drawn only while its display time m_iMsgWait has not run out.
        if (this.m_iMsgWait != 0)
        {
            TUWnd2.put(this.m_iWndMsg);
        }

        this.m_g.unlock(1);
        this.m_dwLastRefresh = GraphicsNative.timeGetTime();
        this.m_bPaint = 0;
        // When m_bWaitNF is set, another paint is asked for on the next tick.
        if (this.m_bWaitNF != 0)
        {
            this.m_bRepaint = 1;
        }
    }
}
