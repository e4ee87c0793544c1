namespace Lambda
{
	/// <summary>
	/// Implicit values: None 0 through EnemyAll 6; add targets at the end.
	/// </summary>
	public enum TargetType
	{
		None = 0,
		MySelf,  //自分
		AllyMySelf, //自分を含む味方
		Ally,	//味方
		Enemy,	//敵
		AllyAll,	//自身を含む味方全て(プレイヤー）
		EnemyAll,	//敵全て(プレイヤー）
	}

}
