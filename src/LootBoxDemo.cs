/*
 * Runs the whole loot box presentation. Effect marks the game as being in a demo, hides map
 * buildings and decides whether a share stage follows. It then starts two coroutines side by side.
 * DemoPreloadIE waits for LoadFinish to deliver the draw result and loads the open and share
 * prefabs. LootBoxDemoIE plays the start demo, then the open demo with the Map object hidden, then
 * the share demo if there is one, and finally clears the demo flag, runs the finish callback and
 * destroys itself. The stage flags, set when a stage begins and cleared by its finish callback,
 * are how these coroutines hand over control.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.Playables;


namespace Lambda
{
	public class LootBoxDemo : MonoBehaviour
	{
		/// <summary>抽選結果取得(レスポンス受信後)</summary>
		[Serializable]
		public class LootBoxInfo
		{
			public int boxCount;

			public bool[] isNews;

			public int[] soulTypes;				// ハートアイコンの切り替え 01:青型 02:赤型 03:黄型

			public Image[] charIcons;			// デモ後表示順用(UI_lootbox_card_list)

			public Image[] charSoul;			// デモ後表示順用(UI_lootbox_card_list)
			
			public Image[] charCards;			// デモ後表示順用(UI_lootbox_card_list)

			public string[] ids;

			public bool isMapEffect;

			public Vector3[] m_movePosition;

			public UnityAction skipAction;

			/// <summary>
			/// Every per-box array is sized to count, so each index from 0 to count-1 addresses one
			/// box; a count of 10 gives ten-slot arrays. skipAction and isMapEffect keep their
			/// defaults.
			/// </summary>
			public LootBoxInfo( int count )
			{
				boxCount = count;

				ids = new string[ count ];
				isNews = new bool[ count ];
				soulTypes = new int[ count ];
				charIcons = new Image[ count ];
				charSoul = new Image[ count ];
				charCards = new Image[ count ];
				m_movePosition = new Vector3[ count ];
			}
		}
		public enum LOOTTYPE
		{
			ONE = 1,
			BOX10 = 2, 
			MAX = 3
		}

		/// <summary>
		/// Set to null after it runs, so it fires at most once.
		/// </summary>
		private Action		m_finishCallBack = null;

		[SerializeField]
		private CustomButton m_skipButton;

		private LootBoxInfo m_info;

		private GachaDataSetting.GachaInfo m_gachaInfo;

		/// <summary>
		/// True only for a paid draw whose currency is in a KOBAN category and when the tutorial
		/// check in DemoInitialize does not clear it.
		/// </summary>
		private bool isShare;
		private bool isPreloading;

		/// <summary>
		/// isStart, isOpenDemo and isShareDemo stay true while their stage plays; the waiting loops
		/// poll them once per frame.
		/// </summary>
		private bool isStart;
		private LootBoxStartDemo startDemo;

		private bool isOpenDemo;
		private LootBoxOpenDemo openDemoPrefab;
		private LootBoxOpenDemo openDemo;

		private bool isShareDemo;
		private LootBoxOpenDemo shareDemoPrefab;
		private LootBoxOpenDemo shareDemo;

		private LootBoxDemoAbstract m_currentDemo;

		private IObservable<TouchUtility.TouchState> m_touchStateObservable;
		private IObservable<Unit> m_skipObservable;

		public static LootBoxDemo create( GachaDataSetting.GachaInfo gachaInfo, Action finishCallback = null )
		{
			var prefabName = "CutIn/Prefabs/LootBoxDemo";

			var rawPrefab = (GameObject)LoadManager.load( prefabName );
			var obj = GameObject.Instantiate( rawPrefab );
			obj.name = rawPrefab.name;
			
			var demo = obj.GetComponent<LootBoxDemo>();

			// Initialize must come before Effect, because UpdateCurrentDemo hands the streams
			// built there to each demo.
			demo.Initialize();
			demo.setCallback( finishCallback );
			demo.Effect( gachaInfo );

			return demo;
		}

		/// <summary>
		/// Stays true until LoadFinish runs. While it is true, touch changes are filtered out and
		/// DemoPreloadIE keeps the loading indicator up.
		/// </summary>
		private bool loadNow = true;
		public void Initialize()
		{
			var touchUtility = GameManager.getInstance.touchUtility;
			// ObserveEveryValueChanged polls the touch phase each frame and emits only when it
			// changes, using the subject merely as its source object. Where drops every change
			// until loadNow is cleared.
			m_touchStateObservable = m_touchStateSubject.ObserveEveryValueChanged( touch => touchUtility.GetPhase().state ).Where( state => !loadNow );
			m_skipObservable = m_skipButton.OnClickAsObservable();
		}

		public void Effect( GachaDataSetting.GachaInfo gachaInfo )
		{
			DemoInitialize( gachaInfo );
			// Both coroutines run at once, so the start demo can play while the draw result and
			// prefabs are still loading.
			StartCoroutine( DemoPreloadIE() );
			StartCoroutine( LootBoxDemoIE( gachaInfo ) );
		}

		public void LoadFinish( LootBoxInfo info = null )
		{
			loadNow = false;
			m_info = info;
		}

		void DemoInitialize( GachaDataSetting.GachaInfo gachaInfo )
		{
			GameManager.getInstance.state.isDemo = true;

			// マップ上の建物を非表示に
			DemoController.changeMapSceneView( false );

			// If the gacha's currency item is not found, the item "10001" is used instead.
			var masterItemInfo = GameManager.getInstance.master.GetItemInfo(gachaInfo.currencyItemID)
								?? GameManager.getInstance.master.GetItemInfo("10001"); // 新ガチャなどで、設定されているitemIDがダメな場合はゴールドのデータを持つようにする

			// A price of 300 paid in KOBAN or FREE_KOBAN gives true; a price of 0, or any other
			// category, gives false.
			isShare = gachaInfo.price > 0 && ( masterItemInfo.ItemCategory == ITEMCATEGORY.KOBAN || masterItemInfo.ItemCategory == ITEMCATEGORY.FREE_KOBAN );

			// チュートリアルガチャ同様に、シェア演出を除去する
			if( GameManager.getInstance.user.TutorialStatus( TUTORIAL.GACHA_TMP ) > 0 )
			{
				isShare = false;
			}
		}

		IEnumerator LootBoxDemoIE( GachaDataSetting.GachaInfo gachaInfo )
		{
			yield return StartDemoIE( gachaInfo );

			// The Map object is hidden only during the open demo and is shown again before any
			// share demo.
			var mapObject = GameObject.Find("Map");
			mapObject.SetActive( false );
			yield return OpenDemoIE( gachaInfo );
			mapObject.SetActive( true );

			if( isShare )
			{
				yield return ShareDemoIE( gachaInfo );
			}

			// The demo flag is cleared before the callback, so the callback already sees the game
			// out of demo state.
			GameManager.getInstance.state.isDemo = false;

			if( m_finishCallBack != null )
			{
				m_finishCallBack();
				m_finishCallBack = null;
			}

			GameObject.Destroy( this.gameObject );
		}

		IEnumerator DemoPreloadIE()
		{
			isPreloading = true;

			APIManager.instance.ShowLoading();
			while( loadNow )
			{
				yield return null;
			}
			APIManager.instance.CloseLoading();

			// Preloading only stores the prefab; OpenDemoIE creates the instance later.
			var finishCallback = new Action<LootBoxOpenDemo>( (prefab) => 
			{ 
				openDemoPrefab = prefab;
			});

			// The open preload starts first and the share preload, if any, runs alongside it.
			// Waiting on the share coroutine and then the open one means this coroutine continues
			// only after both have finished.
			var openPreload = StartCoroutine( LootBoxOpenDemo.PreloadDemo( m_info, finishCallback, null, false ) );
			if( isShare )
			{
				var sharePreload = StartCoroutine( LootBoxOpenDemo.PreloadDemo( m_info, ( prefab ) => 
				{ 
					shareDemoPrefab = prefab;
				}, null, true ));
				yield return sharePreload;
			}

			yield return openPreload;
			
			// The skip button appears only once every prefab has finished loading.
			m_skipButton.gameObject.SetActive( true );
			isPreloading = false;
		}

		IEnumerator StartDemoIE( GachaDataSetting.GachaInfo gachaInfo )
		{
			isStart = true;
			yield return LootBoxStartDemo.LoadAndCreate
			(
				false,
				( demo ) => 
				{ 
					startDemo = demo;
					UpdateCurrentDemo( startDemo );
				}, 
				() => 
				{
					isStart = false;
				}, 
				null
			);
			// The start demo ends only when its own timeline has finished and preloading is done,
			// so the open prefab is ready for the next stage.
			while( isStart || isPreloading )
			{
				yield return null;
			}

			if( startDemo != null )
			{
				startDemo.isFinishForce = true;
				startDemo.destroy();
			}
		}

		IEnumerator OpenDemoIE( GachaDataSetting.GachaInfo gachaInfo )
		{
			// When preloading produced no prefab, the open stage is skipped and the sequence moves
			// on.
			if( openDemoPrefab == null )
			{
				yield break;
			}

			openDemo = LootBoxOpenDemo.CreateDemo
			(
				m_info,
				openDemoPrefab,
				( demo ) => 
				{ 
					isOpenDemo = true;
					UpdateCurrentDemo( demo );
				},
				() => 
				{
				 	isOpenDemo = false; 
				},
				false
			);

			while( isOpenDemo )
			{
				yield return null;
			}

			if( openDemo != null )
			{
				// The prefab reference is cleared together with the forced finish and destroy of
				// the instance.
				openDemoPrefab = null;
				openDemo.isFinishForce = true;
				openDemo.destroy();
			}
		}
		
		IEnumerator ShareDemoIE( GachaDataSetting.GachaInfo gachaInfo )
		{
			if( shareDemoPrefab == null )
			{
				yield break;
			}

			shareDemo = LootBoxOpenDemo.CreateDemo
			(
				m_info,
				shareDemoPrefab,
				( demo ) => 
				{ 
					// The flag is set on the shared info inside the create callback, so it is true
					// for the share demo but was still false while the open demo played.
					m_info.isMapEffect = true; 
					isShareDemo = true;
					UpdateCurrentDemo( demo );
				},
				() => 
				{ 
					isShareDemo = false; 
				},
				true
			);

			UpdateCurrentDemo( shareDemo );

			while( isShareDemo )
			{
				yield return null;
			}

			if( shareDemo != null )
			{
				shareDemoPrefab = null;
				shareDemo.isFinishForce = true;
				shareDemo.destroy();
			}
		}

		/// <summary>
		/// Each stage gives its demo the same touch and skip streams; m_currentDemo only tracks the
		/// latest one.
		/// </summary>
		private void UpdateCurrentDemo( LootBoxDemoAbstract currentDemo )
		{
			m_currentDemo = currentDemo;
			m_currentDemo.TouchStateObservable = m_touchStateObservable;
			m_currentDemo.SkipObservable = m_skipObservable;
		}

		/// <summary>
		/// As a field initializer, the subject exists before Initialize builds the touch stream
		/// from it.
		/// </summary>
		private BehaviorSubject<TouchUtility.TouchState> m_touchStateSubject = new BehaviorSubject<TouchUtility.TouchState>( TouchUtility.TouchState.None );
		private void setCallback( Action finishCallBack )
		{
			m_finishCallBack = finishCallBack;
		}
	}
}
