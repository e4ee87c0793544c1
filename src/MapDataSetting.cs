using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using Lambda.Net;

namespace Lambda
{
    [Serializable]
    public class MapDataSetting : MonoBehaviour
    {
        public class ShareSoul
        {
            public long _HistoryGachaID = 0;
            public double lat = 35.681236267089844d;
            public double lng = 139.76712036132812d;
            public DateTime deleteTime = DateTime.Now.AddMinutes(1);
            public string info_message = "...";
            public int rarity = 1;
        }
        public class AreaInfo
        {
            public readonly bool isBase;
            public double lat = 0;
            public double lon = 0;
            public List<MapDataSetting.ShareSoul> shareSoul = new List<ShareSoul>();
            public List<MapDataSetting.ShareSoul> friendSoul = new List<ShareSoul>();
            public string location;
            public DateTime lastUpdateTime = DateTime.MinValue;

            public AreaInfo()
            {
            }
            public AreaInfo(bool _isBase)
            {
                isBase = _isBase;
            }
        }

        public class SearchItemResult
        {
            public ITEMCATEGORY ItemCategory;
            public string ItemID;
            public int Num;
            public string UserItemID = string.Empty;
            public double DropLatitude;
            public double DropLongitude;
            public int ObjectType = 3;
            public bool isEventItem = false;
        }

        public string m_MapCopyright;
        public List<MapUtility.LatLon> _gachaLatLon = new List<MapUtility.LatLon>();
        public AreaType displayArea = AreaType.Now;
        public AreaInfo baseAreaInfo = new AreaInfo(true);
        public AreaInfo nowAreaInfo = new AreaInfo(false);
        public AreaInfo DisplayAreaInfo
        {
            get
            {
                return (displayArea == AreaType.Now) ? nowAreaInfo : baseAreaInfo;
            }
            private set
            {
                if (displayArea == AreaType.Now)
                {
                    nowAreaInfo = value;
                }
                else if (displayArea == AreaType.Base)
                {

                    baseAreaInfo = value;
                }
            }
        }

        public List<SearchItemResult> _search_soul_result = new List<SearchItemResult>();
        public List<SearchItemResult> _search_item_result = new List<SearchItemResult>();
        public UserHeroInfo _beforeHaveHero = new UserHeroInfo ();
	    public Dictionary<string, UserHeroSummaryInfo> _beforeHero = new Dictionary<string, UserHeroSummaryInfo> ();
        public UserHeroSoulInfo _beforeSoul = new UserHeroSoulInfo ();
        public UserItemInfo _beforeItem = new UserItemInfo ();
        public int _beforeUserLevel = 0;
        public int _maxSoulCount = 0;
        public int _getSoulCount = 0;
        public int _showCount = 0;
        public MasterCharacterInfo m_showInfo = null;
        public bool isLoadImage = false;
        public int SEARCH_COST = 2000;
        public int RESET_COST = 10000;

        public List<string> overLapList = new List<string>();

        public void Init()
        {
            _search_soul_result = new List<SearchItemResult>();
            _search_item_result = new List<SearchItemResult>();
            _beforeHero = new Dictionary<string, UserHeroSummaryInfo>();
            _beforeSoul = new UserHeroSoulInfo();
            _beforeItem = new UserItemInfo();
            _beforeHaveHero = new UserHeroInfo();
            _maxSoulCount = 0;
            _getSoulCount = 0;
            _showCount = 0;
            m_showInfo = null;
            _beforeUserLevel = 0;
            isLoadImage = false;
        }

        #region 直接APIを呼び出したい場合
        public void GetShareItem(MapUtility.LatLon center, UnityAction endAction = null)
        {
            StartCoroutine(GetShareItemAPI(center, endAction));
        }
        public void BaseChange(MapUtility.LatLon center, UnityAction<UpdateHQRcvMessage> endAction = null)
        {
            StartCoroutine(BaseChangeAPI(center, endAction));
        }
        public void UseGeo(double lat, double lon, UnityAction endAction = null)
        {
            StartCoroutine(UseGeoAPI(lat, lon, endAction));
        }
        public void UseSearch(int money, string gachaID, UnityAction sucessAction = null, UnityAction errorAction = null)
        {
            StartCoroutine(UseSearchAPI(money, gachaID, sucessAction, errorAction));
        }
        public void LoadImage(List<SearchItemResult> infos, UnityAction endAction)
        {
            StartCoroutine(LoadImageLoop(infos, endAction));
        }
        #endregion

