/*
 * UI constants for item grids and screens: row counts for each list, a shared column count of 7,
 * and small enums for equipment tabs, facility state, current scene and blacksmith tab state.
 */
using UnityEngine;

namespace Lambda
{
    static public class UIItemDef
    {
		public const int EquipItemRowCount   = 4;
		public const int COLUMCOUNT          = 7;
		public const int ExchangeItemRowCount= 1;
		public const int GiftItemRowCount = 1;
		public const int StaminaHealItemRowCount = 1;


		/// <summary>
		/// Zero-based equipment indexes, each one less than the EQUIPMENTCATEGORY member of the
		/// same kind: WEAPON 1 becomes Weapon 0.
		/// </summary>
		public enum EquipItem
		{
			Weapon    = 0x00,
			Protector = 0x01,
			Accssory  = 0x02,
		}

		public enum FacilityState {
			Rock = 0x00,
			Execution,
			DuringExecution
		}

		public enum NowScene
		{
			Shop = 0,
			BlackSmith = 1,

		}


		public enum NowSelectBlackSmithTab
		{
			CreateTab = 0x00,
			SellTab   = 0x01,
		}

		public enum SellTabState
		{
			Default = 0x00,
			Protect = 0x01,
			Sell    = 0x02,
		}

	}
}
