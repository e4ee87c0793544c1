/*
 * Runs the title screen. Start shows the version, sets up the UI layer set and camera, and picks
 * one of two demo timelines depending on whether a UUID is stored; it then launches startMain.
 * startMain waits for the front UI, starts the scene, plays the title BGM and wires the buttons
 * through startTitleControll. The next button makes a user without a UUID accept the terms first,
 * then NextState runs onNextStage. onNextStage calls the initial APIs and routes by main tutorial
 * status, either to TutorialHub or to MyPageMap after an asset download. Opening any dialog
 * disables all three buttons through enableButton, and each dialog's cancel or close path turns
 * them back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lambda;
using UnityEngine.Playables;
using Lambda.UGUILibrary;
using Lambda.Net;

public class TitleMain : MonoBehaviour
{
    /// <summary>
    /// 次へ進むボタン.
    /// </summary>
    public Button m_nextButton = null;

    /// <summary>
    /// キャッシュ削除ボタン.
    /// </summary>
    public Button m_cacheButton = null;

    /// <summary>
    /// 引き継ぎボタン.
    /// </summary>
    public Button m_migrationButton = null;

    /// <summary>
    /// ダイアログ置き場.
    /// </summary>
	public Transform _dialogPanel = null;

	/// <summary>
	/// UIカメラ.
	/// </summary>
	public Camera m_UICamera = null;

    /// <summary>
    /// 初期化完了.
    /// </summary>
    [Header("Title Progless")]
    [SerializeField]
	bool m_initComplete = false;

    /// <summary>
    /// 起動エラー.
    /// </summary>
    [SerializeField]
	bool m_isError = false;

    /// <summary>
    /// スタートタップ中.
    /// </summary>
    [SerializeField]
	bool m_isStartTouch = false;


    //---------------------------------------------------------------
    // タイムラインコントロール.
    //---------------------------------------------------------------

    /// <summary>
    /// タイトルタップ・スタートコントロール.
    /// </summary>
    [Header("TimeLine")]
	public TitleTapStartController m_ttsc = null;

	public PlayableDirector m_tapDirector = null;

    /// <summary>
    /// The demo that is actually played; Start always overwrites any Inspector value with m_opDemo
    /// or m_opDemo2.
    /// </summary>
    [SerializeField]
    private TimeLineDemoController _playDemo = null;
	/// <summary>
	/// Played when a UUID is already stored; deactivated in Start when none is.
	/// </summary>
	public TimeLineDemoController m_opDemo = null;

	/// <summary>
	/// Played when no UUID is stored, together with the tap text being forced visible.
	/// </summary>
	public TimeLineDemoController m_opDemo2 = null;

	/// <summary>
	/// CanvasScalerの対象.
	/// </summary>
	[Header("Canvas Scaler Target")]
	public List<CanvasScaler> m_CanvasScalerTarget;

	/// <summary>
	/// Hidden by NextState as soon as the start tap is accepted.
	/// </summary>
	[Header("Tap text")]
	public TextMeshProUGUI m_tapText = null;

	/// <summary>
	/// Versionテキスト.
	/// </summary>
	[Header("Version")]
	public TextMeshProUGUI m_versionText = null;

	/// <summary>
	/// 初期化完了.
	/// </summary>
	public bool initComplete
	{
		get { return m_initComplete; }
		set { m_initComplete = value; }
	}

	/// <summary>
	/// 起動エラー.
	/// </summary>
	public bool isError
	{
		get { return m_isError; }
		set { m_isError = value; }
	}

	/// <summary>
	/// スタートタップ中.
	/// </summary>
	public bool isStartTouch
	{
		get { return m_isStartTouch; }
		set { m_isStartTouch = value; }
	}

	//---------------------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	void Start()
	{
		m_versionText.text = string.Format("Ver. {0}", Lambda.SystemInfo.AppVersion);		// バージョン表記.

		// UIレイヤーセットの初期化.
		GameManager.getInstance.UI.initScene(null);

		// UIカメラ登録.
		GameManager.getInstance.UICamera = m_UICamera;

		// Resets loading state before onNextStage later calls ShowLoading and CloseLoading.
		APIManager.instance.ResetLoading();

		// UUIDチェック
		string uuid = UserInfo.GetUUID();

		// A null or empty UUID counts as a first launch: the alternate demo is chosen, the install
		// event is tracked, and the same check at click time decides whether the terms dialog is
		// required.
		if ( string.IsNullOrEmpty( uuid ) )
		{
			// 引き継ぎ画面表示
			_playDemo = m_opDemo2;
			m_ttsc.isViewTapText = true;
			// m_opDemo is deactivated so that only the chosen demo object stays active.
			m_opDemo.gameObject.SetActive( false );

			// Trackグロースオープン
			TrackingSDKManager.setInstalled();
		}
		else
		{
			_playDemo = m_opDemo;
		}

		// Activated whatever its Inspector state, before init is called on it.
		_playDemo.gameObject.SetActive( true );

		// インスタンス生成
		_playDemo.init();

		// SEプリロード
		SoundManager.getInstance.preloadSE( SE.OK );
		SoundManager.getInstance.preloadSE( SE.CANCEL );
		SoundManager.getInstance.preloadSE( SE.TAP_TITLE );

		// main.
		StartCoroutine( startMain() );

	}

	/// <summary>
	/// メイン.
	/// </summary>
	/// <returns>The main.</returns>
	private IEnumerator startMain()
	{
		// フロントレイヤーセットの初期化完了を待って
		while( GameManager.getInstance.UI.isFrontInitialize == false )
			yield return null;

		// UIレイヤーセットの開始処理開始.
		GameManager.getInstance.UI.startScene(null);

		// UIレイヤーセットの開始処理が未完了なら1フレーム待つ.
		if( GameManager.getInstance.UI.isStartComplete == false )
			yield return null;

		// The title BGM starts only after the UI layer set has gone through its start step.
		SoundManager.getInstance.playBGM( BGM.Title );

		// タップ開始.
		startTitleControll();

    }

    /// <summary>
    /// キャンセル出来るまでの時間はすこし待つ.
    /// </summary>
    IEnumerator startCancellable()
    {
        // For half a second after the listeners are wired, m_isTouch stays false, so the next
        // button ignores taps.
        yield return new WaitForSeconds(0.5f);
        m_isTouch = true;
    }

	/// <summary>
	/// Set only by startCancellable; the next-button listener returns early while this is false.
	/// </summary>
	bool m_isTouch = false;

    /// <summary>
    /// タイトルのタップ操作を開始.
    /// </summary>
    private void startTitleControll()
    {
        // startMain reaches this point, so the demo starts only after the UI scene start.
        _playDemo.play();

        // UnityEvent.AddListener appends a listener, so calling this method a second time would
        // register every handler twice.
        this.m_nextButton.onClick.AddListener( () =>
        {
	        // A tap is accepted only when the tap controller reports IsTapOK and the 0.5 s delay
	        // has passed.
	        if ( !m_ttsc.IsTapOK || !m_isTouch ) return;

            // All buttons are disabled so a repeated tap cannot open a second dialog; the decline
            // and failure paths below turn them back on.
            this.enableButton( false );

            // The UUID is read again at click time rather than reusing the value from Start.
            string uuid = UserInfo.GetUUID();

            // UUIDが空の時
            if ( string.IsNullOrEmpty( uuid ) )
            {
                // Loads the terms text asynchronously; the first callback receives the text, and
                // the second runs if loading fails.
                UIResourceStorage.getInstance().loadText( "terms_of_service", terms =>
                {
                    // The dialog first has a single decline button, whose close callback
                    // re-enables the buttons; the setup callback then adds the agree button.
                    PopupScrollCommon.createDialog_LocalPath( this._dialogPanel, "利用規約", terms, "同意しない", dialog =>
                    {
                        dialog.ChangeLayout_MiddleText( "戦国クロニクルをご利用いただくには\n上記の利用規約に同意していただく必要があります。" );
                        // Agreeing calls NextState and then closes the dialog with no callback.
                        dialog.ChangeDialogType_2Button( () =>
                        {
                            this.NextState();
                            dialog.OnClose( null );
                        }, "同意する");
                    }, () =>
                    {
                        // Declining leaves the title screen as it was, so the buttons are enabled
                        // again.
                        this.enableButton( true );
                    } );
                }, () =>
                {
                    // If the terms fail to load, a mini popup is shown, and dismissing it
                    // re-enables the buttons.
                    DialogUtility.ShowCommmonMiniPopup( this._dialogPanel, "利用規約の読み込みに失敗しました", () =>
                    {
                        this.enableButton( true );
                    } );
                } );
			}
            else
            {
                // A stored UUID skips the terms dialog entirely.
                this.NextState();
            }
        } );

		this.m_cacheButton.onClick.AddListener( () =>
		{
	        if ( !m_ttsc.IsTapOK && !m_isTouch ) return;

            this.enableButton( false );
			// Opens the confirmation on the shared UI dialog; the cache is cleared only after OK.
			this.onStartCacheClear();
		} );

		this.m_migrationButton.onClick.AddListener( () =>
		{
	        if ( !m_ttsc.IsTapOK && !m_isTouch ) return;

            this.enableButton( false );
            this.onStartMigration();
		} );

		// Starts the 0.5 s delay only after all three listeners are in place.
		StartCoroutine( this.startCancellable() );
    }

    /// <summary>
    /// 次へ.
    /// </summary>
    public void NextState()
    {
        // Exposed through isStartTouch to mark that the start tap has been accepted.
        this.m_isStartTouch = true;

		// タップアニメを非表示に.
		m_tapText.gameObject.SetActive( false );
		// Both the scene's own tap text and the controller's tap text are hidden.
		m_ttsc.HideTitleTapText();

		// タップSE.
		SoundManager.getInstance.playSE( SE.TAP_TITLE, -1 );

		StartCoroutine( onNextStage() );
    }

	/// <summary>
	/// キャッシュクリアを押したとき.
	/// </summary>
	void onStartCacheClear()
	{
		// Configures the shared UIDialog from GameManager with texts, a centred body and OK/Cancel
		// actions, then fades it in.
		UIDialog d = GameManager.getInstance.UI.uiDialog;

		d.setHeadString( "キャッシュクリア" );
		d.setMainString( "キャッシュクリアしますか？" );
		d.setMainStringAlignment( TMPro.TextAlignmentOptions.Center );
		d.setOKButtonString( "はい" );
		d.setCancelButtonString( "いいえ" );

		d.setActionOK( () =>
		{
			// OK clears the cache, and Cancel only re-enables the buttons.
			this.doCacheClear();
		} );

		d.setActionCancel( () =>
		{
			this.enableButton(true);
		} );

        d.fadein(null);
	}

	/// <summary>
	/// キャッシュクリア.
	/// </summary>
	void doCacheClear()
	{
		Lambda.MapImageLoader.deleteCacheMapImage();
		// StartCoroutine returns at deleteUpdate's first yield, so the buttons below are
		// re-enabled while the deletion may still be running.
		StartCoroutine(Lambda.ResourceCacheManager.instance.deleteUpdate(false));
		enableButton(true);
	}

    /// <summary>
    /// 引き継ぎをしたとき.
    /// </summary>
    void onStartMigration()
    {
		// The buttons stay disabled until the switch-user dialog reports that it has finished
		// closing.
		var dialog = SwitchUserDialog.create();
		dialog.OnCloseCompleteCallback = () => {
			this.enableButton(true);
		};
    }

	/// <summary>
	/// 引き継ぎを実行
	/// </summary>
    IEnumerator doMigration()
    {
	    // Ends the current UI scene and then reloads the Title scene.
	    GameManager.getInstance.UI.endScene(false);
	    AppManager.getInstance.changeScene("Title", true, null);
        yield return null;
    }

	/// <summary>
	/// ボタン状態変更.
	/// </summary>
	/// <param name="enable">true : 有効, false : 無効.</param>
	private void enableButton(bool enable)
	{
		// All three buttons always change together.
		m_cacheButton.interactable = enable;
		m_migrationButton.interactable = enable;
		m_nextButton.interactable = enable;
	}

	/// <summary>
	/// スタート.
	/// </summary>
	IEnumerator onNextStage()
	{
        // The loading indicator covers the initial API calls and is closed once the tutorial
        // status has been read.
        APIManager.instance.ShowLoading();
		TrackingSDKManager.setSessionEvent();
		string uuid = UserInfo.GetUUID();
		// The second argument is true when no UUID is stored, and the UUID is re-read here after
		// any terms acceptance.
		yield return InitialAPIs.call( true, string.IsNullOrEmpty( uuid ) );
		SoundManager.getInstance.stopBGM(true);

        // Read only after InitialAPIs finishes, so routing uses the state those calls leave
        // behind.
        int userStep = GameManager.getInstance.user.TutorialStatus( TUTORIAL.MAIN );
        APIManager.instance.CloseLoading();
		// Status 0 and the listed in-progress statuses go to TutorialHub; any other value, such as
		// 320, goes on to the download and MyPageMap.
		if ( userStep == 0 )
		{
			// 1. 戦国クロニクルへようこそ 前のアドベンチャー
			GameManager.getInstance.UI.fade.fadeout(() => {
				GameManager.getInstance.UI.endScene(false);
				AppManager.getInstance.changeScene("TutorialHub", true);
			}, -1);

		}
        else if (userStep == 100 ||userStep == 110 || userStep == 200 || userStep == 300 || userStep == 310)
        {
			// Statuses 100, 110, 200, 300 and 310 lead to the same scene change as 0, and
			// TutorialHub dispatches them itself.
			GameManager.getInstance.UI.fade.fadeout(() =>
			{
				GameManager.getInstance.UI.endScene(false);
				AppManager.getInstance.changeScene("TutorialHub", true);
			}, -1);


		}else
        {
            //リソースの一括ダウンロード
            var bop = ResourceManager.instance.DownloadAllAssetBundles();
            // 5 << 20 is 5,242,880 bytes; a download of 12,000,000 bytes prompts and shows
            // "約11MB", because 12,000,000 >> 20 truncates to 11, while 5 MiB or less starts
            // without asking.
            if (bop.totalSize > 5 << 20)
            {
                // Set by the dialog's callback, and the loop below polls it once per frame.
                bool dialogueWait = false;
                DialogUtility.ShowSystemErrorDialog(
                    "ダウンロード確認",
                    string.Format("約{0}MB\nのデータをダウンロードします\nダウンロード中は WiFi 接続を推奨いたします", bop.totalSize >> 20),
                    "確認",
                    (bool _) => { dialogueWait = true; },
                    DialogCommon.Style.Mini
                );

                while(!dialogueWait) yield return null;
            }

            // The download is started before the fade, and the scene change happens inside the
            // fade-out callback.
            bop.startDownload();

            GameManager.getInstance.UI.fade.fadeout(() =>
            {
				// The MyPage BGM is started before the UI scene ends and MyPageMap loads.
				SoundManager.PlayBGM(BGM.MyPage);
				GameManager.getInstance.UI.endScene(false);
				AppManager.getInstance.changeScene ( "MyPageMap", true );
            }, -1 );
			
        }

	}
}
