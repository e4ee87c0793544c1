/*
 * Login bonus request and reply bodies. The request has no fields, and the reply lists each
 * bonus's progress along with before and after snapshots of the user's holdings.
 */
using UnityEngine;

namespace Lambda.Net
{
	// ログインボーナス受取リクエスト
	[System.Serializable]
	public class LoginBonusSendMessage : BaseMessageDto
	{
	}

	[System.Serializable]
	public class LoginBonusRcvMessage : BaseMessageDto 
	{
		public LoginBonusResult[] LoginbonusData;

		/// <summary>
		/// Before and After share one shape, so they can be compared field by field.
		/// </summary>
		public LoginBonusDetails Before;
		public LoginBonusDetails After;

		// ログインボーナス受取レスポンス
		[System.Serializable]
		public class LoginBonusResult
		{
			public string LoginbonusID;			// ログインボーナスID
			public int CurrentLoginCnt;		// 現在ログイン連続日数
			public int[] MarkLoginCntList;	// チェックマーク配列
		}

		// ログインボーナス受取 Before / Afterのオブジェクト
		[System.Serializable]
		public class LoginBonusDetails
		{
			public UserDataSubMessage UserData;
			public int[] UsrtItem;
			public int[] UserEquipment;
			public int[] UserHero;
			public int[] UserSoul;
			public int[] UserGift;
			public int[] HeroSummary;
		}
	}
}
