/// <summary>
/// Keeps a growable table of signal slots in m_st, where -1 marks a free slot. add reuses the
/// lowest free slot, or grows the array by one when none is free, and stores state 5 there. isValid
/// and setSt act only on in-range, non-free slots, while remove frees any in-range slot. A null
/// array counts as size zero.
/// </summary>
class Signal
{
	public static sbyte[] m_st;

	public static int add()
	{
		int i;
		for (i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				break;
			}
		}
		if (i == size())
		{
			resize(i + 1);
		}
		m_st[i] = 5;
		return i;
	}

	public static byte isValid(int n)
	{
		byte ret;
		if (n < 0 || n >= size())
		{
			ret = 0;
		}
		else if (m_st[n] == -1)
		{
			ret = 0;
		}
		else
		{
			ret = 1;
		}
		return ret;
	}

	public static byte remove(int n)
	{
		byte ret;
		if (n < 0 || n >= size())
		{
			ret = 0;
		}
		else
		{
			m_st[n] = -1;
			ret = 1;
		}
		return ret;
	}

	public static void resize(int n)
	{
		m_st = QUABEREXLib.arrayresize(m_st, n, -1);
	}

	public static void setSt(int n, int v)
	{
		if (isValid(n) == 0)
		{
			return;
		}
		m_st[n] = (sbyte)v;
	}

	public static int size()
	{
		int ret;
		if (m_st == null)
		{
			ret = 0;
		}
		else
		{
			ret = m_st.Length;
		}
		return ret;
	}
}
