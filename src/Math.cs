/// <summary>
/// Integer and float math wrappers. atan2 returns an angle on a 4096-step circle, and the integer
/// sqrt overloads round to the nearest whole number through float.
/// </summary>
internal class Math
{
	public static long abs(long a)
	{
		long b;
		if (a < 0L)
		{
			b = -a;
		}
		else
		{
			b = a;
		}
		return b;
	}
	public static int atan2(int a, int b)
	{
		// π maps to 2048, so atan2(1,1) gives 512. Negative angles wrap by adding 4096, so -π/2
		// gives -1024 and then 3072.
		int c = (int)(Module1.atan2f(a, b) * 2048.0 / 3.14159265);
		if (c < 0)
		{
			c = c + 4096;
		}
		return c;
	}
	public static float sqrt(float x)
	{
		return Module1.sqrt(x);
	}
	public static int sqrt(long x)
	{
		// The 0.5 makes truncation round: sqrt(12)≈3.46 gives 3 and sqrt(13)≈3.61 gives 4. Large
		// longs lose precision in the float conversion.
		return (int)(Module1.sqrt((float)x) + 0.5);
	}
	public static int sqrt(int x)
	{
		return (int)(Module1.sqrt((float)x) + 0.5);
	}
	public static double Sqrt(double x)
	{
		return System.Math.Sqrt(x);
	}
	public static int Abs(int a)
	{
		return System.Math.Abs(a);
	}
	public static int Max(int a, int b)
	{
		return System.Math.Max(a, b);
	}
	public static long Max(long a, long b)
	{
		return System.Math.Max(a, b);
	}
	public static int Min(int a, int b)
	{
		return System.Math.Min(a, b);
	}
}
