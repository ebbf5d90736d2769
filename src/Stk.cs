// Car geometry of the train sets (Train_rs): dst2_m scales a rail's cm into um so that
// um2cm(Train.length_um) == Train.length_cm; a car (rsetsu) and its coupling (kansetsu)
// together are one car's length_um / 1000.
internal class Stk
{
	public const long dst2_m = 1152;
	/// <summary>
	/// 22464000 + 576000 = 23040000 = 20 × 1000 × 1152, which is one car's length_um / 1000.
	/// </summary>
	public const long rsetsu_s = 22464000;
	public const long kansetsu_s = 576000;
}
