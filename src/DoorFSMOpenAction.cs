using UnityEngine;
namespace Lambda
{
    /** 
    * @brief Door開動作状態推移クラス
    */
    public class DoorFSMOpenAction : DoorBaseFSM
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

		}

        /**
        * @brief 状態推移_更新時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			if (!animator.GetBool("OpenAction"))
			{
				return;
			}
            // The state path is fixed to the base layer; renaming the state or its layer stops the
            // door from reaching Open.
            int openActionHash = Animator.StringToHash("Base Layer.OpenAction");
            // After
            if (stateInfo.fullPathHash == openActionHash && stateInfo.normalizedTime >= 1)
            {
                // normalizedTime reaches 1 when one play of the clip has finished, so the door
                // counts as open only after the whole animation.
                setState(animator, "Open");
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
