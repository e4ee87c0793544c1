/*
 * Holds one weighted entry that pairs two special effect identifiers with an integer weight. The
 * class only stores these values, so nothing here rejects a zero, negative or null entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	/**
	 * スペシャルエフェクト選択情報
	 */
	public class MasterSpecialEffectSelectInfo
	{
		/////////// インスタンス変数 ///////////
		private string m_special_effect_id;                          //!< スペシャルエフェクト能力ID
		private string m_special_effect_id2;
		private int m_weight;                                //!< 重み

		/**
		 * コンストラクタ
		 */
		public MasterSpecialEffectSelectInfo()
		{
		}

		/**
		 * スペシャルエフェクト識別子
		 */
		public string special_effect_id
		{
			set { m_special_effect_id = value; }
			get { return m_special_effect_id; }
		}

		public string special_effect_id2
		{
			set { m_special_effect_id2 = value; }
			get { return m_special_effect_id2; }
		}

		/**
		 * 重み
		 */
		public int weight
		{
			set { m_weight = value; }
			get { return m_weight; }
		}
	}
}
