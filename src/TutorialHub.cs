/*
 * Drives the main tutorial as a loop that reads the TUTORIAL.MAIN status each frame and dispatches
 * on it. Status 0 plays the opening adventure, 100 and 300 set up the two prologue battles and
 * load BattleMain, 110 runs name entry, 200 plays the pre-battle adventure and briefing, and 310
 * plays the post-battle adventure and result. Any other value, including 320, loads MyPageMap.
 * Each step coroutine writes the next status into userTutorialStatus and awaits
 * APICall.SetTutorialStatus, so the next pass of the loop picks up the following step. The steps
 * share GameManager's user and battleManager state and the two prologue episode ids at the bottom.
 */
using System;
using System.Collections;
using Lambda;
using Lambda.UGUILibrary;
using System.Linq;
using Lambda.Net;
using UnityEngine;
public class TutorialHub : MainBase
{
	void Start()
	{
		// The UI layer set is initialised here, and TutorialStepMain waits for it to finish before
		// doing anything else.
		GameManager.getInstance.UI.initScene(null);

		StartCoroutine ( TutorialStepMain () );
        

	}

	/// <summary>
	/// Waits for the front UI, keeps loading shown during UIResourceStorage.firstLoad, starts the
	/// scene, and then runs the dispatch loop.
	/// </summary>
	IEnumerator TutorialStepMain()
	{
		while ( GameManager.getInstance.UI.isFrontInitialize == false )
			yield return null;
		APIManager.instance.ShowLoading();
        yield return UIResourceStorage.getInstance().firstLoad();
        GameManager.getInstance.UI.startScene ( null );

		// Waits at most one frame; there is no loop until the start completes.
		if ( GameManager.getInstance.UI.isStartComplete == false )
			yield return null;
		APIManager.instance.CloseLoading();
        // The loop has no exit of its own; each pass yields a frame, so it runs until this object
        // is destroyed.
        while (true)
        {
            // The status is re-read on every pass, so a value written by a step coroutine chooses
            // the next branch.
            var progress = GameManager.getInstance.user.TutorialStatus( TUTORIAL.MAIN );
            switch ( progress )
            {
                case 0:
                yield return tutorial_1_prolouge_pre();
                break;
                
                case 100:
                {
                    // Status 100 rebuilds episode 1's story info with three unmet missions and
                    // loads BattleMain directly, the same battle setup tutorial_1_prolouge_pre
                    // ends with.
                    var info = new OnProgressStoryInfo();
                    info.onTutorial = 1;
                    info.episodeId = prologue_episode_id_1;
                    info.onProgress = OnProgressStoryInfo.OnProgress.InResult;
                    info.battleId = prologue_episode_id_1;
                    info.listMissionClear = new System.Collections.Generic.List<bool>{ false, false, false };
                    GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo = info;
                    
                    // 戦国クロニクルへようこそ
                    GameManager.getInstance.battleManager.roomID = string.Empty;
                    GameManager.getInstance.battleManager.battleType = BATTLETYPE.PROLOGUE_1;
                    GameManager.getInstance.battleManager.nowBattleEpisodeID = prologue_episode_id_1;
                    // Prologue 1 always runs under this fixed name; name entry at status 110
                    // clears it.
                    GameManager.getInstance.user.name = "東軍";
                    AppManager.getInstance.changeScene ( "BattleMain" , true );
                }
                break;
                case 110:
                // Status 110 follows the first prologue battle and asks for the player's name.
                yield return tutorial_1_nameentry();
                break;
                
                case 200:
                // Status 200 plays the episode 2 adventure and briefing, and then moves the status
                // to 300.
                yield return tutorial_1_ep1_pre();
                break;

                case 300:
                {
                    // Same as case 100 but for episode 2 and PROLOGUE_2, and without overriding
                    // the user name.
                    var info = new OnProgressStoryInfo();
                    info.onTutorial = 2;
                    info.episodeId = prologue_episode_id_2;
                    info.onProgress = OnProgressStoryInfo.OnProgress.InResult;
                    info.battleId = prologue_episode_id_2;
                    info.listMissionClear = new System.Collections.Generic.List<bool>{ false, false, false };
                    GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo = info;
                    
                    // 長篠の戦い
                    GameManager.getInstance.battleManager.roomID = string.Empty;
                    GameManager.getInstance.battleManager.battleType = BATTLETYPE.PROLOGUE_2;
                    GameManager.getInstance.battleManager.nowBattleEpisodeID = prologue_episode_id_2;
                    AppManager.getInstance.changeScene ( "BattleMain", true );
                }
                break;
                
                case 310:
                // Status 310 plays the post-battle adventure and the scripted result, then ends at
                // 320.
                yield return tutorial_1_ep1_post();
                break;

                default:
                // Any status not listed here, for example 320, ends the tutorial flow at
                // MyPageMap.
                AppManager.getInstance.changeScene ( "MyPageMap", true );
                break;
            }
            yield return null;
        }
	}

