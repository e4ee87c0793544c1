using UnityEngine;

namespace Lambda
{
    /** 
    * @brief Actor回避状態推移クラス
    */
    public class EnemyFSMAvoidance : EnemyBaseFSM
    {
		/**
		* @brief 状態推移_開始時
		* @param animator  アニメータ
		* @param stateInfo ステート情報
		* @param layerIndex レイヤーインデックス
		*/
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// 親クラスの状態遷移_開始時呼び出し
			base.OnStateEnter(animator, stateInfo, layerIndex);

			actorEnemy.SetAnimatorState("Avoidance");


			// Re-issues the current target and position so pathing is recalculated around the
			// blockage.
			actorEnemy.setDestination(actorEnemy.targetActor, actorEnemy.targetPosition);
		}

		/**
		* @brief 状態推移_更新時
		* @param animator  アニメータ
		* @param stateInfo ステート情報
		* @param layerIndex レイヤーインデックス
		*/
		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// 回避フラグ無効
			if (!animator.GetBool("Avoidance"))
			{
				return;
			}

			// 戦闘処理
			if (actorEnemy.battleResult != BATTLERESULT.NONE)
			{
				setState(animator, "ResultAfter");
				return;
			}

			// 死亡状態に遷移
			if (actorEnemy.isDead)
			{
				// Returns here, so the arrival check below cannot send a dead actor to the
				// wait state in the same frame.
				setState(animator, "Dead");
				return;
			}

			// 目的まで到着した場合
			if (actorEnemy.isMoveArrival())
			{
				// 到着フラグを継続
				actorEnemy.setMoveArrival();

				// 移動リセット
				actorEnemy.resetMove();

				// 待機に遷移する
				setWaitState(animator);
				return;
			}
		}

		/**
		* @brief 状態推移_終了時
		* @param animator  アニメータ
		* @param stateInfo ステート情報
		* @param layerIndex レイヤーインデックス
		*/
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{

		}
	}
}
