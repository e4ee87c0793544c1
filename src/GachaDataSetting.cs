#region Header
/*
** GachaDataSetting.cs
** ガチャデータ読み込み
*/
#endregion

using Lambda;
using Lambda.UGUILibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// Holds the server's gacha list, the sprites loaded for each entry and the rate data, and runs
    /// the coroutines that fetch the list, execute a draw, check cost and replay the last result.
    /// Callers set m_SelectIndex and m_Count, and these choose which entry UseGacha, HaveCost and
    /// CostErrorDialog act on.
    /// </summary>
    public class GachaDataSetting : MonoBehaviour
    {
        /// <summary>
        /// One entry per gacha and detail pair. Several entries can share gachaID and differ only
        /// in sub_GachaID and drawTimes, and GetGachaInfo(string, Times) chooses between them. The
        /// three sprites stay null until LoadImage fills them.
        /// </summary>
        [Serializable]
        public class GachaInfo
        {
            public string gachaID;
            public string sub_GachaID;
            public string name;
            public string currencyItemID;
            public int price;
            public int step;
            public string warningLabel;
            public bool shareFlg;
            /// <summary>
            /// Position in m_GachaList when the list was built. It counts only entries that were
            /// actually added, so a skipped entry leaves no gap.
            /// </summary>
            public int index;
            public int priority;
            public int drawTimes;
            public Sprite gachaTopSprite;
            public Sprite gachaDialogSprite;
            public Sprite mapGachaSprite;
            /// <summary>
            /// If a time from the server fails to parse, it becomes MinValue or MaxValue, which
            /// leaves the window open on that side.
            /// </summary>
            public DateTime startTime;
            public DateTime endTime;
        }

        /// <summary>
        /// None and One both pick the entry with the smallest drawTimes, and Ten picks the one with
        /// the largest.
        /// </summary>
        public enum Times
        {
            None, One, Ten,
        }

        // エラーダイアログパラメータ
        public class ErrorDetails
        {
            // タイトル.
            public string title = string.Empty;

            // メッセージ.
            public string message = string.Empty;
        }

        [SerializeField]
        private BannerDataSetting m_BannerData = null;

        /// <summary>
        /// Keys are error codes as strings, filled in the constructor. Several keys point to the
        /// same ErrorDetails object, so changing the text through one key changes it for the others
        /// too.
        /// </summary>
        public Dictionary<string, ErrorDetails> m_errorDetail = new Dictionary<string, ErrorDetails>();

        /// <summary>
        /// Index into m_GachaList used by GetSelectGachaInfo. An index past the end makes that
        /// method return null instead of throwing.
        /// </summary>
        public int m_SelectIndex = 0;
        /// <summary>
        /// A value of 10 or more makes UseGachaAPI, HaveCost and CostErrorDialog switch to the
        /// entry with the largest drawTimes for the selected ID.
        /// </summary>
        public int m_Count = 1;     // ガチャ回数.
        public bool isSkipMapInit = false;

        /// <summary>
        /// Copy of the user's hero summary, taken just before a draw is executed or replayed.
        /// </summary>
        public Dictionary<string, UserHeroSummaryInfo> m_BeforeCharacter = null;

        /// <summary>
        /// GetGachaListAPI replaces this with a new list on each success, so a caller still holding
        /// the old list does not see the update.
        /// </summary>
        public List<GachaInfo> m_GachaList = new List<GachaInfo>();
        /// <summary>
        /// レートけいさん.
        /// </summary>
        public Dictionary<string, Net.GetGachaRateRcvMessage> rateData = new Dictionary<string, Net.GetGachaRateRcvMessage>();

        public List<String> GachaIDList
        {
            get
            {
                // Both bounds are exclusive. For example, an entry running from 10:00 to 12:00 is
                // dropped at exactly 12:00. Distinct keeps the order in which IDs first appear in
                // m_GachaList.
                return m_GachaList.Where(info => info.startTime < Util.Now && info.endTime > Util.Now).Select(info => info.gachaID).Distinct().ToList();
            }
        }

        public List<String> GachaShareIDList
        {
            get
            {

                // While the gacha tutorial status is 0 or more, the shareFlg filter is skipped and
                // the result equals GachaIDList.
                if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0)
                {
                    return GachaIDList;
                }
                else
                {
                    return m_GachaList.Where(info =>
                    {
                        bool flg = true;
                        return info.startTime < Util.Now && info.endTime > Util.Now && info.shareFlg == flg;
                    }
                    ).Select(info => info.gachaID).Distinct().ToList();
                }
            }
        }

        /// <summary>
        /// Seeds the error table. Dictionary.Add throws on a duplicate key, so each code can be
        /// registered only once.
        /// </summary>
        public GachaDataSetting()
        {
            var normal = new ErrorDetails();
            normal.title = "通信エラー";
            normal.message = "再度起動後にもう一度お試しください";
            m_errorDetail.Add("1", normal);
            m_errorDetail.Add("2", normal);
            m_errorDetail.Add("3", normal);
            m_errorDetail.Add("4", normal);
            m_errorDetail.Add("5", normal);
            m_errorDetail.Add("6", normal);
            m_errorDetail.Add("9", normal);

            var itemshortage = new ErrorDetails();
            itemshortage.title = "ガチャコストが不足しています";
            itemshortage.message = "再度起動後にもう一度お試しください";
            m_errorDetail.Add("7", itemshortage);
            m_errorDetail.Add("8", itemshortage);

            var OutSide = new ErrorDetails();
            OutSide.title = "通信エラー";
            OutSide.message = "開催期間外の可能性があります\n再起動後にもう一度お試しください";
            m_errorDetail.Add("10", OutSide);
            m_errorDetail.Add("11", OutSide);
        }

        public void GetGachaList(UnityAction endAction = null, UnityAction errorAction = null)
        {
            // Chained so that endAction runs only after the list has been rebuilt and every sprite
            // request for it has finished.
            StartCoroutine(GetGachaListAPI(() =>
            {
                StartCoroutine(LoadImage(endAction));
            },
            errorAction
            ));
        }
        public void UseGacha(UnityAction<Net.ExecGachaRcvMessage> endAction = null)
        {
            StartCoroutine(UseGachaAPI(endAction));
        }

        public void GetGachaRate(GachaInfo gachaInfo, UnityAction<GachaInfo, Net.GetGachaRateRcvMessage> endAction = null)
        {
            StartCoroutine(GetGachaRateAPI(gachaInfo, endAction));
        }

        public GachaInfo GetGachaInfo(string gachaID, Times times)
        {
            GachaInfo gacha = null;

            // If the tutorial check below applies, this filtered list is replaced and the gachaID
            // argument is ignored.
            List<GachaInfo> array = m_GachaList.Where(info => info.gachaID == gachaID).ToList();

            // チュートリアルだったら
            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0)
            {
                array = m_GachaList.Where(info => info.gachaID == "10").ToList();
            }

            // With entries whose drawTimes are 1 and 10, One or None returns the 1-draw entry and
            // Ten returns the 10-draw entry. OrderBy is stable, so on a tie the earlier list entry
            // wins. First throws InvalidOperationException when no entry matched.
            switch (times)
            {
                case Times.None:
                case Times.One:
                    gacha = array.OrderBy(info => info.drawTimes).First();
                    break;
                case Times.Ten:
                    gacha = array.OrderByDescending(info => info.drawTimes).First();
                    break;
            }

            return gacha;
        }

        /// <summary>
        /// Returns every entry with this ID in list order. GachaInfo does not override Equals, so
        /// Contains compares references and drops only an object that appears twice.
        /// </summary>
        public List<GachaInfo> GetGachaList(string gachaID)
        {
            List<GachaInfo> gacha = new List<GachaInfo>();
            foreach (var item in m_GachaList)
            {
                if (item.gachaID == gachaID && !gacha.Contains(item))
                {
                    gacha.Add(item);
                }
            }

            return gacha;
        }

        public GachaInfo GetSelectGachaInfo()
        {
            if (m_GachaList.Count == 0)
            {
                return null;
            }

            // Covers any index at or past the end. For example, with 3 entries an index of 3
            // returns null.
            if (m_GachaList.Count - 1 < m_SelectIndex)
            {
                return null;
            }

            return m_GachaList[m_SelectIndex];
        }

        /// <summary>
        /// The loop checks both conditions on each entry in turn. During the tutorial, an entry
        /// that matches the banner's value_1 and comes before the first "10" entry is returned
        /// first.
        /// </summary>
        public GachaInfo GetGachaInfo(BannerDataSetting.BannerInfo info)
        {
            foreach (var g in m_GachaList)
            {
                // チュートリアルだったら
                if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0 &&
                    g.gachaID == "10")
                {
                    return g;
                }
                else if (g.gachaID == info.bannerInfo.value_1.ToString())
                {
                    return g;
                }
            }

            return null;
        }

        /// <summary>
        /// Keys take the form gachaID_sub_GachaID. The single-draw key uses the selected entry, and
        /// the other key uses the largest-drawTimes entry for the same ID. Returns null when the
        /// key is absent.
        /// </summary>
        public Net.GetGachaRateRcvMessage GetGachaRate(bool isOne)
        {
            var selectGacha = GetSelectGachaInfo();
            string key = string.Empty;
            if (isOne)
            {
                key = selectGacha.gachaID + "_" + selectGacha.sub_GachaID;
            }
            else
            {
                selectGacha = GetGachaInfo(selectGacha.gachaID, Times.Ten);
                key = selectGacha.gachaID + "_" + selectGacha.sub_GachaID;
            }

            if (rateData.ContainsKey(key))
            {
                return rateData[key];
            }
            return null;
        }
        /// <summary>
        /// ガチャのレートをもってくる関数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<Net.GetGachaRateRcvMessage> GetGachaRate(string id)
        {
            List<Net.GetGachaRateRcvMessage> rates = new List<Net.GetGachaRateRcvMessage>();

            foreach (var rate in rateData)
            {
                // Takes the text before the first underscore. For example, key "5_2" gives "5", so
                // rates for every detail ID of this gacha are collected.
                string str = rate.Key.Split('_')[0];
                if (str == id)
                {
                    rates.Add(rate.Value);
                }
            }

            return rates;
        }

        public List<Net.GetGachaRateRcvMessage> GetGachaRate(string id, string sub_id)
        {
            List<Net.GetGachaRateRcvMessage> rates = new List<Net.GetGachaRateRcvMessage>();
            // Dictionary keys are unique, so the returned list has zero or one element.
            string key = string.Format("{0}_{1}", id, sub_id);

            foreach (var rate in rateData)
            {
                if (key == rate.Key)
                {
                    rates.Add(rate.Value);
                }
            }

            return rates;
        }

        /// <summary>
        /// Returns true at the first item whose master rarity equals rara. An empty ItemRate gives
        /// false.
        /// </summary>
        public bool FindRara(Net.GetGachaRateRcvMessage.RateSubMessage info, int rara)
        {
            foreach (var item in info.ItemRate)
            {
                var master = GameManager.getInstance.master.getCharacterInfo(item.ItemID);

                if (master.rarity == rara)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Starts at 1, so an empty ItemRate, or one where no rarity is above 1, returns 1.
        /// </summary>
        public int Getmaxrare(Net.GetGachaRateRcvMessage.RateSubMessage info)
        {
            int rara = 1;
            foreach (var item in info.ItemRate)
            {
                var master = GameManager.getInstance.master.getCharacterInfo(item.ItemID);

                if (master.rarity > rara)
                {
                    rara = master.rarity;
                }
            }

            return rara;
        }
        /// <summary>
        /// Stores the IDs of the last executed draw so that GachaResultAPI can ask the server for
        /// that result again later. UseGachaAPI calls this only on success.
        /// </summary>
        private void SaveGachaID(string id, string detailID)
        {
            PlayerPrefs.SetString("GACHA_ID", id);
            PlayerPrefs.SetString("GACHA_DETAIL_ID", detailID);
            PlayerPrefs.Save();
        }

        public Dictionary<string, string> LoadGachaID()
        {
            var id = PlayerPrefs.GetString("GACHA_ID", string.Empty);
            var detailID = PlayerPrefs.GetString("GACHA_DETAIL_ID", string.Empty);

            // Both values must be present, so a half-written pair is treated as nothing saved.
            if (id == string.Empty || detailID == string.Empty)
            {
                return null;
            }
            else
            {
                Dictionary<string, string> temp = new Dictionary<string, string>();
                temp.Add("GACHA_ID", id);
                temp.Add("GACHA_DETAIL_ID", detailID);
                return temp;
            }
        }

        /// <summary>
        /// Unlike SaveGachaID, no PlayerPrefs.Save call follows the deletes.
        /// </summary>
        public void DelteGachaID()
        {
            PlayerPrefs.DeleteKey("GACHA_ID");
            PlayerPrefs.DeleteKey("GACHA_DETAIL_ID");
        }

        public void ChechGachaResult(UnityAction endAction = null)
        {

            // While the main tutorial status is 0 or more, no replay is requested and endAction
            // runs at once.
            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.MAIN) >= 0)
            {
                if (endAction != null)
                {
                    endAction();
                }
                return;
            }

            StartCoroutine(GachaResultAPI(endAction));
        }

        /// <summary>
        /// If a draw ID pair is saved, this hides the main UI, fetches that draw's last result,
        /// loads the assets for it and plays the result display. endReplay then restores the UI and
        /// calls endAction.
        /// </summary>
        IEnumerator GachaResultAPI(UnityAction endAction = null)
        {
            // Turns the UI that was turned off before the call back on and calls endAction.
            UnityAction endReplay = () =>
            {
                DemoController.changeActiveUI(true);
                DemoController.MyPageOtherActiveUI(true);
                if (endAction != null)
                {
                    endAction();
                }
            };
            // On error, only the reboot dialog runs. endReplay is not called, so the UI hidden
            // below stays hidden.
            UnityAction<Net.APIResult> _finishCallback = (Net.APIResult _result) =>
            {
                if (_result.isError)
                {
                    // 処理失敗
                    RebootWhenAPIError();
                }
                else
                {
                    // 処理成功
                    Net.ExecGachaRcvMessage _apiResult =
                         (Net.ExecGachaRcvMessage)_result.ResultMessage;

                    // When the server sends no result, the replay ends at once.
                    if (_apiResult != null && _apiResult.GachaResult != null)
                    {
                        // Gathers the item IDs so that LoadSet can load their assets before
                        // DrawGachaResult shows them.
                        List<string> list = new List<string>();
                        foreach (var result in _apiResult.GachaResult)
                        {
                            list.Add(result.PlacedItem.ItemID);
                        }

                        m_BeforeCharacter = Util.Clone(GameManager.getInstance.user.m_userHeroSummary);
                        // UIGachaTopController must be on this same GameObject for the replay to
                        // be drawn.
                        var gachaTop = transform.GetComponent<UIGachaTopController>();
                        StartCoroutine(gachaTop.LoadSet(list, () =>
                        {
                            gachaTop.DrawGachaResult(_apiResult, endReplay, true);
                        }));

                    }
                    else
                    {
                        endReplay();
                    }
                }
            };

            var loadGachaData = LoadGachaID();
            // Main UI is hidden only when there is a result to replay. When nothing is saved,
            // endAction is called right away.
            if (loadGachaData != null)
            {
                DemoController.changeActiveUI(false);
                DemoController.MyPageOtherActiveUI(false);

                var gachaID = loadGachaData["GACHA_ID"];
                var sub_GachaID = loadGachaData["GACHA_DETAIL_ID"];
                yield return Net.APICall.GetLastGachaResult(_finishCallback, gachaID, sub_GachaID);
            }
            else if (endAction != null)
            {
                endAction();
            }
        }

        // ガチャで手に入れたキャラクターのアセットをアンロードする
        public void UnloadCharacterAsset(string id)
        {
            // Unloads the card, soul icon and cut-in images for the same ID, one category at a
            // time.
            UIResourceStorage.ImageResourceCategory category = UIResourceStorage.ImageResourceCategory.CharaCard;
            UIResourceStorage.getInstance().unloadImage(id, category);

            category = UIResourceStorage.ImageResourceCategory.CharaSoulIcon;
            UIResourceStorage.getInstance().unloadImage(id, category);

            category = UIResourceStorage.ImageResourceCategory.CharaCutIn;
            UIResourceStorage.getInstance().unloadImage(id, category);
        }

        public IEnumerator GetGachaListAPI(UnityAction endAction = null, UnityAction errorAction = null)
        {
            // On success, the list and rate data are rebuilt from scratch and endAction runs. On
            // error, the title reboot dialog is shown instead and endAction is not called.
            UnityAction<Net.APIResult> _finishCallback = (Net.APIResult _result) =>
            {
                if (_result.isError)
                {
                    // 処理失敗
                    RebootWhenAPIError();
                }
                else
                {
                    // 処理成功
                    Net.GetGachaListRcvMessage _apiResult =
                         (Net.GetGachaListRcvMessage)_result.ResultMessage;

                    // Both collections are replaced before the loop, so rates stored under the
                    // previous list are gone after every refresh.
                    rateData = new Dictionary<string, Net.GetGachaRateRcvMessage>();
                    m_GachaList = new List<GachaInfo>();
                    var index = 0;
                    foreach (var item in _apiResult.GachaData)
                    {
                        GachaInfo gachaInfo = new GachaInfo();
                        gachaInfo.gachaID = item.GachaID;
                        gachaInfo.sub_GachaID = item.GachaDetailID;
                        gachaInfo.name = item.Name;
                        gachaInfo.currencyItemID = item.CurrencyItemID;
                        gachaInfo.price = item.Price;
                        gachaInfo.warningLabel = item.WarningLabel;
                        gachaInfo.index = index;
                        gachaInfo.drawTimes = item.DrawTimes;
                        gachaInfo.priority = item.Priority;
                        gachaInfo.shareFlg = item.ShareFlg;
                        // DateTime.TryParse uses the current culture to read the server's time
                        // strings.
                        if (!DateTime.TryParse(item.StartTime, out gachaInfo.startTime))
                        {
                            gachaInfo.startTime = DateTime.MinValue;
                        }
                        if (!DateTime.TryParse(item.EndTime, out gachaInfo.endTime))
                        {
                            gachaInfo.endTime = DateTime.MaxValue;
                        }

                        // An entry with ID "10" is kept only while the gacha tutorial status is 0
                        // or more. index grows only when an entry is added.
                        if (gachaInfo.gachaID == "10" && GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) < 0)
                        {
                            // チュートリアルではない
                        }
                        else
                        {
                            m_GachaList.Add(gachaInfo);
                            index++;
                        }
                    }

                    if (endAction != null)
                    {
                        endAction();
                    }
                }
            };

            yield return Net.APICall.GetGachaList(_finishCallback);
        }

        public IEnumerator LoadImage(UnityAction endAction = null)
        {
            // Counts requests still pending. Each one adds 1 before it starts and subtracts 1 in
            // its callback, so a callback that runs at once still balances. Each entry makes four
            // requests, so 3 entries give 12.
            var loadCount = 0;
            foreach (var gachaInfo in m_GachaList)
            {
                loadCount++;
                UIResourceStorage.getInstance().loadImage(gachaInfo.currencyItemID, UIResourceStorage.ImageResourceCategory.ItemIcon, () =>
                {
                    loadCount--;
                });

                // The suffix "a" loads the dialog sprite, "b" loads the top sprite, and the bare
                // ID loads the map sprite, all from the "gacha" group.
                var aName = gachaInfo.gachaID + "a";
                loadCount++;
                ResourceManager.load<Sprite>("gacha", (aName), (ResourceOperation res) =>
                {
                    // A null result leaves the sprite null but still decrements the counter, so
                    // the wait below can end.
                    if (res != null)
                    {
                        var sprite = res.asset<Sprite>();
                        gachaInfo.gachaDialogSprite = sprite;
                    }
                    loadCount--;
                }, true);

                var bName = gachaInfo.gachaID + "b";
                loadCount++;
                ResourceManager.load<Sprite>("gacha", bName, (ResourceOperation res) =>
                {
                    if (res != null)
                    {
                        var sprite = res.asset<Sprite>();
                        gachaInfo.gachaTopSprite = sprite;
                    }
                    loadCount--;
                }, true);

                loadCount++;
                ResourceManager.load<Sprite>("gacha", gachaInfo.gachaID, (ResourceOperation res) =>
                {
                    if (res != null)
                    {
                        var sprite = res.asset<Sprite>();
                        gachaInfo.mapGachaSprite = sprite;
                    }
                    loadCount--;
                }, true);
            }

            // Checks once per frame. If any callback never fires, this loop never exits and
            // endAction never runs.
            while (loadCount > 0)
            {
                yield return null;
            }
            if (endAction != null)
            {
                endAction();
            }
        }

        private IEnumerator UseGachaAPI(UnityAction<Net.ExecGachaRcvMessage> endAction = null)
        {

            // The selected entry is read when the coroutine starts, so later changes to
            // m_SelectIndex do not affect this draw.
            var gachaInfo = GetSelectGachaInfo();
            if (m_Count >= 10)
            {
                gachaInfo = GetGachaInfo(gachaInfo.gachaID, Times.Ten);
            }

            // Both branches of the callback close this loading indicator.
            APIManager.instance.ShowLoading();

            UnityAction<Net.APIResult> _finishCallback = (Net.APIResult _result) =>
            {
                if (_result.isError)
                {
                    APIManager.instance.CloseLoading();
                    // 処理失敗
                    RebootWhenAPIError();
                }
                else
                {
                    // Saved before endAction runs, so the result can be replayed through
                    // GachaResultAPI if play stops after this point.
                    SaveGachaID(gachaInfo.gachaID, gachaInfo.sub_GachaID);
                    APIManager.instance.CloseLoading();
                    // 処理成功
                    Net.ExecGachaRcvMessage _apiResult =
                         (Net.ExecGachaRcvMessage)_result.ResultMessage;

                    if (endAction != null)
                    {
                        endAction(_apiResult);
                    }
                }
            };

            m_BeforeCharacter = null;
            // The copy is taken before the request is sent, so it reflects the heroes owned before
            // this draw.
            m_BeforeCharacter = Util.Clone(GameManager.getInstance.user.m_userHeroSummary);
            // Needs a GameObject named "Landscape" with a GenerateMapInfinite component. The two
            // points from GetScreenCross are sent with the draw.
            var center = GameObject.Find("Landscape").GetComponent<GenerateMapInfinite>().centerLatLon;
            var screenLatlng = MapUtility.GetScreenCross(center.lat, center.lon);

            yield return Net.APICall.ExecGacha(_finishCallback,
                gachaInfo.gachaID, gachaInfo.sub_GachaID, screenLatlng[0].lat, screenLatlng[0].lon, screenLatlng[1].lat, screenLatlng[1].lon);
        }

        /// <summary>
        /// デバッグ用
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public Net.ExecGachaRcvMessage DebugGachaAPI(int count = 1)
        {
            // Builds a fake draw result from a fixed list of item IDs. count picks the first count
            // IDs, so a count above 10 runs past the array and throws.
            Net.ExecGachaRcvMessage temp = new Net.ExecGachaRcvMessage();
            temp.GachaResult = new List<Net.ExecGachaRcvMessage.ExecGachaSubMessage>();
            // A:哪吒 B:刀 C:蘭陵王 F:ロゼ 来浴 H:アヴァロン
            var idList = new string[] { "300000700", "300000740", "300000750", "300000780", "300000830", "400000030", "400000920", "400000070", "500000040", "500000240" };
            for (int i = 0; i < count; i++)
            {
                var data = new Net.ExecGachaRcvMessage.ExecGachaSubMessage();
                data.PlacedItem = new Net.ItemSubMessage();
                data.PlacedItem.ItemID = idList[i];
                temp.GachaResult.Add(data);
            }
            return temp;
        }

        private IEnumerator GetGachaRateAPI(GachaInfo gachaInfo, UnityAction<GachaInfo, Net.GetGachaRateRcvMessage> endAction = null)
        {
            // Passes the fetched rate to endAction together with the gachaInfo it was asked for.
            // The rate is not stored in rateData.
            UnityAction<Net.APIResult> _finishCallback = (Net.APIResult _result) =>
            {
                if (_result.isError)
                {
                    // 処理失敗
                    RebootWhenAPIError();
                }
                else
                {
                    // 処理成功
                    Net.GetGachaRateRcvMessage _apiResult =
                         (Net.GetGachaRateRcvMessage)_result.ResultMessage;

                    if (endAction != null)
                    {
                        endAction(gachaInfo, _apiResult);
                    }
                }
            };

            yield return Net.APICall.GetGachaRate(_finishCallback, gachaInfo.gachaID, gachaInfo.sub_GachaID);
        }

        public void CostErrorDialog(int count)
        {

            // The text and buttons are found by fixed child names under animParent, baseFlm and
            // baseWindow in the dialog prefab.
            var search = DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/IAPMonenyErrorDialog");
            var window = search.transform.Find("animParent").Find("baseFlm").Find("baseWindow");
            var text = window.Find("text").GetComponent<TMPro.TextMeshProUGUI>();
            var gachaInfo = GetSelectGachaInfo();
            // Uses the same rule as HaveCost, so the message names the currency of the entry that
            // would actually be drawn.
            if (count >= 10)
            {
                gachaInfo = GetGachaInfo(gachaInfo.gachaID, Times.Ten);
            }
            var itemInfo = GameManager.getInstance.master.GetItemInfo(gachaInfo.currencyItemID);
            // For koban, the prefab's buttons are left unchanged. For any other currency, the buy
            // button is changed to only close the dialog, moved to the center, and the back button
            // is destroyed.
            if (UseKoban(gachaInfo))
            {
                text.text = " 小判が不足しています\n商店で購入しますか？";
            }
            else
            {
                text.text = itemInfo.ItemName + "が不足しています";
                var btn = window.Find("btn").Find("BtnRBuy").Find("btnR").GetComponent<CustomButton>();
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    search.GetComponent<SearchDialog>().CloseAction();
                });
                btn.transform.localPosition = Vector3.zero;
                Destroy(window.Find("btn").Find("BtnYBack").gameObject);
            }
        }

        public bool HaveCost(int count)
        {
            // During the gacha tutorial the cost check is skipped and true is always returned.
            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) > -1)
            {
                return true;
            }
            var gachaInfo = GetSelectGachaInfo();
            if (count >= 10)
            {
                gachaInfo = GetGachaInfo(gachaInfo.gachaID, Times.Ten);
            }
            var itemInfo = GameManager.getInstance.master.GetItemInfo(gachaInfo.currencyItemID);


            // Koban uses the user's koban total. Any other currency uses the count of the first
            // matching item in the user's item list.
            if (UseKoban(gachaInfo))
            {
                var koban = GameManager.getInstance.user.koban;
                var price = gachaInfo.price;
                var flag = koban >= price;

                if (flag)
                {
                    return true;
                }
            }
            else
            {

                var itemList = GameManager.getInstance.user.userItemInfo.itemList;
                foreach (var item in itemList)
                {
                    if (item.itemId == itemInfo.ItemId)
                    {
                        // For example, holding 5 of the item when the price is 10 gives false. If
                        // the item is not held at all, the loop ends and false is returned.
                        return item.num >= gachaInfo.price;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 小判使うか
        /// </summary>
        /// <param name="gachaInfo"></param>
        /// <returns></returns>
        public bool UseKoban(GachaInfo gachaInfo)
        {
            var itemInfo = GameManager.getInstance.master.GetItemInfo(gachaInfo.currencyItemID);
            // Either the regular or the free koban category counts as paying with koban.
            var flag = itemInfo.ItemCategory == ITEMCATEGORY.KOBAN || itemInfo.ItemCategory == ITEMCATEGORY.FREE_KOBAN;

            return flag;
        }

        /// <summary>
        /// 通信エラーの場合リブート処理を行います
        /// </summary>
        private void RebootWhenAPIError()
        {
            // Every API failure in this class ends here. Confirming the dialog stops the music and
            // loads the Title scene, which drops whatever flow was in progress.
            DialogUtility.ShowSystemErrorDialog("通信エラー", "通信エラーが発生しました。タイトルに戻ります。",
                       "確認",
                       (bool enabled) =>
                       {
                           SoundManager.getInstance.stopBGM(false);
                           AppManager.getInstance.changeScene("Title", true);
                       });
        }
    }
}