    /// <summary>
    /// 戦国クロニクルへようこそ 直前のアドベンチャー
    /// </summary>
    IEnumerator tutorial_1_prolouge_pre()
    {
        // Looks up episode 1's master record and its chapter; both dictionaries are indexed
        // directly, with no existence check.
        var episodeMaster = GameManager.getInstance.master.dicAdvEpisodeInfo[ prologue_episode_id_1 ];
        var chapterMaster = GameManager.getInstance.master.dicAdvChapterInfo[ episodeMaster.chapter_id ];
        var advFinished = false;
        var advController = AdventureController.CreateAdventur();
        
        advController.setSkipEnable( false );
        // Skipping is disabled; the completion callback raises the flag and destroys the adventure
        // object.
        advController.InitStart( chapterMaster, episodeMaster.scenario_1, () => { advFinished = true; GameObject.Destroy( advController.gameObject ); }, false, String.Empty, String.Empty, String.Empty );
        // Polls the flag once per frame until the adventure calls back.
        while ( !advFinished ) { yield return null; }
        advController = null;

        // Sets status 100 locally and then awaits the API call, so case 100 would rebuild this
        // same battle setup.
        GameManager.getInstance.user.userTutorialStatus[ TUTORIAL.MAIN ] = 100;
        yield return APICall.SetTutorialStatus( null, TUTORIAL.MAIN, null );

        // 戦国クロニクルへようこそ
        GameManager.getInstance.battleManager.nowBattleEpisodeID = prologue_episode_id_1;
		GameManager.getInstance.battleManager.roomID = string.Empty;
		GameManager.getInstance.battleManager.battleType = BATTLETYPE.PROLOGUE_1;
        GameManager.getInstance.user.name = "東軍";

        // Runs scenario_1 of episode 2 with the same pattern as the prologue adventure.
        AppManager.getInstance.changeScene ( "BattleMain", true );

        yield break;
    }

