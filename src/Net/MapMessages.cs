/*
 * Map bodies for area search, headquarters placement, location lookup and position updates. Areas
 * are sent as a bounding box of south-west and north-east corners in latitude and longitude.
 * Search results pair each placed object with its position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda.Net
{
	#region  common
	[System.Serializable]
	public class GeoPosSubMessage
	{
		public double Latitude;
		public double Longitude;
	}
	[System.Serializable]
	public class PlacedItemSubMessage
	{
		public int ItemCategory;
		public string ItemID;
		public int ObjectType;
		public long UserObjectID;
		public int Num;
		public string DespawnTime;
		public long HistoryGachaID;
		/// <summary>
		/// Public fields are serialized under their exact names, so this one keeps its snake-case
		/// spelling; renaming it changes the serialized key.
		/// </summary>
		public bool event_effect_flg;
	}
	
	[System.Serializable]
	public class PosSubMessage
	{
		public double Latitude;
		public double Longitude;
		public long HistoryGachaID;
	}
	#endregion

	#region Search
	[System.Serializable]
	public class SearchSendMessage : BaseMessageDto
	{
		public string SearchID;
		/// <summary>
		/// For a box from (35.0, 139.0) to (35.1, 139.1), SWLat and SWLon take the smaller pair and
		/// NELat and NELon take the larger.
		/// </summary>
		public double SWLat;
		public double SWLon;
		public double NELat;
		public double NELon;
	}

	[System.Serializable]
	public class SearchRcvMessage : BaseMessageDto
	{
		public List<SearchResultSubMessage> SearchResult;
		[System.Serializable]
		public class SearchResultSubMessage
		{
			public PlacedItemSubMessage PlacedItem;
			public PosSubMessage Pos;
		}
	}
	#endregion
	#region UpdateHQ
	[System.Serializable]
	public class UpdateHQSendMessage : BaseMessageDto
	{
		public double Latitude;
		public double Longitude;
	}

	[System.Serializable]
	public class UpdateHQRcvMessage : BaseMessageDto
	{
		public PosSubMessage Pos;
		public UserDataSubMessage Before;
		public UserDataSubMessage After;
	}
	#endregion

	#region GetGeoInfo
	[System.Serializable]
	public class GetGeoInfoSendMessage : BaseMessageDto
	{
		public double Latitude;
		public double Longitude;
	}
	[System.Serializable]
	public class GetGeoInfoRcvMessage : BaseMessageDto
	{
		public GetGeoInfoSubMessage GeoInfo;
		[System.Serializable]
		public class GetGeoInfoSubMessage
		{
			public int AreaID;
			public string Address;
		}
	}
	#endregion

	#region UpdateCurrentPosition
	[System.Serializable]
	public class UpdateCurrentPositionSendMessage : BaseMessageDto
	{
		/// <summary>
		/// Has the same fields as SearchSendMessage but is a separate class, so one cannot be
		/// passed where the other is expected.
		/// </summary>
		public string SearchID;
		public double SWLat;
		public double SWLon;
		public double NELat;
		public double NELon;
	}
	#endregion
}
