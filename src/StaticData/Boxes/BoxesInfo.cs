/*
 * Reward ranges for loot boxes 1 to 6: gold, money, vehicle and custom item counts per grade, and
 * a weapon count range with candidate weapon ids. GetByBoxId builds the whole table on its first
 * call through InitBoxList, taking gold bounds from StaticDb.Instance.box and fixing the other
 * values in code, and returns null for ids not in it. CalcGoldMin and CalcGoldMax scale the stored
 * gold bounds by a per-level multiplier, and CaclPrice prorates a box record's open cost by a
 * number of seconds.
 */
using System.Collections.Generic;

namespace StaticData.Boxes 
{
	public class BoxesInfo
	{
		#region nested classes

		/// <summary>
		/// Counts for three grades within one reward category, set per box in InitBoxList.
		/// </summary>
		public class Grades
		{
			public int m_commonCount;
			public int m_rareCount;
			public int m_legendaryCount;
		}

		/// <summary>
		/// One candidate weapon for a box; every entry built here has chance 1.
		/// </summary>
		public class WeaponInfo
		{
			public int m_weaponId;
			public float m_chance;
		}

		#endregion nested classes

		/// <summary>
		/// Filled on the first GetByBoxId call and not rebuilt after; keys are box ids 1 to 6.
		/// </summary>
		private static Dictionary<int, BoxesInfo> s_boxesById;
		/// <summary>
		/// Unscaled gold bounds from the box record; CalcGoldMin and CalcGoldMax apply the level
		/// multiplier to them.
		/// </summary>
		internal int m_goldMin;
		internal int m_goldMax;

		public int m_moneyMin;
		public int m_moneyMax;
		public Grades m_vehicles;
		public Grades m_customItems;
		public int m_weaponsMin;
		public int m_weaponsMax;
		public WeaponInfo[] m_weapons;

		

		/// <summary>
		/// Multiplies by the level's box_gold_mult and truncates toward zero: a base of 10 gives 15
		/// at 1.5 and 12 at 1.25; level must be a valid key of the levelup table.
		/// </summary>
		public int CalcGoldMin(int level)
		{
			return (int)(m_goldMin * StaticDb.Instance.levelup[level].box_gold_mult.Value);
		}

		/// <summary>
		/// Same scaling as CalcGoldMin, so for one level both bounds move by the same factor.
		/// </summary>
		public int CalcGoldMax(int level)
		{
			return (int)(m_goldMax * StaticDb.Instance.levelup[level].box_gold_mult.Value);
		}

		/// <summary>
		/// TryGetValue leaves the out variable at its default when the id is absent, so unknown ids
		/// return null.
		/// </summary>
		public static BoxesInfo GetByBoxId(int id)
		{
			if (s_boxesById == null)
			{
				InitBoxList();
			}
			BoxesInfo boxesInfo;
			s_boxesById.TryGetValue(id, out boxesInfo);
			return boxesInfo;
		}


		/// <summary>
		/// Prices opening a box in sec2Open seconds as that share of open_time applied to
		/// open_cost; a zero open_time returns 0 before any division.
		/// </summary>
		public static int CaclPrice(int sec2Open, box boxRecord)
		{	if (boxRecord.open_time.Value == 0)
			{	return 0;	}
			
			// Float division keeps the fraction; integer division would make k 0 for any sec2Open
			// below open_time. Example: open_time 3600, open_cost 60 and 1800 seconds give k = 0.5
			// and a price of 30.
			float k = (float)sec2Open / (float)boxRecord.open_time.Value;
			int ret = (int)(boxRecord.open_cost.Value*k);
			// With the same box, 30 seconds gives 60 × 0.0083 = 0.5, truncated to 0 and raised to
			// 1, so a box with a non-zero open_time never prices below 1, even for zero or
			// negative seconds.
			if (ret <= 0)
			{	ret = 1; }
			return ret;
		}

		/// <summary>
		/// Box ids must stay distinct within this method, because Dictionary.Add throws on a
		/// repeated key; each box id used here must also exist in StaticDb.Instance.box.
		/// </summary>
		private static void InitBoxList()
		{
			s_boxesById = new Dictionary<int, BoxesInfo>();

			// One variable is reused, but each block assigns a new instance before filling it, so
			// no two boxes share an entry.
			BoxesInfo info;

			{ // box 1
				info = new BoxesInfo();
				info.m_goldMin = StaticDb.Instance.box[1].gold_min.Value;
				info.m_goldMax = StaticDb.Instance.box[1].gold_max.Value;

				info.m_moneyMin = 0;
				info.m_moneyMax = 3;


				info.m_vehicles = new Grades();
				info.m_vehicles.m_commonCount = 2;
				info.m_vehicles.m_rareCount = 1;
				info.m_vehicles.m_legendaryCount = 0;

				info.m_customItems = new Grades();
				info.m_customItems.m_commonCount = 2;
				info.m_customItems.m_rareCount = 1;
				info.m_customItems.m_legendaryCount = 0;


				info.m_weaponsMin = 0;
				info.m_weaponsMax = 1;
				// Box 1 may hold no weapon at all, since its weapon minimum is 0.
				info.m_weapons = new WeaponInfo[] { 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 36 }, 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 63 }};

