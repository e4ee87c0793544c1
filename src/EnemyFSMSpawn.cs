using UnityEngine;

namespace Lambda
{
    /** 
    * @brief Actor出現状態推移クラス
    */
    public class EnemyFSMSpawn : EnemyBaseFSM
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

            // Every update while Spawn is set moves the actor to Standby, so spawning ends after
            // one frame.
            actorEnemy.SetAnimatorState("Spawn");
        }

        /**
        * @brief 状態推移_更新時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			// 出現フラグなし
			if (!animator.GetBool("Spawn"))
			{
				return;
			}

			// 待機に遷移
			setState(animator, "Standby");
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
