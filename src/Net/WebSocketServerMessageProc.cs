/*
 * Routes each message received through the WebSocket client to a handler chosen by the message's
 * Kind string, after a set of shared checks. Process first looks at the system part of the message
 * and returns early for a critical app update, for maintenance, or for a nonzero error code. It
 * then requires a non-empty body and calls the handler that the constructor stored in procDic for
 * that Kind. Handlers parse the JSON body with JsonUtility, may write the result into the shared
 * GameManager user state or queue refresh requests through APIManager, and wrap the parsed message
 * in an APIResult. After a handler returns, a non-critical app version is copied into its result,
 * and any exception from a handler is logged on the main thread and turned into an error result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Lambda.Net
{
	/// <summary>
	/// Holds the Kind-to-handler table that Process dispatches through. The logPrefix field is
	/// rewritten at the start of every Process call, so an instance carries that field from one
	/// call to the next.
	/// </summary>
	public class WebSocketServerMessageProc
	{
	    /// <summary>
	    /// Signature every handler matches: the client is passed so a handler can reply over the
	    /// same connection (Ping does this), and the returned APIResult goes back unchanged to
	    /// Process's caller, apart from the version fields Process may add.
	    /// </summary>
	    delegate APIResult MessageProcDelegate(WebSocketAPIClient _client, RcvMessage _msg);
		/// <summary>
		/// Keys are enum member names produced by ToString, so an incoming Kind must spell the API
		/// name exactly, including case, to find its handler. The constructor replaces this initial
		/// empty dictionary.
		/// </summary>
		private Dictionary<string, MessageProcDelegate> procDic = new Dictionary<string, MessageProcDelegate>();
		/// <summary>
		/// Set by Process to a string of the form "[API] Kind:" for the message being handled.
		/// </summary>
		private string logPrefix = String.Empty;

		public WebSocketServerMessageProc()
		{
			
		    // Several Kinds map to NoResponseProc: they succeed with an empty APIResult and their
		    // body is never parsed. Any Kind missing from this table falls through to the
		    // "NoMethod" result in Process. Adding the same key twice in this initializer would
		    // throw ArgumentException when the object is constructed. Some handlers are shared in
		    // spirit but not by reference; for example, the five purchase Kinds each have their
		    // own method, and all of them parse PurchaseRcvMessage.
		    procDic = new Dictionary<string, MessageProcDelegate>
            {
                {APIConst.API.Ping.ToString(), PingMessageProc}, 
                {APIConst.API.GetServerStatus.ToString(), NoResponseProc},
                {APIConst.API.GetURL.ToString(), NoResponseProc},
                {APIConst.API.CheckVersion.ToString(), NoResponseProc},
                {APIConst.API.NotifiNewVersion.ToString(), NoResponseProc},
                {APIConst.API.UpdateVersion.ToString(), NoResponseProc},
                {APIConst.API.UpdateMaster.ToString(), UpdateMasterProc},
                {APIConst.API.Login.ToString(), LoginMessageProc},
                {APIConst.API.CreateUser.ToString(), CreateUserMessageProc},
                {APIConst.API.SetPassword.ToString(), NoResponseProc},
                {APIConst.API.SwitchUser.ToString(), SwitchUserMessageProc},
                {APIConst.API.GetUserData.ToString(), GetUserDataMessageProc},
                {APIConst.API.GetGameOption.ToString(), GetGameOptionMessageProc},
                {APIConst.API.SetGameOption.ToString(), NoResponseProc},
                {APIConst.API.GetTutorialStatus.ToString(), GetTutorialStatusMesageProc},
                {APIConst.API.SetTutorialStatus.ToString(), NoResponseProc},
                {APIConst.API.UpdateProfil.ToString(), UpdateProfilMessageProc},
                {APIConst.API.EditComment.ToString(), NoResponseProc},
                {APIConst.API.GetFacilityData.ToString(), GetFacilityDataMessageProc},
                {APIConst.API.Research.ToString(), ResearchMessageProc},
                {APIConst.API.CompleteResearch.ToString(), CompleteResearchMessageProc},
                {APIConst.API.ComposeEquipment.ToString(), ComposeEquipmentMessageProc},
                {APIConst.API.DecomposeEquipment.ToString(), DecomposeEquipmentMessageProc},
                {APIConst.API.GetUserEquipmentList.ToString(), GetUserEquipmentListMessageProc},
                {APIConst.API.UpdateProtectEquipment.ToString(), NoResponseProc},
                {APIConst.API.ExecGacha.ToString(), ExecGachaMessageProc},
                {APIConst.API.Search.ToString(), SearchMessageProc},
                {APIConst.API.UpdateHQ.ToString(), UpdateHQMessageProc},
                {APIConst.API.UpdateCurrentPosition.ToString(), UpdateCurrentPositionMessageProc},
                {APIConst.API.GetGachaRate.ToString(), GetGachaRateMessageProc},
                {APIConst.API.GetLastGachaResult.ToString(), GetLastGachaResultProc},
                {APIConst.API.GetGachaList.ToString(), GetGachaListMessageProc},
                {APIConst.API.GetGeoInfo.ToString(), GetGeoInfoMessageProc},
                {APIConst.API.EpisodeClear.ToString(), EpisodeClearMessageProc},
                {APIConst.API.SetMissionStatus.ToString(), NoResponseProc},
                {APIConst.API.SetStoryProgress.ToString(), NoResponseProc},
                {APIConst.API.GetStoryProgress.ToString(), GetStoryProgressMessageProc},
                {APIConst.API.GetRoom.ToString(), GetRoomMessageProc},
                {APIConst.API.CreateRoom.ToString(), CreateRoomMessageProc},
                {APIConst.API.ExitRoom.ToString(), NoResponseProc},
                {APIConst.API.PvPBattleStart.ToString(), PvPBattleStartMessageProc},
                {APIConst.API.PvPBattleEnd.ToString(), PvPBattleEndMessageProc},
                {APIConst.API.BattleStart.ToString(), BattleStartMessageProc},
                {APIConst.API.BattleEnd.ToString(), BattleEndMessageProc},
                {APIConst.API.GetBattleResult.ToString(), GetBattleResultMessageProc},
                {APIConst.API.SendBattleResult.ToString(), SendBattleResultMessageProc},
                {APIConst.API.GetUserItemList.ToString(), GetUserItemListMessageProc},
                {APIConst.API.GetUserItem.ToString(), GetUserItemMessageProc},
                {APIConst.API.UseItem.ToString(), UseItemMessageProc},
                {APIConst.API.GetUserHeroList.ToString(), GetUserHeroListMessageProc},
                {APIConst.API.GetUserHeroSoulList.ToString(), GetUserHeroSoulListMessageProc},
                {APIConst.API.GetUserHeroDetail.ToString(), GetHeroDetailMessageProc},
                {APIConst.API.RemoveHero.ToString(), RemoveHeroMessageProc},
                {APIConst.API.EquipItem.ToString(), EquipItemMessageProc},
                {APIConst.API.GrowHeroStatus.ToString(), GrowHeroStatusMessageProc},
                {APIConst.API.SendHeroPresent.ToString(), SendHeroPresentMessageProc},
                {APIConst.API.AwakenHero.ToString(), AwakenHeroMessageProc},
                {APIConst.API.UpdateProtectHero.ToString(), NoResponseProc},
                {APIConst.API.GetHeroSummary.ToString(), GetHeroSummaryMessageProc},
                {APIConst.API.GetDeck.ToString(), GetDeckMessageProc},
                {APIConst.API.EditDeck.ToString(), EditDeckMessageProc},
                {APIConst.API.SetLeader.ToString(), NoResponseProc},
                {APIConst.API.GetShopItem.ToString(), GetShopItemMessageProc},
                {APIConst.API.SendItemBuy.ToString(), SendItemBuyMessageProc},
                {APIConst.API.GetGiftData.ToString(), GetGiftDataMessageProc},
                {APIConst.API.OpenGift.ToString(), OpenGiftMessageProc},
                {APIConst.API.GetNewsList.ToString(), GetNewsListMessageProc},
                {APIConst.API.GetNewsDetail.ToString(), GetNewsDetailMessageProc},
                {APIConst.API.ReadNews.ToString(), ReadNewsMessageProc},
                {APIConst.API.GetLoginbonus.ToString(), GetLoginbonusMessageProc},
                {APIConst.API.GetCurrentPurchaseTransaction.ToString(), GetCurrentPurchaseTransactionMessageProc},
                {APIConst.API.StartPurchase.ToString(), StartPurchaseMessageProc},
                {APIConst.API.CancelPurchase.ToString(), CancelPurchaseMessageProc},
                {APIConst.API.CancelAllPurchase.ToString(), CancelAllPurchaseMessageProc},
                {APIConst.API.CommitPurchase.ToString(), CommitPurchaseMessageProc},
                {APIConst.API.CheckReceipt.ToString(), CheckReceiptMessageProc},
                {APIConst.API.GetSupportInfo.ToString(), GetSupportInfoMessageProc},
                {APIConst.API.RequestFriend.ToString(), NoResponseProc},
                {APIConst.API.AgreeFriend.ToString(), NoResponseProc},
                {APIConst.API.ShowSupport.ToString(), NoResponseProc},
                {APIConst.API.HomeInfo.ToString(), NoResponseProc},
            };
		}

		/// <summary>
		/// The order of checks matters. The critical-version and maintenance checks come before the
		/// error-code and body checks, so they win even when ErrorCD is set or Body is empty. The
		/// handler runs only when there is no critical update, no maintenance, ErrorCD is empty or
		/// "0", Body is non-empty, and the Kind is registered.
		/// </summary>
		public APIResult Process(WebSocketAPIClient _client, RcvMessage _msg)
		{
			// For example, Kind "Login" gives "[API] Login:".
			this.logPrefix = String.Format("[API] {0}:", _msg.Kind);

		    //検査A：アプリバージョン
		    var v1 = _msg.systemMessage.AppVersion;
		    // A critical update needs all three conditions: AppVersion is present, its Version
		    // string is non-empty, and IsCritical is set. When they hold, no handler runs and no
		    // user state is touched.
		    if (v1 != null && !string.IsNullOrEmpty(v1.Version) && v1.IsCritical)
		    {
		        // Both needUpdate and canUpdate are true here. The version and store URL are
		        // passed through from the message as they are.
		        return new APIResult()
		        {
		            needUpdate = true,
		            canUpdate = true,
		            upVersion = v1.Version,
		            storeURL = v1.DownloadURL
		        };
		    }

			//検査B：メンテナンス
		    var info = _msg.systemMessage.MaintenanceInfo;
		    // Maintenance is checked only after the critical-version test, so a reply that carries
		    // both reports the update.
		    if (info != null && info.IsMaintenance)
		    {
		        // When the server sends no text, a default notice wrapped in a rich-text
		        // center-align tag is used instead.
		        return new APIResult()
		        {
		            inMaintenance = true,
		            MaintenanceMessage = info.Message ?? "<align=center>ただいまメンテナンス中です</align>"
		        };
		    }

		    //検査C：エラーチェック
		    if (!string.IsNullOrEmpty(_msg.ErrorCD) && _msg.ErrorCD != "0")
		    {
		        // "API Error" is kept for any code outside "1" to "9". This text is used only in
		        // the log line; the result carries the raw code.
		        string errorMsg = "API Error";
		        // Maps the known string codes to readable labels for logging only; unknown codes
		        // keep the default label.
		        switch (_msg.ErrorCD)
		        {
		            case "1":
		                errorMsg = "No Connection";
		                break;
		            case "2":
		                errorMsg = "Need Login";
		                break;
		            case "3":
		                errorMsg = "Existed User";
		                break;
		            case "4":
		                errorMsg = "No User Data";
		                break;
		            case "5":
		                errorMsg = "Now Processing";
                        break;
		            case "6":
		                errorMsg = "Already Proceeded";
                        break;
		            case "7":
		                errorMsg = "Not Enough Cost";
                        break;
		            case "8":
		                errorMsg = "Hard Limit Exceeded";
                        break;
		            case "9":
		                errorMsg = "Invalid Parameters";
                        break;
		        }
		        // Two combinations are handled specially. Login with code "2" returns a result
		        // with switched set instead of an error, and nothing is logged. GetDeck with code
		        // "4" skips the log but still returns the error code below. Every other error is
		        // logged before returning.
		        if (_msg.Kind == APIConst.API.Login.ToString() && _msg.ErrorCD == "2")
		        {
		            // This return happens before the generic error result, so the caller sees
		            // switched rather than ErrorCD "2".
		            return new APIResult
		            {
		                switched = true
		            };
		        }else if (_msg.Kind == APIConst.API.GetDeck.ToString() && _msg.ErrorCD == "4")
		        {
                    //エラーコード4はセーブを消去するときに発生
                    //故に処理を打ち切ってやる
                }
		        else
		        {
		           // Logging is posted through UniRx's MainThreadDispatcher so the log call runs
		           // on Unity's main thread. The lambda captures _msg and errorMsg, and its state
		           // argument is unused.
		           MainThreadDispatcher.Post((_) => { SmartBeat.SmartBeat.HandleLog(String.Format("[API] {0} Server Error: code {1} ({2})", _msg.Kind, _msg.ErrorCD, errorMsg), String.Empty, LogType.Error); }, null);
		        }

		        // Example: ErrorCD "7" logs "Not Enough Cost" and returns APIResult("7").
		        return new APIResult(_msg.ErrorCD);
		    }
		    // This check runs after the error checks, so an error reply with no body still reports
		    // its own code rather than "NoBodyError".
		    if (String.IsNullOrEmpty(_msg.Body))
		    {
		        return new APIResult("NoBodyError");
		    }

			if (this.procDic != null && this.procDic.ContainsKey(_msg.Kind))
			{
			    try
			    {
			        // The handler runs inside the try block, so a JSON parse failure or a missing
			        // sub-object in any handler becomes an "Error: ..." result instead of escaping
			        // Process.
			        var res = this.procDic [_msg.Kind].Invoke (_client, _msg);

                    //検査D:アプリバージョン2
                    var v2 = _msg.systemMessage.AppVersion;
                    // A non-critical version marks the result as updatable but not required. It is
                    // applied to whatever the handler returned, including error results such as
                    // "CreateUserError".
                    if (v2 != null && !string.IsNullOrEmpty(v2.Version) && !v2.IsCritical)
                    {
                        res.needUpdate = false;
                        res.canUpdate = true;
                        res.upVersion = v2.Version;
                        res.storeURL = v2.DownloadURL;
                    }
                    return res;
			    }
			    catch (Exception e)
			    {
			        // Both the exception message and its stack trace are passed to the logger on
			        // the main thread.
			        MainThreadDispatcher.Post(_ => { SmartBeat.SmartBeat.HandleLog(String.Format("[API] Message Process Exception: {0},", e.Message), e.StackTrace, LogType.Error); }, null);
			        // The caller receives "Error: " followed by the exception message, for example
			        // "Error: Object reference not set to an instance of an object".
			        return new APIResult("Error: " + e.Message);
			    }
			}
			// Reached only when the Kind has no entry in procDic.
			return new APIResult("NoMethod");
		}

	    /// <summary>
	    /// Used for Kinds whose reply body is ignored; returns an empty result so the caller sees
	    /// success.
	    /// </summary>
	    private APIResult NoResponseProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        return new APIResult();
	    }

	    /// <summary>
	    /// Handles replies to this client's own pings and pings sent by the server; which case
	    /// applies is decided by letters in the message ID.
	    /// </summary>
	    private APIResult PingMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        // The body is parsed before either branch runs, so a malformed body throws even for a
	        // server ping, and Process then turns that into an error result.
	        PingRcvMessage msg = JsonUtility.FromJson<PingRcvMessage>(_msg.Body);

            //サーバ、クライアントのいずれに対するPing返答ならば、NTP的な時間を互いに取得
	        if (_msg.ID.IndexOf("C") >= 0) //C０１　自分から送ったPingの返答
	        {
	            // The server's time is parsed with 0 as the fallback value.
	            var sendTime = Util.TryParseToUnixTime(msg.Time.Value, 0);
	            var sendCTime = APIManager.instance.wsclient.PingSendTime;
	            var recieveCTime = Util.UnixNow;

                // Estimates the offset as the server time minus the midpoint of the client's send
                // and receive times. Example: sent at 1000, received at 1004, server time 1010
                // gives midpoint 1002 and delta 8, which is added onto the existing
                // ServerTimeDelta.
                var delta = sendTime - (sendCTime + recieveCTime) / 2;
	            if (delta != 0)
	            {
                    GameController.getInstance.ServerTimeDelta += delta;
	            }
                
	        }
	        // An ID containing "S" is answered with a Ping reply that echoes the same ID and has
	        // an empty body. An ID containing both "C" and "S" runs both branches.
	        if (_msg.ID.IndexOf("S") >= 0)  //Ｓ０１　相手から送られたPingへの返答
	        {
	            _client.SendReply(APIConst.API.Ping, _msg.ID, string.Empty);
    	    }
	        // The result wraps the parsed ping in both branches and when neither branch matches.
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Copies the login identity and flags into the shared user info. When the message or its
	    /// UID part is missing, nothing is written, yet the result still wraps whatever was parsed.
	    /// </summary>
	    private APIResult LoginMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        LoginRcvMessage msg = JsonUtility.FromJson<LoginRcvMessage>(_msg.Body);

            //ユーザID系
	        if (msg != null && msg.UID != null)
	        {
	            // Fields are overwritten one by one. Because JsonUtility leaves default values for
	            // fields absent from the JSON, a field missing from the reply resets the stored
	            // value to its default.
	            GameManager.getInstance.user.userInfo.userID = msg.UID.UID;
	            GameManager.getInstance.user.userInfo.printableUserID = msg.UID.PrintableID;
	            GameManager.getInstance.user.userInfo.battleUserID = msg.UID.BattleUserID;
	            GameManager.getInstance.user.userInfo.switchUserID = msg.UID.SwitchingID;

	            GameManager.getInstance.user.userInfo.hasPassword = msg.UID.PasswordRegisted;
	            GameManager.getInstance.user.userInfo.dontShowYahooMapIcon = msg.UID.DontShowYahooMapIcon;
	            GameManager.getInstance.user.userInfo.dontShowMillativeIcon = msg.UID.DontShowMillativeIcon;
	            GameManager.getInstance.user.userInfo.functionStatus1 = msg.UID.FunctionStatus1;
                GameManager.getInstance.user.userInfo.functionStatus2 = msg.UID.FunctionStatus2;
	            GameManager.getInstance.user.userInfo.functionStatus3 = msg.UID.FunctionStatus3;
	            GameManager.getInstance.user.userInfo.functionStatus4 = msg.UID.FunctionStatus4;

                // The tracking SDK is given the printable ID, not the UID.
                TrackingSDKManager.setUserID(msg.UID.PrintableID);
            }
            

	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Builds the result for a newly created user.
	    /// </summary>
	    private APIResult CreateUserMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        CreateUserRcvMessage msg = JsonUtility.FromJson<CreateUserRcvMessage>(_msg.Body);

	        if (msg == null || msg.Create == null)
	        {
	            // A reply without the Create section is reported as "CreateUserError", and no user
	            // info is changed.
	            return new APIResult("CreateUserError");
	        }

	        // The created-user section applies itself to user state through its own UpdateUserInfo
	        // before the message is wrapped.
	        msg.Create.UpdateUserInfo();
	        return new APIResult(msg);
	    }

        /// <summary>
        /// Records the new UUID after a user switch. This happens only when the reply carries a
        /// non-empty NewUUID.
        /// </summary>
        private APIResult SwitchUserMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<SwitchUserRcvMessage>(_msg.Body);

	        if (msg != null && !string.IsNullOrEmpty(msg.SwitchResult.NewUUID))
	        {
                //UUIDを記憶
                MainThreadDispatcher.Post((_) =>
                {
                    // The user info, UUID save and PlayerPrefs calls all run inside the posted
                    // callback, so they execute on Unity's main thread, after this handler has
                    // already returned its result.
                    var info = GameManager.getInstance.user.userInfo;
                    info.uuid = msg.SwitchResult.NewUUID;
                    UserInfo.saveUUID(info);
                    // Flushes PlayerPrefs to storage right away instead of waiting for the
                    // application to quit.
                    PlayerPrefs.Save();
                }, null);
	        }

            return new APIResult(msg);
	    }

        /// <summary>
        /// Only parses the body; applying the master update is left to whoever reads the result.
        /// </summary>
        private APIResult UpdateMasterProc(WebSocketAPIClient _client, RcvMessage _msg)
        {
            UpdateMasterRcvMessage msg = JsonUtility.FromJson<UpdateMasterRcvMessage>(_msg.Body);
            return new APIResult(msg);
        }

	    /// <summary>
	    /// Copies the server's game options into the local settings object that is fetched before
	    /// parsing.
	    /// </summary>
	    private APIResult GetGameOptionMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        UserSettingInfo info = GameManager.getInstance.user.userSettingInfo;

	        GetGameOptionRcvMessage msg = JsonUtility.FromJson<GetGameOptionRcvMessage>(_msg.Body);
	        GameOptionSubMessage subMsg = msg.GameOption;
            // Six auto-sale flags are copied, for star ranks 1 to 3 of equipment items and of
            // heroes.
            info.autoSellStar1ItemFlg = subMsg.AutoSaleEquipment1;
	        info.autoSellStar2ItemFlg = subMsg.AutoSaleEquipment2;
	        info.autoSellStar3ItemFlg = subMsg.AutoSaleEquipment3;
	        info.autoSellStar1CharaFlg = subMsg.AutoSaleHero1;
	        info.autoSellStar2CharaFlg = subMsg.AutoSaleHero2;
	        info.autoSellStar3CharaFlg = subMsg.AutoSaleHero3;

            // Five notification flags are copied as sent, one server field for each local flag.
            info.dailyEventStartNotificationFlg = subMsg.NotifyWeeklyEventOpen;
            info.eventStartNotificationFlg = subMsg.NotifyEventOpen;
            info.facilityCompleteNotificationFlg = subMsg.NotifyFacilityUpdate;
            info.maxFoodNotificationFlg = subMsg.NotifyProvisionsMax;
            info.maxMoneyNotificationFlg = subMsg.NotifyMoneyMax;

            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Applies the returned profile to user info only when the UserProfils section is present;
	    /// the result wraps the message either way.
	    /// </summary>
	    private APIResult UpdateProfilMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        UpdateProfilRcvMessage msg = JsonUtility.FromJson<UpdateProfilRcvMessage>(_msg.Body);

	        if (msg != null && msg.UserProfils != null)
	        {
	            msg.UserProfils.UpdateUserInfo();
	        }
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Applies user data when present, then notifies the demo system.
	    /// </summary>
	    private APIResult GetUserDataMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetUserDataRcvMessage msg = JsonUtility.FromJson<GetUserDataRcvMessage>(_msg.Body);
	        if (msg != null && msg.UserData != null)
	        {
                msg.UserData.UpdateUserData();
            }
            //演出関係:doGetUserDataの後
            if (GameManager.getInstance.demo != null)
            {
                // RankUp and BlacksmithLevelUp are signalled on every GetUserData reply while a
                // demo object exists, even when UserData was missing.
                GameManager.getInstance.demo.communicationCompleted(DemoInvokeUtility.DemoKind.RankUp);
                GameManager.getInstance.demo.communicationCompleted(DemoInvokeUtility.DemoKind.BlacksmithLevelUp);
            }
                
            return new APIResult(msg);
	    }

	    /// <summary>
	    /// The parsed message applies the tutorial status to user info itself; a null parse throws
	    /// and is caught in Process.
	    /// </summary>
	    private APIResult GetTutorialStatusMesageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetTutorialStatusRcvMessage msg = JsonUtility.FromJson<GetTutorialStatusRcvMessage>(_msg.Body);
	        msg.updateUserInfo();

	        return new APIResult(msg);
	    }

        /// <summary>
        /// Does not apply the item's effect locally. Instead it queues six refreshes so user data,
        /// equipment, items, heroes, souls and hero summaries are reloaded from the server.
        /// </summary>
        private APIResult UseItemMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
        {
            var msg = JsonUtility.FromJson<UseItemRcvMessage>(_msg.Body);
            //所持状態を最新にする
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroSoulList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);

            return new APIResult(msg);
        }

        /// <summary>
        /// Rebuilds the facility list from scratch. Entries whose conversion returns null are
        /// skipped, and the whole list is then replaced in one assignment.
        /// </summary>
        private APIResult GetFacilityDataMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
            List<FacilityInfo> newFacilityInfo = new List<FacilityInfo>();

	        GetFacilityDataRcvMessage msg = JsonUtility.FromJson<GetFacilityDataRcvMessage>(_msg.Body);
	        foreach (var sub in msg.UserFacility)
	        {
	            var facility = sub.ToFacilityInfo();
	            if (facility == null) continue;
	            newFacilityInfo.Add(facility);
	        }

	        GameManager.getInstance.user.userFacilities = newFacilityInfo;

            //演出関係:化金工房を開放したとき
            if (GameManager.getInstance.demo != null)
            {
                // Signalled after the new list is in place, so a FacilityLevelUp demo sees the
                // updated facilities.
                GameManager.getInstance.demo.communicationCompleted(DemoInvokeUtility.DemoKind.FacilityLevelUp);
            }  
              
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Updates the single facility in the reply, then queues a user-data refresh. Neither step
	    /// happens when the UserFacility section is absent.
	    /// </summary>
	    private APIResult ResearchMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
            var msg = JsonUtility.FromJson<ResearchRcvMessage>(_msg.Body);

	        if (msg != null && msg.UserFacility != null)
	        {
	            msg.UserFacility.UpdateUserFacilityInfo();

                //ユーザ情報の更新
                APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
            }

            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Same pattern as ResearchMessageProc, but it also queues a full facility-list refresh
	    /// after updating the single facility.
	    /// </summary>
	    private APIResult CompleteResearchMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
        {
            var msg = JsonUtility.FromJson<CompleteResearchRcvMessage>(_msg.Body);

	        if (msg != null && msg.UserFacility != null)
	        {
	            msg.UserFacility.UpdateUserFacilityInfo();

                //ステータスと建物ステータスの更新
                APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
                APIManager.instance.APIRequestForUpdate(APIConst.API.GetFacilityData);
            }

            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Applies nothing from the body; it queues the same six refreshes as item use so currency,
	    /// items and heroes are reloaded.
	    /// </summary>
	    private APIResult EpisodeClearMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<EpisodeClearRcvMessage>(_msg.Body);

            //通貨、アイテム系統の数の確認を行う
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroSoulList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);

            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Replaces the whole story list, with one entry per episode in the reply.
	    /// </summary>
	    private APIResult GetStoryProgressMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<GetStoryProgressRcvMessage>(_msg.Body);

            // Up to three mission flags are read by position. A shorter list leaves the missing
            // flags false, and extra entries are ignored. Example: MissionStatus [true] gives
            // mission 1 true and missions 2 and 3 false.
            GameManager.getInstance.user.userStoryList = msg.UserProgress.Select(clear => new UserStoryInfo
            {
                episodeId = clear.EpisodeID,
                isClear = clear.IsCleared,
                isMissionClear1 = clear.MissionStatus.Count > 0 && clear.MissionStatus[0],
                isMissionClear2 = clear.MissionStatus.Count > 1 && clear.MissionStatus[1],
                isMissionClear3 = clear.MissionStatus.Count > 2 && clear.MissionStatus[2]
            }).ToList();

            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Refreshes user data, equipment and items, but only when the equipment and material
	    /// sections are both present in the reply.
	    /// </summary>
	    private APIResult ComposeEquipmentMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<ComposeEquipmentRcvMessage>(_msg.Body);

	        if (msg != null && msg.UserEquipment != null && msg.Material != null)
	        {
                //現在の所持数を計算するAPIを３つも送ることに…
                APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
                APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
                APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
            }
            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Refreshes equipment and items only, and only when both material sections are present;
	    /// user data is not requested here.
	    /// </summary>
	    private APIResult DecomposeEquipmentMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<DecomposeEquipmentRcvMessage>(_msg.Body);

	        if (msg != null && msg.ModifiedMaterial != null && msg.ResultMaterial != null)
	        {
                //現在の所持数を計算するAPIを２つも送ることに…
                APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
                APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
            }
            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Replaces the whole equipment list with converted entries, so anything not in the reply
	    /// is dropped locally.
	    /// </summary>
	    private APIResult GetUserEquipmentListMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetUserEquipmentListRcvMessage msg = JsonUtility.FromJson<GetUserEquipmentListRcvMessage>(_msg.Body);

	        GameManager.getInstance.user.userItemInfo.equipmentList =
	            msg.UserEquipment.Select(eq => eq.toEquipItemInfo()).ToList();

	        return new APIResult(msg);
	    }

		/// <summary>
		/// Queues six refreshes, the same set as battle rewards and gift opening.
		/// </summary>
		private APIResult SearchMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
			var msg = JsonUtility.FromJson<SearchRcvMessage>(_msg.Body);

            //リストとお供たちの通信、所持アイテム等の通信
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);

	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroSoulList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);

	        return new APIResult(msg);
	    }

		/// <summary>
		/// Only parses the body; no user state is changed here.
		/// </summary>
		private APIResult GetGeoInfoMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetGeoInfoRcvMessage msg = JsonUtility.FromJson<GetGeoInfoRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

		/// <summary>
		/// Only parses the body; no user state is changed here.
		/// </summary>
		private APIResult UpdateHQMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        UpdateHQRcvMessage msg = JsonUtility.FromJson<UpdateHQRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

        /// <summary>
        /// Only parses the body; no user state is changed here.
        /// </summary>
        private APIResult UpdateCurrentPositionMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        UpdateCurrentPositionRcvMessage msg = JsonUtility.FromJson<UpdateCurrentPositionRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

        /// <summary>
        /// After a gacha pull, only user data and the item list are refreshed.
        /// </summary>
        private APIResult ExecGachaMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        ExecGachaRcvMessage msg = JsonUtility.FromJson<ExecGachaRcvMessage>(_msg.Body);

            //所持情報の更新
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);

	        return new APIResult(msg);
	    }

		private APIResult GetGachaRateMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetGachaRateRcvMessage msg = JsonUtility.FromJson<GetGachaRateRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Reuses the gacha execution message type for the last result, but queues no refreshes.
	    /// </summary>
	    private APIResult GetLastGachaResultProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        ExecGachaRcvMessage msg = JsonUtility.FromJson<ExecGachaRcvMessage>(_msg.Body);

	        return new APIResult(msg);
	    }

        private APIResult GetGachaListMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetGachaListRcvMessage msg = JsonUtility.FromJson<GetGachaListRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult GetRoomMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetRoomRcvMessage msg = JsonUtility.FromJson<GetRoomRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult CreateRoomMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        CreateRoomRcvMessage msg = JsonUtility.FromJson<CreateRoomRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }
        
	    /// <summary>
	    /// Parses only; nothing is stored here despite the comment below.
	    /// </summary>
	    private APIResult PvPBattleStartMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        PvPBattleStartRcvMessage msg = JsonUtility.FromJson<PvPBattleStartRcvMessage>(_msg.Body);

            //クライアント挙動に必要なデータのストック
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Overwrites the local arena rate and rank with the post-battle values from the reply.
	    /// </summary>
	    private APIResult PvPBattleEndMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
            //通信結果により、戦場のランキングレートと順位値を上書きする
	        PvPBattleEndRcvMessage msg = JsonUtility.FromJson<PvPBattleEndRcvMessage>(_msg.Body);

	        // Only the first arena entry is read. An empty list throws, and Process then returns
	        // that as an "Error: ..." result.
	        UserDataSubMessage.UserArenaSubMessage arena = msg.After.UserData.UserArena[0];
	        // Looks up the local record for the arena category named in the reply.
	        UserArenaInfo info = GameManager.getInstance.user.userBaseInfo.arenaInfo(arena.ArenaCategory);

            info.ArenaRate = arena.ArenaRate;
            info.ArenaRank = arena.ArenaRank;
	        info.MaxArenaRate = arena.MaxArenaRate;
	        info.MaxArenaRank = arena.MaxArenaRank;

	        // Writes the record back under the same category, so the change holds whether
	        // arenaInfo returns the stored object or a copy.
	        GameManager.getInstance.user.userBaseInfo.dicArenaInfo[arena.ArenaCategory] = info;

            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Applies the user data that comes with a battle start, when present.
	    /// </summary>
	    private APIResult BattleStartMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        BattleStartRcvMessage msg = JsonUtility.FromJson<BattleStartRcvMessage>(_msg.Body);
	        if (msg != null && msg.UserData != null)
	        {
                msg.UserData.UpdateUserData();
	        }
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Only parses the body; no user state is changed here.
	    /// </summary>
	    private APIResult BattleEndMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        BattleEndRcvMessage msg = JsonUtility.FromJson<BattleEndRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Applies no rewards locally; it queues six refreshes so the rewards show up through the
	    /// normal list replies.
	    /// </summary>
	    private APIResult GetBattleResultMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetBattleResultRcvMessage msg = JsonUtility.FromJson<GetBattleResultRcvMessage>(_msg.Body);

            //戦闘報酬の受領:通貨とアイテムとシナリオの進捗＆缶万獣の通信を
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroSoulList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);

	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Same six refreshes as GetBattleResultMessageProc.
	    /// </summary>
	    private APIResult SendBattleResultMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        SendBattleResultRcvMessage msg = JsonUtility.FromJson<SendBattleResultRcvMessage>(_msg.Body);

            //デイリーチャレンジの受領:通貨とアイテムとシナリオの進捗＆缶万獣の通信を
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroSoulList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Rebuilds every squad from the reply. Example: with 3 local squads and a reply containing
	    /// decks 0 and 4, squads 1 to 3 end up empty and disabled, the list grows to 5, and squads
	    /// 0 and 4 are enabled.
	    /// </summary>
	    private APIResult GetDeckMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetDeckRcvMessage msg = JsonUtility.FromJson<GetDeckRcvMessage>(_msg.Body);
	        // A null parse returns "Error: data" before any squad is cleared.
	        if (msg == null) return new APIResult("Error: data");

	        var userSquadInfo = GameManager.getInstance.user.userSquadInfo;
	        // Clears and disables all existing squads first, so decks absent from the reply do not
	        // keep stale heroes. This assumes squads and squadEnables have the same length.
	        for (int i = 0; i < userSquadInfo.squads.Count; i++)
	        {
	            userSquadInfo.squads[i] = SquadInfo.createHeroSquadInfo();
	            userSquadInfo.squadEnables[i] = false;
	        }
	        foreach (var subMsg in msg.DeckData)
	        {
	            SquadInfo squad = SquadInfo.createHeroSquadInfo();
	            // Heroes are placed by position. The reply must not hold more heroes than the
	            // slots createHeroSquadInfo provides.
	            for (int i = 0; i < subMsg.DeckHeroInfos.Count; i++)
	            {
	                squad.heros[i] = subMsg.DeckHeroInfos[i].UserHeroID;
	                squad.heroEnables[i] = true;
	            }
                // The leader index is copied as sent, without a range check.
                squad.generalIndex = subMsg.LeaderIndex;

                //番号が所持数を上回っているときは拡張する
                while (subMsg.DeckNo >= userSquadInfo.squads.Count)
                {
                    // Both lists grow together, so each squad always has a matching enable flag.
                    userSquadInfo.squads.Add(SquadInfo.createHeroSquadInfo());
                    userSquadInfo.squadEnables.Add(false);
	            }

	            // The deck number is used directly as the list index, so each DeckNo must be
	            // non-negative.
	            userSquadInfo.squads[subMsg.DeckNo] = squad;
	            userSquadInfo.squadEnables[subMsg.DeckNo] = true;
	        }

	        // Assigns the same object that was changed in place back to the user.
	        GameManager.getInstance.user.userSquadInfo = userSquadInfo;

	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Updates only the deck named in the reply; the other decks keep their current heroes and
	    /// enable flags.
	    /// </summary>
	    private APIResult EditDeckMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        EditDeckRcvMessage msg = JsonUtility.FromJson<EditDeckRcvMessage>(_msg.Body);
	        // A null parse returns before any squad is touched.
	        if (msg == null) return new APIResult("Error: data");

	        var userSquadInfo = GameManager.getInstance.user.userSquadInfo;
	        var subMsg = msg.DeckData;
	        // Only the squad for the deck in this reply is cleared; other decks keep their data.
	        for (int i = 0; i < userSquadInfo.squads.Count; i++)
	        {
	            if (i != subMsg.DeckNo) continue;
	            // If DeckNo is beyond the current count, nothing is cleared here, and the growth
	            // loop below adds the slot instead.
	            userSquadInfo.squads[i] = SquadInfo.createHeroSquadInfo();
	            userSquadInfo.squadEnables[i] = false;
	        }

	        // The new squad is built the same way as in GetDeckMessageProc.
	        SquadInfo squad = SquadInfo.createHeroSquadInfo();
            for (int i = 0; i < subMsg.DeckHeroInfos.Count; i++)
	        {
	            squad.heros[i] = subMsg.DeckHeroInfos[i].UserHeroID;
	            squad.heroEnables[i] = true;
	        }
            squad.generalIndex = subMsg.LeaderIndex;

            //番号が所持数を上回っているときは拡張する
            while (subMsg.DeckNo >= userSquadInfo.squads.Count)
            {
                // Grows both lists so DeckNo becomes a valid index.
                userSquadInfo.squads.Add(SquadInfo.createHeroSquadInfo());
                userSquadInfo.squadEnables.Add(false);
	        }

	        // Replaces the edited deck and marks it enabled.
	        userSquadInfo.squads[subMsg.DeckNo] = squad;
	        userSquadInfo.squadEnables[subMsg.DeckNo] = true;
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Replaces the entire item list with the converted entries from the reply.
	    /// </summary>
	    private APIResult GetUserItemListMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetUserItemListRcvMessage msg = JsonUtility.FromJson<GetUserItemListRcvMessage>(_msg.Body);

	        GameManager.getInstance.user.userItemInfo.itemList = msg.UserItem.Select(it => it.toUserItemInfo()).ToList();
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Upserts one item by userItemId. Any existing copy is removed and the new one is
	    /// appended, so the item moves to the end of the list.
	    /// </summary>
	    private APIResult GetUserItemMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetUserItemRcvMessage msg = JsonUtility.FromJson<GetUserItemRcvMessage>(_msg.Body);

	        var item = msg.UserItem.toUserItemInfo();
	        GameManager.getInstance.user.userItemInfo.itemList.RemoveAll(it => (it.userItemId == item.userItemId));
	        GameManager.getInstance.user.userItemInfo.itemList.Add(item);
	        return new APIResult(msg);
	    }

		/// <summary>
		/// Replaces the hero list, then signals the awakening and synthesis demos once the new list
		/// is in place.
		/// </summary>
		private APIResult GetUserHeroListMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
			GetUserHeroListMessage msg = JsonUtility.FromJson<GetUserHeroListMessage>(_msg.Body);
            GameManager.getInstance.user.userHeroInfo.heros = msg.UserHero.Select (eq => eq.toHeroInfo ()).ToList ();

            //演出関係:仲間リスト（仲間Ｄｂ）更新時
            if (GameManager.getInstance.demo != null)
            {
                GameManager.getInstance.demo.communicationCompleted(DemoInvokeUtility.DemoKind.HeroAwakening);
                GameManager.getInstance.demo.communicationCompleted(DemoInvokeUtility.DemoKind.HeroSynthesis);
            }

            return new APIResult (msg);
		}

		/// <summary>
		/// Rebuilds the soul counts keyed by HeroID. A duplicate HeroID in the reply makes
		/// ToDictionary throw, which Process reports as an error.
		/// </summary>
		private APIResult GetUserHeroSoulListMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetUserHeroSoulListRcvMessage msg = JsonUtility.FromJson<GetUserHeroSoulListRcvMessage>(_msg.Body);

	        GameManager.getInstance.user.userHeroSoulInfo.Souls = msg.UserSoul
	            .ToDictionary(us => us.HeroID, us => new SoulInfo(us.HeroID, us.Num));
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Upserts one hero by matching guid with UserHeroID; the refreshed hero is appended at the
	    /// end of the list.
	    /// </summary>
	    private APIResult GetHeroDetailMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetHeroDetailRcvMessage msg = JsonUtility.FromJson<GetHeroDetailRcvMessage>(_msg.Body);

	        GameManager.getInstance.user.userHeroInfo.heros.RemoveAll(hr => hr.guid == msg.UserHero.UserHeroID);
	        GameManager.getInstance.user.userHeroInfo.heros.Add(msg.UserHero.toHeroInfo());

	        return new APIResult(msg);
	    }

        /// <summary>
        /// The body is not parsed. The hero list is refreshed and an empty result is returned.
        /// </summary>
        private APIResult EquipItemMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
            //仲間リストの通信をオーダー
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
	        return new APIResult();
	    }

        /// <summary>
        /// Applies the returned user data directly, then queues equipment and hero list refreshes.
        /// </summary>
        private APIResult RemoveHeroMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<RemoveHeroRcvMessage>(_msg.Body);

            //仲間リストと所持アイテムリストの再取得
	        msg.UserData.UpdateUserData();
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);

	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Queues refreshes of equipment, heroes and user data.
	    /// </summary>
	    private APIResult GrowHeroStatusMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<GrowHeroStatusRcvMessage>(_msg.Body);

            //仲間リストと通貨量と所持アイテムリストと所持武具リストの通信
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);

	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Applies a gift to a hero locally, without extra requests: the hero's summary and the
	    /// changed items are both upserted from the reply.
	    /// </summary>
	    private APIResult SendHeroPresentMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<SendHeroPresentRcvMessage>(_msg.Body);

	        var newInfo = msg.HeroSummary.ToUserSummaryHeroInfo();
	        var dicHeroSummary = GameManager.getInstance.user.dicUserHeroSummaryInfo;
	        // Inserts or replaces the summary; this has the same effect as assigning through the
	        // indexer.
	        if (dicHeroSummary.ContainsKey(newInfo.HeroID))
	        {
	            dicHeroSummary[newInfo.HeroID] = newInfo;
	        }
	        else
	        {
	            dicHeroSummary.Add(newInfo.HeroID, newInfo);
	        }

            //アイテム所持状態を反映２
	        var items = GameManager.getInstance.user.userItemInfo.itemList;
	        foreach (ItemSubMessage userItem in msg.UserItem)
	        {
	            // Each returned item replaces any local entry with the same ID and is appended to
	            // the end of the list.
	            items.RemoveAll(item => item.userItemId == userItem.UserItemID);
	            items.Add(userItem.toUserItemInfo());
	        }

            //演出関係:より演出完了共通処理側で（最大好感度光らせ
            if (GameManager.getInstance.demo != null) 
	        {
                // Signalled after both the summary and the items are updated.
                GameManager.getInstance.demo.communicationCompleted(DemoInvokeUtility.DemoKind.HeroPresent);
            };

            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Queues refreshes of heroes, user data and hero summaries.
	    /// </summary>
	    private APIResult AwakenHeroMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<AwakenHeroRcvMessage>(_msg.Body);

            //仲間リストと通貨量の通信
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);

	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Builds one summary for every character in the master data. Example: with master heroes
	    /// A, B and C and a reply holding only B, A and C get default summaries and B gets the
	    /// server's data. Reply entries whose hero is not in the master are dropped.
	    /// </summary>
	    private APIResult GetHeroSummaryMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        var msg = JsonUtility.FromJson<GetHeroSummaryRcvMessage>(_msg.Body);

            //マスタと比較して、仲間が存在しない場合はデフォルトデータを入れておく
	        var dicHeroSummary = new Dictionary<string, UserHeroSummaryInfo>();
	        foreach (var heroid in GameManager.getInstance.master.dicCharacterInfo.Keys)
	        {
	            // A linear search of the reply for each master hero, so the cost grows with the
	            // master size times the reply size.
	            var summary = msg.HeroSummary.FirstOrDefault(hs => hs.HeroID == heroid);
	            UserHeroSummaryInfo info = summary == null ? new UserHeroSummaryInfo(heroid) : summary.ToUserSummaryHeroInfo();
	            dicHeroSummary.Add(heroid, info);
	        }

	        // Replaces the whole summary dictionary at once.
	        GameManager.getInstance.user.dicUserHeroSummaryInfo = dicHeroSummary;

            //全仲間リストと競合する部分で最優先
            if (GameManager.getInstance.demo != null) 
            {
	            GameManager.getInstance.demo.communicationCompleted(DemoInvokeUtility.DemoKind.NewHero);
	        }

            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Only parses the body; no user state is changed here.
	    /// </summary>
	    private APIResult GetGiftDataMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetGiftDataRcvMessage msg = JsonUtility.FromJson<GetGiftDataRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Queues six refreshes so opened gifts show up in currency, items, equipment, heroes,
	    /// souls and summaries.
	    /// </summary>
	    private APIResult OpenGiftMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        OpenGiftRcvMessage msg = JsonUtility.FromJson<OpenGiftRcvMessage>(_msg.Body);

            //プレゼントボックス受領:通貨とアイテムと武具＆缶万獣の通信を
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroSoulList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);

	        return new APIResult (msg);
		}

	    private APIResult GetNewsListMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetNewsListRcvMessage msg = JsonUtility.FromJson<GetNewsListRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult GetNewsDetailMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetNewsDetailRcvMessage msg = JsonUtility.FromJson<GetNewsDetailRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Marking news as read refreshes user data only.
	    /// </summary>
	    private APIResult ReadNewsMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        ReadNewsRcvMessage msg = JsonUtility.FromJson<ReadNewsRcvMessage>(_msg.Body);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// Queues GetGiftData so the gift list is fetched again.
	    /// </summary>
	    private APIResult GetLoginbonusMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        LoginBonusRcvMessage msg = JsonUtility.FromJson<LoginBonusRcvMessage>(_msg.Body);

            //リストの再通信
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetGiftData);
	        return new APIResult(msg);
	    }

	    private APIResult GetShopItemMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetShopItemRcvMessage msg = JsonUtility.FromJson<GetShopItemRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    /// <summary>
	    /// The body is not parsed. Queues six refreshes and returns an empty result.
	    /// </summary>
	    private APIResult SendItemBuyMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
            //通貨、アイテム、武具、仲間の所持数チェック
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroSoulList);
	        APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);

	        return new APIResult();
	    }

	    /// <summary>
	    /// Only parses the body; no local state is changed here.
	    /// </summary>
	    private APIResult GetCurrentPurchaseTransactionMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetCurrentPurchaseTransactionRcvMessage msg = JsonUtility.FromJson<GetCurrentPurchaseTransactionRcvMessage>(_msg.Body);
            return new APIResult(msg);
	    }

	    /// <summary>
	    /// Start, cancel, cancel-all, commit and receipt-check all parse PurchaseRcvMessage and
	    /// only wrap it; none of them changes local state.
	    /// </summary>
	    private APIResult StartPurchaseMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        PurchaseRcvMessage msg = JsonUtility.FromJson<PurchaseRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult CancelPurchaseMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        PurchaseRcvMessage msg = JsonUtility.FromJson<PurchaseRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult CancelAllPurchaseMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        PurchaseRcvMessage msg = JsonUtility.FromJson<PurchaseRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult CommitPurchaseMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        PurchaseRcvMessage msg = JsonUtility.FromJson<PurchaseRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult CheckReceiptMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        PurchaseRcvMessage msg = JsonUtility.FromJson<PurchaseRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult GetSupportInfoMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        GetSupportInfoRcvMessage msg = JsonUtility.FromJson<GetSupportInfoRcvMessage>(_msg.Body);
	        return new APIResult(msg);
	    }

	    private APIResult FooBarMessageProc(WebSocketAPIClient _client, RcvMessage _msg)
	    {
	        return new APIResult();
	    }
	}
}
