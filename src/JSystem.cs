/// <summary>
/// Element-by-element array copies, one overload per element type, and arraycopy32 behaves exactly
/// like the int[] overload. Each one first reads all length elements from src into a temporary
/// array and only then writes them to dst. Because of that staging, src and dst may be the same
/// array with overlapping ranges.
/// </summary>
internal class JSystem
{
	public static void arraycopy(float[] src, int src_position, float[] dst, int dst_position, int length)
	{
		int a, b;
		// Example with src and dst the same array [1,2,3,4], src_position 0, dst_position 1 and
		// length 3: c holds [1,2,3] and the result is [1,1,2,3], where copying straight across
		// would give [1,1,1,1]. A negative length throws here, before anything is copied.
		float[] c = new float[length];
		// The read loop finishes before any write, so a src range that runs past the end throws
		// with dst untouched; a bad dst range throws partway, and the elements before it stay
		// written.
		for (b = 0; b < length; b = b + 1)
		{
			c[b] = src[src_position];
			src_position = src_position + 1;
		}
		for (a = 0; a < length; a = a + 1)
		{
			dst[dst_position] = c[a];
			dst_position = dst_position + 1;
		}
	}
	public static void arraycopy(int[] src, int src_position, int[] dst, int dst_position, int length)
	{
		int a, b;
		int[] c = new int[length];
		for (b = 0; b < length; b = b + 1)
		{
			c[b] = src[src_position];
			src_position = src_position + 1;
		}
		for (a = 0; a < length; a = a + 1)
		{
			dst[dst_position] = c[a];
			dst_position = dst_position + 1;
		}
	}
	public static void arraycopy(long[] src, int src_position, long[] dst, int dst_position, int length)
	{
		int a, b;
		long[] c = new long[length];
		for (b = 0; b < length; b = b + 1)
		{
			c[b] = src[src_position];
			src_position = src_position + 1;
		}
		for (a = 0; a < length; a = a + 1)
		{
			dst[dst_position] = c[a];
			dst_position = dst_position + 1;
		}
	}
	/// <summary>
	/// Same staging as the int[] overload.
	/// </summary>
	public static void arraycopy32(int[] src, int src_position, int[] dst, int dst_position, int length)
	{
		int a, b;
		int[] c = new int[length];
		for (b = 0; b < length; b = b + 1)
		{
			c[b] = src[src_position];
			src_position = src_position + 1;
		}
		for (a = 0; a < length; a = a + 1)
		{
			dst[dst_position] = c[a];
			dst_position = dst_position + 1;
		}
	}
	public static void arraycopy(short[] src, int src_position, short[] dst, int dst_position, int length)
	{
		int a, b;
		short[] c = new short[length];
		for (b = 0; b < length; b = b + 1)
		{
			c[b] = src[src_position];
			src_position = src_position + 1;
		}
		for (a = 0; a < length; a = a + 1)
		{
			dst[dst_position] = c[a];
			dst_position = dst_position + 1;
		}
	}
	public static void arraycopy(sbyte[] src, int src_position, sbyte[] dst, int dst_position, int length)
	{
		int a, b;
		sbyte[] c = new sbyte[length];
		for (b = 0; b < length; b = b + 1)
		{
			c[b] = src[src_position];
			src_position = src_position + 1;
		}
		for (a = 0; a < length; a = a + 1)
		{
			dst[dst_position] = c[a];
			dst_position = dst_position + 1;
		}
	}
}
