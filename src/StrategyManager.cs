/*
 * Runs one strategy step per Step call. A set auto strategy takes precedence, and otherwise the
 * EnemyStrategy steps. Init creates a fresh EnemyStrategy with its start setup and clears the auto
 * strategy. SetInitEnemy skips that setup, so its candidate list stays empty.
 */
using System;
using UnityEngine;
using Lambda;

namespace Lambda
{
	[Serializable]
	public class StrategyManager
	{
        [SerializeField]
		AutoBattleStrategy _autoStrategy;
		[SerializeField]
		BattleManager _battleManager;
		[SerializeField]
		EnemyStrategy _enemyStrategy;
        public EnemyStrategy enemyStrategy { get { return _enemyStrategy; } }
        public AutoBattleStrategy autoStrategy { get { return _autoStrategy; } set { _autoStrategy = value; } }
		public StrategyManager(BattleManager bm)
		{
			_battleManager = bm;
			_autoStrategy = null;
		}

		public void SetInitEnemy(){
			_enemyStrategy = new EnemyStrategy();
		}

        public void Init()
        {
			_enemyStrategy = new EnemyStrategy();
            _enemyStrategy.SortieBattleStartActor();

            _autoStrategy = null;
        }

		public void Step(){
			// While an auto strategy is set, the enemy strategy does not step at all.
			if(_autoStrategy != null){
				_autoStrategy.Step();
				return;
			}
			if(_enemyStrategy != null){
				_enemyStrategy.Step();
			}
		}

    }

}
