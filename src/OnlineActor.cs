/*
 * Enemy actor subclass whose five overrides each call the ActorEnemy version with the same
 * arguments and add nothing, so it behaves exactly as ActorEnemy does.
 */
using UnityEngine;

namespace Lambda {
public class OnlineActor : ActorEnemy {

	//-----------------------------------------------------------------------------
	// 初期化.
	public override void init(){
		base.init();
	}

	//-----------------------------------------------------------------------------
	public override void setMove( Actor targetActor, Vector3 targetPosition ) {
		base.setMove( targetActor, targetPosition );
	}

	//-----------------------------------------------------------------------------
	public override void setDead() {
		base.setDead();
	}

	//-----------------------------------------------------------------------------
	// <summary>攻撃を受ける.</summary>
	public override void receiveAttack(Actor opponentActor,  float addAttack, int type=0) {
		// type defaults to 0 when the caller omits it and is passed on unchanged.
		base.receiveAttack( opponentActor, addAttack, type );
	}

	//-----------------------------------------------------------------------------
	public override void setTouchEvent() {
		base.setTouchEvent( );
	}

}

}
