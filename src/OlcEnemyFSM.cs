/*
 * Animator state behaviours for enemy actors. Standby plays the deploy sound and holds the actor
 * until its standbyDelay, counted from its creation time, has passed, then hands over to Wait.
 * Wait searches for an ALLY target and orders a move toward it, switching to Move or ResultAfter
 * when those conditions arise. Each update returns early unless the Animator bool of its own state
 * is set.
 */
using UnityEngine;

namespace Lambda {
///-------------------------------------------------------
/// FSM-Idle
///  
///-------------------------------------------------------
public class EnemyFSMStandby : EnemyBaseFSM {

	public EnemyFSMStandby() :base() {}
	//-------------------------------------------------------
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter( animator, stateInfo, layerIndex );
		actorEnemy.SetAnimatorState("Standby");
		actorEnemy.isStandbyState = true;
		// Remaining delay in seconds: standbyDelay minus the milliseconds since creation times
		// 0.001. Example: a 3 s delay for an actor created 1200 ms ago leaves 1.8 s to wait.
		float add_sec = actorEnemy.actorInfo.standbyDelay - (BattleMain.timeLastViewUpdate_MillSeconds-actorEnemy.actorInfo.createdInstanceTime_MillSeconds) * 0.001f;
		if(add_sec <= 0.0f) {
			actorEnemy.isStandby		= false;
		}
		else {
			actorEnemy.isStandby		= true;
			// The time manager clears isStandby after add_sec; the next update then moves the
			// actor on to Wait.
			TimeAction action			= new TimeAction( () => {
				actorEnemy.isStandby	= false;
			}, add_sec );
			GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction( action );
		}
		//クリア時の待機対策として待機モーションを再生する
		actorEnemy.setSoldierAnimation(SoldierController.ANIMATION.IDLE);

		//出陣時SE
		SoundManager.getInstance.playSE("SE_BTL_SHUTSUJIN");
		// With no delay left, the update runs at once so the actor can leave standby in the same
		// frame it entered.
		if(add_sec <= 0.0f) OnStateUpdate( animator, stateInfo, layerIndex );
	}
	//-------------------------------------------------------
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
		if(animator.GetBool("Standby") == false) {	return;	}

		if(actorEnemy.isDead == true ) {
			setState( animator, "Dead" );
			return;
		}
		else {
			if(actorEnemy.isStandby == false) {
				// Enables the agent and refreshes the HUD before switching to Wait.
				actorEnemy.enableAgent( true );
				actorEnemy.updateHud();
				setWaitState( animator );
				return;
			}
		}
	}

	//-------------------------------------------------------
	public override void
	OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		actorEnemy.isStandbyState = false;
		// Both flags are cleared however the state is left, including the Dead path.
		actorEnemy.isStandby = false;
	}
}


///-------------------------------------------------------
/// FSM-Wait
///  
///-------------------------------------------------------
public class EnemyFSMWait : EnemyBaseFSM {

	public EnemyFSMWait() :base() {}
	//-------------------------------------------------------
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter( animator, stateInfo, layerIndex );
		actorEnemy.SetAnimatorState("Wait");
		// ターゲットを探します.
		actorEnemy.targetSystem.Search(ARMY.ALLY );
		actorEnemy.setObstacle( false );
		actorEnemy.setSoldierAnimation(SoldierController.ANIMATION.IDLE);
	}
	//-------------------------------------------------------
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex  ) {
		if(animator.GetBool("Wait") == false) {	return;	}
		if(GameManager.getInstance.state.isBattleBegan() == true ) return;
		if(actorEnemy.battleResult != BATTLERESULT.NONE) {
			setState( animator, "ResultAfter" );
			return;
		}
		// 移動中.
		if(actorEnemy.isMoving == true) {
			setState( animator, "Move" );
			return;
		}

		// targetSet
		Actor target		= actorEnemy.targetSystem.target;
		// Without a target the actor stays idle; with one, setMove runs on each update of this
		// state until isMoving switches it to Move.
		if(target == null) return;
		actorEnemy.setMove( target, target.transform.position );

	}



	//-------------------------------------------------------
	public override void
	OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}

}

}