        #region オーロラ炎の数を取得
        public string GetShareSoulCount()
        {
            string result = string.Empty;
            IEnumerable<ShareSoul> souls = DisplayAreaInfo.shareSoul.Where(a => a.rarity == 5);
            result = "★5　　×" + souls.Count() + "\n";
            souls = DisplayAreaInfo.shareSoul.Where(a => a.rarity == 4);
            result += "★4　　×" + souls.Count() + "\n";
            souls = DisplayAreaInfo.shareSoul.Where(a => a.rarity == 3);
            result += "★3　　×" + souls.Count() + "\n";
            souls = DisplayAreaInfo.shareSoul.Where(a => a.rarity == 2);
            result += "★2　　×" + souls.Count() + "\n";
            souls = DisplayAreaInfo.shareSoul.Where(a => a.rarity == 1);
            result += "★1　　×" + souls.Count();
            return result;
        }
        #endregion

        #region 著作権
        /// <summary>
        /// 著作権取得
        /// </summary>
        public void GetCopyright(double lat, double lng, UnityAction endAction = null)
        {
            if (m_MapCopyright != null)
            {
                StartCoroutine(GetCopyrightRequest(lat, lng, endAction));
            }
            else
            {
                if (endAction != null)
                    endAction();
            }
        }
        /// <summary>
        /// 著作権リクエスト発行
        /// </summary>
        public IEnumerator GetCopyrightRequest(double lat, double lng, UnityAction endAction = null)
        {
            string url = "https://map.yahooapis.jp/layer/ml_app2?c=" + lat.ToString() + "," + lng.ToString() + "&callback=callback&appid=YOUR_APP_ID";
            UnityWebRequest request = UnityWebRequest.Get(url);
#if UNITY_EDITOR
            request.SendWebRequest();
#else
	    	try { 
				request.SendWebRequest ();
			}
			catch{
			}
#endif

            float maxWaitTime = 150; //タイムアウト時間
            float waitTime = 0;
            while (!request.isDone)
            {
                if (maxWaitTime < waitTime)
                {
                    request.Abort();
                    request.Dispose();
                    if (endAction != null)
                        endAction();
                    yield break;
                }
                ++waitTime;
                yield return null;
            }
            string response = request.downloadHandler.text;
            if (response == null || response.Length < 11)
            {
                if (endAction != null)
                    endAction();
                yield break;
            }

            response = response.Remove(0, 9);
            response = response.Remove(response.Length - 2, 2);

            double baseScale = System.Math.Round(5960.458517074585);
            MapCopyrightResponse result = JsonUtility.FromJson<MapCopyrightResponse>(response);
            var data = from package in result.mappackages.photo where package.scale == baseScale.ToString() select package;
            if (data.Count() > 0)
            {
                string copyright = data.First().copyright;
                m_MapCopyright = copyright;
            }

            if (endAction != null)
                endAction();
        }
        [Serializable]
        public class MapCopyrightResponse
        {
            public string[] indoormaps = new string[] { };
            public MapPakage mappackages = new MapPakage();
        }

        [Serializable]
        public class MapPakage
        {
            public PakageData[] photo = new PakageData[] { };
        }

        [Serializable]
        public class PakageData
        {
            public int code = 0;
            public string scale;
            public string copyright;
        }
        #endregion

