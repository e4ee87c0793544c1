/*
 * Holds per-battle state and subsystems: user data, deck, provisions, special-skill, mission and
 * other managers, and the points scored from destroyed castles and forts. The constructor builds
 * the subsystems once. init() must run before each battle, because it recreates the per-battle
 * systems and creates the destroyed-building lists that the point setters read. Battles end either
 * through checkBattleResult when an actor dies or through BattleTimeUp. Both set the ENDBATTLE
 * state and then call win, lose or draw processing on the BattleMain component of the "Base"
 * object. The provisions helpers check and spend the ally stock and refresh the footer cost
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lambda
{
    public class BattleManager
    {
        public enum ResultType : int
        {
            None,
            Win,
            Lose,
            Draw,
            Max
        }


        /// <summary>
        /// CPU対戦用のオンライン識別
        /// </summary>
        private bool _connectSetting = false;
        public bool connectSetting
        {
            get { return _connectSetting; }
            set { _connectSetting = value; }
        }

        /// <summary>
        /// Starts as OFFLINE. createEnemySquads and the time-up draw rule branch on this value.
        /// </summary>
        private BATTLETYPE _battleType = BATTLETYPE.OFFLINE;
        public BATTLETYPE battleType
        {
            get { return _battleType; }
            set { _battleType = value; }
        }

        private string _roomID = string.Empty;
        public string roomID
        {
            get { return _roomID; }
            set { _roomID = value; }
        }

        private bool _npcOnline = false;

        public bool npcOnline
        {
            get { return _npcOnline; }
            set { _npcOnline = value; }
        }


        /// <summary>
        /// プレイヤー対戦時用の相手の編成切り替え用
        /// </summary>
        private string[] _enemyUserDeck;
        public string[] enemyUserDeck
        {
            get { return _enemyUserDeck; }
            set { _enemyUserDeck = value; }
        }

        private BattleUserData _allyUserData;
        public BattleUserData allyUserData { get { return _allyUserData; } }

        private BattleUserData _enemyUserData;
        public BattleUserData enemyUserData { get { return _enemyUserData; } }


        private BattleDeckSystem _allyDeckSystem;
        public BattleDeckSystem allyDeckSystem
        {
            get
            {
                return _allyDeckSystem;
            }
            set
            {
                _allyDeckSystem = value;
            }
        }

        private BattleDeckSystem _enemyDeckSystem;
        public BattleDeckSystem enemyDeckSystem
        {
            get
            {
                return _enemyDeckSystem;
            }
            set
            {
                _enemyDeckSystem = value;
            }
        }

            
        private string _nowBattleEpisodeID = string.Empty;
        public string nowBattleEpisodeID { get { return _nowBattleEpisodeID; } set { _nowBattleEpisodeID = value; } }

        public string nowBattleSettingID
        {
            get
            {
                // Looks up the current episode in master data.
                var temp = GameManager.getInstance.master.dicAdvEpisodeInfo;
                // An unknown or empty episode ID falls back to a fixed setting ID instead of
                // throwing.
                if (!temp.ContainsKey(nowBattleEpisodeID))//存在しなかった場合プレイアブル兵
                    return "1000101";
                return temp[nowBattleEpisodeID].battle_setting;
            }
        }

        private string _nowBattleServerID;
        public string nowBattleServerID { get { return _nowBattleServerID; } set { _nowBattleServerID = value; } }

        private DateTime _battleStartTime;
        public DateTime battleStartTime { get { return _battleStartTime; } set { _battleStartTime = value; } }

        private DateTime _battleEndTime;
        public DateTime battleEndTime { get { return _battleEndTime; } set { _battleEndTime = value; } }

        private int m_castleID;

       
        public BATTLERESULT m_totalBattleResult;

        //Battle classの参照用ーーーー始まり
        /// <summary>
        /// スキル マネージャ
        /// </summary>
        private SkillManager m_skillManager;
        public SkillManager skillManager
        {
            get
            {
                return m_skillManager;
            }
        }

        private BattleEffectManager m_battleEffectManager;
        public BattleEffectManager battleEffectManager
        {
            get
            {
                return m_battleEffectManager;
            }
        }

        private BattleGroundSetting m_battleGroundSetting;
        public BattleGroundSetting battleGroundSetting
        {
            get
            {
                return m_battleGroundSetting;
            }
            set
            {
                m_battleGroundSetting = value;
            }
        }


        [SerializeField]
        private BattleBringProvisionsSystem m_bringProvitionsSystem;
        public BattleBringProvisionsSystem bringProvitionsSystem
        {
            get
            {
                return m_bringProvitionsSystem;
            }
            set
            {
                m_bringProvitionsSystem = value;
            }
        }

        /// <summary>
        /// Forwards to whichever provisions system is current. Because init replaces that system,
        /// reads after init see the new stock.
        /// </summary>
        public float bringProvisions
        {
            get
            {
                return m_bringProvitionsSystem.allyBringProvisions;
            }
            set
            {
                m_bringProvitionsSystem.allyBringProvisions = value;
            }
        }

        private BattleOugiSystem m_allyOugiSystem;
        public BattleOugiSystem allyOugiSystem
        {
            get
            {
                return m_allyOugiSystem;
            }
        }

        private BattleOugiSystem m_enemyOugiSystem;
        public BattleOugiSystem enemyOugiSystem
        {
            get
            {
                return m_enemyOugiSystem;
            }
        }


        [SerializeField]
        private BattleResourceManager m_battleResourceManager;
        /// <summary>
        /// リソースをとりあえずこのクラスで返すつもり
        /// </summary>
        public BattleResourceManager resourceManager
        {
            get { return m_battleResourceManager; }
        }


        private BattleTimeManager m_battleTimeManager;
        public BattleTimeManager battleTimeManager
        {
            get { return m_battleTimeManager; }
        }


        private BattleCommandManager m_commandManager;
        public BattleCommandManager commandManager
        {
            get { return m_commandManager; }
        }

        [SerializeField]
        private StrategyManager m_strategyManager;
        public StrategyManager strategyManager
        {
            get { return m_strategyManager; }
        }

        private BattleAreaEffectManager m_areaEffectManager;
        public BattleAreaEffectManager areaEffectManager
        {
            get { return m_areaEffectManager; }
        }


        //Battle classの参照用ーーーー終わり

        private BattleMissionSystem m_battleMissionSystem;
        public BattleMissionSystem missionSystem {
            get
            {
                return m_battleMissionSystem;
            }
        }

        private bool _isTimeOut;
        public bool isTimeOut { get { return _isTimeOut; } set { _isTimeOut = value; } }

        private bool _isSuddonDeathMode;
        public bool isSuddonDeathMode { get { return _isSuddonDeathMode; } set { _isSuddonDeathMode = value; } }


        /// <summary>
        /// Destroyed buildings already counted, kept so the same actor never scores twice. They are
        /// created only in init.
        /// </summary>
        private List<ActorBase> _deadAllyBuilds;
        private List<ActorBase> _deadEnemyBuilds;
        

        private int _allyGetPoint;
        public int allyGetPoint { get { return _allyGetPoint; } }

        /// <summary>
        /// A castle sets the point count straight to 3. Each fort adds 1 up to 2. For example, fort
        /// then fort gives 2, fort then castle gives 3, and a third fort only logs an error.
        /// </summary>
        public void SetAllyGetPoint(ActorBase pDeadActor)
        {


            // A repeated report for the same actor falls to the else branch and changes nothing.
            if(!_deadAllyBuilds.Contains(pDeadActor))
            {
                _deadAllyBuilds.Add(pDeadActor);

                // Destroyed actors that are neither castle nor fort are still recorded in the list
                // but add no points.
                if(pDeadActor is ActorCastle)
                {
                    _allyGetPoint = 3;
                }
                else if(pDeadActor is ActorFort)
                {
                    if (_allyGetPoint < 2)
                        _allyGetPoint++;
                    else
                        Debug.LogError("あり得ない処理：_allyGetPoint=" + _allyGetPoint +" | dead :"+ pDeadActor.gameObject.name);
                }
            }
            else
            {
                Debug.LogError("_allyGetPoint 重複計算" + _allyGetPoint +" | dead : "+ pDeadActor.gameObject.name);
            }
        }


        private int _enemyGetPoint;
        public int enemyGetPoint { get { return _enemyGetPoint; } }


        /// <summary>
        /// Mirrors SetAllyGetPoint for the enemy count and list, with the same 3 for a castle, a
        /// cap of 2 for forts and the same duplicate check.
        /// </summary>
        public void SetEnemyGetPoint(ActorBase pDeadActor)
        { 
            
            if (!_deadEnemyBuilds.Contains(pDeadActor))
            {
                _deadEnemyBuilds.Add(pDeadActor);

                if (pDeadActor is ActorCastle)
                {
                    _enemyGetPoint = 3;
                }
                else if (pDeadActor is ActorFort)
                {
                    if (_enemyGetPoint < 2)
                        _enemyGetPoint++;
                    else
                        Debug.LogError("あり得ない処理：_enemyGetPoint=" + _enemyGetPoint + " | dead :"+ pDeadActor.gameObject.name);
                }
            }
            else
            {
                Debug.LogError("_enemyGetPoint 重複計算" + _enemyGetPoint +" | dead :"+ pDeadActor.gameObject.name);
            }        
        }

        [SerializeField]
        private ResultType _resultType;

        public BattleManager.ResultType resultType
        {
            get
            {
                return _resultType;
            }

            set
            {
                _resultType = value;
            }
        }

        /// <summary>
        /// Builds every subsystem once. Skill, effect, command, strategy and deck systems are not
        /// rebuilt by init, so they carry over between battles.
        /// </summary>
        public BattleManager()
        {
            m_totalBattleResult = BATTLERESULT.NONE;
            _allyUserData = new BattleUserData();
            _enemyUserData = new BattleUserData();

            m_battleResourceManager = new BattleResourceManager();

            m_skillManager = new SkillManager();

            m_battleEffectManager = new BattleEffectManager();

            m_battleTimeManager = new BattleTimeManager();

            m_commandManager = new BattleCommandManager(this);

            m_strategyManager = new StrategyManager(this);

            m_bringProvitionsSystem = new BattleBringProvisionsSystem();

            m_areaEffectManager = new BattleAreaEffectManager();

            _allyDeckSystem = new BattleDeckSystem(ARMY.ALLY);

            _enemyDeckSystem = new BattleDeckSystem(ARMY.ENEMY);

            m_battleMissionSystem = new BattleMissionSystem();
        }

       /// <summary>
       /// 初期化
       /// </summary>
        public void init()
        {
            // Per-battle flags are reset here. isTimeOut is not touched by init.
            _pointSortieMode = false;
            m_battleTimeManager.Init();
            // A fresh provisions system is created, so any reference to the old one held elsewhere
            // no longer affects bringProvisions.
            m_bringProvitionsSystem = new BattleBringProvisionsSystem();
            m_bringProvitionsSystem.Init();

            m_allyOugiSystem = new BattleOugiSystem(ARMY.ALLY);
            m_enemyOugiSystem = new BattleOugiSystem(ARMY.ENEMY);


            m_areaEffectManager = new BattleAreaEffectManager();
        


            _isSuddonDeathMode = false;

            m_battleResourceManager.Init();

            //仮の初期化
            _allyUserData = new BattleUserData();
            _enemyUserData = new BattleUserData();


            m_battleMissionSystem.Init();


            // Points and destroyed-building lists start empty, so scoring and the duplicate checks
            // begin again each battle.
            _enemyGetPoint = 0;
            _allyGetPoint = 0;
            _deadAllyBuilds = new List<ActorBase>();
            _deadEnemyBuilds = new List<ActorBase>();
        }


        public void SetUserDatas()
        {
          
        }


        /// <summary>
        /// Returns true whenever the two point counts differ. Sudden-death handling uses it to
        /// decide the battle on the next death.
        /// </summary>
        public bool ChackBattleTimeUpEnd()
        {
            if(this.allyGetPoint == this.enemyGetPoint)
            {
                return false;
            }
            else
            {
                //なにもなし
                return true;
            }
        }

        /// <summary>
        /// タイムアップ時の勝敗処理
        /// </summary>
        public void BattleTimeUp()
        {
            // The end state is set before the result process, so a later checkBattleResult call
            // returns early.
            GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.ENDBATTLE);

            int value1 = GameManager.getInstance.battleManager.allyGetPoint;
            int value2 = GameManager.getInstance.battleManager.enemyGetPoint;

            // The higher point count wins. For example, ally 2 against enemy 1 gives a time-up
            // win.
            if (value2 < value1)
            {
                BattleMain battlemain = GameObject.Find("Base").GetComponent<BattleMain>();
                battlemain.resultWinProcess(BATTLEENDTYPE.TIMEUP);
            }
            else if (value1 < value2)
            {
                BattleMain battlemain = GameObject.Find("Base").GetComponent<BattleMain>();
                battlemain.resultLoseProcess(BATTLEENDTYPE.TIMEUP);
            }
            else
            {
                BattleMain battlemain = GameObject.Find("Base").GetComponent<BattleMain>();
                // An equal score is a draw only in ONLINE battles. Any other battle type treats it
                // as a loss.
                if (this.battleType == BATTLETYPE.ONLINE)
                    battlemain.resultDrawProcess();
                else
                    battlemain.resultLoseProcess(BATTLEENDTYPE.TIMEUP);
            } 
        }

        public void checkBattleResult(Actor deadActor = null)
        {
            // A death reported after the battle has already ended is ignored.
            if (GameManager.getInstance.state.isBattleEnd())
            {
                //二重で入ってきているのでこの状態であれば何もなし
                return;
            }

            bool isClear = false;
            bool isResult = false;

            bool isWin = false;

            // Only a castle's death decides the result here. Ally castle lost means a loss, enemy
            // castle lost means a win.
            if (deadActor.army == ARMY.ALLY)
            {
                if (deadActor is ActorCastle)//死んだやつ
                {
                    isWin = false;
                    isResult = true;
                    isClear = true;
                }
            }
            else
            {
                if (deadActor is ActorCastle )//死んだやつ
                {
                    isWin = true;
                    isResult = true;
                    isClear = true;
                }
            }

            // In sudden-death mode, any death while the points differ ends the battle, and the
            // side of the dead actor sets the result. For example, with points 1 to 0, a dead
            // enemy actor gives isWin true.
            if(this.isSuddonDeathMode)
            {
                if (this.ChackBattleTimeUpEnd())
                {
                    isResult = true;
                    if(deadActor.army == ARMY.ALLY)
                    {

                        isWin = false;
                    }
                    else
                    {

                        isWin = true;
                    }
                }
            }


            if (isResult)
            {
                if (isWin)
                {
                    GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.ENDBATTLE);
                    // A win calls resultWinProcess only when deadActor is non-null. The loss
                    // branch has no such check.
                    if (deadActor != null)
                    {
                        BattleMain battlemain = GameObject.Find("Base").GetComponent<BattleMain>();
                        // Both sudden-death and castle results are reported with the CASTLE end
                        // type.
                        battlemain.resultWinProcess(BATTLEENDTYPE.CASTLE);
                    }                 
                }
                else
                {
                    GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.ENDBATTLE);

                    BattleMain battlemain = GameObject.Find("Base").GetComponent<BattleMain>();
                    battlemain.resultLoseProcess(BATTLEENDTYPE.CASTLE);
                }    
            }
        }


        /// <summary>
        /// Reads the user data of the manager held by GameManager, not this instance's fields. An
        /// army other than ALLY or ENEMY gives null.
        /// </summary>
        public string GetGeneralActorObjectID(ARMY army)
        {
            if (army == ARMY.ALLY)
            {
                return GameManager.getInstance.battleManager.allyUserData.generalActorObjID;

            }
            else if (army == ARMY.ENEMY)
            {
                return GameManager.getInstance.battleManager.enemyUserData.generalActorObjID;
            }
            return null;
        }

        public void setAllMaxForce()
        {
            
        }

        /// <summary>
        /// 大太刀を使う処理
        /// </summary>
        /// <param name="army"></param>
        /// <param name="activateCost"></param>
        /// <returns></returns>
        public bool applyResurrection(ARMY army, int activateCost)
        {
            // Both checks read the ally stock whatever army is passed. The cost must be strictly
            // below the stock: with stock 10, cost 10 fails, and cost 9 succeeds and leaves 1.
            if (bringProvisions <= 0)
            {
                //兵糧のストックがない
                return false;

            }

            if (activateCost >= bringProvisions)
            {
                //消費が兵糧のストック以上の場合は発動できない
                return false;

            }

            //兵糧のストック減らしてUIに表示を反映させる
            UseBringProvisions(army, activateCost);

            //大うちを使っているアニメーションを再生
            GameObject footerUI = GameManager.getInstance.UI.HUD.findUI("Footer");
            // The footer is found by name in the HUD, and its animation shows the spent cost for
            // the given army.
            UIBattleFooter uiFooter = footerUI.GetComponent<UIBattleFooter>();

            uiFooter.PlayAnim(army, activateCost);

            return true;
        }

        /// <summary>
        /// 兵糧が足りるか確認
        /// </summary>
        /// <param name="army"></param>
        /// <param name="activateCost"></param>
        /// <returns></returns>
        public bool CheckBringProvisions(ARMY army,int activateCost)
        {
            if (army == ARMY.ALLY)
            {
                // Cost from sortie commands not yet sent is subtracted from the ally stock first.
                // For example, with stock 20 and 8 pending, a cost of 12 passes and 13 fails.
                int sendCost = BattleMain.getInstance.GetMySendUnProcessedSortieCommandCost();
                return activateCost <= bringProvitionsSystem.allyBringProvisions - sendCost;
            }
            else if (army == ARMY.ENEMY)
            {
                // The enemy stock is never checked, so enemy costs always pass.
                return true;
            }
            return true;
        }

        /// <summary>
        /// 兵糧を消費するメソッド
        /// </summary>
        /// <param name="army"></param>
        /// <param name="activateCost"></param>
        public void UseBringProvisions(ARMY army, int activateCost)
        {
        
            if (army == ARMY.ALLY)
            {
                // The stock is reduced without a lower bound, so callers check first. The footer
                // cost UI is then refreshed from the new value.
                bringProvitionsSystem.allyBringProvisions -= activateCost;
                GameManager.getInstance.UI.uiBattleFooter.InitUICost();
            }
            else if (army == ARMY.ENEMY)
            {
                // Enemy spending updates only the stock, with no UI refresh.
                bringProvitionsSystem.enemyBringProvisions -= activateCost;
            }
            else
            {
                   
            }
        }

        [SerializeField]
        private bool _pointSortieMode;
        public bool pointSortieMode {
            get { return _pointSortieMode; }
            set { _pointSortieMode = value; }
        }

        public void createEnemySquads()
        {
            
            // Online battles build the enemy from online user data. Offline battles use
            // nowBattleSettingID, which falls back to its default setting when the episode is
            // unknown.
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
            {
                this._enemyUserData.SetEnemyUserData_ONLINE();
            }
            else
            {
                this._enemyUserData.SetEnemyUserData_OFFLINE(this.nowBattleSettingID);
            }
        }

    }
}
