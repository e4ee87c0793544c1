/*
 * Runs the daily login bonus screen: when asked, it fetches the user's active login bonuses from
 * the server, builds one display configuration per bonus from master data, preloads the sprites
 * and assets they need, and then shows the bonuses one at a time. CheckGetBonus starts the flow,
 * GetLoginBonusData and its response handler fill m_LoginBonusList and m_LoginBonusConfigList, and
 * LoadImage waits on a shared counter of pending loads before calling Create. Create builds the
 * reward plate, the day icons, the stamp effects and the text for m_Date, the entry on screen, and
 * wires the close button, which moves m_playIndex to the next entry or ends the session. A
 * character reward also plays a card reveal and, for a new character, an introduction first, each
 * closed by a tap. m_CheckLoginBonus and m_LastDate limit fetching to once per calendar day, and
 * m_EndCallBack runs when the session ends or the fetch fails or returns nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using Lambda.Net;
using static Lambda.LootBoxDemo;
using UnityEngine.Events;

namespace Lambda
{
    /// <summary>
    /// Lives on the login bonus panel object; it activates itself in CheckGetBonus and deactivates
    /// itself when the last bonus is closed or the server returns no bonus.
    /// </summary>
    public class LoginBonusController : MonoBehaviour
    {
        /// <summary>
        /// Container for everything built per bonus: the base plate and the get effect are
        /// instantiated here, and the close button destroys all of its children before the next
        /// bonus or on exit.
        /// </summary>
        [SerializeField] private GameObject m_parent = null;
        [SerializeField] private GameObject m_loginBonusTitle = null;
        [SerializeField] private GameObject m_loginBonusLimitTime = null;
        /// <summary>
        /// Close button; ExitButton attaches the click handler to its CustomButton, while
        /// CharacterGetEffect toggles interactable on its Button component to block closing during
        /// character demos.
        /// </summary>
        [SerializeField] private GameObject m_exitButon = null;
        [SerializeField] private GameObject m_ItemGetIcon = null;
        [SerializeField] private GameObject m_ItemGetStump = null;
        [SerializeField] private GameObject m_ItemName = null;
        [SerializeField] private GameObject m_ItemCount = null;
        [SerializeField] private GameObject m_StandImage = null;
        [SerializeField] private GameObject m_BG_Image = null;

        [SerializeField] private GameObject m_ToGiftMessage = null;
        [SerializeField] private GameObject m_ToUserMessage = null;
        /// <summary>
        /// Reward plate prefabs chosen by reward count in CreateBaseBG, which reads indexes 0 to 3
        /// directly and also Count - 1 to Count - 3; with four entries, entry k supplies both the
        /// prefab and the position for a plate of 4 - k rows of five.
        /// </summary>
        [SerializeField] private List<GameObject> m_WhiteBG = new List<GameObject>();
        /// <summary>
        /// Icon prefab cloned once per reward day; its height sets the vertical step between rows
        /// in CreateItemIcon.
        /// </summary>
        [SerializeField] private GameObject m_TemplateIcon = null;
        /// <summary>
        /// Row layout guides: entry k holds children whose x positions place a last row of k icons,
        /// and entry 0 is used for every full row of five, so entry 0 needs five children.
        /// </summary>
        [SerializeField] private List<GameObject> m_IconPositionTemplate = new List<GameObject>();

        /// <summary>
        /// Overall get effect spawned under m_parent at the start of Play; its Animation is stopped
        /// after a character demo.
        /// </summary>
        [SerializeField] private GameObject m_Anime_Get = null;
        /// <summary>
        /// Stamp effect placed on the current day's icon and named stump_effect so
        /// CharacterGetEffect can find it again.
        /// </summary>
        [SerializeField] private GameObject m_Anime_Stump = null;

        /// <summary>
        /// Shown on the following day's icon for one second, then replaced by
        /// m_Anime_NextLabelFlash.
        /// </summary>
        [SerializeField] private GameObject m_Anime_NextLabel = null;
        [SerializeField] private GameObject m_Anime_NextLabelFlash = null;

        /// <summary>
        /// Screen groups hidden while data loads and while character demos run, and shown again
        /// once the bonus is ready or the demo ends.
        /// </summary>
        [SerializeField] private List<GameObject> m_LayOut = new List<GameObject>();

        /// <summary>
        /// Plate instantiated by CreateBaseBG for the current bonus; every day icon is parented to
        /// it.
        /// </summary>
        private GameObject m_basePlate = null;

        // アイテム入手ハンコ
        [SerializeField] private GameObject m_iconSet = null;
        /// <summary>
        /// One entry per bonus returned by the server, in response order; rebuilt by Init and
        /// LoginBonusDataSetting on each fetch and shown in turn by the close button.
        /// </summary>
        public List<LoginBonusConfig> m_LoginBonusConfigList = null;
        // 作成されたアイコンを格納
        private List<GameObject> m_ItemIcons = new List<GameObject>();
        /// <summary>
        /// Entry currently on screen, m_LoginBonusConfigList[m_playIndex]; nearly every builder
        /// method reads it, so it must be set before Create runs.
        /// </summary>
        private LoginBonusConfig m_Date = null;
        private int m_playIndex = 0;
        /// <summary>
        /// Blocks the close button while the stamp and next-day effects run; starts true, is
        /// cleared at the end of Play and is set again before the next bonus is built.
        /// </summary>
        bool isPlayNow = true;

        [SerializeField] CustomButton m_BannerButton = null;
        /// <summary>
        /// Run once when the session ends, including when the fetch fails or returns no bonus.
        /// </summary>
        public Action m_EndCallBack = null;
        /// <summary>
        /// Raw server entries parsed in the response handler; one LoginBonusConfig is built from
        /// each.
        /// </summary>
        public List<LoginBonusData> m_LoginBonusList = new List<LoginBonusData>();

        /// <summary>
        /// Set when a fetch starts and cleared on error; while it is set and the day has not
        /// changed, CheckGetBonus only runs the callback.
        /// </summary>
        bool m_CheckLoginBonus = false;
        // ログインボーナスチェック終了を監視する日付
        DateTime m_LastDate = DateTime.MinValue;

        // 削除する疑惑のオブジェクトをとっておく
        private List<GameObject> m_DestroyObject = new List<GameObject>();

        [SerializeField][Range(1, 20)] int debugCount = 0;
        [SerializeField][Range(0, 19)] int debugDay = 0;

        /// <summary>
        /// Clears the previous session's sprites and data; called at the start of each fetch, so a
        /// failed or empty response leaves the lists empty rather than holding the last session's
        /// entries.
        /// </summary>
        private void Init()
        {
            m_StandImage.GetComponent<Image>().sprite = null;
            m_BG_Image.GetComponent<Image>().sprite = null;
            m_loginBonusTitle.GetComponent<Image>().sprite = null;
            m_ItemGetIcon.GetComponent<Image>().sprite = null;

            m_LoginBonusConfigList = new List<LoginBonusConfig>();
            m_playIndex = 0;
            m_LoginBonusList = new List<LoginBonusData>();
            m_Date = null;
        }

        /// <summary>
        /// Entry point: a negative main tutorial status is treated as finished; any other value
        /// runs the callback at once and shows nothing.
        /// </summary>
        public void CheckGetBonus(Action callBack = null)
        {
            // すでにログインボーナスチェック終了済みならそのまま終了
            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.MAIN) < 0)
            {
                // A change of calendar day since the last fetch allows another check even if one
                // has already run.
                if (isNextDay())
                {
                    m_CheckLoginBonus = false;
                }
                // Already checked today, including while a fetch is still pending, so only the
                // callback runs.
                if (m_CheckLoginBonus)
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                    return;
                }
                // The panel is shown but its layout groups stay hidden until LoadImage finishes.
                gameObject.SetActive(true);
                foreach (var layOut in m_LayOut)
                {
                    layOut.SetActive(false);
                }
                m_EndCallBack = callBack;
                StartCoroutine(GetLoginBonusData());
            }
            else
            {
                // チュートリアル中は飛ばす
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }
        }

        /// <summary>
        /// Reports whether the local day has changed since m_LastDate: the time one day later is
        /// cut to midnight and compared with Util.Now. For a fetch at 23:50 the boundary is the
        /// midnight ten minutes later, so a call at 00:01 returns true, while a call at exactly
        /// midnight still returns false. With m_LastDate at DateTime.MinValue the boundary is the
        /// start of the second day of year 1, so any current time returns true.
        /// </summary>
        private bool isNextDay()
        {
            DateTime tomorrow = m_LastDate.AddDays(1);
            tomorrow = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);
            var now = Util.Now;
            return tomorrow < now;
        }

        /// <summary>
        /// Builds the screen for m_Date in order: the plate must exist before CreateItemIcon
        /// parents icons to it, and CreateItemIcon also starts Play.
        /// </summary>
        public void Create()
        {
            SoundManager.PlaySE("SE_KEKKA");
            CreateBaseBG();
            CreateItemIcon();
            EditUI();
            ExitButton();
        }

        /// <summary>
        /// Hides or restores the my-page UI behind the panel through DemoController.
        /// </summary>
        private void ActiveMyPageUI(bool active)
        {
            DemoController.MyPageOtherActiveUI(active);
            DemoController.changeActiveUI(active);
        }

        // UIの変更
        private void EditUI()
        {
            // The limit time is printed as year/month/day/hour/minute without zero padding, so 9
            // hours and 5 minutes appears as 9/5.
            DateTime limitTiem = m_Date.limitTime;
            m_loginBonusLimitTime.GetComponent<TextMeshProUGUI>().text = limitTiem.Year.ToString() + "/" + limitTiem.Month.ToString() + "/" + limitTiem.Day + "/" + limitTiem.Hour + "/" + limitTiem.Minute;

            ImageContainer image = null;
            string name = string.Empty;
            // The large reward display shows today's reward, the item at loginDay, with its count
            // from the parallel itemCount list.
            var itemId = m_Date.itemList[m_Date.loginDay].id;
            if (m_Date.itemList[m_Date.loginDay].isCharacter)
            {
                var parameter = GameManager.getInstance.master.getCharacterInfo(itemId);
                image = UIResourceStorage.getInstance().getImage(itemId, UIResourceStorage.ImageResourceCategory.CharaIcon);
                name = parameter.name1;
            }
            else
            {
                var parameter = GameManager.getInstance.master.GetItemInfo(itemId);
                image = UIResourceStorage.getInstance().getImage(itemId, UIResourceStorage.ImageResourceCategory.ItemIcon);
                name = parameter.ItemName;
            }
            m_ItemGetIcon.GetComponent<Image>().sprite = image.sprite;
            m_ItemGetIcon.GetComponent<Image>().material = image.material;

            m_ItemName.GetComponent<TextMeshProUGUI>().text = name;
            m_ItemCount.GetComponent<TextMeshProUGUI>().text = "×" + m_Date.itemCount[m_Date.loginDay];

            // sendGift decides which of the two messages is shown; exactly one of them stays
            // active.
            if (m_Date.itemList[m_Date.loginDay].sendGift)
            {
                m_ToGiftMessage.SetActive(true);
                m_ToUserMessage.SetActive(false);
            }
            else
            {
                m_ToGiftMessage.SetActive(false);
                m_ToUserMessage.SetActive(true);
            }

            m_StandImage.GetComponent<Image>().sprite = m_Date.characterImage;
            // SetNativeSize sizes the stand image to its sprite, since each bonus can bring a
            // different character image.
            m_StandImage.GetComponent<Image>().SetNativeSize();
            m_BG_Image.GetComponent<Image>().sprite = m_Date.bgImage;

            m_loginBonusTitle.GetComponent<Image>().sprite = m_Date.titleImage;
        }

        // ×ボタンで終了する
        private void ExitButton()
        {
            // Existing listeners are removed first so repeated sessions do not stack handlers; the
            // handler reads m_playIndex and m_Date at click time, so it is not wired again for
            // later bonuses.
            m_exitButon.GetComponent<CustomButton>().onClick.RemoveAllListeners();
            m_exitButon.GetComponent<CustomButton>().onClick.AddListener(() =>
            {
                // エフェクトが再生中なら押せないように
                if (isPlayNow)
                {
                    return;
                }
                m_playIndex++;
                bool next = m_playIndex < m_LoginBonusConfigList.Count;
                // Destroy is deferred to the end of the frame, so childCount and GetChild stay
                // valid while the loop walks every child: the plate with its icons and the get
                // effect.
                for (int i = 0; i < m_parent.transform.childCount; i++)
                {
                    Destroy(m_parent.transform.GetChild(i).gameObject);
                }
                // Another bonus remains: m_Date moves to it and the screen is rebuilt as in
                // Create, with isPlayNow set again so the new effects lock the button.
                if (next)
                {
                    ActiveMyPageUI(false);
                    isPlayNow = true;
                    m_Date = m_LoginBonusConfigList[m_playIndex];
                    // m_basePlate is a child of m_parent and is already queued by the loop; it is
                    // destroyed here as well before CreateBaseBG replaces the reference.
                    Destroy(m_basePlate);
                    SoundManager.PlaySE("SE_KEKKA");
                    CreateBaseBG();
                    CreateItemIcon();
                    EditUI();
                }
                else
                {
                    // Last bonus closed: restore the page behind, re-enable the banner, run the
                    // end callback and hide the panel.
                    ActiveMyPageUI(true);
                    if (m_BannerButton != null)
                    {
                        m_BannerButton.interactable = true;
                    }
                    if (m_EndCallBack != null)
                    {
                        m_EndCallBack();
                    }
                    gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Picks a plate sized for the number of rows of five rewards and positions it from the
        /// matching m_WhiteBG entry. For example, 7 rewards fall into the under-11 branch: the
        /// prefab is m_WhiteBG[Count - 2] and the position comes from m_WhiteBG[2], the same entry
        /// when the list holds four. Sixteen or more rewards use entry 0.
        /// </summary>
        private GameObject CreateBaseBG()
        {
            int itemCount = m_Date.itemList.Count;

            GameObject obj = null;
            if (itemCount < 6)
            {
                obj = Instantiate(m_WhiteBG[m_WhiteBG.Count - 1], m_parent.transform);
                obj.GetComponent<RectTransform>().anchoredPosition = m_WhiteBG[3].GetComponent<RectTransform>().anchoredPosition;
            }
            else if (itemCount < 11)
            {
                obj = Instantiate(m_WhiteBG[m_WhiteBG.Count - 2], m_parent.transform);
                obj.GetComponent<RectTransform>().anchoredPosition = m_WhiteBG[2].GetComponent<RectTransform>().anchoredPosition;
            }
            else if (itemCount < 16)
            {
                obj = Instantiate(m_WhiteBG[m_WhiteBG.Count - 3], m_parent.transform);
                obj.GetComponent<RectTransform>().anchoredPosition = m_WhiteBG[1].GetComponent<RectTransform>().anchoredPosition;
            }
            else
            {
                obj = Instantiate(m_WhiteBG[0], m_parent.transform);
                obj.GetComponent<RectTransform>().anchoredPosition = m_WhiteBG[0].GetComponent<RectTransform>().anchoredPosition;
            }
            m_basePlate = obj;

            return obj;
        }

        /// <summary>
        /// Lays out one icon per reward in rows of five on m_basePlate, top line first, then starts
        /// the effects.
        /// </summary>
        private void CreateItemIcon()
        {
            RectTransform template = m_TemplateIcon.GetComponent<RectTransform>();
            float positionX = 8 + template.sizeDelta.x;

            // 各アイコンを格納することで破棄できるように
            m_ItemIcons = new List<GameObject>();

            // 5の倍数で列が変わる
            int row = (m_Date.itemList.Count - 1) / 5;
            // row is the index of the last line, (count - 1) / 5, and sets the starting height: 0,
            // 50, 80 or 121 for one to four lines, and 0 for any larger row index.
            float offset = 0;
            if (row == 1)
            {
                offset = 50;
            }
            else if (row == 2)
            {
                offset = 80;
            }
            else if (row == 3)
            {
                offset = 121;
            }

            // 最終行の要素数
            int column = m_Date.itemList.Count % 5;
            // column is count % 5, the number of icons on a partial last line; a full last line
            // gives 0, which selects the same five-slot guide as every other line.
            int space = 8;
            for (int i = 0; i < m_Date.itemList.Count; i++)
            {
                int line = i / 5;
                int column2 = i - line * 5;
                if (line == row)
                {
                    // The variable named y holds the horizontal position read from the guide and x
                    // the vertical one, and the Vector2 is built as (y, x) to match.
                    var y = m_IconPositionTemplate[column].transform.GetChild(column2).GetComponent<RectTransform>().anchoredPosition.x;
                    var x = offset - space * line - template.sizeDelta.y * line;
                    Vector2 pos = new Vector2(y, x);
                    GameObject obj = Instantiate(m_TemplateIcon, m_basePlate.transform);
                    obj.GetComponent<RectTransform>().anchoredPosition = pos;
                    // The name is the day index as text; IconSetting parses it back to look up
                    // marked days.
                    obj.name = i.ToString();
                    IconSetting(obj, i);
                }
                else
                {
                    var y = m_IconPositionTemplate[0].transform.GetChild(column2).GetComponent<RectTransform>().anchoredPosition.x;
                    var x = offset - space * line - template.sizeDelta.y * line;
                    Vector2 pos = new Vector2(y, x);
                    GameObject obj = Instantiate(m_TemplateIcon, m_basePlate.transform);
                    obj.GetComponent<RectTransform>().anchoredPosition = pos;
                    obj.name = i.ToString();
                    IconSetting(obj, i);
                }
            }

            PlayAnimation();
        }

        /// <summary>
        /// Fills one day icon with its reward image, day number and count, and marks its state
        /// relative to loginDay.
        /// </summary>
        private void IconSetting(GameObject icon, int index)
        {
            var item = m_Date.itemList[index];
            string itemId = item.id;
            ImageContainer image = null;
            if (item.isCharacter)
            {
                image = UIResourceStorage.getInstance().getImage(itemId, UIResourceStorage.ImageResourceCategory.CharaIcon);
                // Character rewards hide the count badge; its text is still written below.
                icon.transform.Find("count").gameObject.SetActive(false);
            }
            else
            {
                image = UIResourceStorage.getInstance().getImage(itemId, UIResourceStorage.ImageResourceCategory.ItemIcon);
            }
            icon.transform.Find("Image").GetComponent<Image>().sprite = image.sprite;
            icon.transform.GetComponent<Image>().sprite = image.sprite;
            icon.transform.GetComponent<Image>().material = image.material;

            icon.transform.Find("day").Find("textItemComent").GetComponent<TextMeshProUGUI>().text = (index + 1).ToString();

            // index > loginDay - 1 means today or a later day: no clear1 mark and the day label
            // stays. Earlier days hide the day label and keep clear1 only if their zero-based
            // index is in login_clear. With loginDay 2 and login_clear {0}, icon 0 keeps its mark,
            // icon 1 loses it, and icons 2 onward show their day number.
            if(index > m_Date.loginDay - 1)
            {
                icon.transform.Find("clear1").gameObject.SetActive(false);
                icon.transform.Find("count").Find("textItemComent").GetComponent<TextMeshProUGUI>().text = "×" + m_Date.itemCount[index];
            }
            else
            {
                bool clear2 = m_Date.login_clear.ToList().IndexOf(int.Parse(icon.name)) > -1;
                if (!clear2)
                {
                    icon.transform.Find("clear1").gameObject.SetActive(false);
                }

                icon.transform.Find("count").Find("textItemComent").GetComponent<TextMeshProUGUI>().text = "×" + m_Date.itemCount[index];
                icon.transform.Find("day").gameObject.SetActive(false);
            }

            // Added in index order, so m_ItemIcons[i] is day i for Play and CharacterGetEffect.
            m_ItemIcons.Add(icon);
        }

        [ContextMenu("Play")]
        private void PlayAnimation()
        {
            StartCoroutine(Play());
        }

        // ゲットしたアイテムに総合エフェクト
        IEnumerator Play()
        {
            // Plays the get effect, waits one second and stamps today's icon; when a following
            // icon qualifies it shows the next-day label for one second and then its flash, and
            // only after that is the close button released and any character demo started.
            GameObject getAnime = Instantiate(m_Anime_Get, m_parent.transform);
            yield return new WaitForSeconds(1);
            GameObject parentIcon = m_ItemIcons[m_Date.loginDay];
            GameObject stump = Instantiate(m_Anime_Stump, parentIcon.transform);
            stump.name = "stump_effect";
            stump.transform.localPosition = Vector3.zero;

            // next holds when loginDay + 1 is below the last icon index; with 7 icons and loginDay
            // 4, icon 5 gets the label.
            bool next = (m_ItemIcons.Count - 1) > (m_Date.loginDay + 1);
            if (next)
            {
                parentIcon = m_ItemIcons[m_Date.loginDay + 1];
                parentIcon.transform.Find("day").gameObject.SetActive(false);
                GameObject nextText = Instantiate(m_Anime_NextLabel, parentIcon.transform);
                yield return new WaitForSeconds(1);
                Destroy(nextText);
                Instantiate(m_Anime_NextLabelFlash, parentIcon.transform);
            }

            // From here the close button accepts clicks, unless CharacterGetEffect blocks it
            // again.
            isPlayNow = false;

            StartCoroutine(CharacterGetEffect(getAnime));
        }

        // キャラゲットで豪華演出
        IEnumerator CharacterGetEffect(GameObject getAnime)
        {
            // Only a character reward continues; an item reward ends here and leaves the close
            // button as Play released it.
            var loginBonusInfo = m_Date.itemList[m_Date.loginDay];
            if(!loginBonusInfo.isCharacter)
            {
                yield break;
            }

            // ここまできたら、アイテムではなくキャラクター、演出も加算
            m_exitButon.GetComponent<Button>().interactable = false;
            // The close button stays blocked from here until the last line of this coroutine.
            MasterCharacterInfo master = GameManager.getInstance.master.getCharacterInfo(loginBonusInfo.id);

            // ここからキャラゲット演出。重い処理の可能性あり。
            LootBoxInfo config = new LootBoxInfo(1);
            // A one-slot LootBoxInfo carries the character's id, icon, soul and card images into
            // the card reveal; the three Image objects are destroyed at the end.
            config.ids[0] = master.characterID;
            ImageContainer ic = UIResourceStorage.getInstance().getImage(master.characterID, UIResourceStorage.ImageResourceCategory.CharaIcon);
            Image icon = UIResourceStorage.convertImageContainer2Image(ic);
            ic = UIResourceStorage.getInstance().getImage(master.characterID, UIResourceStorage.ImageResourceCategory.CharaSoulIcon);
            Image soul = UIResourceStorage.convertImageContainer2Image(ic);
            ic = UIResourceStorage.getInstance().getImage(master.characterID, UIResourceStorage.ImageResourceCategory.CharaCard);
            Image card = UIResourceStorage.convertImageContainer2Image(ic);
            config.charIcons[0] = icon;
            config.charSoul[0] = soul;
            config.charCards[0] = card;

            Dictionary<string, UserHeroSummaryInfo> haveHero = m_Date.beforeCharacter;
            // isNew is true only when the hero snapshot taken at setup lists this character with
            // HeroStatus 0; a character missing from the snapshot counts as not new.
            bool isNew = false;
            if (m_Date.beforeCharacter.ContainsKey(loginBonusInfo.id))
            {
                isNew = m_Date.beforeCharacter[loginBonusInfo.id].HeroStatus == 0;
            }
            bool isTap = false;

            LootBoxGetDemo cardEffect = null;
            // The common header's base is hidden during the demo and shown again afterwards.
            Transform scroolView = GameManager.getInstance.UI.uiCommonHeader.transform.Find("base");
            scroolView.gameObject.SetActive(false);
            if (isNew)
            {
                // The card reveal is created first, then found by its clone name, paused and
                // hidden so the new-character introduction plays before it.
                yield return LootBoxGetDemo.LoadAndCreate(config, 0, (LootBoxGetDemo demo) => {
                    m_exitButon.GetComponent<Button>().interactable = false;
                    cardEffect = demo;
                }, () =>
                {
                    
                });

                var cardDemo = GameObject.Find("LootBoxGetDemo(Clone)").GetComponent<LootBoxGetDemo>();
                cardDemo.m_director.Pause();
                cardDemo.gameObject.SetActive(false);

                var masterInfo = GameManager.getInstance.master.getCharacterInfo(m_Date.itemList[m_Date.loginDay].id);
                NewCharacterDemo newEffect = NewCharacterDemo.create(masterInfo, () => {
                });

                foreach (var layOut in m_LayOut)
                {
                    layOut.SetActive(false);
                }

                // The introduction uses the bonus background and is closed by the first touch that
                // ends or is cancelled.
                newEffect.SetCreateImage(m_Date.bgImage);

                isTap = false;
                // Polls the touch state each frame; a frame is yielded only while no tap has
                // ended.
                while (!isTap)
                {
                    var touch = GameManager.getInstance.touchUtility;
                    TouchInfo tinfo = touch.GetPhase();
                    if (tinfo.state == TouchUtility.TouchState.Ended || tinfo.state == TouchUtility.TouchState.Canceled)
                    {
                        isTap = true;
                        if (newEffect)
                        {
                            newEffect.destroy();
                        }
                    }
                    else
                    {
                        yield return null;
                    }
                }

                // Moves on one frame so the second wait starts polling after the frame in which
                // the first tap ended.
                yield return null;

                // The paused card reveal resumes and waits for its own tap.
                cardDemo.gameObject.SetActive(true);
                cardDemo.m_director.Play();
                isTap = false;
                while (!isTap)
                {
                    var touch = GameManager.getInstance.touchUtility;
                    TouchInfo tinfo = touch.GetPhase();
                    if (tinfo.state == TouchUtility.TouchState.Ended || tinfo.state == TouchUtility.TouchState.Canceled)
                    {
                        isTap = true;
                        if (cardEffect)
                        {
                            cardEffect.destroy();
                        }
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                // Known character: only the card reveal plays, closed by one tap.
                yield return LootBoxGetDemo.LoadAndCreate(config, 0, (LootBoxGetDemo demo) => {
                    m_exitButon.GetComponent<Button>().interactable = false;
                    cardEffect = demo;
                }, () =>
                {
                    
                });

                foreach (var layOut in m_LayOut)
                {
                    layOut.SetActive(false);
                }

                isTap = false;
                while (!isTap)
                {
                    var touch = GameManager.getInstance.touchUtility;
                    TouchInfo tinfo = touch.GetPhase();
                    if (tinfo.state == TouchUtility.TouchState.Ended || tinfo.state == TouchUtility.TouchState.Canceled)
                    {
                        isTap = true;
                        if (cardEffect)
                        {
                            cardEffect.destroy();
                        }
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            // Restores the hidden UI, stops the stamp and get animations left on screen, frees the
            // images made for the demo and re-enables closing.
            scroolView.gameObject.SetActive(true);
            foreach (var layOut in m_LayOut)
            {
                layOut.SetActive(true);
            }

            GameObject parentIcon = m_ItemIcons[m_Date.loginDay];
            // stump_effect was attached to this icon by Play.
            parentIcon.transform.Find("stump_effect").GetComponent<Animation>().Stop();
            getAnime.GetComponent<Animation>().Stop();
            Destroy(config.charIcons[0]);
            Destroy(config.charSoul[0]);
            Destroy(config.charCards[0]);
            m_exitButon.GetComponent<Button>().interactable = true;
        }

        /// <summary>
        /// Requests fresh user, equipment, item and hero lists; called after every successful bonus
        /// response, whether or not it held bonuses.
        /// </summary>
        void UpdateUserData()
        {
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserData);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserItemList);
            APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
        }

        // 通信をしログインボーナスを取得する
        public IEnumerator GetLoginBonusData()
        {
            // Shows loading and locks the page and banner behind the panel before the request.
            APIManager.instance.ShowLoading();
            ActiveMyPageUI(false);
            if (m_BannerButton != null)
            {
                m_BannerButton.interactable = false;
            }
            // Response handler. An error restores the page, runs the end callback and clears
            // m_CheckLoginBonus and m_LastDate, so the next CheckGetBonus fetches again; the
            // panel's active state is left as it is.
            UnityAction<APIResult> _finishCallback = (APIResult _result) =>
            {
                if (_result.isError)
                {
                    //ここにログインボーナスがない場合の処理。チェックを控えて何も出ないように
                    APIManager.instance.CloseLoading();
                    ActiveMyPageUI(true);
                    if (m_BannerButton!=null)
                    {
                        m_BannerButton.interactable = true;
                    }

                    if (m_EndCallBack != null)
                    {
                        m_EndCallBack();
                    }
                    m_CheckLoginBonus = false;
                    m_LastDate = DateTime.MinValue;
                }
                else
                {
                    // Success: each server entry is copied into a LoginBonusData; a non-empty list
                    // goes on to config building and asset loading, which end in Create, and an
                    // empty one ends the session at once.
                    m_LoginBonusList = new List<LoginBonusData>();
                    LoginBonusRcvMessage message = (LoginBonusRcvMessage)_result.ResultMessage;
                    foreach (var data in message.LoginbonusData)
                    {
                        LoginBonusData add = new LoginBonusData();
                        add.m_LoginBonusID = data.LoginbonusID;
                        add.m_CurrentLoginCnt = data.CurrentLoginCnt;
                        add.m_MarkLoginCntList = data.MarkLoginCntList;

                        m_LoginBonusList.Add(add);
                    }
                    if (m_LoginBonusList.Count > 0)
                    {
                        LoginBonusDataSetting();
                        StartCoroutine(LoadImage());
                    }
                    else
                    {
                        APIManager.instance.CloseLoading();
                        if (m_BannerButton != null)
                        {
                            m_BannerButton.interactable = true;
                        }
                        ActiveMyPageUI(true);
                        if (m_EndCallBack != null)
                        {
                            m_EndCallBack();
                        }
                        gameObject.SetActive(false);
                    }
                    UpdateUserData();
                }
            };
            // Marked before the request so calls to CheckGetBonus during the fetch only run their
            // callback; Init clears the previous session, and m_LastDate records the fetch time
            // that isNextDay compares against.
            m_CheckLoginBonus = true;
            Init();
            m_LastDate = Util.Now;
            yield return APICall.GetLoginbonus(_finishCallback);
        }

        // Webから取得したデータのセット
        private void LoginBonusDataSetting()
        {
            // Builds one LoginBonusConfig per server entry from master data: the bonus info gives
            // images and the end time, and the reward list gives items and counts in day order.
            var dicLoginBonusInfo = GameManager.getInstance.master.dicLoginBonusInfo;
            var rewordInfo = GameManager.getInstance.master.loginBonusRewordInfo;
            foreach (var login in m_LoginBonusList)
            {
                var addLogin = new LoginBonusConfig();
                string loginBonusID = login.m_LoginBonusID;
                MasterLoginBonusInfo loginBonusMaster = dicLoginBonusInfo[loginBonusID];
                var loginBonusReword = rewordInfo.GetLoginBonusReword(loginBonusID);
                foreach (var reword in loginBonusReword)
                {
                    var addGetItem = new GetItemInfo();

                    string id = reword.m_item_id;
                    // Item categories 5000 and 5010 are treated as characters; every other
                    // category is an item.
                    bool isChara = reword.m_item_category == 5000 || 5010 == reword.m_item_category;
                    addGetItem.id = id;
                    addGetItem.isCharacter = isChara;
                    addGetItem.sendGift = reword.m_gift_flg;
                    addLogin.itemList.Add(addGetItem);
                    addLogin.itemCount.Add(reword.m_num);
                }
                // The server login count is one-based and loginDay is a zero-based index into
                // itemList, so a count of 3 gives 2.
                addLogin.loginDay = login.m_CurrentLoginCnt - 1;

                addLogin.bg_image_id = loginBonusMaster.bg_image_id;
                addLogin.title_image_id = loginBonusMaster.title_image_id;
                addLogin.hero_image_id = loginBonusMaster.hero_id;

                addLogin.limitTime = loginBonusMaster.end_date;
                // A snapshot of the user's heroes taken here through Util.Clone later decides
                // whether a character reward is new.
                addLogin.beforeCharacter = Util.Clone(GameManager.getInstance.user.m_userHeroSummary);
                // login_clear refers to the same array as m_MarkLoginCntList, so the loop lowers
                // each mark by one in place for both; marks {1, 3} become {0, 2}, matching icon
                // indices.
                addLogin.login_clear = login.m_MarkLoginCntList;
                for(int i = 0; i < login.m_MarkLoginCntList.Length; i++)
                {
                    addLogin.login_clear[i] = login.m_MarkLoginCntList[i] - 1;
                }

                m_LoginBonusConfigList.Add(addLogin);
            }

            // The first bonus is shown first; the list is non-empty because this runs only for a
            // non-empty response.
            m_Date = m_LoginBonusConfigList.First();
        }

        IEnumerator LoadImage()
        {
            // Counts outstanding loads: each request adds one before it starts and its completion
            // callback subtracts one, and the wait below ends only when all have completed. A
            // character reward requests its cut-in, icon, adventure asset, card, soul icon, job
            // icon for its type, and one card reveal that is destroyed as soon as it is created;
            // an item requests only its icon. Each bonus also loads its title, stand and
            // background sprites into its config.
            int loadCount = 0;
            foreach (var config in m_LoginBonusConfigList)
            {
                foreach (var item in config.itemList)
                {
                    UIResourceStorage.ImageResourceCategory imageCategory = UIResourceStorage.ImageResourceCategory.ItemIcon;

                    if (item.isCharacter)
                    {
                        loadCount++;
                        imageCategory = UIResourceStorage.ImageResourceCategory.CharaCutIn;
                        UIResourceStorage.getInstance().loadImage(item.id, imageCategory, () =>
                        {
                            loadCount--;

                        });
                        loadCount++;
                        imageCategory = UIResourceStorage.ImageResourceCategory.CharaIcon;
                        UIResourceStorage.getInstance().loadImage(item.id, imageCategory, () => {
                            loadCount--;
                        });
                        loadCount++;
                        string asset_type = "adv_1";
                        // 資料読み込み
                        ResourceManager.load<UnityEngine.GameObject>("character/" + item.id, asset_type, (ResourceOperation assets) =>
                        {
                            loadCount--;
                        }, true);
                        loadCount++;
                        imageCategory = UIResourceStorage.ImageResourceCategory.CharaCard;
                        UIResourceStorage.getInstance().loadImage(item.id, imageCategory, () =>
                        {
                            loadCount--;

                        });
                        loadCount++;
                        imageCategory = UIResourceStorage.ImageResourceCategory.CharaSoulIcon;
                        UIResourceStorage.getInstance().loadImage(item.id, imageCategory, () =>
                        {
                            loadCount--;

                        });
                        loadCount++;
                        var master = GameManager.getInstance.master.getCharacterInfo(item.id);
                        imageCategory = UIResourceStorage.ImageResourceCategory.JobIconSmall;
                        UIResourceStorage.getInstance().loadImage(((int)master.type).ToString(), imageCategory, () => {
                            loadCount--;
                        });
                        loadCount++;

                        // Unlike the other loads, this one is awaited in place before the loop
                        // continues.
                        yield return LootBoxGetDemo.LoadAndCreate(null, 0, (LootBoxGetDemo demo) => {
                            loadCount--;
                            demo.destroy();
                        }, () =>
                        {
                            
                        });
                    }
                    else
                    {
                        loadCount++;
                        UIResourceStorage.getInstance().loadImage(item.id, imageCategory, () =>
                        {
                            loadCount--;

                        });
                    }
                }

                loadCount++;

                string path = "loginbonus/title";
                string name = config.title_image_id;
                ResourceManager.load<Sprite>(path, name, (ResourceOperation res) =>
                {
                    loadCount--;
                    var image = res.asset<Sprite>();
                    config.titleImage = image;

                }, true);


                loadCount++;
                path = "loginbonus/character";
                name = config.hero_image_id;
                ResourceManager.load<Sprite>(path, name, (ResourceOperation res) =>
                {
                    loadCount--;
                    var image = res.asset<Sprite>();
                    config.characterImage = image;

                }, true);
                loadCount++;
                path = "bg";
                name = config.bg_image_id;
                ResourceManager.load<Sprite>(path, name, (ResourceOperation res) =>
                {
                    loadCount--;
                    var image = res.asset<Sprite>();
                    config.bgImage = image;
                }, true);
            }
            while (loadCount > 0)
            {
                yield return null;
            }
            // Everything has loaded, so the layout groups are shown and the first bonus, m_Date,
            // is built.
            APIManager.instance.CloseLoading();
            foreach(var layOut in m_LayOut)
            {
                layOut.SetActive(true);
            }
            Create();
        }

        /// <summary>
        /// Raw login bonus state from the server: the bonus id, the one-based current login count
        /// and the one-based counts of marked days.
        /// </summary>
        public class LoginBonusData
        {
            public string m_LoginBonusID = string.Empty;
            public int m_CurrentLoginCnt = new int();
            public int[] m_MarkLoginCntList = new int[0];
        }

        /// <summary>
        /// One reward slot: its id, whether it is a character, and whether it is sent as a gift,
        /// which picks the message in EditUI.
        /// </summary>
        public class GetItemInfo
        {
            public bool isCharacter;
            public bool sendGift;
            public string id = string.Empty;
        }

        /// <summary>
        /// Display data for one bonus: itemList and itemCount run in parallel by day index,
        /// loginDay and login_clear are zero-based indices into them, and the sprites are filled by
        /// LoadImage before Create uses them.
        /// </summary>
        public class LoginBonusConfig
        {
            public int loginDay = 0;
            public int[] login_clear = new int[0];
            public Dictionary<string, UserHeroSummaryInfo> beforeCharacter;
            public List<GetItemInfo> itemList = new List<GetItemInfo>();
            public List<int> itemCount = new List<int>();
            public Sprite titleImage;
            public Sprite bgImage = null;
            public Sprite characterImage = null;
            public string bg_image_id = string.Empty;
            public string title_image_id = string.Empty;
            public string hero_image_id = string.Empty;
            public DateTime limitTime = new DateTime();
        }
    }
}
