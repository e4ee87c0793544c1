using UnityEngine;

namespace Lambda
{
    /** 
    * @brief Actor移動状態推移クラス
    */
    public class EnemyFSMMove : EnemyBaseFSM
    {
        public Vector3 oldTargetPosition = Vector3.zero;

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

            // フラグ初期化
            actorEnemy.isArrival = false;

            // モーション設定変更
            if (actorEnemy.actorInfo.jobType != JOBTYPE.CANNON)
            {
                actorEnemy.setSoldierAnimation(SoldierController.ANIMATION.RUN);
            }

            // オフラインの場合のみ攻撃目標が対象になる　オンラインの場合は対象になると移動を止めさせるので
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE)
            {
                // Online, the target is left out so that it does not stop the move.
                actorEnemy.setDestination(actorEnemy.targetActor, actorEnemy.targetPosition);
            }
        }

        /**
        * @brief 状態推移_更新時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            int i;
            // One step per whole unit of play speed, so 2x runs two steps and any speed below 1
            // moves nothing.
            for (i = Mathf.FloorToInt(BattleMain.GetPlaySpeedNow()); i > 0; --i)
            {   // １フレーム進める
                SquadActorBaseFSM.UpdateMoveOneFrame2(actorEnemy);
            }
        }

        /**
        * @brief ニンジャジャンプアクション関数
        */
        public void JumpAction()
        {
            // 次の進行方向ベクトル取得
            Vector3 moveDirection = actorEnemy.moveSystem.getMoveDirection();
            moveDirection.y = 0;
            // 移動
            actorEnemy.gameObject.transform.position += moveDirection * (GameManager.getInstance.battleActorManager.ninjaJumpSpeed * BattleMain.deltaTime);

            // ゆっくり回転させる
            actorEnemy.gameObject.transform.rotation = Quaternion.Lerp(actorEnemy.gameObject.transform.rotation, Quaternion.LookRotation(moveDirection), 1);


            // 目的ポイントの更新
            actorEnemy.moveSystem.CheckMovedPointer();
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
