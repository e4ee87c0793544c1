using UnityEngine;

namespace Lambda
{
    /** 
    * @brief Actor死亡状態推移クラス
    */
    public class EnemyFSMDead : EnemyBaseFSM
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

            // Attack targets are cleared on entry so other actors stop locking onto this one.
            actorEnemy.SetAnimatorState("Dead");
            
            // 攻撃対象を外す
            actorEnemy.targetSystem.ResetAttackTargets();
        }

        /**
        * @brief 状態推移_更新時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			// 死亡フラグなし
			if (!animator.GetBool("Dead"))
			{
				// The state only holds; leaving it is up to the animator.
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
