/*
 * Anything drawn while the Graphics is locked is absent from the window bitmap until unlock(0).
 * The 20 by 10 rectangle at (10, 5) must colour its outline pixels (10, 5) and (30, 15), but not
 * (31, 16) or the inside pixel (11, 6).
 */
using System;
using Xunit;

public class GdiDrawTests
{
    [Fact]
    public void LockedDrawingReachesTheWindowOnUnlock()
    {
        IntPtr hWnd = (IntPtr)0x6d1;
        GraphicsNative.SetWindowSize(hWnd, 40, 30);
        Graphics g = new Graphics();
        g.m_hDC = g.m_hDCO = GraphicsNative.GetDC(hWnd);
        // Height first: 30 by 40 matches the 40 by 30 window set above.
        g._wm_size(30, 40);
        g.@lock();
        g.setColor(Graphics.getColorOfRGB(0, 255, 0));
        g.drawRect(10, 5, 20, 10);
        System.Drawing.Bitmap b = GraphicsNative.GetWindowBitmap(hWnd);
        Assert.Equal(0, b.GetPixel(10, 5).G);
        g.unlock(0);
        Assert.Equal(255, b.GetPixel(10, 5).G);
        Assert.Equal(255, b.GetPixel(30, 15).G);
        Assert.Equal(0, b.GetPixel(31, 16).G);
        Assert.Equal(0, b.GetPixel(11, 6).G);
    }
}
