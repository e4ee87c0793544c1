/*
 * A test deck editor fills a scroll list with one plate per job type. The user picks a deck slot
 * and then a plate, which assigns that job to the slot; the apply button hides the editor. Start
 * wires the slot buttons and starts a timer that pulses the selection frame's alpha while a slot
 * is selected, and SetInit builds the plates. _nowSelectDeckIndex is the shared state: -1 means no
 * slot is selected, and PressCardPlate sets it back to -1 after each assignment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Lambda
{
    /// <summary>
    /// Serializable so the list of slot icon and button pairs can be filled in the Inspector.
    /// </summary>
    [Serializable]
    public class DeckIcon
    {
        public Image faceIcon;
        public Button button;
    }

    public class TestDeckCreater : MonoBehaviour
    {
        [SerializeField] private float _time;

        [Header("Objects")]
        [SerializeField] private Image _selectFlm;
        [SerializeField] private GameObject _scrollContext;
        [SerializeField] private GameObject _characterPlate;
        [SerializeField] private Button _ApplyButton;
        [SerializeField] private float m_effValue = 5f;
        /// <summary>
        /// Timer period in seconds, also used as the fixed step added to _time on each tick, so the
        /// pulse speed does not follow the real frame time.
        /// </summary>
        float deltaTime = 0.0333f;

        [SerializeField] private List<DeckIcon> _deckIconList = new List<DeckIcon>();

        [Header("Datas")]
        [SerializeField] private JOBTYPE[] _initDeckData = new JOBTYPE[]
        {
              JOBTYPE.RIDER
            , JOBTYPE.ASHIGARU
            , JOBTYPE.ARCHER_STRONG
            , JOBTYPE.SPEAR_LONG
            , JOBTYPE.GUNNER
        };

        [SerializeField]
        private JOBTYPE[] _updateDeckData = new JOBTYPE[]
        {
              JOBTYPE.RIDER
            , JOBTYPE.ASHIGARU
            , JOBTYPE.ARCHER_STRONG
            , JOBTYPE.SPEAR_LONG
            , JOBTYPE.GUNNER
        };

        [SerializeField]
        private List<GameObject> _plateList = new List<GameObject>();
        [SerializeField]
        private Dictionary<JOBTYPE, TestBattleParamUpdate.UpdateParam> _cardParams = new Dictionary<JOBTYPE, TestBattleParamUpdate.UpdateParam>();

        /// <summary>
        /// -1 means no slot is selected; any other value is an index into _deckIconList and
        /// _updateDeckData.
        /// </summary>
        [SerializeField]
        private int _nowSelectDeckIndex = -1;

        [Header("DEUBG")]
        [SerializeField]
        private List<TestBattleParamUpdate.UpdateParam> _cardParamsList = new List<TestBattleParamUpdate.UpdateParam>();

        private void Start()
        {
            for (int ii = 0; ii < _deckIconList.Count; ++ii)
            {
                // Copies the loop counter so each listener captures its own slot index rather than
                // the shared counter.
                var index = ii;
                _deckIconList[ii].button.onClick.AddListener(() => { this.PressDeckIcon(index); });
            }

            // On each tick the timer shows the frame once a slot is selected, does nothing while
            // the frame is hidden, hides it when the selection is cleared, and otherwise advances
            // the pulse. AddTo ends the subscription when this component is destroyed.
            Observable.Interval(TimeSpan.FromSeconds(deltaTime)).Subscribe(_ =>
            {
                if (this._nowSelectDeckIndex != -1 &&
                    !this._selectFlm.gameObject.activeSelf)
                {
                    this._selectFlm.gameObject.SetActive(true);
                }

                if (!this._selectFlm.gameObject.activeSelf)
                {
                    return;
                }

                if (this._nowSelectDeckIndex == -1)
                {
                    this._selectFlm.gameObject.SetActive(false);
                    return;
                }

                // With m_effValue 5 and deltaTime 0.0333, _time gains about 0.167 per tick, about
                // 5 per second, so one full sine cycle of 2π takes roughly 1.26 seconds.
                this._time += this.m_effValue * this.deltaTime;

                var color = this._selectFlm.color;
                // Maps sin's range of -1 to 1 onto an alpha of 0 to 1; at _time 0 the alpha is
                // 0.5.
                color.a = Mathf.Sin(this._time) * 0.5f + 0.5f;
                this._selectFlm.color = color;
            }).AddTo(this);

            this._ApplyButton.onClick.AddListener(() =>
            {
                this.gameObject.SetActive(false);
            });
        }

        public void SetInit()
        {
            this._updateDeckData = Util.Clone<JOBTYPE[]>(_initDeckData);
            this._plateList.Clear();

            this._cardParams.Clear();
            this._cardParamsList.Clear();

            // Value 0 is skipped. Every other value below the loop bound is cast to JOBTYPE, and
            // its parameters are stored in both the dictionary and the debug list.
            for (var ii = 0; ii < 1104; ++ii)
            {
                if (ii == 0) { continue; }
                var param = TestBattleParamUpdate.UpdateBattleActorInfo((JOBTYPE)ii);
                this._cardParams.Add((JOBTYPE)ii, param);
                
                this._cardParamsList.Add(param);
            }

            foreach (var pair in this._cardParams)
            {
                var obj = Instantiate(this._characterPlate);
                obj.transform.SetParent(this._scrollContext.transform, false);

                obj.GetComponent<TestDeck_Plate>().SetData(pair.Key, pair.Value);
                // pair is the foreach variable, which C# 5 and later give a fresh copy on each
                // iteration, so each plate's handler passes its own key.
                obj.GetComponent<TestDeck_Plate>().button.onClick.AddListener(() => { this.PressCardPlate(pair.Key); });
                this._plateList.Add(obj);
            }

            for (var ii = 0; ii < _deckIconList.Count; ++ii)
            {
                _deckIconList[ii].faceIcon.sprite = GameManager.getInstance.battleManager.resourceManager.getCharaIconImage(string.Empty, false);
            }

            // The template is hidden only after the copies are made, because Instantiate copies
            // the template's active state.
            _characterPlate.SetActive(false);
        }

        public void UpdateDeckIcon(int index, JOBTYPE type)
        {
            // Only the upper bound is checked here; PressCardPlate has already excluded -1 before
            // it calls this.
            if (index >= this._deckIconList.Count) { return; }

            _deckIconList[index].faceIcon.sprite = GameManager.getInstance.battleManager.resourceManager.getCharaIconImage(string.Empty, false);
        }

        public void PressDeckIcon(int index)
        {
            // Moves the frame onto the chosen slot and restarts the pulse at phase 0; the timer
            // shows the frame on its next tick.
            this._selectFlm.gameObject.transform.position = this._deckIconList[index].faceIcon.gameObject.transform.position;
            this._nowSelectDeckIndex = index;

            this._time = 0;
        }

        public void PressCardPlate(JOBTYPE type)
        {
            if (this._nowSelectDeckIndex == -1) { return; }
            if (this._nowSelectDeckIndex >= this._deckIconList.Count) { return; }

            this.UpdateDeckIcon(this._nowSelectDeckIndex, type);
            this._updateDeckData[this._nowSelectDeckIndex] = type;

            // Clearing the selection makes the timer hide the frame on its next tick.
            this._nowSelectDeckIndex = -1;
        }
    }

}
