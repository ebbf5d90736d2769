/// <summary>
/// Byte-order reversal: the long and int overloads split the value into halves, reverse each half
/// and swap their places, so 0x11223344 becomes 0x44332211. isZen repeats J_String's lead-byte
/// test.
/// </summary>
internal class TUL
{
	public static ulong swapHighLow(long v)
	{
		ulong a = (ulong)v;
		ulong b;
		int c;
		int d = (int)(a >> 32);
		c = (int)(a & 4294967295ul);
		b = swapHighLow(d) | (ulong)swapHighLow(c) << 32;
		return b;
	}
	public static uint swapHighLow(int v)
	{
		uint a = (uint)v;
		uint b;
		short c;
		short d = (short)(a >> 16);
		c = (short)((int)a & 65535);
		b = swapHighLow(d) | (uint)swapHighLow(c) << 16;
		return b;
	}
	public static ushort swapHighLow(short v)
	{
		ushort a = (ushort)v;
		return (ushort)((uint)(a >> 8) | (a & 255u) << 8);
	}
	public static int isZen(sbyte c)
	{
		byte a = (byte)c;
		int b;
		if (a >= 129 && a <= 159 || a >= 224 && a <= 252)
		{
			b = 1;
		}
		else
		{
			b = 0;
		}
		return b;
	}
}
