/*
 * Animator state behaviour base for a door. Each state entry looks up the door actor through the
 * animator's parent. setState drives the four door bools Spawn, Close, Open and OpenAction so that
 * the requested one is true and the rest false. Derived door states call base.OnStateEnter before
 * they read battleActorDoor.
 */
using UnityEngine;

namespace Lambda
{
    /** 
    * @brief ドア状態推移ベースクラス
    */
    public class DoorBaseFSM : StateMachineBehaviour
    {
        /**
        * @brief 演出なしフラグ
        */
        public bool noAnimation = false;
        public ActorDoor battleActorDoor;

        public UnityEngine.AI.NavMeshObstacle door;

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
            // The cast throws if the parent's actor is not an ActorDoor, and the field is set
            // again on every state entry.
            battleActorDoor = (ActorDoor)thisActor;
        }

        /**
        * @brief ステート状態設定
        * @param animator アニメータ
        * @param state   ステート状態
        */
        public void setState(Animator animator, string state)
        {
            // ステート状態
            string[] settings = {
                "Spawn" ,
                "Close" ,
                "Open",
                "OpenAction"
            };

            // ステート状態から対象のステートを探し、状態をオンにする
            for (int i = 0; i < settings.Length; i++)
            {
                if (settings[i] == state)
                {
                    animator.SetBool(settings[i], true);
                }
                else
                {
                    animator.SetBool(settings[i], false);
                }
            }
        }
    }
}
