/*
 * Request and reply bodies for the blacksmith data, equipment composition and equipment
 * decomposition calls. Material groups share one shape, a category number with its item details.
 * That shape is declared in the blacksmith reply and reused by the compose and decompose replies
 * through empty subclasses.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda.Net
{
	[System.Serializable]
	public class GetBlacksmithDataRcvMessage : BaseMessageDto
	{
		public BlacksmithDataSubMessage BSData;
		public List<MaterialSubMessage> Material;

		#region RcvMessage
		[System.Serializable]
		public class BlacksmithDataSubMessage
		{
			public int BlacksmithLevel;
			public int CurrentEXP;
		}
		
		[System.Serializable]
		public class MaterialSubMessage
		{
			public int MaterialCategory;
			public List<ItemSubMessage> Detail;
		}
		#endregion
	}

	[System.Serializable]
	public class ComposeEquipmentSendMessage : BaseMessageDto
	{
		public List<ItemSubMessage> ComsumeItem;
	}

	[System.Serializable]
	public class ComposeEquipmentRcvMessage : BaseMessageDto
	{
		public EquipmentSubMessage UserEquipment;
		public List<MaterialSubMessage> Material;
		
		#region RcvMessage
		/// <summary>
		/// Adds no fields, so it has exactly the inherited MaterialCategory and Detail, yet a List
		/// of these cannot be assigned to a List of the base type.
		/// </summary>
		[System.Serializable]
		public class MaterialSubMessage : GetBlacksmithDataRcvMessage.MaterialSubMessage
		{
		}
		#endregion
	}

	[System.Serializable]
	public class DecomposeEquipmentSendMessage : BaseMessageDto
	{
		/// <summary>
		/// Several pieces can be sent in one request, each identified by its long id.
		/// </summary>
		public List<long> UserEquipmentIDs;
	}

	[System.Serializable]
	public class DecomposeEquipmentRcvMessage : BaseMessageDto
	{
		public List<MaterialSubMessage> ModifiedMaterial;
		public List<MaterialSubMessage> ResultMaterial;

		#region RcvMessage
		[System.Serializable]
		public class MaterialSubMessage : GetBlacksmithDataRcvMessage.MaterialSubMessage
		{
		}
		#endregion
	}
}
