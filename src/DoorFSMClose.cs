using UnityEngine;
namespace Lambda
{
    /** 
    * @brief Door閉状態推移クラス
    */
    public class DoorFSMClose : DoorBaseFSM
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

			// Sets the Spawn flag again on entry.
			animator.SetBool("Spawn", true);
		}

        /**
        * @brief 状態推移_更新時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Ignores frames after the Close flag has been cleared, such as the frame after the
            // transition was requested.
            if (!animator.GetBool("Close"))
            {
                return;
            }

            // The door waits closed until the actor's open flag is set, then plays the opening.
            if (battleActorDoor.m_bOpenDoor)
            {
				setState(animator, "OpenAction");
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
