/*
 * Turns the corner points of a spawn area into an axis-aligned rectangle. It scans the corners for
 * the minimum and maximum X and Z, so the corner order does not matter. The checks include the
 * border and return false when there is no area. The per-army getters swap min and max so that
 * ENEMY gets the mirrored edges.
 */
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// アクターの距離情報：当たり判定の半径、索敵範囲、配置範囲。
	/// 配置範囲は地面上の四隅（BattleGroundSetting.SpawnArea）を軸に沿った矩形として扱う。
	/// 上下左右は陣営から見た向き：ALLYは上がZの大きい側で左がXの小さい側、ENEMYはその逆。
	/// </summary>
	[System.Serializable]
	public class ActorLength
	{
		[SerializeField] private float m_hitAround;
		[SerializeField] private float m_searchRange;
		[SerializeField] private float m_spawnRadius;
		[SerializeField] private float m_spawnInnerRadius;
		[SerializeField] private BattleGroundSetting.SpawnArea m_spawnArea;

		/// <summary>
		/// 兵種マスターから当たり判定と索敵範囲を取る
		/// </summary>
		public void SetInit(MasterJobInfo jobInfo)
		{
			m_hitAround = jobInfo.hitRange;
			m_searchRange = jobInfo.searchRange;
		}

		public void SetSpawnArea(BattleGroundSetting.SpawnArea spawnArea)
		{
			m_spawnArea = spawnArea;
		}

		/// <summary>
		/// 配置範囲の中か（境界を含む）。配置範囲がなければfalse。
		/// </summary>
		public bool CheckHitSpawnArea(Vector3 pos)
		{
			if (!HasSpawnArea())
			{
				return false;
			}
			// The check is inclusive on both axes. With corners x in {-5, 5} and z in {0, 10}, the
			// point (5, y, 10) counts as inside and its y is ignored.
			return InRange(pos.x, MinX(), MaxX()) && InRange(pos.z, MinZ(), MaxZ());
		}

		/// <summary>
		/// 座標のXが配置範囲の左右の間にあるか
		/// </summary>
		public bool CheckSpawnArea_X(ARMY army, Vector3 pos)
		{
			if (!HasSpawnArea())
			{
				return false;
			}
			// The army argument is unused here and in CheckSpawnArea_Z, so both armies get the
			// same answer.
			return InRange(pos.x, MinX(), MaxX());
		}

		/// <summary>
		/// 座標のZが配置範囲の上下の間にあるか
		/// </summary>
		public bool CheckSpawnArea_Z(ARMY army, Vector3 pos)
		{
			if (!HasSpawnArea())
			{
				return false;
			}
			return InRange(pos.z, MinZ(), MaxZ());
		}

		public float GetSpawnArea_UpZ(ARMY army)
		{
			// For the same corners, ALLY gets up = 10 and down = 0, while ENEMY gets up = 0 and
			// down = 10. Left and right swap the same way between -5 and 5.
			return (army == ARMY.ENEMY) ? MinZ() : MaxZ();
		}

		public float GetSpawnArea_DownZ(ARMY army)
		{
			return (army == ARMY.ENEMY) ? MaxZ() : MinZ();
		}

		public float GetSpawnArea_LeftX(ARMY army)
		{
			return (army == ARMY.ENEMY) ? MaxX() : MinX();
		}

		public float GetSpawnArea_RightX(ARMY army)
		{
			return (army == ARMY.ENEMY) ? MinX() : MaxX();
		}

		private bool HasSpawnArea()
		{
			// A null area, a null corner array or an empty corner array all count as no area.
			return m_spawnArea != null && m_spawnArea.positions != null && m_spawnArea.positions.Length > 0;
		}

		private static bool InRange(float value, float min, float max)
		{
			return min <= value && value <= max;
		}

		private float MinX() { return Edge(false, false); }
		private float MaxX() { return Edge(false, true); }
		private float MinZ() { return Edge(true, false); }
		private float MaxZ() { return Edge(true, true); }

		/// <summary>四隅のXかZの最小値か最大値</summary>
		private float Edge(bool axisZ, bool max)
		{
			// Edge reads positions[0], so it needs at least one corner. The Get methods do not
			// call HasSpawnArea themselves.
			float value = axisZ ? m_spawnArea.positions[0].z : m_spawnArea.positions[0].x;
			for (int i = 1; i < m_spawnArea.positions.Length; i++)
			{
				float v = axisZ ? m_spawnArea.positions[i].z : m_spawnArea.positions[i].x;
				value = max ? Mathf.Max(value, v) : Mathf.Min(value, v);
			}
			return value;
		}

		/// <summary>当たり判定の半径</summary>
		public float hitAround { get { return m_hitAround; } set { m_hitAround = value; } }
		/// <summary>索敵範囲</summary>
		public float searchRange { get { return m_searchRange; } set { m_searchRange = value; } }
		/// <summary>配置範囲の扇の外半径</summary>
		public float spawnRadius { get { return m_spawnRadius; } set { m_spawnRadius = value; } }
		/// <summary>配置範囲の扇の内半径</summary>
		public float spawnInnerRadius { get { return m_spawnInnerRadius; } set { m_spawnInnerRadius = value; } }
		public BattleGroundSetting.SpawnArea spawnArea { get { return m_spawnArea; } }
	}
}
