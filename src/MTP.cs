/// <summary>
/// Holds one of four signed arrays. size() returns the byte count of the first non-null array,
/// checked in the order sb, sw, sdw, sqw, or -1 when all four are null.
/// </summary>
internal class MTP
{
	public sbyte[] sb;
	public short[] sw;
	public int[] sdw;
	public long[] sqw;
	public J_String m_sName;
	public int size()
	{
		int a;
		if (sb != null)
		{
			a = sb.Length;
		}
		else if (sw != null)
		{
			a = sw.Length * 2;
		}
		else if (sdw != null)
		{
			a = sdw.Length * 4;
		}
		else if (sqw != null)
		{
			a = sqw.Length * 8;
		}
		else
		{
			a = -1;
		}
		return a;
	}
}