    /// <summary>
    /// 長篠の戦い 直前のアドベンチャー
    /// </summary>
    IEnumerator tutorial_1_ep1_pre()
    {
        var episodeMaster = GameManager.getInstance.master.dicAdvEpisodeInfo[ prologue_episode_id_2 ];
        var chapterMaster = GameManager.getInstance.master.dicAdvChapterInfo[ episodeMaster.chapter_id ];
        var advFinished = false;
        var advController = AdventureController.CreateAdventur();
        
        advController.setSkipEnable( false );
        // Same pattern as tutorial_1_prolouge_pre: skipping off, and the callback sets the flag
        // and destroys the controller.
        advController.InitStart( chapterMaster, episodeMaster.scenario_1, () => { advFinished = true; 
        GameObject.Destroy( advController.gameObject ); 
        }, false, String.Empty, String.Empty, String.Empty  );
        while ( !advFinished ) { yield return null; }
        advController = null;

        // ストーリーブリーフィングを出して、作戦に参加させられるように誘導
        advFinished = false;
        var info = new OnProgressStoryInfo();
        info.onTutorial = 2;
        info.episodeId = prologue_episode_id_2;
        info.onProgress = OnProgressStoryInfo.OnProgress.InResult;
        info.battleId = prologue_episode_id_2;
        info.listMissionClear = new System.Collections.Generic.List<bool>{ false, false, false };
		GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo = info;

        // Once the briefing UI has opened, a go-to-battle callback is registered that only raises
        // the flag, so the battle itself is loaded later by case 300.
        UIBriefingControl.createBriefingControl( gameObject, ( jump ) => 
        {
            jump.openUI();
            var control = FindObjectOfType<UIStoryBriefingController>();
            control.setGoBattleCallback( () => 
            {
                // 戦いへを寸止め
                advFinished = true;
            } );
        } );
        while ( !advFinished ) { yield return null; }
        
        // After the briefing, status 300 is saved, so the next loop pass loads the second prologue
        // battle.
        GameManager.getInstance.user.userTutorialStatus[ TUTORIAL.MAIN ] = 300;
        yield return APICall.SetTutorialStatus( null, TUTORIAL.MAIN, null );

        yield break;
    }

