/// <summary>
/// Creates and owns a GDI font handle through CreateFontA, with a height derived from the shared
/// static m_iScr, which must be set before any font is built. getFont and the int constructor turn
/// size codes 1 to 3 into heights. op_Assign takes over another instance's handle, and Dispose
/// deletes the handle.
/// </summary>
internal class DJFont : System.IDisposable
{
	private int m_iSize;
	public unsafe HFONT__* m_hf;
	public static int m_iScr;
	public static int FACE_SYSTEM;
	public static int STYLE_PLAIN;
	public static int SIZE_MEDIUM;
	public static int SIZE_SMALL;
	public static int SIZE_TINY;
	/// <summary>
	/// Builds a fresh handle of the same height instead of sharing obj's handle, so each instance
	/// deletes only its own.
	/// </summary>
	public unsafe DJFont(DJFont obj)
	{
		m_iSize = obj.m_iSize;
		m_hf = GraphicsNative.CreateFontA(m_iSize, 0, 0, 0, 0, 0u, 0u, 0u, 128u, 0u, 0u, 0u, 1u, null);
	}
	public unsafe DJFont(int size)
	{
		// Integer division comes before doubling, so with m_iScr 240 the codes give heights 12, 16
		// and 24; any other code leaves the height at 0.
		switch (size)
		{
		case 1:
			m_iSize = m_iScr / 40 * 2;
			break;
		case 2:
			m_iSize = m_iScr / 30 * 2;
			break;
		case 3:
			m_iSize = m_iScr / 20 * 2;
			break;
		}
		m_hf = GraphicsNative.CreateFontA(m_iSize, 0, 0, 0, 0, 0u, 0u, 0u, 128u, 0u, 0u, 0u, 1u, null);
	}
	public DJFont()
	{
	}
	private unsafe void ReleaseFont()
	{
		if (m_hf != null)
		{
			GraphicsNative.DeleteObject((void*)m_hf);
			m_hf = null;
		}
	}
	private unsafe void FinalizeFont()
	{
		if (m_hf != null)
		{
			GraphicsNative.DeleteObject((void*)m_hf);
			m_hf = null;
		}
	}
	/// <summary>
	/// The current handle is deleted first, and f.m_hf is nulled before f.Dispose runs so the
	/// handle just moved here is not deleted.
	/// </summary>
	public unsafe void op_Assign(DJFont f)
	{
		try
		{
			ReleaseFont();
			m_iSize = f.m_iSize;
			m_hf = f.m_hf;
			f.m_hf = null;
		}
		finally
		{
			if (f != null)
			{
				f.Dispose();
			}
		}
	}
	public static DJFont getFont(int type)
	{
		return new DJFont(type);
	}
	public int getHeight()
	{
		return m_iSize;
	}
	/// <summary>
	/// Both paths delete the handle and null it, so a second call does nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			ReleaseFont();
		}
		else
		{
			FinalizeFont();
		}
	}
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
	static DJFont()
	{
		SIZE_TINY = 1;
		SIZE_SMALL = 2;
		SIZE_MEDIUM = 3;
		STYLE_PLAIN = 0;
		FACE_SYSTEM = 0;
	}
}
