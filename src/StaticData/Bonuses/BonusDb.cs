/*
 * Builds a fixed table of weapon bonuses, each pairing a weapon record from
 * StaticDb.Instance.weapon with a bullet storage count, and sorts their list positions into four
 * tier lists. The static constructor appends each bonus and then calls PushTo, which tags the
 * just-appended entry by reading m_bonuses.Count - 1, so every PushTo must directly follow its
 * Add. A bonus can sit in several tiers or in none, and callers look bonuses up by taking an index
 * from a tier list and reading m_bonuses at that position.
 */
using System.Collections.Generic;

using StaticData.Bonuses;

namespace StaticData.Bonuses
{
	public class BonusDb
	{
		/// <summary>
		/// Every bonus in insertion order; an entry's position is the number stored in the tier
		/// lists of m_type2bouse.
		/// </summary>
		public static List<Bonus> m_bonuses;
		/// <summary>
		/// Maps each tier to indexes into m_bonuses; the same index may appear under more than one
		/// tier.
		/// </summary>
		public static Dictionary<EBonusType, List<int>> m_type2bouse;
		/// <summary>
		/// Runs once, before the first use of any static member, so StaticDb.Instance must already
		/// hold the weapon records by then.
		/// </summary>
		static BonusDb()
		{
			m_bonuses = new List<Bonus>();
			
			// All four tiers get an empty list up front, so PushTo can index the dictionary
			// without a key check and a tier with no bonuses still returns an empty list.
			m_type2bouse = new Dictionary<EBonusType, List<int>>();
			m_type2bouse.Add(EBonusType.LOW, new List<int>());
			m_type2bouse.Add(EBonusType.MEDIUM, new List<int>());
			m_type2bouse.Add(EBonusType.HIGHT, new List<int>());
			m_type2bouse.Add(EBonusType.EPIC, new List<int>());


			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[14],
				m_bulletStorage = 30
			});
			PushTo(false, false, true);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[15],
				m_bulletStorage = 25
			});
			PushTo(false, false, true);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[17],
				m_bulletStorage = 15
			});
			// Example: the weapon 17 entry is the third added (index 2), so PushTo(true, true,
			// false) appends 2 to both the LOW and MEDIUM lists.
			PushTo(true, true, false);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[18],
				m_bulletStorage = 8
			});
			PushTo(true, true, false);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[19],
				m_bulletStorage = 8
			});
			PushTo(false, true, false);


			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[20],
				m_bulletStorage = 12
			});
			PushTo(false, true, true);


			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[21],
				m_bulletStorage = 12
			});
			PushTo(false, false, true);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[22],
				m_bulletStorage = 20
			});
			PushTo(false, true, false);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[23],
				m_bulletStorage = 14
			});
			PushTo(true, false, false);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[24],
				m_bulletStorage = 14
			});
			PushTo(true, false, false);


			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[25],
				m_bulletStorage = 12
			});
			PushTo(false, true, false);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[26],
				m_bulletStorage = 0
			});
			PushTo(true, false, false);
			
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[27],
				m_bulletStorage = 0
			});
			PushTo(true, false, false);
			
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[28],
				m_bulletStorage = 0
			});
			PushTo(true, false, false);
			
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[29],
				m_bulletStorage = 0
			});
			PushTo(true, false, false);
			
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[30],
				m_bulletStorage = 0
			});
			PushTo(true, false, false);
			
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[31],
				m_bulletStorage = 0
			});
			PushTo(true, false, false);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[32],
				m_bulletStorage = 0
			});
			PushTo(false, false, true);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[33],
				m_bulletStorage = 0
			});
			PushTo(false, true, false);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[34],
				m_bulletStorage = 0
			});
			PushTo(false, true, false);

			//35
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[35],
				m_bulletStorage = 8
			});
			PushTo(false, false, true);


			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[36],
				m_bulletStorage = 0
			});
			PushTo(false, true, false);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[37],
				m_bulletStorage = 0
			});
			PushTo(false, false, true);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[38],
				m_bulletStorage = 0
			});
			PushTo(false, false, true);

			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[39],
				m_bulletStorage = 40
			});
			// Weapon 40 gets no entry, so weapons 17 to 39 sit at index id minus 15 while weapons
			// 41 to 51 sit at id minus 16 (weapon 39 is index 24, weapon 41 is index 25).
			PushTo(false, true, false);


			//41
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[41],
				m_bulletStorage = 35
			});
			PushTo(false, true, false);

			//42
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[42],
				m_bulletStorage = 25
			});
			PushTo(false, true, false);


			//43
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[43],
				m_bulletStorage = 0
			});

			PushTo(true, false, false);

			//44
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[44],
				m_bulletStorage = 0
			});

			// Only the optional fourth argument reaches EPIC; the entries for weapons 44, 45, 46
			// and 49 are the only EPIC ones, and none of them is in another tier.
			PushTo(false, false, false, true);


			//45
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[45],
				m_bulletStorage = 20
			});

			PushTo(false, false, false, true);

			//46
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[46],
				m_bulletStorage = 0
			});

			PushTo(false, false, false, true);

			//47
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[47],
				m_bulletStorage = 0
			});

			// With all flags false, the weapon 47 entry stays in m_bonuses but no tier list refers
			// to it.
			PushTo(false, false, false);

			//48
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[48],
				m_bulletStorage = 38
			});
			PushTo(false, true, false);

			//49
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[49],
				m_bulletStorage = 8
			});
			PushTo(false, false, false, true);

			//50
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[50],
				m_bulletStorage = 32
			});
			PushTo(false, true, false);

			//51
			m_bonuses.Add(new Bonus(){
				m_recordWeapon = StaticDb.Instance.weapon[51],
				m_bulletStorage = 25
			});
			PushTo(false, false, true);
		}


		/// <summary>
		/// Appends the index of the last added bonus to each tier whose flag is set; called before
		/// any Add, it would record -1.
		/// </summary>
		private static void PushTo(bool low, bool medium, bool higth, bool epic = false)
		{
			if (low)
			{	
				m_type2bouse[EBonusType.LOW].Add(m_bonuses.Count -1);
			}
			
			if (medium)
			{
				m_type2bouse[EBonusType.MEDIUM].Add(m_bonuses.Count -1);
			}
			
			if (higth)
			{
				m_type2bouse[EBonusType.HIGHT].Add(m_bonuses.Count -1);
			}

			if (epic)
			{
				m_type2bouse[EBonusType.EPIC].Add(m_bonuses.Count -1);
			}
		}
	}
}
