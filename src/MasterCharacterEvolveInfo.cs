/*
 * Holds one hero evolution step. It records which evolution stage it is, the maximum level for
 * that stage and two condition values, all as ints marked with Unity's SerializeField attribute.
 */
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 英雄進化情報
	/// </summary>
	public class MasterCharacterEvolveInfo
	{
		/// <summary>進化前の種類を数値で表す番号</summary>
		[SerializeField] 	private int m_evolveCount = -1;

		/// <summary>進化前の種類に沿ったレベル最大値</summary>
		[SerializeField] 	private int m_maxLevel = -1;

		/// <summary>進化条件</summary>
		[SerializeField] 	private int m_conditions1 = -1;

		/// <summary>もう一つの進化条件</summary>
		[SerializeField] 	private int m_conditions2 = -1;

		/// <summary>
		/// All four fields start at -1 rather than 0, so an instance that was never assigned reads
		/// -1 from every property.
		/// </summary>
		public int evolveCount
		{
			get{
				return m_evolveCount;
			}
			set{
				m_evolveCount = value;
			}
		}

		public int maxLevel
		{
			get{
				return m_maxLevel;
			}
			set{
				m_maxLevel = value;
			}
		}
		
		public int conditions1
		{
			get{
				return m_conditions1;
			}
			set{
				m_conditions1 = value;
			}
		}
		
		public int conditions2
		{
			get{
				return m_conditions2;
			}
			set{
				m_conditions2 = value;
			}
		}
	}
}
