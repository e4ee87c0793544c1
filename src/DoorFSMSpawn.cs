using UnityEngine;
namespace Lambda
{
    /** 
    * @brief Door出現状態推移クラス
    */
    public class DoorFSMSpawn : DoorBaseFSM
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


			// The Spawn flag is set on entry so the update check below passes on the first frame.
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
			// 出現フラグなし
			if (!animator.GetBool("Spawn"))
			{
				return;
			}

			// A door that spawns after the battle has begun stays in Spawn; only doors present
			// before the start close.
			if (GameManager.getInstance.state.isBattleBegan())
			{
				return;
			}

			// 閉状態に遷移
			setState(animator, "Close");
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
