using UnityEngine;

namespace Lambda
{
	/**
	* @brief　アクター敵
	*/
	public class EnemyBaseFSM : SquadActorBaseFSM
	{
		/**
		* @brief 演出なしフラグ
		*/
		public bool noAnimation = true;

		/**
		* @brief アクター敵
		*/
		protected ActorEnemy actorEnemy;

		/**
		* @brief アクターマネージャ
		*/
		protected BattleActorManager battleActorManager;

		/**
		* @brief 状態推移_開始時
		* @param animator  アニメータ
		* @param stateInfo ステート情報
		* @param layerIndex レイヤーインデックス
		*/
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// アクター取得
			Actor thisActor = animator.gameObject.transform.parent.GetComponent<ActorObjectInfo>().actor;
			// The cast fails if this animator's parent actor is not an enemy.
			actorEnemy = (ActorEnemy)thisActor;
			battleActorManager = GameManager.getInstance.battleActorManager;
		}

		/**
		* @brief ステート状態設定
		* @param animator アニメータ
		* @param state   ステート状態
		*/
		public void setState(Animator animator, string state)
		{
			SquadActorBaseFSM.setState(actorEnemy, animator, state);
		}

		public void setWaitState(Animator animator)
		{
			// The enemy always goes to "Wait" and never to "SelectWait", whatever the auto-battle
			// setting.
			setState(animator, "Wait");
		}
	}
}
