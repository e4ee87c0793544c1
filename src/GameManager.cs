/*
 * Holds one lazily created GameManager that gives the rest of the game shared access to master
 * data, user data, state, UI, effects, battle objects and cameras. The constructor builds the data
 * and manager objects at once. It leaves the touch, battle actor and camera references null until
 * scene code assigns them through the setters or initTouchUtility. initGame creates user data if
 * it is missing, loads the master tables, and then initializes the user data. The army color
 * helpers map ARMY values to fixed UI colors.
 */
using System;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// ゲームを支える共通処理
	/// Singletonでアクセスします
	/// </summary>
	public class GameManager
	{

	    private static GameManager _instance;

		/// <summary>
		/// The constructor is private, so the only instance is the one made by getInstance, and
		/// HudTransform is not set here and starts as null.
		/// </summary>
		private GameManager()
		{
			m_masterGameInfo = new MasterGameInfo();
			m_scriptableDataManager = new ScriptableDataManager();
			m_userGameInfo = new UserGameInfo();
			m_stateManager = new StateManager();
			m_UIManager = new UIManager();
			m_effectManager = new EffectManager();
			m_BattleManager = new BattleManager();
			m_demoInvokeManager = new DemoInvokeUtility();
			m_touchUtility = null;
			m_touchManager = null;
			m_battleActorManager = null;
			m_cameraController = null;
			m_mainCamera = null;
			m_uiCamera = null;

		}

		#region 各種サブマネージャ
		/// <summary>
		/// シングルトンインスタンス
		/// </summary>
		/// <value>The get instance.</value>
		public static GameManager getInstance
		{
			get {
				// The instance is created on first access and reused afterwards, so a sub-manager
				// replaced through a setter stays replaced for every later caller.
				if (null == _instance) {
					_instance = new GameManager ();
				}

				return _instance;
			}
		}

		public void updateUI()
		{

		}
		public UnityEngine.Color armyColor(ARMY army)
		{

			// Components are divided by 256, so ally gives about (0.445, 0.750, 0.926), enemy
			// gives about (1, 0.316, 0.109), and any other ARMY value gives white.
			if(army == ARMY.ALLY)
			{
				return new UnityEngine.Color(114f/256f, 192f/256, 237f/256);
			}
			else if(army == ARMY.ENEMY)
			{
				return new UnityEngine.Color(1, 81f/256, 28f/256);
			}

			return UnityEngine.Color.white;
		}
		public UnityEngine.Color armyGradientLeftColor(ARMY army)
		{
			// Gradient ends divide by 255: ally left is about (0.161, 0.690, 1), enemy left is
			// about (0.847, 0, 0.051), and other values give white.
			if(army == ARMY.ALLY)
			{
				return new UnityEngine.Color(41f/255, 176f/255, 1f);
			}
			else if(army == ARMY.ENEMY)
			{
				return new UnityEngine.Color(216f/255, 0, 13f/255);
			}

			return UnityEngine.Color.white;
		}
		public UnityEngine.Color armyGradientRightColor(ARMY army)
		{
			// Ally right is about (0.467, 1, 0.439) and enemy right is about (1, 0.494, 0.525);
			// other values give white.
			if(army == ARMY.ALLY)
			{
				return new UnityEngine.Color(119f/255, 1, 112f/255);
			}
			else if(army == ARMY.ENEMY)
			{
				return new UnityEngine.Color(1f, 126f/255, 134f/255);
			}

			return UnityEngine.Color.white;
		}
		public void clearMaster()
		{
			// Clears whichever MasterGameInfo is currently held, including one assigned through
			// the master setter.
			m_masterGameInfo.clear();
		}

        public void initMasterAsync(System.Action onCompletion)
        {
            // マスターサウンドがたまに消えるので、データが一つも無かったら読み込ませる
            if (m_masterGameInfo.dicSoundInfo == null || m_masterGameInfo.dicSoundInfo.Count <= 0)
            {
                MasterDataConverter.LoadSoundMaster("PreloadMaster/m_sound");
            }
            // The evolve table is loaded on every call, unlike the sound master, which is loaded
            // only when its dictionary is null or has no entries.
            MasterDataConverter.LoadMasterEvolveTable("PreloadMaster/m_character_evolve");
        }

        /// <summary>
        /// ゲームの初期化処理を行います
        /// </summary>
        public void initGame()
        {
            // User data is recreated if the user setter left it null, so initUserData below always
            // has an object to call.
            if (m_userGameInfo == null)
            {
                m_userGameInfo = new UserGameInfo();
            }

            // Master tables are loaded before user data is initialized, and null is passed for
            // onCompletion.
            initMasterAsync(null);

			m_userGameInfo.initUserData(true);
        }
			
		public void initTouchUtility()
		{
            // Replaces any earlier TouchUtility with a newly created one; the touch manager is set
            // separately through the touch property.
            m_touchUtility = TouchUtility.create();
		}


		public void ResponseParse()
		{
		}
		#endregion 各種サブマネージャ


		/// <summary>
		/// ユーザー用のゲーム情報
		/// </summary>
		/// <value>The user.</value>
		public UserGameInfo user
		{
			get 
			{
				return this.m_userGameInfo;
			}

			set 
			{
				this.m_userGameInfo = value;
			}
		}

		/// <summary>
		/// マスター用のゲーム情報
		/// </summary>
		/// <value>The master.</value>
		public MasterGameInfo master
		{
			get 
			{
				return this.m_masterGameInfo;
			}

			set 
			{
				this.m_masterGameInfo = value;
			}
		}

		/// <summary>
		/// ScriptableObject用のゲーム情報
		/// </summary>
		/// <value>The scriptable.</value>
		public ScriptableDataManager scriptable
		{
			get 
			{
				// This property has no setter, so the ScriptableDataManager built in the
				// constructor is kept for the instance's lifetime.
				return this.m_scriptableDataManager;
			}
		}

		/// <summary>
		/// ゲーム全体での進行情報
		/// </summary>
		/// <value>The state.</value>
		public StateManager state
		{
			get 
			{
				return this.m_stateManager;
			}

			set 
			{
				this.m_stateManager = value;
			}
		}

		/// <summary>
		/// UI用
		/// </summary>
		/// <value>The user interface.</value>
		public UIManager UI
		{
			get 
			{
				return this.m_UIManager;
			}

			set 
			{
				this.m_UIManager = value;
			}
		}

		/// <summary>
		/// 戦闘用のエフェクトの管理
		/// </summary>
		/// <value>The effect.</value>
		public EffectManager effect
		{
			get 
			{
				return this.m_effectManager;
			}

			set 
			{
				this.m_effectManager = value;
			}
		}


		public BattleManager battleManager
		{
			get {
				return this.m_BattleManager;
			}

			set {
				this.m_BattleManager = value;
			}
		}

		public BattleActorManager battleActorManager
		{
			get {
				return this.m_battleActorManager;
			}

			set {
				this.m_battleActorManager = value;
			}
		}


		public DemoInvokeUtility demo
		{
			get {
				return this.m_demoInvokeManager;
			}

			set {
				this.m_demoInvokeManager = value;
			}
		}

		public TouchUtility touchUtility
		{
			get {
				return this.m_touchUtility;
			}

			set {
				this.m_touchUtility = value;
			}
		}

		public TouchManager touch
		{
			get {
				return this.m_touchManager;
			}

			set {
				this.m_touchManager = value;
			}
		}

		/// <summary>
		/// メインカメラ
		/// </summary>
		/// <value>The main camera.</value>
		public Camera MainCamera
		{
			get 
			{
				return this.m_mainCamera;
			}

			set
			{
				this.m_mainCamera = value;
			}
		}

        /// <summary>
        /// UIカメラ
        /// </summary>
        /// <value>The UI camera.</value>
        public Camera UICamera { get { return m_uiCamera; } set { m_uiCamera = value; } }

        /// <summary>
        /// 渡されたHudのTransform
        /// </summary>
        /// <value>Hudのtransform</value>
        public RectTransform HudTransform
        {
            get { return m_HudTransform; }
            set { m_HudTransform = value; }
        }

        public CameraController cameraController { get { return m_cameraController; } set { m_cameraController = value; } }

        #region メンバ
        /// <summary>
        /// マスター用のゲーム情報
        /// </summary>
        private MasterGameInfo m_masterGameInfo;

		/// <summary>
		/// ScriptableObject用のゲーム情報
		/// </summary>
		private ScriptableDataManager m_scriptableDataManager;

		/// <summary>
		/// ユーザー用のゲーム情報
		/// </summary>
		private UserGameInfo m_userGameInfo;

		/// <summary>
		/// ゲーム全体での進行情報
		/// </summary>
		private StateManager m_stateManager;

		/// <summary>
		/// UI用
		/// </summary>
		private UIManager m_UIManager;

		/// <summary>
		/// 戦闘用のエフェクトの管理
		/// </summary>
		private EffectManager m_effectManager;

		/// <summary>
		/// 戦闘用のマネージャ
		/// </summary>
		private BattleManager m_BattleManager;

		private BattleActorManager m_battleActorManager;

		/// <summary>
		/// タッチのユーティリティ
		/// </summary>
		private TouchUtility m_touchUtility;

		/// <summary>
		/// タッチのマネージャ
		/// </summary>
		private TouchManager m_touchManager;


		/// <summary>
		/// メインカメラ
		/// </summary>
		private UnityEngine.Camera m_mainCamera;

        /// <summary>
        /// UIカメラ
        /// </summary>
        private UnityEngine.Camera m_uiCamera;

        /// <summary>
        /// アイテムHUD生成用のCanvasのRectTransform
        /// </summary>
        private UnityEngine.RectTransform m_HudTransform;

        private CameraController m_cameraController;

        private UserSaveDataManager m_userSaveDataManager;

		DemoInvokeUtility m_demoInvokeManager;

		#endregion
	}

}