        public IEnumerator GetShareItemAPI(MapUtility.LatLon center, UnityAction endAction = null)
        {
            UnityAction<APIResult> _finishCallback = delegate (APIResult _result)
            {
                if (_result.isError)
                {
                    return;
                }

                DisplayAreaInfo.friendSoul = new List<ShareSoul>();
                DisplayAreaInfo.shareSoul = new List<ShareSoul>();
                UpdateCurrentPositionRcvMessage msg = (UpdateCurrentPositionRcvMessage)_result.ResultMessage;
                List<UpdateCurrentPositionRcvMessage.SearchResultSubMessage> _list = msg.SearchResult;
                _list = _list.OrderBy(a => a.PlacedItem.DespawnTime).ToList();
                foreach (UpdateCurrentPositionRcvMessage.SearchResultSubMessage _subMsg in _list)
                {
                    if (_subMsg.PlacedItem.ItemCategory == (int)ITEMCATEGORY.SOUL)
                    {
                        ShareSoul soul = new ShareSoul();
                        MasterCharacterInfo info = GameManager.getInstance.master.getCharacterInfo(_subMsg.PlacedItem.ItemID);
                        soul.rarity = info.rarity;
                        DisplayAreaInfo.shareSoul.Add(soul);
                    }
                }

                #region フレンドソウル追加
                int count = 5;
                List<UpdateCurrentPositionRcvMessage.SearchResultSubMessage> openList = _list.Where(a => a.PlacedItem.ItemCategory == (int)ITEMCATEGORY.SOUL && a.PlacedItem.ObjectType == 2).ToList();
                for (int i = 0; i < openList.Count; i++)
                {
                    if (i < count)
                    {
                        UpdateCurrentPositionRcvMessage.SearchResultSubMessage _subMsg = openList[i];
                        ShareSoul soul = new ShareSoul();
                        soul.lat = _subMsg.Pos.Latitude;
                        soul.lng = _subMsg.Pos.Longitude;
                        soul.info_message = DisplayAreaInfo.location + "に金の八咫烏出現中";
                        MasterCharacterInfo info = GameManager.getInstance.master.getCharacterInfo(_subMsg.PlacedItem.ItemID);
                        soul.rarity = info.rarity;
                        soul._HistoryGachaID = _subMsg.PlacedItem.HistoryGachaID;
                        soul.deleteTime = DateTime.Parse(_subMsg.PlacedItem.DespawnTime);
                        DisplayAreaInfo.friendSoul.Add(soul);
                    }
                    else
                    {
                        break;
                    }
                }

                count = 10 - DisplayAreaInfo.friendSoul.Count;
                List<UpdateCurrentPositionRcvMessage.SearchResultSubMessage> commonList = _list.Where(a => a.PlacedItem.ItemCategory == (int)ITEMCATEGORY.SOUL && a.PlacedItem.ObjectType != 2).ToList();
                for (int i = 0; i < commonList.Count; i++)
                {
                    if (i < count)
                    {
                        UpdateCurrentPositionRcvMessage.SearchResultSubMessage _subMsg = commonList[i];
                        ShareSoul soul = new ShareSoul();
                        soul.lat = _subMsg.Pos.Latitude;
                        soul.lng = _subMsg.Pos.Longitude;
                        soul.info_message = string.Empty;
                        MasterCharacterInfo info = GameManager.getInstance.master.getCharacterInfo(_subMsg.PlacedItem.ItemID);
                        soul.rarity = info.rarity;
                        soul._HistoryGachaID = _subMsg.PlacedItem.HistoryGachaID;
                        soul.deleteTime = DateTime.Parse(_subMsg.PlacedItem.DespawnTime);
                        DisplayAreaInfo.friendSoul.Add(soul);
                    }
                    else
                    {
                        break;
                    }
                }
                #endregion

                #region 魂ガチャ位置のフレンドソウルリスト
                _gachaLatLon = new List<MapUtility.LatLon>();
                foreach (var gachaPosition in msg.GachaPos)
                {
                    var matchedSouls = from friend in DisplayAreaInfo.friendSoul where friend._HistoryGachaID == gachaPosition.HistoryGachaID select friend;
                    foreach (MapDataSetting.ShareSoul matched in matchedSouls)
                    {
                        _gachaLatLon.Add(new MapUtility.LatLon(matched.lat, matched.lng));
                    }
                }
                #endregion

                if (endAction != null)
                    endAction();
            };
            MapUtility.LatLon[] screenLatlng = MapUtility.GetScreenCross(center.lat, center.lon);
            yield return APICall.UpdateCurrentPosition(_finishCallback, screenLatlng[0].lat, screenLatlng[0].lon, screenLatlng[1].lat, screenLatlng[1].lon);
        }

