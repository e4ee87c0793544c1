/*
 * Holds the client's network settings: timing and retry limits, the catalogue of server calls as
 * an enum, the HTTP verbs, a lookup of which calls expect a reply body, and the sender and token
 * format strings. Everything is static, and all of it is a compile-time constant except the reply
 * lookup, which is built once when the class is first used.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda.Net
{
	public static class APIConst
	{
		public const int WS_CONCURRENCY = 3;		//WS同時接続数
		public const int RETRY_COUNT = 3;			//再試行回数
		public const int RETRY_INTERVAL = 5;		//再試行時の時間（秒）
		public const int RECONNECT_COUNT = 2;		//切断時の接続数
		public const float HTTP_TIME_OUT = 5f;		//HTTP通信のタイムアウト（秒）
		public const float WEBSOCKET_WAIT_TIME = 5f;		//WebSocketRcv待機タイムアウト（秒）
	
		/// <summary>
		/// Members take implicit sequential values starting with None at 0, so inserting or
		/// reordering a member renumbers every member after it.
		/// </summary>
		public enum API
		{
			None,						//何もAPIは叩かない
			#region 基本系
			Ping,
			GetServerStatus,
			GetURL,
			CheckVersion,
			UpdateVersion,
			UpdateMaster,
			NotifiNewVersion,			//アップデートと強制されていないとき新バージョン通知
			Login,
			CreateUser,
			TakeOver,					//引継ぎ
			SetPassword,				//パスワード設定
			SwitchUser,					//機種変(not use)
			UpdateProfil,				//プロフィール更新
			EditComment,				//プロフィールコメント更新
			GetUserData,
			GetGameOption,				//オプション情報読み出し
			SetGameOption,				//オプション情報更新
			GetTutorialStatus,			//チュートリアル情報読み出し
			SetTutorialStatus,			//チュートリアルステータス更新
			GetFacilityData,			//施設情報読み出し
			Research,					//施設研究開始
			CompleteResearch,			//施設研究完了
			ComposeEquipment,			//装備作成
			DecomposeEquipment,			//装備分解
			GetUserEquipmentList,		//ユーザー装備リスト取得
			UpdateProtectEquipment,		//ユーザー装備に対する変更処理
			ExecGacha,					//ガチャ実行
			Search,						//マップ検索
			UpdateHQ,					//HQ設置
			GetGeoInfo,					//緯度経度情報から天候、昼夜情報を取得
			UpdateCurrentPosition,		//現在位置を更新
			GetGachaRate,				//ガチャの提供割合を取得
			GetLastGachaResult,			//前回ガチャの結果を取得
			GetGachaList,				//ガチャリストを取得

			#endregion

			#region ゲーム進行系
			EpisodeClear,
			SetMissionStatus,
			SetStoryProgress,
			GetStoryProgress,

			#endregion

			#region バトル系
			GetRoom,
			CreateRoom,
			ExitRoom,
			PvPBattleStart,
			PvPBattleEnd,
			BattleStart,
			BattleEnd,
			GetBattleResult,
			SendBattleResult,
			#endregion

			#region 装備系
			GetDeck,					//デッキデータ取得
			EditDeck,					//デッキデータ編集
			SetLeader,					//リーダー情報更新
			#endregion

			#region ヒーロー系
			GetUserItemList,			//ユーザアイテムリスト取得
			GetUserItem,				//ユーザアイテム取得
			GetUserHeroList,
			GetUserHeroSoulList,
			GetUserHeroDetail,
			RemoveHero,
			EquipItem,					//Heroの装備変更
			GrowHeroStatus,				//Heroのステータス強化
			SendHeroPresent,			//Heroへのプレゼント
			AwakenHero,					//Heroの覚醒
			UpdateProtectHero,			//ユーザーヒーローに対する変更処理
			GetHeroSummary,				//ヒーロー情報取得
			#endregion

			#region ショップ系
			GetShopItem,
			SendItemBuy,
			GetGiftData,
			OpenGift,
			#endregion

			#region ゲーム外情報
			GetNewsList,
			GetNewsDetail,
			ReadNews,
			GetLoginbonus,
			#endregion
			
			#region 課金処理系
			GetCurrentPurchaseTransaction,	// 未完了課金トランザクションを取得
			StartPurchase,					// 課金処理開始
			CancelPurchase,					// 課金処理キャンセル
			CancelAllPurchase,				// 未完了課金処理キャンセル
			CommitPurchase,					// 課金処理トランザクションコミット
			CheckReceipt,					// AppStoreレシートチェック
			#endregion

			#region フレンド系
			GetSupportInfo,					// サポート情報を取得
			RequestFriend,					// フレンドリクエスト
			AgreeFriend,					// フレンドリクエスト
			ShowSupport,					// フレンドリクエストを拒否またはキャンセル
			#endregion

			#region データ取得系
			HomeInfo,
			#endregion

			#region アイテム処理系
			UseItem,
			#endregion
		}
		public enum METHOD
		{
			GET,
			POST
		}

		/// <summary>
		/// Lists only the calls that differ from the default of expecting a result; Ping is the one
		/// entry, mapped to false.
		/// </summary>
		private static Dictionary<APIConst.API , bool> dicAPIWithResult = new Dictionary<API, bool>()
		{
			{API.Ping , false},
		};
		/// <summary>
		/// Looks the call up and falls back to true when it is absent: APIWithResult(API.Ping)
		/// gives false, while APIWithResult(API.Login) gives true because Login has no entry.
		/// </summary>
		public static bool APIWithResult(APIConst.API _api)
		{
			return dicAPIWithResult.ContainsKey( _api ) ? dicAPIWithResult[_api] : true;
		}

		public const string SENDER_IDENTIFIER_CLIENT = "C";
		public const string SENDER_IDENTIFIER_SERVER = "S";

		/// <summary>
		/// Composite format with one placeholder; string.Format(ACCESS_TOKEN_FORMAT, 42) yields
		/// "C42".
		/// </summary>
		public const string ACCESS_TOKEN_FORMAT = "C{0}";
	}


}
