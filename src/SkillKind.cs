namespace Lambda 
{
	public enum SkillKind
	{
		None = 0,
		AttackUp,		//攻撃力上昇
		AttackDown,		//攻撃力低下

		SpdUp,			//移動速度上昇
		SpdDown,		//移動速度低下

		AttackSpdUp,	//攻撃速度上昇
		AttackSpdDown,	//攻撃速度低下

		Recover,		//回復
		Regene,			//持続回復

		Damage,			//ダメージ
		Bind,			//拘束

		/// <summary>
		/// Max is 11, one past Bind; add kinds before it.
		/// </summary>
		Max
	}

}
