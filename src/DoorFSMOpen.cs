using UnityEngine;
namespace Lambda
{
    /** 
    * @brief Door開状態推移クラス
    */
    public class DoorFSMOpen : DoorBaseFSM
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

			// 通行可能にする
			battleActorDoor.allowPassage();

			// アニメーションを止める
			animator.speed = 0;
		}

        /**
        * @brief 状態推移_更新時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			// 終了
			if (!animator.GetBool("Open"))
			{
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
