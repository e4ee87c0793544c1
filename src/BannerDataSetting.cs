/*
 * Keeps a cache of banners that are live now, each paired with its loaded sprite, and filters that
 * cache by place on request. InitBanner empties the cache at once and starts LoadBanner.
 * LoadBanner loads a sprite for every master row inside its dates and weekday, waits for all load
 * callbacks, then fills the cache highest order first and calls endAction. The getters re-check
 * the period at call time, and CheckBannerUpdate tells callers when the cache should be rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class BannerDataSetting : MonoBehaviour
    {
        private System.DateTime m_LastUpdate;

        /// <summary>
        /// Pairs a master row with its sprite; bannerSprite stays null until that row's load
        /// callback has run.
        /// </summary>
        public class BannerInfo
        {
            public MasterBannerInfo bannerInfo;
            public Sprite bannerSprite;
        }

        /// <summary>
        /// Keyed by banner_id and holding only what the last finished LoadBanner kept.
        /// </summary>
        private Dictionary<string, BannerInfo> m_BannerData = new Dictionary<string, BannerInfo>();

        /// <summary>
        /// Builds a new dictionary, so callers can change the result without touching the cache.
        /// NONE means any place; any other value keeps only rows whose banner_place_id equals the
        /// enum's integer value.
        /// </summary>
        public Dictionary<string, BannerInfo> GetBannerInfo(BANNER_PLACE place = BANNER_PLACE.NONE)
        {
            Dictionary<string, BannerInfo> returnData = new Dictionary<string, BannerInfo>();
            foreach (var info in m_BannerData)
            {
                if (bannerPeriodCheck(info.Value.bannerInfo))
                {
                    var key = info.Value.bannerInfo.banner_id;
                    if (returnData.ContainsKey(key))
                    {
                        continue;
                    }
                    if (place == BANNER_PLACE.NONE)
                    {
                        returnData.Add(key, info.Value);
                    }
                    else
                    {
                        if (info.Value.bannerInfo.banner_place_id == (int)place)
                        {
                            returnData.Add(key, info.Value);
                        }
                    }
                }
            }
            return returnData;
        }

        public Dictionary<string, BannerInfo> GetMyPageBannerInfo()
        {
            return GetBannerInfo(BANNER_PLACE.MYPAGE);
        }

        public Dictionary<string, BannerInfo> GetMapBannerInfo()
        {
            return GetBannerInfo(BANNER_PLACE.MAP);
        }
        /// <summary>
        /// Returns live rows for one place whose sequence_id is 1, each at most once. Here NONE is
        /// compared as a plain number against banner_place_id rather than meaning any place.
        /// </summary>
        public List<BannerInfo> GetGachaBannerInfo(BANNER_PLACE place = BANNER_PLACE.NONE)
        {
            List<BannerInfo> returnData = new List<BannerInfo>();
            foreach (var info in m_BannerData)
            {
                if (bannerPeriodCheck(info.Value.bannerInfo))
                {
                    if (info.Value.bannerInfo.banner_place_id == (int)place)
                    {
                        if (info.Value.bannerInfo.sequence_id == 1)
                        {
                            var key = info.Value.bannerInfo.banner_id;
                            if (returnData.Contains(info.Value) == false)
                            {
                                returnData.Add(info.Value);
                            }
                        }
                    }
                }
            }
            return returnData;
        }


        /// <summary>
        /// バナー初期化
        /// </summary>
        /// <param name="endAction"></param>
        public void InitBanner(System.Action endAction = null)
        {
            // Until LoadBanner finishes, the getters return nothing and CheckBannerUpdate reports
            // true.
            m_BannerData = new Dictionary<string, BannerInfo>();
            StartCoroutine(LoadBanner(endAction));
        }

        /// <summary>
        /// バナーのロード
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadBanner(System.Action endAction = null)
        {
            m_LastUpdate = Util.Now;
            Dictionary<string, BannerInfo> loadBannerData = new Dictionary<string, BannerInfo>();
            int bannerCount = 0;
            foreach (var data in GameManager.getInstance.master.dicBannertInfo)
            {
                
                var bannerMaster = data.Value;
                if (bannerPeriodCheck(bannerMaster))
                {
                    var info = new BannerInfo();
                    // Only the first live row met for a banner_id is kept; later rows with the
                    // same id are skipped before any sprite load starts.
                    if (loadBannerData.ContainsKey(bannerMaster.banner_id))
                    {
                        continue;
                    }
                    info.bannerInfo = bannerMaster;
                    var path = bannerMaster.image_path;
                    var fileName = bannerMaster.image_name;
                    // Counted before the load call, so a callback that runs at once still leaves
                    // the count balanced; each callback lowers it by one.
                    bannerCount++;
                    ResourceManager.load<Sprite>(path, fileName, (res) =>
                    {
                        Sprite sprite = res.asset<Sprite>();
                        info.bannerSprite = sprite;
                        bannerCount--;
                    });

                    loadBannerData.Add(bannerMaster.banner_id, info);
                }
            }
            // Polls once per frame until every started load has called back; the cache is filled
            // and endAction called only after that.
            while (bannerCount > 0)
            {
                yield return null;
            }

            //bannerDataをorderの降順でsort
            var sort = from x in loadBannerData
                       orderby x.Value.bannerInfo.order descending
                       select x;

            // Rows are added highest order first. A row with value_1 10 and sequence_id 1 is
            // dropped only while TutorialStatus for GACHA is negative.
            foreach (KeyValuePair<string, BannerInfo> sortData in sort)
            {
                if (sortData.Value.bannerInfo.value_1 == 10)
                {
                    if (sortData.Value.bannerInfo.sequence_id == 1)
                    {
                        if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) < 0)
                        {
                            //ガチャチュートリアル中ならガチャ10連バナーは出さない
                            continue;
                        }
                    }
                }
                // Avoids a duplicate-key exception when two InitBanner loads overlap and both
                // write into the current cache.
                if (m_BannerData.ContainsKey(sortData.Key) == false)
                {
                    m_BannerData.Add(sortData.Key, sortData.Value);
                }
            }

            if (endAction != null)
            {
                endAction();
            }
            yield break;
        }

        /// <summary>
        /// バナーが公開中かチェック
        /// </summary>
        /// <returns></returns>
        private bool bannerPeriodCheck(MasterBannerInfo master)
        {

            // Live means the weekday matches and Util.Now lies between start_date and end_date,
            // both ends included.
            if (isDay_of_week(master))
            {
                if (master.end_date >= Util.Now && master.start_date <= Util.Now)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 曜日チェック
        /// </summary>
        /// <returns></returns>
        private bool isDay_of_week(MasterBannerInfo master)
        {
            // -1 marks a banner for every day. Other values are compared with System.DayOfWeek,
            // where Sunday is 0 and Saturday 6, so 3 matches only Wednesday.
            if (master.day_of_week == -1)
            {
                return true;
            }
            int nowDayOfWeek = (int)Util.Now.DayOfWeek;
            if (master.day_of_week == nowDayOfWeek)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// バナーの更新チェック
        /// バナーが無いか、いずれかが期間外ならtrueをかえす
        /// </summary>
        /// <returns></returns>
        public bool CheckBannerUpdate()
        {
            if (m_BannerData.Count == 0)
            {
                return true;
            }
            // Stops at the first row outside its period or weekday, so a banner limited to one
            // weekday makes this true on other days.
            foreach (var data in m_BannerData)
            {
                var checkPeriod = bannerPeriodCheck(data.Value.bannerInfo);
                if (checkPeriod == false)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
