internal class FastMath
{
	public static float acos(float a)
	{
		float b = (float)(Module1.acosf(a) * 180.0 / 3.141592653589793);
		return b;
	}
	public static float cos(float a)
	{
		float b = (float)Module1.cos(a * 3.141592653589793 / 180.0);
		return b;
	}
	public static float sin(float a)
	{
		float b = (float)Module1.sin(a * 3.141592653589793 / 180.0);
		return b;
	}
	public static float sqrt(float x)
	{
		float a = Module1.sqrt(x);
		return a;
	}
	public static float atan2(float a, float b)
	{
		float c = (float)(Module1.atan2f(b, a) * 180.0 / 3.14159265);
		return c;
	}
}
