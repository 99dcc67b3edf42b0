/*
 * Four bonus tiers with implicit values 0 to 3, keying BonusDb's index lists.
 */
namespace StaticData.Bonuses
{
	public enum EBonusType
	{
		LOW,
		MEDIUM,
		HIGHT,

		EPIC
	}
}
