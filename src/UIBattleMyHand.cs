/*
 * Builds and drives the row of card icons for the player's hand in the battle footer. Init creates
 * one UIHotIcon per entry of _iconPositions: the first becomes the scaled-down next-card preview
 * and the rest fill the hand list, each also adding its CanvasGroup so hand index i means the same
 * icon in both lists. SetInit then loads cards into the icons, and later DrawCard, SetNextCard and
 * UseCard refill, replace or hide single slots. Drag handling moves and fades slots by hand index
 * and snaps them back with ResetIconPosition. Init must run first, because the lists are created
 * there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class UIBattleMyHand : MonoBehaviour
    {
        [SerializeField] UIBattleFooter _uiFooterObject = null;         //所有者
        [SerializeField] GameObject _iconPoint = null;                  //ホットアイコンオブジェクトの親
        [SerializeField] GameObject _hotIconPref = null;                //ホットアイコンプレファブ
        [SerializeField] Vector3[] _iconPositions = null;               //ホットアイコン位置
        /// <summary>
        /// Parallel to _handCardCanvass: both are filled in the same loop iteration, so one index
        /// addresses the same icon in each.
        /// </summary>
        [SerializeField] List<UIHotIcon> _handCardObjects = null;       //手札
        [SerializeField] List<CanvasGroup> _handCardCanvass = null;     //手札のキャンバスグループ。プロファイルでの描画減少に有効。
        [SerializeField] UIHotIcon _nextCardObject = null;              //次札
        [SerializeField] bool _nextCardSetOKFlag;                       //次のカードをセットしていいかフラグ
        [SerializeField] bool _nowNextWaitMode;                          //次のカードに入れかえるまでの時間を計るモードに入っているかどうか。
        [SerializeField] float _lastNextCardSetTime = -1;                 //前回カードをセットした時間
        [SerializeField] float _nextCardSetWaitTime = 2;                 //セットするまでの時間

        //**************************************
        //生成時に行う初期化
        //@param   UIBattleFooter     親オブジェクト
        //@return  無し
        //**************************************
        public void Init( UIBattleFooter footer )
        {
            _uiFooterObject = footer;
            // New lists replace any serialized contents, so every other method depends on Init
            // having run.
            _handCardObjects = new List<UIHotIcon>();
            _handCardCanvass = new List<CanvasGroup>();
            _nextCardSetOKFlag = true;

            //一旦削除
            _handCardObjects.Clear();
            _handCardCanvass.Clear();

            //ホットアイコンオブジェクトを生成、リストに登録
            for (int i = 0; i < _iconPositions.Length; i++)
            {
                // Every icon, including the next-card one, is created under _iconPoint at its
                // configured local position.
                UIHotIcon icon = UIHotIcon.createHotIcon(_iconPoint, _iconPositions[i]);

                // Position 0 is reserved for the next card, which is why the hand has one fewer
                // slot than _iconPositions has entries.
                if (i == 0)
                {
                    //次のカード
                    icon.InitNormalIcon();
                    _nextCardObject = icon;
                    icon.gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                }
                else
                {
                    //手札
                    _handCardObjects.Add(icon);
                    _handCardCanvass.Add(icon.GetComponent<CanvasGroup>());
                }
                icon.SetFooterObject(_uiFooterObject);

                //どこのインデックスか記録しておく
                int index = i - 1;
                icon.hotIconIndex = index;

            }

        }

        //**************************************
        //ホットアイコンの情報をセット
        //@param    BattleCard[] handCards   手札のカード情報
        //@param    BattleCard   nextCard    予備札のカード情報
        //@return  無し
        //**************************************
        public void SetInit(BattleCard[] handCards, BattleCard nextCard)
        {
            //手札
            for (int i = 0; i < handCards.Length; i++)
            {
                // Hand slots are addressed by array order, so handCards must not be longer than
                // the hand list or the indexer throws.
                _handCardObjects[i].SetBattleActorInfo(handCards[i].deckIndex);
            }

            //次のカード
            _nextCardObject.SetBattleActorInfo(nextCard.deckIndex);
        }

        //**************************************
        //使用したカードを透明表示
        //@param    int   カウントインデックス
        //@return  無し
        //**************************************
        public void UseCard(int index)
        {
            // The icon is only hidden, not removed, so the slot keeps its index and DrawCard can
            // refill it later.
            _handCardObjects[index].SetVisible(false);
        }

        //**************************************
        // ホットアイコンの表示更新,アップデート内で呼ぶ！
        //contentsUpdateで行うように修正(ドラッグ可能判定タイミング)
        //@param   無し
        //@return  無し
        //**************************************
        public void UpdateHand()
        {
            //表示
            float bringProvitions = GameManager.getInstance.battleManager.bringProvitionsSystem.allyBringProvisions;

            // Each hand icon refreshes its own display. Nothing else on this object is changed
            // here.
            for (int i = 0; i < _handCardObjects.Count; i++)
            {
                _handCardObjects[i].UpdateUI();
            }
        }

        //**************************************
        //手札セットの初期化
        //ドロー時
        //@param  int        usedHnadIndex    使用したカードの手札インデックス
        //@param  BattleCard card             
        //@return 無し
        //**************************************
        public void DrawCard(int usedHnadIndex, BattleCard card)
        {
            // -1 signals that no hand slot was used, so there is nothing to refill.
            if (usedHnadIndex == -1)
                return;

            //領域を超えるようなら何もしない
            if (_handCardObjects.Count <= usedHnadIndex)
            {
                return;
            }

            //手札の位置に、次回札のオブジェクトをくっつける。→表示を真に
            _handCardObjects[usedHnadIndex].SetBattleActorInfo(card.deckIndex, true);

        }

        //**************************************
        //おいてる配列のアイコンの位置を更新直接更新する
        //矢印を伸ばすためにドラッグ中-リリース前で座標を更新する
        //@param   int   index        更新したい配列番号
        //@param   Vector2      position      移動させたい位置
        //@return  無し
        //**************************************
        public void UpdateIconPosition(int index, Vector2 position)
        {
            // The Vector2 is widened implicitly, so the icon's local z becomes 0 while it is
            // dragged.
            _handCardObjects[index].gameObject.transform.localPosition = position;
        }


        //**************************************
        //アルファを更新。
        //プロファイルでのアルファ処理は重いため、CanvasGroupのアルファを更新
        //**************************************
        public void UpdateIconAlpha(int index, float alpha)
        {
            // Uses the CanvasGroup captured at Init for the same hand index, so one alpha fades
            // the whole icon.
            _handCardCanvass[index].alpha = alpha;
        }

        //**************************************
        // スライドした配列のアイコンの位置を変える
        //@param   int   index        更新したい配列番号
        //@return  無し
        //**************************************
        public void ResetIconPosition(int index)
        {
            // Shifted by one because _iconPositions[0] belongs to the next card; for example, hand
            // index 2 returns to _iconPositions[3].
            _handCardObjects[index].gameObject.transform.localPosition = _iconPositions[index + 1];
        }

        /// <summary>
        /// 次のカードをセットする
        /// </summary>
        /// <param name="card"></param>
        public void SetNextCard(BattleCard card)
        {
            // Reuses the single next-card icon instead of creating a new one.
            _nextCardObject.SetBattleActorInfo(card.deckIndex, true);
        }

        /// <summary>
        /// 手札一覧を返す
        /// </summary>
        /// <returns></returns>
        public List<UIHotIcon> GetHandCardObjectList()
        {
            // Returns the live list, so changes made by callers affect this hand directly.
            return _handCardObjects;
        }

        /// <summary>
        /// 次のカードのホットアイコンを返す
        /// </summary>
        /// <returns></returns>
        public UIHotIcon GetNextCardObject()
        {
            return _nextCardObject;
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
