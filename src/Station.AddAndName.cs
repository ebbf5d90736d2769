partial class Station
{
	public static int add(int my, int mx)
	{
		// Reuses the first slot whose m_y is -1; when no slot is free, i stops at size() and the
		// arrays grow by one, so a fourth station (i = 3) is named "Station 4".
		int i = 0;
		while (i < size())
		{
			if (m_y[i] == -1)
			{
				break;
			}
			i++;
		}
		if (i == size())
		{
			resize(i + 1);
		}
		m_y[i] = (short)my;
		m_x[i] = (short)mx;
		m_PDH[i] = 0;
		m_PDO[i] = 0;
		m_PLM[i] = 0;
		m_PTM[i] = 0;
		setName(i, MainCanvas.toJ("Station " + (i + 1)));
		return i;
	}

	public static J_String getName(int n)
	{
		int i = 0;
		if (n < 0 || n >= size())
		{
			return new J_String();
		}
		// Each name has a fixed 18-sbyte slot at n * 18; its length ends at the first 0 or at 18.
		while (i < 18 && m_sName[n * 18 + i] != 0)
		{
			i++;
		}
		return new J_String(m_sName, n * 18, i);
	}
}
