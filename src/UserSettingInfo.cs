/*
 * Holds the user's option settings: auto-sell switches by star for items and characters, a
 * location auto-update switch, notification switches, sound values and two battle settings. The
 * constructor sets the defaults, the properties read and write the private fields directly, and
 * Equals compares two instances value by value.
 */
using System;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// [SerializeField] on each private field lets Unity's serializer store it even though it is
	/// not public.
	/// </summary>
	[System.Serializable]
	public class UserSettingInfo : DataInfoBase
	{
		// 自動売却項目
		[SerializeField]
		private bool m_autoSellStar1ItemFlg;
		[SerializeField]
		private bool m_autoSellStar2ItemFlg;
		[SerializeField]
		private bool m_autoSellStar3ItemFlg;

		[SerializeField]
		private bool m_autoSellStar1CharaFlg;
		[SerializeField]
		private bool m_autoSellStar2CharaFlg;
		[SerializeField]
		private bool m_autoSellStar3CharaFlg;

		/// <summary>
		/// The only switch the constructor sets to true; it sets every other flag to false.
		/// </summary>
		[SerializeField]
		private bool m_AutoUpdateCurrentLocationFlg;

		// 通知
		[SerializeField]
		private bool m_maxMoneyNotificationFlg;
		[SerializeField]
		private bool m_maxFoodNotificationFlg;
		[SerializeField]
		private bool m_facilityCompleteNotificationFlg;
		[SerializeField]
		private bool m_eventStartNotificationFlg;
		[SerializeField]
		private bool m_dailyEventStartNotificationFlg;
		[SerializeField]
		private bool m_skipReadStoryFlg;

		// 音楽関連.
		[SerializeField]
		private bool m_muteflg;
        [SerializeField]
        private float m_maxVolume;
        [SerializeField]
        private float m_minVolume;
        [SerializeField]
        private float m_bgmVolume;
		[SerializeField]
		private float m_seVolume;
		/// <summary>
		/// Defaults to 0.1, unlike the other volume values, which start at 0 or 1.
		/// </summary>
		[SerializeField]
		private float m_variableValue;

		/// <summary>
		/// The constructor does not assign this field, so it starts at 0 on a new instance, just as
		/// m_battleAutoMatic starts at false.
		/// </summary>
		[SerializeField]
		private float m_battleActionSpeed;

		[SerializeField]
		private bool m_battleAutoMatic;

		public UserSettingInfo()
		{
			// 自動売却項目
			m_autoSellStar1ItemFlg = false;
			m_autoSellStar2ItemFlg = false;
			m_autoSellStar3ItemFlg = false;

			m_autoSellStar1CharaFlg = false;
			m_autoSellStar2CharaFlg = false;
			m_autoSellStar3CharaFlg = false;

			m_AutoUpdateCurrentLocationFlg = true;

			// 通知
			m_maxMoneyNotificationFlg = false;
			m_maxFoodNotificationFlg = false;
			m_facilityCompleteNotificationFlg = false;
			m_eventStartNotificationFlg = false;
			m_dailyEventStartNotificationFlg = false;
			m_skipReadStoryFlg = false;

			// 音楽関連.
			m_muteflg = false;
            // These defaults give a 0 to 1 range, with BGM and SE volume at the top of it.
            m_maxVolume = 1;
            m_minVolume = 0;
            m_bgmVolume = 1;
			m_seVolume = 1;
			m_variableValue = 0.1f;
		}
        /// <summary>
        /// 武器自動売却のスイッチ
        /// </summary>
        public bool autoSellStar1ItemFlg
        {
            get { return m_autoSellStar1ItemFlg; }
            set { m_autoSellStar1ItemFlg = value; }
        }
        /// <summary>
        /// 防具自動売却のスイッチ
        /// </summary>
        public bool autoSellStar2ItemFlg
        {
            get { return m_autoSellStar2ItemFlg; }
            set { m_autoSellStar2ItemFlg = value; }
        }
        /// <summary>
        /// アクセサリー自動売却のスイッチ
        /// </summary>
        public bool autoSellStar3ItemFlg
        {
            get { return m_autoSellStar3ItemFlg; }
            set { m_autoSellStar3ItemFlg = value; }
        }

        /// <summary>
        /// 星1キャラ自動売却のスイッチ
        /// </summary>
        public bool autoSellStar1CharaFlg
        {
            get { return m_autoSellStar1CharaFlg; }
            set { m_autoSellStar1CharaFlg = value; }
        }
        /// <summary>
        /// 星2キャラ自動売却のスイッチ
        /// </summary>
        public bool autoSellStar2CharaFlg
        {
            get { return m_autoSellStar2CharaFlg; }
            set { m_autoSellStar2CharaFlg = value; }
        }
        /// <summary>
        /// 星3キャラ自動売却のスイッチ
        /// </summary>
        public bool autoSellStar3CharaFlg
        {
            get { return m_autoSellStar3CharaFlg; }
            set { m_autoSellStar3CharaFlg = value; }
        }

		/// <summary>
		/// 現在地を自動更新するスイッチ
		/// </summary>
		public bool autoUpdateCurrentLocationFlg
		{
			get { return m_AutoUpdateCurrentLocationFlg; }
			set { m_AutoUpdateCurrentLocationFlg = value; }
		}

        /// <summary>
        /// 設備最大通知のスイッチ
        /// </summary>
        public bool maxMoneyNotificationFlg
        {
            get { return m_maxMoneyNotificationFlg; }
            set { m_maxMoneyNotificationFlg = value; }
        }

        /// <summary>
        /// 兵糧最大通知のスイッチ
        /// </summary>
        public bool maxFoodNotificationFlg
        {
            get { return m_maxFoodNotificationFlg; }
            set { m_maxFoodNotificationFlg = value; }
        }

        /// <summary>
        /// 施設強化完了通知のスイッチ
        /// </summary>
        public bool facilityCompleteNotificationFlg
        {
            get { return m_facilityCompleteNotificationFlg; }
            set { m_facilityCompleteNotificationFlg = value; }
        }
        /// <summary>
        /// イベント開始通知のスイッチ
        /// </summary>
        public bool eventStartNotificationFlg
        {
            get { return m_eventStartNotificationFlg; }
            set { m_eventStartNotificationFlg = value; }
        }
        /// <summary>
        /// デイリーイベント開始通知のスイッチ
        /// </summary>
        public bool dailyEventStartNotificationFlg
        {
            get { return m_dailyEventStartNotificationFlg; }
            set { m_dailyEventStartNotificationFlg = value; }
		}

		public bool skipReadStoryFlg
		{
			get { return m_skipReadStoryFlg; }
			set { m_skipReadStoryFlg = value; }
		}

		/// <summary>
		/// ミュートフラグ.
		/// </summary>
		public bool muteflg
		{
			get { return m_muteflg; }
			set { m_muteflg = value; }
		}

        /// <summary>
        /// 音量設定の上限値
        /// 頭にmaxを付けるとOSの関数でValueprogressbarが動かないので付けないでください
        /// </summary>
        public float maxVolume
        {
            // No check keeps maxVolume above minVolume, so setting both can store an inverted pair
            // such as 0.2 and 0.8.
            get { return m_maxVolume; }
            set { m_maxVolume = value; }
        }

        /// <summary>
        /// 音量設定の下限値
        /// 頭にmaxを付けるとOSの関数でValueprogressbarが動かないので付けないでください
        /// </summary>
        public float minVolume
        {
            get { return m_minVolume; }
            set { m_minVolume = value; }
        }
		/// <summary>
		/// BGM音量設定値.
		/// </summary>
		public float bgmVolume
		{
			// No clamp to the minVolume to maxVolume range is applied, so setting 1.5 stores 1.5
			// even while maxVolume is 1.
			get { return m_bgmVolume; }
			set { m_bgmVolume = value; }
		}    
		/// <summary>
		/// SE音量設定値.
		/// </summary>
		public float seVolume
		{
			get { return m_seVolume; }
			set { m_seVolume = value; }
		}
		/// <summary>
		/// 音量設定値.
		/// </summary>
		public float variableValue
		{
			get { return m_variableValue; }
			set { m_variableValue = value; }
		}

		/// <summary>
		/// No range is enforced, so any float, including 0 or a negative value, is stored.
		/// </summary>
		public float battleActionSpeed
		{
			get { return m_battleActionSpeed; }
			set { m_battleActionSpeed = value; }
		}

		public bool battleAutoMatic
		{
			get { return m_battleAutoMatic; }
			set { m_battleAutoMatic = value; }
		}

        /// <summary>
        /// operationLog更新用に設定
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            //同じ型かどうかのチェック
            if (!(obj is UserSettingInfo))
            {
                // This check also covers null, because is yields false for null as well as for any
                // other type.
                return false;
            }
            // Every listed flag and volume value must match exactly, and floats are compared with
            // ==, so 0.1f against a recomputed 0.1000001f counts as different. skipReadStoryFlg,
            // battleActionSpeed and battleAutoMatic are not compared, so changing only those keeps
            // two instances equal. Two fresh instances compare equal, and setting bgmVolume to 0.9
            // on one of them makes them unequal.
            UserSettingInfo self = obj as UserSettingInfo;
            return self.autoSellStar1ItemFlg == autoSellStar1ItemFlg &&
                   self.autoSellStar2ItemFlg == autoSellStar2ItemFlg &&
                   self.autoSellStar3ItemFlg == autoSellStar3ItemFlg &&
                   self.autoSellStar1CharaFlg == autoSellStar1CharaFlg &&
                   self.autoSellStar2CharaFlg == autoSellStar2CharaFlg &&
                   self.autoSellStar3CharaFlg == autoSellStar3CharaFlg &&
                   self.autoUpdateCurrentLocationFlg == autoUpdateCurrentLocationFlg &&
                   self.maxMoneyNotificationFlg == maxMoneyNotificationFlg &&
                   self.maxFoodNotificationFlg == maxFoodNotificationFlg &&
                   self.facilityCompleteNotificationFlg == facilityCompleteNotificationFlg &&
                   self.eventStartNotificationFlg == eventStartNotificationFlg &&
                   self.dailyEventStartNotificationFlg == dailyEventStartNotificationFlg &&
                   self.muteflg == muteflg &&  
                   self.maxVolume == maxVolume &&
                   self.minVolume == minVolume &&
                   self.bgmVolume == bgmVolume &&
                   self.seVolume == seVolume &&
                   self.variableValue == variableValue;
        }
    }
}
