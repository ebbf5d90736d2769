/// <summary>
/// Trig helpers that work in degrees: cos and sin convert their input to radians, and acos and
/// atan2 convert their radian results to degrees.
/// </summary>
internal class FastMath
{
	public static float acos(float a)
	{
		return (float)(Module1.acosf(a) * 180.0 / 3.141592653589793);
	}
	public static float cos(float a)
	{
		return (float)Module1.cos(a * 3.141592653589793 / 180.0);
	}
	public static float sin(float a)
	{
		return (float)Module1.sin(a * 3.141592653589793 / 180.0);
	}
	public static float sqrt(float x)
	{
		return Module1.sqrt(x);
	}
	public static float atan2(float a, float b)
	{
		return (float)(Module1.atan2f(b, a) * 180.0 / 3.14159265);
	}
}
