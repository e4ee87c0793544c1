/*
 * Keeps a user's map state: a home base position and name, a goal position with a move's start
 * time and duration, and two daily counters. setMove starts a move by recording the goal and
 * Util.Now. ResetBaseChangeCount restores the counters to 2 and 5 once the calendar date of
 * Util.Now differs from the stored play date. The basePosition setter derives the position's
 * isInit flag from its coordinates.
 */
using UnityEngine;

namespace Lambda	{
	[System.Serializable]
	public class UserHeadQuarters {

        /** ユーザのホーム地点 */
	    private MapUtility.LatLon m_basePosition;
        /** 拠点名 */
        private string m_baseName;

        /** ユーザが現在いるゴール地点 */
        private MapUtility.LatLon m_goalPosition;

        /// <summary>
        /// setMove sets this to true, and no method in this class sets it back, so callers clear it
        /// through the moving property.
        /// </summary>
        private bool m_moving;
        /** 移動を開始した時刻 */
        private System.DateTime m_moveStartTime;

        /** 移動にかかる時間 */
        private float m_moveTime;

        private int m_max_base_move_count;
        private int m_max_search_count;
        /// <summary>
        /// Starts as the default DateTime, so the first ResetBaseChangeCount call sees a different
        /// date and performs the reset.
        /// </summary>
        private System.DateTime m_PlayDate; // 最終プレイ日時;

        //******************************
        // コンストラクタ
        //******************************
        public UserHeadQuarters()
        {
            m_PlayDate = new System.DateTime();

            m_basePosition = new MapUtility.LatLon(0, 0);
            m_baseName = "新宿";
            m_goalPosition = new MapUtility.LatLon(0, 0);

            m_moveStartTime = new System.DateTime();
            m_moving = false;
            m_moveTime = 0.0f;

            m_max_base_move_count = 2;
            m_max_search_count = 5;
		}

        //******************************
        // 移動先の設定
        //******************************
        public void setMove(MapUtility.LatLon latLon, float moveTime)
        {
            // A second call while a move is under way overwrites the goal, start time and
            // duration, with no check of the earlier move.
            m_goalPosition = latLon;
            m_moveStartTime = Util.Now;
            m_moveTime = moveTime;
            m_moving = true;
        }



        //******************************
        // 1日経過で回数を初期化
        //******************************
        public void ResetBaseChangeCount()
        {
            System.DateTime today = Util.Now;

            // Only the Date parts are compared, so calls on the same day leave the counters as
            // they are even if moveCount or searchCount changed in between, while a call at 23:59
            // followed by one at 00:01 the next day resets them.
            if (m_PlayDate.Date != today.Date) //日付が違っていれば
            {
                m_PlayDate = today; // 日時を再設定
                m_max_base_move_count = 2; // 移動２回リセット
                m_max_search_count = 5; // 探索5回リセット
            }
        }



        //*****************
        // アクセサ
        //*****************
        public MapUtility.LatLon basePosition
        {
            get { return m_basePosition; }
            set
            {
                // The int casts truncate toward zero, so a lat of 1000.9 with a lon of 1000.2 both
                // count as 1000 and mark the position not initialized, while a lat of 999.9
                // truncates to 999 and marks it initialized.
                m_basePosition = value;
                //初期化されていなければ
                if ((int)m_basePosition.lat == 1000 && (int)m_basePosition.lon == 1000)
                {
                    m_basePosition.isInit = false;
                }
                //されていれば
                else
                {
                    m_basePosition.isInit = true;
                }
            }
        }
        public string baseName
        {
            get { return m_baseName; }
            set { m_baseName = value; }
        }
        public MapUtility.LatLon goalPosition
        {
            get { return m_goalPosition; }
            set { m_goalPosition = value; }
        }
        public System.DateTime moveStartTime
        {
            get { return m_moveStartTime; }
            set { m_moveStartTime = value; }
        }
        public bool moving
        {
            get { return m_moving; }
            set { m_moving = value; }
        }
        public float moveTime
        {
            get { return m_moveTime; }
            set { m_moveTime = value; }
        }
        public int moveCount
        {
            get { return m_max_base_move_count; }
            set{m_max_base_move_count = value;}
        }
        public int searchCount
        {
            get { return m_max_search_count; }
            set { m_max_search_count = value; }
        }
    }
}
