/*
 * Integer codes for static game data: account events, weapon slots and types, bullet paths and
 * kinds, interactor effects, body chunks and item grades, plus upgrade kinds in a second
 * namespace. Several enums give a second name to an existing value, so the two names compare equal
 * and cannot both be case labels in one switch.
 */
namespace MMO.DbProxy.StaticData
{
	public enum EAccountEvents
	{
		FB_LIKE=1,
		TW_LIKE=2,
		REWARDED_VIDEO=3,

		FaceBookLike = FB_LIKE,
		TwitterFollow = TW_LIKE,
		AfterRate = REWARDED_VIDEO
	}

	public enum EConst
	{
		DEFAULT_WEAPON_ID=16
	}

	public enum EWeaponSlotType
	{
		AUTO1=0,
		PISTOL =1,
		MELEE = 2,
		GRENADE = 3,
		
		ARMOR_HEAD = 4,
		ARMOR_BODY = 5,
		ITEM=6,

		AUTO2 = 7,

		/// <summary>
		/// These names are aliases: SLOT_4 and Skill both equal GRENADE (3), Skill0 and
		/// WEAPON_SLOT_TYPE_BACK both equal ARMOR_BODY (5).
		/// </summary>
		SLOT_1 = AUTO1,
		SLOT_2 = PISTOL,
		SLOT_4 = GRENADE,
		Skill = GRENADE,
		Skill0 = ARMOR_BODY,
		Heal = ITEM,
		WEAPON_SLOT_TYPE_HAT = ARMOR_HEAD,
		WEAPON_SLOT_TYPE_BACK = ARMOR_BODY
	}

	public enum EWeaponType
	{
		SIMPLE=1,
		VULCAN=2,
		GUIDED=3,
		PASSIVE=4,
		BAFF=5,
		Sword=6,

		Facility = PASSIVE
	}

	public enum EBulletTrajectory
	{
		LINE=0,
		HOMING_MISSILES=1,
		NUKE_MISSLE=2,
		MORTA=3,
		GRENATE=4
	}

	public enum EBulletType
	{
		SIMPLE=1,
		MINE=2,
		RAY=3,
	}


	public enum EInteractorType
	{
		APPLY_DAMAGE=1,
		SHIELD=2,
		SPEED=3,
		ADD_HP = 4,
		REVIVE_OBJ=5,
		DAMAGE_MULT=6,
		MASS_HEAL=7,
		BURNING=8,
		ROOT=9,
		JUMP=10,
		MODULE_REPAIR=11,
		MULT_RELOAD_TIME=12,
		ADD_MAX_HP=13,
		ADD_BODY_ARMOR=14,
		ADD_HEAD_ARMOR=15,
		AIR_DROP=16,
		PLACE_TURRET=17,

		CREATE_HEALTH = PLACE_TURRET
	}

	public enum EChunks
	{
		HEAD=1,
		BODY=2
	}

	public enum EItemGrade
	{
		COMMON=0,
		RARE=1,
		EPIC=2
	}

}

namespace StaticData.Upgrades
{
	/// <summary>
	/// Byte-backed, so All takes the top value 255, well clear of the part codes 0 to 4.
	/// </summary>
	public enum EUpgradeType:byte
	{
		eTOWER = 0,
		eCANNON=1,
		eARMOR=2,
		eTRACK=3,
		eENGINE=4,

		All = 255
	}

	public enum EWeaponUpgradeType
	{
		DAMAGE=0,
		RANGE=1,
		RELOAD=2,
		AMMO=3,
		FIRE_RATE=4
	}
}
