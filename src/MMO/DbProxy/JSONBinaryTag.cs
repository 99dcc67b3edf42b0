/*
 * Seven internal tag codes, 1 to 7, naming JSON node kinds: containers and typed scalars.
 */
namespace MMO.DbProxy
{
	internal enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7
	}
}