    /// <summary>
    /// 駒の移動を行った場合の進行
    /// </summary>
    IEnumerator tutorial_1_ep1_post()
    {
        // Sends the current status before anything changes.
        yield return APICall.SetTutorialStatus( null, TUTORIAL.MAIN, null );

        // 長篠の戦い 直後
        var episodeMaster = GameManager.getInstance.master.dicAdvEpisodeInfo[ prologue_episode_id_2 ];
        var chapterMaster = GameManager.getInstance.master.dicAdvChapterInfo[ episodeMaster.chapter_id ];
        var advFinished = false;
        var advController = AdventureController.CreateAdventur();

        advController.setSkipEnable( false );
        // Plays scenario_2, the after-battle part of episode 2; the flag is raised only by the
        // result screen below, not by the adventure ending.
        advController.InitStart( chapterMaster, episodeMaster.scenario_2, () => 
        { 
            GameObject.Destroy( advController.gameObject ); 


            // ステージクリアしてないよね
            if ( GameManager.getInstance.user.userStoryList.Any( x => x.episodeId == prologue_episode_id_2 ) == false )
            {
                // 登録する
                var userClear = new UserStoryInfo();
                userClear.episodeId = prologue_episode_id_2;
                userClear.isMissionClear1 = false;
                userClear.isMissionClear2 = false;
                userClear.isMissionClear3 = false;
                userClear.isClear = false;
                GameManager.getInstance.user.userStoryList.Add(userClear);
            }


            // Stores -1 as the BATTLE tutorial step.
            TutorialController.instance.saveTutorialStep(Lambda.TUTORIAL.BATTLE, -1);

            // 戦い終了演出を出して敗北しようとする状況を用意
            {
                var info = new OnProgressStoryInfo();
                info.onTutorial = 2;
                info.episodeId = prologue_episode_id_2;
                info.onProgress = OnProgressStoryInfo.OnProgress.InResult;
                info.battleId = prologue_episode_id_2;
                info.listMissionClear = new System.Collections.Generic.List<bool>{ false, false, false };
		        GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo = info;

                // The result type is set to Lose before the result UI is built, so that screen
                // shows a loss.
                GameManager.getInstance.battleManager.resultType = BattleManager.ResultType.Lose;

                // The result UI opens on this object, and its finish callback raises the flag.
                UIBattleResultControl.createBattleResultControl( gameObject, ( jump ) => 
                {
                    jump.openUI();
                    var control = FindObjectOfType<UIBattleResultController>();
                    control.setResultFinishCallback( () => 
                    {
                        // 寸止め
                        advFinished = true;
                    } );
                } );
            }


        }, false, String.Empty, String.Empty, String.Empty );
        // Also waits through the whole result screen, because only its finish callback sets the
        // flag.
        while ( !advFinished ) { yield return null; }
        // Status 320 is not handled by the dispatch loop, so any later pass goes to MyPageMap.
        GameManager.getInstance.user.userTutorialStatus[ TUTORIAL.MAIN ] = 320;
        yield return APICall.SetTutorialStatus( null, TUTORIAL.MAIN, null );

        // Clears the tutorial marker on the story info that was set above.
        GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onTutorial = 0;

        TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Prologue_長篠_Finish);
        TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Prologue_Finished);

        //リソースの一括ダウンロード
        var bop = ResourceManager.instance.DownloadAllAssetBundles();

        while ( GameManager.getInstance.state.state != StateManager.STATE.NONE ) yield return null;
        
        // Unlike the title screen, this confirmation is always shown whatever the size; below 1
        // MiB the shifted value shows as 0 MB.
        bool dialogueWait = false;

        DialogUtility.ShowSystemErrorDialog(
            "ダウンロード確認",
            string.Format("約{0}MB\nのデータをダウンロードします\nダウンロード中は WiFi 接続を推奨いたします", bop.totalSize >> 20),
            "確認",
            (bool _) => { dialogueWait = true; },
            DialogCommon.Style.Mini
        );

        while(!dialogueWait) yield return null;

        // The download starts only after the dialog has been dismissed.
        bop.startDownload();


        SoundManager.PlayBGM(BGM.MyPage);

		// ここから敗北
		GameManager.getInstance.battleManager.roomID = String.Empty;
		// The battle manager is left set to PROLOGUE_2 with an empty room before MyPageMap loads.
		GameManager.getInstance.battleManager.battleType = BATTLETYPE.PROLOGUE_2;
		
        AppManager.getInstance.changeScene ( "MyPageMap", true );
    }

    /// <summary>
    /// 名前入力チュートリアルの進行
    /// </summary>
    IEnumerator tutorial_1_nameentry()
    {
        // Records the end of the first prologue before name entry begins.
        TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Prologue_関ヶ原_Finish);

        // Sends the current status unchanged, then stops the BGM.
        yield return APICall.SetTutorialStatus( null, TUTORIAL.MAIN, null );
        SoundManager.getInstance.stopBGM(true);

        // 名前はとりあえずClearにしておく
        GameManager.getInstance.user.name = string.Empty;

        // 名前を決めさせる
        bool isDone = false;
        UINameEntryPopup popup = null;
        // The creation callback stores the popup and raises isDone, and the popup is configured
        // only after that.
        var callback = new System.Action<UINameEntryPopup>( ( _popup ) => 
        { 
            isDone = true; 
            popup = _popup;
        } );

        // The popup is parented under the front canvas found beneath commonLayerSet.
        Transform go = commonLayerSet.transform.Find( "UIFrontCanvas" );
        yield return UINameEntryPopup.createInstance( go.transform, callback );
        while ( !isDone ) { yield return null; }

        popup.title.text = "名前を教えてください";
        // The 10-character limit shown here matches the length check in the error message below.
        popup.limitText.text = string.Format("最大{0}文字\n名前はゲーム中に変更できます", 10);

        // The decide button stays disabled until onEndEdit receives non-empty input.
        popup.decideButton.interactable = false;
        popup.changeDecideButtonTextColor( popup.decideButton.interactable );

        bool registed = false;
        // The popup hides while dialogs are shown and reappears whenever a dialog path asks the
        // player to re-enter.
        popup.decideButton.onClick.AddListener( () => 
        { 
            var name = popup.inputText.text;
            popup.gameObject.SetActive( false );
            // When checkNGWord returns true, the name is rejected: an 11-character name gets the
            // "too long" message, and anything else gets the "invalid characters" message.
            if ( Util.checkNGWord( name, true ) == true )
            {
                DialogUtility.ShowSystemErrorDialog(
                    "名前設定エラー",
                    name + "\n" + ( name.Length > 10 ? "名前が長すぎます" : "不正な文字列が含まれます"),
                    "再入力",
                    flag => { popup.gameObject.SetActive( true ); },
                    DialogCommon.Style.Mini | DialogCommon.Style.text_center
                );
            }
            else
            {
                // "Yes" saves the profile; "No" shows the popup again unchanged.
                DialogUtility.ShowSystemErrorDialog(
                    "確認",
                    string.Format("{0}\nこの名前で設定します。よろしいですか", name),
                    "はい",
                    flag => 
                    {
                        // On success, dismissing the completion dialog sets registed; on failure,
                        // the popup is shown again for another try.
                        StartCoroutine( saveProfile( name, f => 
                        { 
                            if ( f == true ) 
                                DialogUtility.ShowSystemErrorDialog(
                                    "設定完了",
                                    string.Format("名前を\n{0}\nで設定しました", name),
                                    "確認",
                                    _ => { registed = true; },
                                    DialogCommon.Style.Mini | DialogCommon.Style.text_center
                                );
                            else
                                DialogUtility.ShowSystemErrorDialog(
                                    "名前設定エラー",
                                    "設定に失敗しました",
                                    "再入力",
                                    _ => { popup.gameObject.SetActive( true ); },
                                    DialogCommon.Style.Mini | DialogCommon.Style.text_center
                                );
                        } ) );
                    },
                    "いいえ",
                    flag => { popup.gameObject.SetActive( true ); },
                    DialogCommon.Style.Mini | DialogCommon.Style.text_center
                );
            }
            
        } );

        // Tapping the field clears the shown text and focuses the hidden input field.
        popup.tapField.onClick.AddListener( () => 
        {
            popup.inputText.text = String.Empty;
            popup.inputField.ActivateInputField();
        } );
        
        // An empty edit brings back the placeholder and disables decide; otherwise the text is
        // mirrored and decide is enabled, and the button colour follows the state.
        popup.inputField.onEndEdit.AddListener( ( inputFieldText ) => 
        {
            if ( inputFieldText == String.Empty )
            {
                popup.inputText.text = "タップで入力";
                popup.decideButton.interactable = false;
            }
            else
            {
                popup.inputText.text = inputFieldText;
                popup.decideButton.interactable = true;
            }
            popup.changeDecideButtonTextColor( popup.decideButton.interactable );
        } );

        while ( registed == false ) yield return null;

        // Status 200 is saved only after registration, so the next loop pass plays the episode 2
        // adventure.
        GameManager.getInstance.user.userTutorialStatus[ TUTORIAL.MAIN ] = 200;
        yield return APICall.SetTutorialStatus( null, TUTORIAL.MAIN, null );
        yield break;
    }

    /// <summary>
    /// Sets the new name locally before calling UpdateProfil, restores the old name if the result
    /// is an error, and passes the success flag to _callback.
    /// </summary>
    IEnumerator saveProfile( string name, System.Action<bool> _callback )
    {
        var userGameInfo = GameManager.getInstance.user;
        // Keeps the previous name so a failed update can put it back.
        var backup = userGameInfo.userInfo.userName;
        userGameInfo.userInfo.userName = name;

        bool isError = false;
        UnityEngine.Events.UnityAction<APIResult> _finishCallback = ( _result ) =>
        {
            isError = _result.isError;
            if ( isError )
            {
                userGameInfo.userInfo.userName = backup;
            }
        };

        yield return APICall.UpdateProfil( _finishCallback );
        
        _callback?.Invoke( !isError );
    }
    
    /// <summary>
    /// The two prologue episode ids are also used as the battle ids in the story info above.
    /// </summary>
    static string prologue_episode_id_1 = "EP_01000101";
    static string prologue_episode_id_2 = "EP_01000102";
}
