/*
 * Checks the view switching and 3D drawing: change3D steps m_sba[5] through 1, 2 and 3 and then
 * back to 0. Centre paints the canvas and reads the middle pixel of the window, so each test can
 * compare it with an expected colour.
 */
using System;
using Xunit;

public class ViewTests
{
    // the window's pixel at the centre of the view, 0xRRGGBB
    static int Centre(MainCanvas mc)
    {
        mc.paint();
        System.Drawing.Bitmap b = GraphicsNative.GetWindowBitmap(IntPtr.Zero);
        // Masking off the alpha byte lets the result compare equal to plain 0xRRGGBB constants.
        return b.GetPixel(b.Width / 2, b.Height / 2).ToArgb() & 0xFFFFFF;
    }

    [Fact]
    public void ThreeDViewDrawsTheBuildingModelOfItsTypeAlsoAfterResize()
    {
        MainCanvas mc = new Game().clear().m_mc;
        mc.constructBuilding(64, 64, 20);
        // Three calls reach mode 3, the 3D view, as the last test confirms.
        mc.change3D();
        mc.change3D();
        mc.change3D();
        // the camera looks at the mesh centre from the east: the building's east side, its face 1
        Assert.Equal(mc.readBuildingColor(20)[2], Centre(mc));
        mc.resize(300, 400);
        Assert.Equal(mc.readBuildingColor(20)[2], Centre(mc));
    }

    [Fact]
    public void ThreeDViewFollowsARunningTrain()
    {
        Game g = StationTests.WithPlatform();
        MainCanvas mc = g.m_mc;
        mc.BuyTrainClr[0] = 0xFF0000;
        mc.buyTrain();
        int[] d = Rail.getAllDVYX(0, 6400, 6500);
        Train.setRail(0, 0, 6400, 6500, d[0], d[1]);
        // Locking onto train 0 makes the 3D camera follow it, so the red train fills the centre.
        mc.m_bTrainLock = 1;
        mc.m_iTrainIdx = 0;
        mc.to3D();
        g.run(3);
        Assert.Equal(0xFF0000, Centre(mc));
    }

    [Fact]
    public void ChangeViewGoesTVQV3DAndBackTo2DAtTheCursor()
    {
        MainCanvas mc = new Game().m_mc;
        for (int v = 1; v <= 3; v++)
        {
            mc.change3D();
            Assert.Equal(v, mc.m_sba[5]);
            mc.paint();
        }

        // With m_swa[4] at 20, the return to 2D must set m_sdwa[17] to 20 × 100 = 2000.
        mc.m_swa[4] = 20;
        mc.change3D();
        Assert.Equal(0, mc.m_sba[5]);
        Assert.Equal(2000, mc.m_sdwa[17]);
    }
}
