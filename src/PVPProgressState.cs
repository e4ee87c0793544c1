using UnityEngine;

namespace Lambda
{
    // ネットワーク対戦　時進行状態
	public enum PVPProgressState
	{
		/// <summary>
		/// Members run in progress order from 0, so inserting one renumbers every later state.
		/// </summary>
		None = 0,		// なし

		InLobby,		// ロビー中
		GetRoomApiOK,	// ネットワーク上の　ルーム取得API成功
		JoinRoomOK_Self,        // 入室OK (Phontonより) 自分
		JoinRoomFail_Rival,     // 入室NG (Phontonより) ライバル
		JoinRoomOK_Rival,       // 入室OK (Phontonより) ライバル
        JoinRoomReadyFail_Rival,    // 準備未完ライバル
        JoinRoomReadyOK_Rival,		// 準備完了ライバル

		BattleStartAPIStart,    // 戦闘開始要請開始
		BattleStartAPIFail,     // 戦闘開始要請NG
		BattleStartAPIOK,       // 戦闘開始要請OK

		BattleInitStart,        // 戦闘初期読み込み開始
		BattleInitOK_Self,      // 戦闘初期読み込み終わり 自分
		BattleInitOK_Rival,     // 戦闘初期読み込み終わり ライバル
		BattleInitOK_All,       // 戦闘初期読み込み終わり オールクリア

		BattleProductOK_Self,   // 演出 自分OK
		BattleProductOK_Rival,  // 演出 ライバルOK
		BattleProductOK_All,    // 演出 全員OK

		/// <summary>
		/// Final state, value 18.
		/// </summary>
		BattleStartOK,		// 戦闘開始　戦闘開始
	}
}
