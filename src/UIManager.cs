/*
 * Keeps the shared UI pieces (fade, dialogs, loading icon, HUD manager, headers, footers, banner)
 * and drives each scene's UI lifecycle. initScene creates a fade when none exists, startScene
 * fades in and runs the one-shot callback registered for that scene through SetSceneInitFinished,
 * and endScene drops the fade. setTransion looks a menu key up in m_dicMenu, fades out every
 * active UI-tagged object, sets the game state to UI and instantiates the new prefab under a layer
 * set. The interactable and invisible helpers toggle CanvasGroup settings on the pieces read back
 * through GameManager.getInstance.UI.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// UI 매니저 클래스
	/// </summary>
	public class UIManager
	{
		/// <summary>
		/// Created by initScene and released by endScene; startScene uses whether it is null to
		/// decide between waiting for a fade-in and completing at once.
		/// </summary>
		private Fade m_fade;
		/// <summary>
		/// True only between a finished initScene and the next checkFrontSideUIDestroy, which uses
		/// it to decide whether the front-side dialogs and loading icon are destroyed.
		/// </summary>
		private bool m_isFrontInitialize;
		/// <summary>
		/// Stays false while a fade-in runs and becomes true from the fade's completion callback,
		/// so callers polling isStartComplete wait for the fade to end.
		/// </summary>
		private bool m_bStartComplete;

		private UIDialog m_uiDialog;
		private UIDialog m_uiConnctionFaildDialog;
		private LoadingIcon m_loading;
		private HUDManager m_HudManager;
        private MyPageMapMain m_myPageMapMain;
		private UIBattleHeader m_uiBattleHeader;
		private UIBattleFooter m_uiBattleFooter;
        private UICommonHeader m_uiCommonHeader;
        private UIMyPageFooter m_uiMyPageFooter;
        private UIMapFooter m_uiMapFooter;
        private UIBackButton m_uiBackButton;
        private UIMyPageBunner m_uiMyPageBunner;
        private UIActorSquadInfo m_uiActorSquadInfo;

		/// <summary>
		/// 씬 초기화 후 호출될 Action
		/// </summary>
		private Dictionary<string, System.Action> sceneInitCompleteActionDict;
        
        /// <summary>
        /// Menu key to MenuInfo table read by setTransion(string); keys missing here cannot be
        /// opened by key. menuName feeds the repeated-open check and path is the Resources path the
        /// prefab is loaded from.
        /// </summary>
        private Dictionary<string, MenuInfo> m_dicMenu = new Dictionary<string, MenuInfo>() {
            {"test1" , new MenuInfo(){menuKey = "test1" ,menuName = "Sample1" ,path = "Prefabs/UI/SampleUI1" }},
			{"SimpleBattle" , new MenuInfo(){menuKey = "SimpleBattle" ,menuName = "SimpleBattle" ,path = "Prefabs/UI/test/UISimpleBattle" }},
			{"SimpleBattle2" , new MenuInfo(){menuKey = "SimpleBattle2" ,menuName = "SimpleBattle2" ,path = "Prefabs/UI/test/UISimpleBattle2" }},
			{"SimpleFacility" , new MenuInfo(){menuKey = "SimpleFacility" ,menuName = "SimplaeFacility" ,path = "Prefabs/UI/test/UISimpleFacility" }},
			{"MilitaryBase" , new MenuInfo(){menuKey = "MilitaryBase" ,menuName = "MilitaryBase" ,path = "Prefabs/UI/Battle/UIMilitaryBase" }},
			{"ShopBase" , new MenuInfo(){menuKey = "ShopBase" ,menuName = "ShopBase" ,path = "Prefabs/UI/Shop/UIShopBase" }},
			{"BlackSmithBase" , new MenuInfo(){menuKey = "BlackSmithBase" ,menuName = "BlackSmithBase" ,path = "Prefabs/UI/BlackSmith/UIBlackSmithBase" }},
            {"FacilityUpgradeBase" , new MenuInfo(){menuKey = "FacilityUpgradeBase" ,menuName = "FacilityUpgradeBase" ,path = "Prefabs/UI/FacilityUpdate/UIFacilityUpgradeBase" }},
            {"StoryBase" , new MenuInfo(){menuKey = "StoryBase" ,menuName = "StoryBase" ,path = "Prefabs/UI/Story/UIStoryBase" }},
            {"BriefingBase" , new MenuInfo(){menuKey = "BriefingBase" ,menuName = "BriefingBase",path = "Prefabs/UI/Story/UIBriefingBase"}},
            {"BattleResultBase" , new MenuInfo(){menuKey = "BattleResultBase" ,menuName = "BattleResultBase",path = "Prefabs/UI/Story/UIBattleResultBase"}},
            {"MenuBase" , new MenuInfo(){menuKey = "MenuBase" ,menuName = "MenuBase" ,path = "Prefabs/UI/Menu/UIMenuBase"}},
            {"HeroBase" , new MenuInfo(){menuKey = "HeroBase" , menuName = "HeroBase", path = "Prefabs/UI/Hero/UIHeroBase"}},
            {"NetworkBattleBase" , new MenuInfo(){menuKey = "NetworkBattleBase" , menuName = "NetworkBattleBase", path = "Prefabs/UI/Battle/UINetworkBattleBase"}},
            {"GachaTopBase" , new MenuInfo(){menuKey = "GachaTopBase" , menuName = "GachaTopBase", path = "Prefabs/HUD/commonUi/UIGachaTop"}},
			{"GiftBase" , new MenuInfo(){ menuKey = "GiftBase", menuName = "GiftBase", path = "Prefabs/UI/Gift/UIGiftBase"} },
			{"NewsBase" , new MenuInfo(){ menuKey = "NewsBase", menuName = "NewsBase", path = "Prefabs/UI/News/UINewsBase"} },
        };

        /// <summary>
        /// 생성자
        /// </summary>
        public UIManager()
		{
			// With no fade, startScene called before any initScene marks the start complete
			// immediately.
			m_fade = null;
		}
		/// <summary>
		/// 씬 초기화
		/// </summary>
		/// <param name="parentFadeCanvas"></param>
		public void initScene( Canvas parentFadeCanvas = null )
		{
			// Cleared first and set again only at the end, so isFrontInitialize reads false while
			// initialization is still running.
			m_isFrontInitialize = false;

			// The check reads the fade exposed through GameManager's UI, so an existing fade is
			// kept and m_fade is only assigned when that one is null.
			if( GameManager.getInstance.UI.fade == null )
			{
				// parentFadeCanvas defaults to null, and that value is passed to Fade.init
				// unchanged.
				m_fade = Fade.init( parentFadeCanvas );
			}

				
			// Tag Setting.
			AppManager.getInstance.addScene( "Front", true );

			m_isFrontInitialize = true;
		}
		/// <summary>
		/// Canvas Active( On ) 후, 호출된다.
		/// </summary>
		public void startScene( string sceneName = null )
		{
			// Reset on every call so a second startScene waits for its own fade-in again.
			m_bStartComplete = false;

			if( m_fade != null )
			{
				// Completion is set inside the fade-in callback, so isStartComplete turns true
				// only once the fade has finished.
				m_fade.fadein( () =>
				{
					m_bStartComplete = true;
				} );
			}
			else
			{
				m_bStartComplete = true;
			}

			// Runs only when SetSceneInitFinished registered this exact name earlier; it runs in
			// the same call that starts the fade, not after the fade ends.
			if( !string.IsNullOrEmpty( sceneName ) && sceneInitCompleteActionDict != null && sceneInitCompleteActionDict.ContainsKey( sceneName ) )
			{
				if( sceneInitCompleteActionDict[ sceneName ] != null )
				{
					// A registered null action is skipped here but still leaves its key in the
					// dictionary.
					sceneInitCompleteActionDict[ sceneName ]();
				}

				// The entry is set to null instead of removed, making the callback one-shot: a
				// later startScene with the same name finds the key, sees null and does nothing
				// until SetSceneInitFinished registers again.
				sceneInitCompleteActionDict[ sceneName ] = null;
			}
		}

		/// <summary>
		/// 씬 종료
		/// </summary>
		/// <param name="destroyFade"></param>
		public void endScene( bool destroyFade = true )
		{

			if( m_fade != null )
			{
				// With destroyFade false the fade object stays in the scene, but this manager no
				// longer holds it, so a later startScene completes without waiting for a fade.
				if( destroyFade )
				{
					GameObject.Destroy( m_fade.gameObject );
				}

				m_fade = null;
			}
		}
        /// <summary>
        /// CommonHeader를 비활성화(대화하기 1531 선택 용도)
        /// </summary>
        /// <param name="isInteractable">false : 비활성화!</param>
        public void setInteractableCommonHeader(bool isInteractable)
        {
            // Each interactable helper does nothing when the piece is not registered; when it is,
            // its GameObject must carry a CanvasGroup, since GetComponent returns null otherwise
            // and the assignment throws.
            UICommonHeader tag_commonHeader = GameManager.getInstance.UI.uiCommonHeader;
            if (tag_commonHeader != null)
            {
                CanvasGroup tag_commonHeaderCanvasGroup = tag_commonHeader.GetComponent<CanvasGroup>();
                // Only interactable changes; alpha is left as is, so the header stays visible but
                // does not react to input.
                tag_commonHeaderCanvasGroup.interactable = isInteractable;
            }
        }
        /// <summary>
        /// MyPageFooter를 비활성화(대화하기 1531 선택 용도)
        /// </summary>
        /// <param name="isInteractable">false : 비활성화!</param>
        public void setInteractiveMypageFooter(bool isInteractable)
        {
            UIMyPageFooter tag_myPageFooter = GameManager.getInstance.UI.uiMyPageFooter;
            if (tag_myPageFooter != null)
            {
                CanvasGroup tag_myPageFooterCanvasGroup = tag_myPageFooter.GetComponent<CanvasGroup>();
                tag_myPageFooterCanvasGroup.interactable = isInteractable;
            }
        }
        /// <summary>
        /// backButton을 비활성화(대화하기 1531 선택 용도)
        /// </summary>
        /// <param name="isInteractable">false : 비활성화!</param>
        public void setInteractableBackButton(bool isInteractable)
        {
            UIBackButton tag_backButton = GameManager.getInstance.UI.uiBackButton;
            if (tag_backButton != null)
            {
                CanvasGroup tag_backButtonCanvasGroup = tag_backButton.GetComponent<CanvasGroup>();
                tag_backButtonCanvasGroup.interactable = isInteractable;
            }
        }
        /// <summary>
        /// mapFooter을 비활성화(전략맵 Test용)
        /// </summary>
        /// <param name="isInteractable">false : 비활성화!</param>
        public void setInteractableMapFooter(bool isInteractable)
        {
            UIMapFooter tag_mapFooter = GameManager.getInstance.UI.uiMapFooter;
            if (tag_mapFooter != null)
            {
                CanvasGroup tag_mapFooterCanvasGroup = tag_mapFooter.GetComponent<CanvasGroup>();
                tag_mapFooterCanvasGroup.interactable = isInteractable;
            }
        }
        /// <summary>
        ///  HUD를 Interactable 시킴
        /// </summary>
        /// <param name="isInteractable">true 면 활성화</param>
        public void setInteractableHUD(bool isInteractable)
        {
            // Works on the HUD root through GameManager.HudTransform rather than a field of this
            // manager; the same CanvasGroup requirement applies.
            RectTransform hudRect = GameManager.getInstance.HudTransform;
            if (hudRect != null)
            {
                CanvasGroup hudCanvasGroup = hudRect.GetComponent<CanvasGroup>();
                hudCanvasGroup.interactable = isInteractable;
            }
        }
        /// <summary>
        /// commonHeader를 Invisible Alpha 값으로 조정
        /// </summary>
        /// <param name="isInvisible">true면 Alpha 0 </param>
        public void invisible_CommonHeader(bool isInvisible)
        {
            // Maps the flag to a pair: true gives alpha 0 with interactable false, false gives
            // alpha 1 with interactable true. The object stays active throughout; the other
            // invisible helpers below use the same mapping.
            float tag_alpha = 1;
            if (isInvisible)
                tag_alpha = 0;
            
            UICommonHeader tag_commonHeader = GameManager.getInstance.UI.uiCommonHeader;
            if (tag_commonHeader != null)
            {
                CanvasGroup tag_commonHeaderCanvasGroup = tag_commonHeader.GetComponent<CanvasGroup>();
                tag_commonHeaderCanvasGroup.alpha = tag_alpha;
                tag_commonHeaderCanvasGroup.interactable = !isInvisible;
            }
        }
        /// <summary>
        /// mypageFooter를 Invisible시킴
        /// </summary>
        /// <param name="isInvisible">true면 안보임</param>
        public void invisible_mypageFooter(bool isInvisible)
        {
            float tag_alpha = 1;
            if (isInvisible)
                tag_alpha = 0;

            UIMyPageFooter tag_myPageFooter = GameManager.getInstance.UI.uiMyPageFooter;
            if (tag_myPageFooter != null)
            {
                CanvasGroup tag_myPageFooterCanvasGroup = tag_myPageFooter.GetComponent<CanvasGroup>();
                tag_myPageFooterCanvasGroup.alpha = tag_alpha;
                tag_myPageFooterCanvasGroup.interactable = !isInvisible;
            }
        }
        /// <summary>
        /// backButton를 Invisible시킴
        /// </summary>
        /// <param name="isInvisible">true면 안보임</param>
        public void invisible_backButton(bool isInvisible)
        {
            float tag_alpha = 1;
            if (isInvisible)
                tag_alpha = 0;

            UIBackButton tag_backButton = GameManager.getInstance.UI.uiBackButton;
            if (tag_backButton != null)
            {
                CanvasGroup tag_backButtonCanvasGroup = tag_backButton.GetComponent<CanvasGroup>();
                tag_backButtonCanvasGroup.alpha = tag_alpha;
                tag_backButtonCanvasGroup.interactable = !isInvisible;
            }
        }
        /// <summary>
        /// mapFooter를 Invisible시킴
        /// </summary>
        /// <param name="isInvisible">true면 안보임</param>
        public void invisible_mapFooter(bool isInvisible)
        {
            float tag_alpha = 1;
            if (isInvisible)
                tag_alpha = 0;

            UIMapFooter tag_mapFooter= GameManager.getInstance.UI.uiMapFooter;
            if (tag_mapFooter != null)
            {
                CanvasGroup tag_mapFooterCanvasGroup = tag_mapFooter.GetComponent<CanvasGroup>();
                tag_mapFooterCanvasGroup.alpha = tag_alpha;
                tag_mapFooterCanvasGroup.interactable = !isInvisible;
            }
        }
        /// <summary>
        /// mypageBunner를 Invisible시킴
        /// </summary>
        /// <param name="isInvisible">true면 안보임</param>
        public void invisible_mypageBunner(bool isInvisible)
        {
            float tag_alpha = 1;
            if (isInvisible)
                tag_alpha = 0;

            UIMyPageBunner tag_bunner = GameManager.getInstance.UI.uiMyPageBunner;
            if (tag_bunner != null)
            {
                CanvasGroup tag_bunnerCanvasGroup = tag_bunner.GetComponent<CanvasGroup>();
                tag_bunnerCanvasGroup.alpha = tag_alpha;
                tag_bunnerCanvasGroup.interactable = !isInvisible;
            }
        }
        /// <summary>
        /// HUD를 Invisible 시킴
        /// </summary>
        /// <param name="isInvisible">true면 안보임</param>
        public void invisible_HUD(bool isInvisible)
        {
            // Unlike the other invisible helpers this deactivates the whole HUD object, which also
            // hides every map icon that createIcon parented under HudTransform.
            RectTransform hudRect = GameManager.getInstance.HudTransform;
            if (hudRect != null)
            {
                hudRect.gameObject.SetActive(!isInvisible);
            }
        }

        /// <summary>
        /// 트렌지션 UI 및 전환을 위한 기본함수
        /// </summary>
        /// <param name="menukey"> 열려고하는 UI Key </param>
        /// <param name="createfunc"> 실제 UI Prefab이 생성되었을 때 호출될 Action</param>
        /// <param name="fadeinfunc"> UI fadein complete 시 호출됨</param>
        /// <returns></returns>
        public bool setTransion(string menukey, System.Action<GameObject> createfunc = null, System.Action fadeinfunc = null, LayerSet layerset = null)
        {
            // An unknown key returns false without closing any UI or changing state.
            if( m_dicMenu.ContainsKey( menukey ) )
            {
				// Same UI 연타 방지
				if( GameManager.getInstance.state.state == StateManager.STATE.UI 
					&& UIController.isAlreadyUI( m_dicMenu[ menukey ].menuName ) )
				{
					// Blocks opening the same menu twice while the state is already UI and a
					// controller with this menuName is present, so repeated taps create no
					// duplicate.
					return false;
				}

                setTransion(m_dicMenu[menukey], createfunc, fadeinfunc , layerset);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 트렌지션 UI 및 전환을 위한 기본함수
        /// 해당 Info에 대한 UI를 Create.
        /// </summary>
        /// <param name="menuinfo"> ScriptableObject 형태로 UI 정보값 </param>
        /// <param name="createfunc">실제 UI Prefab이 생성되었을 때 호출될 Action</param>
        /// <param name="fadeinfunc"> UI fadein complete 시 호출됨</param>
        /// <param name="layerset"> UI 생성을 위한 레이어셋 (null 이면 default 헤더있는 레이어셋)</param>
        /// <returns></returns>
        public bool setTransion(MenuInfo menuinfo, System.Action<GameObject> createfunc = null, System.Action fadeinfunc = null , LayerSet layerset = null )
        {
            // Both flags start true and keep that value in this method, so previous UI is always
            // closed and the early return below is not taken.
            bool isTransionSuccess = true;      //TransionUI 호출 성공.
            bool isRemovePrevUI = true;         //TransionUI 호출 전, 생성된 UI 제거.

            // An invalid MenuInfo returns false before anything is closed or the state changes.
            if (!checkMenuInfo(menuinfo))
                return false;

            if (isRemovePrevUI)                 //TransionUI 호출 이전에 UI를 닫는다.
            {   //Hud icon 제거 > UI닫히면서 각자 icon 설정 필요함
                // Old UI only begins fading out here, while the new prefab is created later in
                // this same call, so the old and new UI can briefly coexist.
                removePrevUI(null);
            }

            if (!isTransionSuccess)             //Transion UI 세팅에 실패 - 종료.
                return false;

            //설정된 레이어셋이 존재하면 해당 레이어셋 사용, 없으면 null일 것. 일단 default 설정
            LayerSet lLayerSet = null;
            // Without a supplied layer set the default from LayerSet.getLayerSet is used.
            if (layerset == null)
                lLayerSet = LayerSet.getLayerSet();
            else
                lLayerSet = layerset;

            // Set before creation so canOpenUI and the repeated-open check see the UI state even
            // when the prefab is created elsewhere.
            GameManager.getInstance.state.setState(StateManager.STATE.UI);
            //자체적으로 팝업까지 관리하는 경우
            if (menuinfo.isCYourself)
            {
                // Menus flagged isCYourself stop here with true after the old UI is closed and the
                // state set; no prefab is created by this method.
                return true;
            }

            //AssetBundle 아닌경우
            if (Util.isNullOrEmpty(menuinfo.assetBundleName))
            {
                // Only path-based menus are instantiated; when assetBundleName is set nothing is
                // created here yet the method still returns true.
                GameObject go = (GameObject)Resources.Load(menuinfo.path);
                GameObject inst_go = MonoBehaviour.Instantiate(go) as GameObject;

                UIController lIUIController = inst_go.GetComponent<UIController>();

                // PANEL controllers go under the "UIPanel" parent and CANVAS ones under
                // "UICanvas"; any other arrange value leaves the instance at the scene root.
                if (lIUIController.m_arrange == UIController.UIARRANGE.PANEL)
                    inst_go.transform.SetParent(lLayerSet.getParentCanvasPanel( "UIPanel" ).transform, false);
                else if (lIUIController.m_arrange == UIController.UIARRANGE.CANVAS)
                    inst_go.transform.SetParent(lLayerSet.getParentCanvas( "UICanvas" ).transform, false);
                // The callbacks are only stored on the controller; that controller decides when to
                // call them.
                if (createfunc != null)
                    inst_go.GetComponent<UIController>().m_funcCreateComplete = createfunc;
                if (fadeinfunc != null)
                {
                    inst_go.GetComponent<UIController>().m_funcFadeinComplete = fadeinfunc;
                }
            }

            return true;
        }
        /// <summary>
        /// 그 UI를 켜기전에 활성화되었던 모든 UI를 제거하는 함수 (setTransion 에서 사용됨. )
        /// 비활성 UI는 remove 하지 않음.
        /// </summary>
        public bool removePrevUI(System.Action removeAfterCallback = null)
        {
            bool removeUI = false;
            // FindGameObjectsWithTag returns only active objects, so inactive UI is left alone.
            GameObject[] uis = GameObject.FindGameObjectsWithTag( "UI" );
            
            foreach ( var uiObject in uis ) 
            {
                UIController ui = uiObject.GetComponent<UIController>();

                if ( ui != null )
                { 
                    // Set before the fade-out starts so the controller can remove itself once the
                    // fade ends.
                    ui.m_AutoDestruct = true;
                    // Overwritten on each pass, so the return value reflects only the last
                    // controller found; with no UI-tagged objects the method returns false.
                    removeUI = ui.startFadeout();

                    if ( removeAfterCallback != null )
                    {
                        // The same callback is handed to every controller being closed, not once
                        // for the whole batch.
                        ui.callbackClose( removeAfterCallback );                
                    }
                }
            }

            return removeUI;
        }

        /// <summary>
        /// Menu Info 유효 체크
        /// </summary>
        /// <param name="menuinfo"></param>
        /// <returns></returns>	   
        private bool checkMenuInfo(MenuInfo menuinfo)
        {
            // A path alone is enough; without a path both bundle name and asset name are needed.
            // Example: path empty, bundle "a", asset "b" is valid, while path empty with only
            // bundle "a" returns false.
            bool isPathNullOrEmpty = Util.isNullOrEmpty(menuinfo.path);
            bool isAssetbundleNameNullOrEmpty = Util.isNullOrEmpty(menuinfo.assetBundleName);
            bool isAssetNameNullOrEmpty = Util.isNullOrEmpty(menuinfo.assetName);

            //전부 Null
            if (isAssetbundleNameNullOrEmpty && isAssetNameNullOrEmpty && isPathNullOrEmpty)
                return false;

            //path 없을 시    
            if (isPathNullOrEmpty)
            {     //assetbundlename // assetname 둘중 하나라도 null
                if (isAssetbundleNameNullOrEmpty || isAssetNameNullOrEmpty)
                    return false;
            }

            return true;
        }

		/// <summary>
		/// FrontSide에서 생성된 UI를 없앤다.
		/// 일단 UIManager는 null 처리 하지 않음.
		/// </summary>
		public void checkFrontSideUIDestroy()
		{
			// Destruction happens only after a completed initScene; the flag is cleared either
			// way, so a second call destroys nothing.
			if( m_isFrontInitialize )
			{
				if( GameManager.getInstance.UI.uiDialog != null )
				{
					// Each piece is destroyed and its reference nulled, so a repeat check sees
					// null and skips it.
					GameManager.getInstance.UI.uiDialog.destroy();
					GameManager.getInstance.UI.uiDialog = null;
				}

				if( GameManager.getInstance.UI.uiConnectionFaildDialog != null )
				{
					GameManager.getInstance.UI.uiConnectionFaildDialog.destroy();
					GameManager.getInstance.UI.uiConnectionFaildDialog = null;
				}

				if( GameManager.getInstance.UI.loading != null )
				{
					GameManager.getInstance.UI.loading.destroy();
					GameManager.getInstance.UI.loading = null;
				}
			}

			m_isFrontInitialize = false;
		}

		/// <summary>
		/// Registers the action that the next startScene for this scene name runs once. Registering
		/// the same name again replaces the earlier action, and a null action is stored but skipped
		/// when run.
		/// </summary>
		public void SetSceneInitFinished( string pSceneName, System.Action pOnInitComplete )
		{
			if( sceneInitCompleteActionDict == null )
			{
				// The dictionary is created lazily here; until the first registration startScene
				// finds it null and runs no callback.
				sceneInitCompleteActionDict = new Dictionary<string, System.Action>();
			}

			sceneInitCompleteActionDict[ pSceneName ] = pOnInitComplete;
		}

		#region	get / set

		public Fade fade	{ get { return m_fade; } set { m_fade = value; } }
		public UIDialog uiDialog { get { return m_uiDialog; } 	set { m_uiDialog = value; } }
		public UIDialog uiConnectionFaildDialog { get { return m_uiConnctionFaildDialog; } 	set { m_uiConnctionFaildDialog = value; } }
		public LoadingIcon loading { get { return m_loading; } set { m_loading = value; } }
		public HUDManager HUD { get { return m_HudManager; } set { m_HudManager = value; } }
		/// <summary>
		/// The setter bypasses initScene, so assigning true makes the next checkFrontSideUIDestroy
		/// destroy the front-side dialogs and loading icon.
		/// </summary>
		public bool isFrontInitialize	{ get { return m_isFrontInitialize; } set { m_isFrontInitialize = value; } }
		public bool isStartComplete { get { return m_bStartComplete; } set { m_bStartComplete = value; } }
        public MyPageMapMain myPageMapMain { get { return m_myPageMapMain; } set { m_myPageMapMain = value; } }
		public UIBattleHeader uiBattleHeader { get { return m_uiBattleHeader; } set { m_uiBattleHeader = value; } }
		public UIBattleFooter uiBattleFooter { get { return m_uiBattleFooter; } set { m_uiBattleFooter = value; } }
        public UICommonHeader uiCommonHeader { get { return m_uiCommonHeader; } set { m_uiCommonHeader = value; } }
        public UIMyPageFooter uiMyPageFooter { get { return m_uiMyPageFooter; } set { m_uiMyPageFooter = value; } }
        public UIMapFooter uiMapFooter { get { return m_uiMapFooter; } set { m_uiMapFooter = value; } }
        public UIBackButton uiBackButton { get { return m_uiBackButton; } set { m_uiBackButton = value; } }
        public UIMyPageBunner uiMyPageBunner { get { return m_uiMyPageBunner; } set { m_uiMyPageBunner = value; } }
        public UIActorSquadInfo uiActorSquadInfo { get { return m_uiActorSquadInfo; } set { m_uiActorSquadInfo = value; } }

	
		#endregion
	}
}
