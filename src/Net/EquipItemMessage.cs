/*
 * Request body pairing one user hero with one equipment piece and a boolean flag.
 */
using UnityEngine;

namespace Lambda.Net
{
	[System.Serializable]
	public class EquipItemMessage : BaseMessageDto
	{
		public long UserHeroID;
		
		public long UserEquipmentID;
		public bool IsEquip;
	}
}
