namespace Lambda
{
	public enum MOVETYPE
	{
		NONE = 0,
		ATTACK = 1,			// 攻撃する
		DEFENCE = 2,		// キャッスルを攻撃する
		TARGET = 3,			// クリックした場所へいく
		MANUAL = 4,			// 特定攻撃後のログ手動移動状態

		/// <summary>
		/// MAX is 5; keep new movement types above it.
		/// </summary>
		MAX                 // MaxーＦ
	}

	// 移動制限可能エリア
	public enum MoveAreaType
	{
		NONE,
		GROUND,				// 地上のみ
		AIR,				// 空中のみ

		MAX
	}

}
