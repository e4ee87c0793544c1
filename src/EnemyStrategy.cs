/*
 * Deploys enemy units when no auto strategy is active. SortieBattleStartActor fills a list of
 * candidate squad indices. Each Step picks one candidate and keeps it until the enemy's provisions
 * cover its cost. It then spends the cost, picks a random enemy sortie point and sends a play-card
 * command, and the index joins a queue for reuse. The constructor caches GameManager's
 * battleManager in bm, so it must run after that manager exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lambda;
namespace Lambda
{
    public class EnemyStrategy
    {
        [SerializeField]
        List<BattleActorInfo> _tempSortieActor;
        public List<BattleActorInfo> tempSortieActor { get { return _tempSortieActor; } }
        [SerializeField]
        int _newSortieActorCount;
        public int newSortieActorCount { get { return _newSortieActorCount; } set { _newSortieActorCount = value; } }
        [SerializeField]
        int _nowSortieCount;
        [SerializeField]
        int _isSortieActorCount = -1;


        public int isSortieActorCount { get { return _isSortieActorCount; } set { _isSortieActorCount = value; } }

        [SerializeField]
        bool _createdActor;


        List<int> _nextIndexs = new List<int>();

        Queue<int> _waitIndexs = new Queue<int>();

        [SerializeField]
        bool _isCreatedActor = true;

        public bool isCreatedActor { get { return _isCreatedActor; } }

        public EnemyStrategy()
        {
            _tempSortieActor = new List<BattleActorInfo>();
            _isSortieActorCount = 5;
            _createdActor = false;
            _isCreatedActor = true;
			bm = GameManager.getInstance.battleManager;
        }

		BattleManager bm;

        /// <summary>
        /// In an online battle without NPCs, the lists stay as constructed and empty, so Step finds
        /// no index and does nothing.
        /// </summary>
        public void SortieBattleStartActor()
        {
            BattleManager bm = GameManager.getInstance.battleManager;
            if (bm.battleType == BATTLETYPE.ONLINE && !BattleMain.IsEnableNPCInPVP())
            {
                return;
            }
            BattleGroundSetting setting = bm.battleGroundSetting;


            _nextIndex = -1;
            _nextIndexs = new List<int>();
            _waitIndexs = new Queue<int>();
            _nowSortieCount = 0;

            List<BattleActorInfo> bailArray = new List<BattleActorInfo>();


            // i holds the enemy count and j walks the indices; three enemies give candidates [0,
            // 1, 2].
            for (int i = GameManager.getInstance.battleManager.enemyUserData.squadInfo.enemys.Count, j = 0; j < i; j++)
            {
                int k = j;
                _nextIndexs.Add(k);
            }

        }

        int _nextIndex = -1;

        public void Step()
        {
            if (_createdActor)
            {
                return;
            }

            if (GameManager.getInstance.battleManager.bringProvitionsSystem.enemyBringProvisions <= 0)
            {
                return;
            }


            // A chosen index is kept across calls until it is affordable. For example, with a cost
            // of 4 and 3.2 provisions nothing happens, and at 4.1 the cost is spent, leaving 0.1.
            if (_nextIndex == -1)
            {
                _nextIndex = getRandomIndex();
            }
            if (_nextIndex == -1)
                return;
            EnemyInfo randomEnemy = GameManager.getInstance.battleManager.enemyUserData.GetEnemyInfo(_nextIndex);

            if ((float)randomEnemy.activateCost <= bm.bringProvitionsSystem.enemyBringProvisions)
            {
                bm.bringProvitionsSystem.enemyBringProvisions -= randomEnemy.activateCost;
                MasterJobInfo outBreakInfo = GameManager.getInstance.master.dicJobInfo[randomEnemy.jobType];
                List<Actor> positionActor = GameManager.getInstance.battleActorManager.getSortingPointActor(ARMY.ENEMY);
                // The integer Random.Range excludes its upper bound. An empty sortie-point list
                // makes the index 0 fail with ArgumentOutOfRangeException.
                int rand = UnityEngine.Random.Range(0, positionActor.Count);
                Vector3 goalPos;
                bool IsPositionTarget = GameManager.getInstance.battleActorManager.GetSortieActorTargetPosition_Enemy(positionActor[rand].actorInfo, out goalPos);
                if (IsPositionTarget)
                {
                    BattleMain battle = GameObject.Find("Base").GetComponent<BattleMain>();
                    battle.SendBattleCommand_PlayCard(_nextIndex, goalPos, System.Guid.NewGuid().ToString()
                    , randomEnemy.activateCost, outBreakInfo.activateDelay, true);
                }

                // The cost is spent and the index is queued even when no target position was
                // found.
                tempIndex.Add(_nextIndex);
                _waitIndexs.Enqueue(_nextIndex);
                _nextIndex = -1;
            }

        }

        /// <summary>
        /// Every played index is appended here.
        /// </summary>
        List<int> tempIndex = new List<int>();

        /// <summary>
        /// True when any actor of type ActorEnemy has a recoverCost that current enemy provisions
        /// can pay.
        /// </summary>
        public bool CheckActorCreate()
        {
            List<Actor> actorList = GameManager.getInstance.battleActorManager.enemyActors;
            for (int i = 0; i < actorList.Count; i++)
            {
                if (actorList[i] as ActorEnemy != null)
                {
                    if (actorList[i].actorInfo.recoverCost <= bm.bringProvitionsSystem.enemyBringProvisions)
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        public void CreateEnemy()
        {
           
        }

        /// <summary>
        /// Unused candidates are drawn at random first, then played indices come back in play
        /// order. For example, candidates [0, 1, 2] are all drawn once before index 0 returns from
        /// the queue; the result is -1 when both are empty.
        /// </summary>
        public int getRandomIndex()
        {
            if (_nextIndexs.Count > 0)
            {
                int rand = UnityEngine.Random.Range(0, _nextIndexs.Count);
                int ret = _nextIndexs[rand];
                _nextIndexs.RemoveAt(rand);
                return ret;
            }
            if (_waitIndexs.Count == 0)
            {
                return -1;
            }
            return _waitIndexs.Dequeue();
        }
    }
}
