/*
 * Serializable record for one soldier model, pairing a job type with prefab, ally and enemy
 * material, and animation names; it carries no logic.
 */
namespace Lambda
{
	/// <summary>
	/// 兵士モデル一つ分の設定（バンドル battle/unitmodel のプレハブとマテリアル、アニメーション名）
	/// </summary>
	[System.Serializable]
	public class ModelSetting
	{
		public JOBTYPE jobType;
		public string prefabName;
		public string allyMaterial;
		public string enemyMaterial;

		public string animName_Idle;
		public string animName_Run;
		public string animName_Attak;
		public string animName_Death;
		public string animName_Damage;
		public string animName_Win;
		public string animName_Lose;
		public string animName_Jump;
	}
}