        public IEnumerator BaseChangeAPI(MapUtility.LatLon center, UnityAction<UpdateHQRcvMessage> endAction = null)
        {
            UnityAction<APIResult> _finishCallback = delegate (APIResult _result)
            {
                if (_result.isError)
                {
                    return;
                }

                UpdateHQRcvMessage msg = (UpdateHQRcvMessage)_result.ResultMessage;
                GameManager.getInstance.UI.uiCommonHeader.setHeaderInfo(GameManager.getInstance.user, false);

                if (endAction != null)
                    endAction(msg);
            };
            yield return APICall.UpdateHQ(_finishCallback, center.lat, center.lon);
        }

        public IEnumerator UseGeoAPI(double lat, double lon, UnityAction endAction = null)
        {
            UnityAction<APIResult> _finishCallback = delegate (APIResult _result)
            {
                if (_result.isError)
                {
                    return;
                }

                GetGeoInfoRcvMessage msg = (GetGeoInfoRcvMessage)_result.ResultMessage;
                DisplayAreaInfo.location = msg.GeoInfo.Address;

                if (endAction != null)
                    endAction();
            };
            yield return APICall.GetGeoInfo(_finishCallback, lat, lon);
        }

        IEnumerator UseSearchAPI(int money, string gachaID, UnityAction sucessAction = null, UnityAction errorAction = null)
        {
            MapUtility.LatLon center = GameObject.Find("Landscape").GetComponent<GenerateMapInfinite>().centerLatLon;
            double lat = center.lat;
            double lng = center.lon;
            m_showInfo = null;
            APIManager.instance.ShowLoading();
            UnityAction<APIResult> _finishCallback = delegate (APIResult _result)
            {
                if (_result.isError)
                {
                    APIManager.instance.CloseLoading();
                    RebootWhenAPIError();
                    return;
                }


                APIManager.instance.CloseLoading();
                if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) == 80)
                {
                    TutorialController.instance.saveTutorialStep(TUTORIAL.GACHA, 80);
                }

                if (GameManager.getInstance.user.userHeadQuarters.searchCount > 0)
                {
                    --GameManager.getInstance.user.userHeadQuarters.searchCount;
                }