				s_boxesById.Add(1, info);
			}

			{ // box 2
				info = new BoxesInfo();
				info.m_goldMin = StaticDb.Instance.box[2].gold_min.Value;
				info.m_goldMax = StaticDb.Instance.box[2].gold_max.Value;

				info.m_moneyMin = 3;
				info.m_moneyMax = 10;

				info.m_vehicles = new Grades();
				info.m_vehicles.m_commonCount = 5;
				info.m_vehicles.m_rareCount = 1;
				info.m_vehicles.m_legendaryCount = 0;

				info.m_customItems = new Grades();
				info.m_customItems.m_commonCount = 3;
				info.m_customItems.m_rareCount = 1;
				info.m_customItems.m_legendaryCount = 0;

				info.m_weaponsMin = 1;
				info.m_weaponsMax = 5;
				info.m_weapons = new WeaponInfo[] { 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 32 }, 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 63 }};

				s_boxesById.Add(2, info);
			}

			{ // box 3
				info = new BoxesInfo();
				info.m_goldMin = StaticDb.Instance.box[3].gold_min.Value;
				info.m_goldMax = StaticDb.Instance.box[3].gold_max.Value;

				info.m_moneyMin = 10;
				info.m_moneyMax = 30;

				info.m_vehicles = new Grades();
				info.m_vehicles.m_commonCount = 15;
				info.m_vehicles.m_rareCount = 5;
				info.m_vehicles.m_legendaryCount = 1;

				info.m_customItems = new Grades();
				info.m_customItems.m_commonCount = 15;
				info.m_customItems.m_rareCount = 5;
				info.m_customItems.m_legendaryCount = 1;

				info.m_weaponsMin = 4;
				info.m_weaponsMax = 10;
				info.m_weapons = new WeaponInfo[] { 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 32 }, 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 64 }};

				s_boxesById.Add(3, info);
			}

			{
				// Box 4 keeps box 3's weapon range and ids but has no money and larger grade
				// counts.
				info = new BoxesInfo();
				info.m_goldMin = StaticDb.Instance.box[4].gold_min.Value;
				info.m_goldMax = StaticDb.Instance.box[4].gold_max.Value;

				info.m_moneyMin = 0;
				info.m_moneyMax = 0;

				info.m_vehicles = new Grades();
				info.m_vehicles.m_commonCount = 25;
				info.m_vehicles.m_rareCount = 15;
				info.m_vehicles.m_legendaryCount = 3;

				info.m_customItems = new Grades();
				info.m_customItems.m_commonCount = 25;
				info.m_customItems.m_rareCount = 15;
				info.m_customItems.m_legendaryCount = 3;
				
				info.m_weaponsMin = 4;
				info.m_weaponsMax = 10;
				info.m_weapons = new WeaponInfo[] { 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 32 }, 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 64 }};

				s_boxesById.Add(4, info);
			}

			{ // box 5
				info = new BoxesInfo();
				info.m_goldMin = StaticDb.Instance.box[5].gold_min.Value;
				info.m_goldMax = StaticDb.Instance.box[5].gold_max.Value;

				info.m_moneyMin = 0;
				info.m_moneyMax = 0;

				info.m_vehicles = new Grades();
				info.m_vehicles.m_commonCount = 40;
				info.m_vehicles.m_rareCount = 35;
				info.m_vehicles.m_legendaryCount = 15;

				info.m_customItems = new Grades();
				info.m_customItems.m_commonCount = 40;
				info.m_customItems.m_rareCount = 35;
				info.m_customItems.m_legendaryCount = 15;

				info.m_weaponsMin = 10;
				info.m_weaponsMax = 40;
				// Boxes 5 and 6 replace weapon 64 with 65 and widen the weapon range.
				info.m_weapons = new WeaponInfo[] { 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 32 }, 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 65 }};

				s_boxesById.Add(5, info);
			}

			{ // box 6
				info = new BoxesInfo();
				info.m_goldMin = StaticDb.Instance.box[6].gold_min.Value;
				info.m_goldMax = StaticDb.Instance.box[6].gold_max.Value;

				info.m_moneyMin = 0;
				info.m_moneyMax = 0;

				info.m_vehicles = new Grades();
				info.m_vehicles.m_commonCount = 135;
				info.m_vehicles.m_rareCount = 90;
				info.m_vehicles.m_legendaryCount = 60;

				info.m_customItems = new Grades();
				info.m_customItems.m_commonCount = 135;
				info.m_customItems.m_rareCount = 90;
				info.m_customItems.m_legendaryCount = 60;

				info.m_weaponsMin = 20;
				info.m_weaponsMax = 60;
				info.m_weapons = new WeaponInfo[] { 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 32 }, 
				new WeaponInfo() { m_chance = 1f, m_weaponId = 65 }};

				s_boxesById.Add(6, info);
			}

		}
	}
}
