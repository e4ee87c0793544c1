using UnityEngine;
using System;

namespace Lambda
{
    /// <summary>
    /// 強化素材情報.
    /// </summary>
    [Serializable]
    public class EquipMaterialInfo : DataInfoBase
    {

        /// <summary>
        /// アイテムID.
        /// </summary>
        private int m_id;

        /// <summary>
        /// 数量.
        /// </summary>
        private int m_amount;

        /// <summary>
        /// 取得日時.
        /// </summary>
        private DateTime m_getDate;

        /// <summary>
        /// デフォルトコンストラクタ.
        /// </summary>
        public EquipMaterialInfo() : base()
        {
        }

        #region Propaty

        /// <summary>
        /// アイテムID.
        /// </summary>
        public int id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// アイテム数.
        /// </summary>
        public int itemAmount
        {
            get { return m_amount; }
            set { m_amount = value; }
        }
        #endregion

        /// <summary>
        /// デバッグ情報文字列を返す.
        /// </summary>
        /// <returns>The info.</returns>
        public string debugInfo()
        {
            // m_getDate has no setter, so it prints DateTime.MinValue unless it is set elsewhere
            // in the class.
            return string.Format("-> {0} : {1}, {2}", m_id, m_amount, m_getDate);
        }
    }
}