                SearchRcvMessage msg = (SearchRcvMessage)_result.ResultMessage;
                SearchAPIResult(msg, sucessAction);
            };
            MapUtility.LatLon[] screenLatlng = MapUtility.GetScreenCross(lat, lng);
            yield return APICall.Search(_finishCallback, gachaID, screenLatlng[0].lat, screenLatlng[0].lon, screenLatlng[1].lat, screenLatlng[1].lon);
        }

        void SearchAPIResult(SearchRcvMessage searchResult, UnityAction sucessAction = null)
        {
            APIManager.instance.ShowLoading();
            TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Exec_Search);
            Init();
            UserHeroSoulInfo soulInfo = Util.Clone(GameManager.getInstance.user.userHeroSoulInfo);
            UserItemInfo itemInfo = Util.Clone(GameManager.getInstance.user.userItemInfo);
            Dictionary<string, UserHeroSummaryInfo> heroInfo = Util.Clone(GameManager.getInstance.user.m_userHeroSummary);
            _beforeItem = itemInfo;
            _beforeSoul = soulInfo;
            _beforeHero = heroInfo;
            _beforeHaveHero = Util.Clone(GameManager.getInstance.user.m_userHeroInfo);
            overLapList = new List<string>();
            _beforeUserLevel = GameManager.getInstance.user.level;
            _maxSoulCount = 0;
            _getSoulCount = 0;
            _showCount = 0;
            _search_soul_result = new List<SearchItemResult>();
            List<SearchItemResult> result = _search_item_result;
            foreach (SearchRcvMessage.SearchResultSubMessage item in searchResult.SearchResult)
            {
                SearchItemResult message = new SearchItemResult();
                PlacedItemSubMessage placedItem = item.PlacedItem;
                message.UserItemID = placedItem.UserObjectID.ToString();
                message.ItemCategory = (ITEMCATEGORY)placedItem.ItemCategory;
                message.ItemID = placedItem.ItemID;
                message.Num = placedItem.Num;
                message.DropLatitude = item.Pos.Latitude;
                message.DropLongitude = item.Pos.Longitude;
                message.ObjectType = (int)item.PlacedItem.ObjectType;
                message.isEventItem = item.PlacedItem.event_effect_flg;
                result.Add(message);
            }
            if (sucessAction != null)
                sucessAction();
        }

        IEnumerator LoadImageLoop(List<SearchItemResult> infos, UnityAction endAction)
        {
            List<SearchItemResult> overLapList = new List<SearchItemResult>();
            foreach (var info in infos)
            {
                var sameItems = from other in overLapList where other.ItemID == info.ItemID select other;
                if (sameItems.Count() == 0)
                {
                    overLapList.Add(new SearchItemResult { ItemCategory = info.ItemCategory, ItemID = info.ItemID, Num = info.Num, UserItemID = info.UserItemID, DropLatitude = info.DropLatitude, DropLongitude = info.DropLongitude, ObjectType = info.ObjectType, isEventItem = info.isEventItem });
                }
                else
                {
                    sameItems.First().Num += info.Num;
                }
            }

            isLoadImage = false;
            int maxCount = 0;
            for (int i = 0; i < overLapList.Count; i++)
            {
                var item = overLapList[i];
                string itemID = item.ItemID;

                if (item.ItemCategory == ITEMCATEGORY.SOUL)
                {
                    int nowCount = 0;
                    SoulInfo info = _beforeSoul.Soul(itemID);
                    if (info != null)
                    {
                        nowCount = info.num;
                    }
                    int needCount = GameManager.getInstance.master.getCharacterInfo(itemID).need_piece;
                    if (nowCount + item.Num >= needCount)
                    {
                        ++maxCount;
                        string dir = "adv_1";
                        ResourceManager.load<GameObject>("character/" + itemID, dir, new System.Action<ResourceOperation>((assets) => { --maxCount; }), true);
                        ++maxCount;
                        UIResourceStorage.getInstance().loadImage(itemID, UIResourceStorage.ImageResourceCategory.CharaCard, () => { --maxCount; });
                    }
                    ++maxCount;
                    UIResourceStorage.getInstance().loadImage(itemID, UIResourceStorage.ImageResourceCategory.CharaIcon, () => { --maxCount; });
                    ++maxCount;
                    UIResourceStorage.getInstance().loadImage(itemID, UIResourceStorage.ImageResourceCategory.CharaCutIn, () => { --maxCount; });
                    ++maxCount;
                    MasterCharacterInfo characterInfo = GameManager.getInstance.master.getCharacterInfo(itemID);
                    UIResourceStorage.getInstance().loadImage(((int)characterInfo.type).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall, () => { --maxCount; });
                }
                ++maxCount;
                UIResourceUtility.loadIcon(item.ItemCategory, itemID, () => { --maxCount; });
            }

            while (maxCount > 0)
            {
                yield return null;
            }
            isLoadImage = true;
            APIManager.instance.CloseLoading();
            if (endAction != null)
                endAction();
        }

        private void RebootWhenAPIError()
        {
            DialogUtility.ShowSystemErrorDialog("通信エラー", "通信エラーが発生しました。タイトルに戻ります。", "確認", delegate (bool obj) {
                SoundManager.getInstance.stopBGM();
                AppManager.getInstance.changeScene("Title");
            }, UGUILibrary.DialogCommon.Style.Default);
        }

        public enum AreaType
        {
            Now,
            Base
        }
    }
}
