// class Building {{{
class Building
{
	public static sbyte[] m_type;
	public static short[] m_my;
	public static short[] m_mx;
	public static sbyte[] m_in;
	public static sbyte[] m_out;

	/// <summary>
	/// Reuses the first slot whose type is -1, and only grows the arrays by one when no such slot
	/// exists. Returns the slot used. For example, with types {2,-1,5} the new building goes to
	/// index 1.
	/// </summary>
	public static int add(int my, int mx, int t)
	{
		int i;
		for (i = 0;i < size();i++)
		{
			if (isValid(i) == 0)
				break;
		}

		if (i == size()) resize(i + 1);
		add_main(my, mx, t, i);
		return i;
	}
	public static void add_main(int my, int mx, int t, int a)
	{
		m_type[a] = (sbyte)t;
		m_my[a] = (short)my;
		m_mx[a] = (short)mx;
		m_in[a] = 0;
		m_out[a] = 0;
	}

	public static byte isValid(int i)
	{
		return (byte)((size() <= i) ? 0 : (m_type[i] == -1 ? 0 : 1));
	}
	/// <summary>
	/// Only marks the slot as empty. The coordinates stay in place, and a later add can reuse the
	/// slot.
	/// </summary>
	public static void remove(int n)
	{
		m_type[n] = -1;
	}

	public static void resize(int i)
	{
		// The type array gets -1 as its fill value, which isValid reads as an empty slot until
		// add_main writes the slot.
		m_type = QUABEREXLib.arrayresize(m_type, i, -1);
		m_my   = QUABEREXLib.arrayresize(m_my, i);
		m_mx   = QUABEREXLib.arrayresize(m_mx, i);
		m_in   = QUABEREXLib.arrayresize(m_in, i);
		m_out  = QUABEREXLib.arrayresize(m_out, i);
	}

	/// <summary>
	/// Linear scan that skips removed slots. Returns the first live building at (my, mx), or -1
	/// when there is none.
	/// </summary>
	public static int searchIndex(int my, int mx)
	{
		for (int i = 0;i < size();i++)
		{
			if (isValid(i) == 0)
				continue;
			if (m_my[i] == my && m_mx[i] == mx)
				return i;
		}
		return -1;
	}

	public static int size()
	{
		return m_type.Length;
	}
}
// }}}
