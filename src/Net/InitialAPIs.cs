using System.Collections;
using UnityEngine;

namespace Lambda.Net
{
	/// <summary>
	/// The start-up requests. Connects to the server and loads what the game needs before the
	/// title or the my page goes on: the hosts over HTTP, the socket, a new user's account, the
	/// login, the master tables and the user's data. A failure of a step the others need ends the
	/// sequence there; the caller goes on, but for a failed login, whose dialog stops the start.
	/// </summary>
	public static class InitialAPIs
	{
		/// <summary>
		/// _isTitle: from the title, the user lists and the asset bundle manifest are loaded too
		/// (the my page loads the lists itself right after), and the store is set up. _isNewUser: there is no UUID yet, so
		/// the account is created and its UUID saved first.
		/// </summary>
		public static IEnumerator call(bool _isTitle, bool _isNewUser = false)
		{
			APIResult result = null;
			UnityEngine.Events.UnityAction<APIResult> keep = (APIResult _result) => { result = _result; };

			// Hosts over HTTP
			if (string.IsNullOrEmpty(NetEnv.instance.WSURLBase))
			{
				yield return APICall.GetURL(keep);
				if (result.isError)
				{
					yield break;
				}
			}

			if (string.IsNullOrEmpty(NetEnv.instance.WSURLBase))
			{
				yield break;
			}

			// The socket
			WebSocketAPIClient client = APIManager.instance.wsclient;
			if (!client.connected)
			{
				client.Open(NetEnv.instance.WSURLBase);
				while (client.waitForOpen)
				{
					yield return null;
				}
				if (client.occuredError)
				{
					yield break;
				}
			}

			// A new user's account
			if (_isNewUser)
			{
				yield return APICall.CreateUser(keep);
				if (result.isError)
				{
					yield break;
				}

				UserInfo.saveUUID(GameManager.getInstance.user.userInfo);
				PlayerPrefs.Save();
			}

			yield return APICall.Login(keep);
			if (result.isError)
			{
				// An account moved to another device: the app's dialog starts the game over. Any other error is shown as
				// the game's failed requests are, and its button goes back to the title. The start goes no further.
				if (!AppManager.getInstance.inSwitched)
				{
					DialogUtility.ShowSystemErrorDialog("通信エラー", "通信エラーが発生しました。タイトルに戻ります。", "確認", (bool _) =>
					{
						SoundManager.getInstance.stopBGM(false);
						AppManager.getInstance.changeScene("Title");
					});
				}
				while (true)
				{
					yield return null;
				}
			}

			// Master tables: a reply without a file leaves them as they are
			yield return APICall.UpdateMaster(keep);
			if (result.isError)
			{
				yield break;
			}
			UpdateMasterRcvMessage masters = result.ResultMessage as UpdateMasterRcvMessage;
			if (masters != null && masters.MasterData != null && !string.IsNullOrEmpty(masters.MasterData.File))
			{
				yield return GameController.getInstance.UpdateMasterCoroutine(masters);
			}

			yield return APICall.GetTutorialStatus(null);

			//ゲームオプション設定読み込み
			yield return APICall.GetGameOption(null);

			yield return APICall.GetUserData(null);

			if (!_isTitle)
			{
				yield break;
			}

			yield return APICall.GetUserEquipmentList(null);
			yield return APICall.GetUserHeroList(null);
			yield return APICall.GetUserItemList(null);
			yield return APICall.GetUserHeroSoulList(null);

			//施設データ
			yield return APICall.GetFacilityData(null);

			//ユーザー編成情報
			yield return APICall.GetDeck(null);

			//モンスター図鑑
			yield return APICall.GetHeroSummary(null);

			//課金アイテム: the store is set up with the products the server sells
			IAPManager.getInstance.createProductList(_ => IAPManager.getInstance.initialize(null));

			//アセットバンドルマニフェスト再読み込み
			ResourceManager.instance.reloadAssetBundleManifest();
			while (GameManager.getInstance.master.dicAssetBundleManifestInfo == null)
			{
				yield return null;
			}
		}
	}
}
