/*
 * Manages one army's cards: four hand slots, a next-draw card, a pool of undrawn cards and a queue
 * of recycled copies of played cards. InitHands builds one card per deck entry and deals the hand
 * and the next card at random from the pool. UseCard queues a copy of the played card and refills
 * its slot through ReplaceCard. Refills are throttled: after one slot refills, further refills
 * wait in _nextCardSetIndex until a TimeAction fires _nextCardSetWaitTime seconds later. Once the
 * pool runs out, next cards come from the recycled queue in play order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda {
	[System.Serializable]
	public class BattleDeckSystem {

        [SerializeField]
        ARMY _army;

		[SerializeField]
		long[] _deckDatas;

		[SerializeField]
		BattleCard[] _handDatas = new BattleCard[4];

		[SerializeField]
		BattleCard _nextDrawCard;

		[SerializeField]
		List<BattleCard>	_waitCardData = new List<BattleCard>();

		[SerializeField]
		Queue<BattleCard>	_usedCardQueue = new Queue<BattleCard>();

		[SerializeField]
		List<BattleCard>	_usedCardData = new List<BattleCard>();

        [SerializeField]
        float _lastNextCardSetTime;
        [SerializeField]
        float _nextCardSetWaitTime = 2;

        [SerializeField]
        bool _cardSetWaitMode;

        Queue<int> _nextCardSetIndex = new Queue<int>();

        public BattleDeckSystem(ARMY army)
        {
            _army = army;
        }

		public void SetDeckData(long[] deckData){
			_deckDatas = deckData;
		}

		public void InitHands(){
			// An empty or missing deck leaves the hand untouched. Otherwise at least five entries
			// are needed, because four hand slots and the next card are all drawn from the pool.
			if(_deckDatas == null || _deckDatas.Length == 0){
				return;
			}

			_waitCardData.Clear();
			_usedCardData.Clear();
			_usedCardQueue.Clear();

            _cardSetWaitMode = false;

            _nextCardSetIndex = new Queue<int>();
			
			for(int i=0,m=_deckDatas.Length;i<m;i++){
				int deckIndex = i;
				// Hero data is read from allyUserData by position i for every entry.
				HeroInfo deckHero = GameManager.getInstance.battleManager.allyUserData.GetHeroInfo(i);
				MasterJobInfo jobInfo = GameManager.getInstance.master.dicJobInfo[ deckHero.jobType ];
				BattleCard deckCard = new BattleCard(deckIndex ,System.Guid.NewGuid().ToString(),jobInfo.activateDelay,deckHero.activateCost, deckHero.jobType);

				_waitCardData.Add(deckCard);
			}
			for(int i=0;i<_handDatas.Length;i++){
				_handDatas[i] = getRandomCard();
			}

			_nextDrawCard = getRandomCard();
		}

		/// <summary>
		/// The queued copy gets a new GUID, so a recycled card is a distinct instance from the one
		/// played. It is queued before the slot refills, so a deck of five draws it as the next card.
		/// </summary>
		public BattleCard UseCard(int index){
			BattleCard card = _handDatas[index];
			// The played instance itself is kept here, apart from the new copy queued below.
			_usedCardData.Add(card);
			BattleCard usingCard = new BattleCard (card.deckIndex, System.Guid.NewGuid().ToString(), card.activateDelay, card.activateCost, card.jobType);
			_usedCardQueue.Enqueue(usingCard);
			ReplaceCard(index);

			return card;
		}

		/// <summary>
		/// Example: cards played in slots 1 and 3 in quick succession. Slot 1 refills now and slot
		/// 3 is queued. When the 2-second action fires, it clears the wait mode and calls
		/// ReplaceCard(3), which refills that slot and starts another wait.
		/// </summary>
		public void ReplaceCard(int index){
            if (!_cardSetWaitMode)
            {
                _handDatas[index] = _nextDrawCard;
                SetNextCard(index);
                _cardSetWaitMode = true;
                TimeAction action = new TimeAction(() =>
                {
                    _cardSetWaitMode = false;
                    if (0 < _nextCardSetIndex.Count)
                    {
                        ReplaceCard(_nextCardSetIndex.Dequeue());
                    }
                }, _nextCardSetWaitTime);
                GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction(action);


                // Only the ally army updates the footer UI.
                if(_army == ARMY.ALLY){
                    GameManager.getInstance.UI.uiBattleFooter.HandUpdate(index);
                }
            }
            else
            {
                _nextCardSetIndex.Enqueue(index);
            }
        }

        public void SetNextCard(int playCardIndex)
        {
            _nextDrawCard = selectionNextCard();

            // The time of this draw is kept in _lastNextCardSetTime.
            _lastNextCardSetTime = BattleMain.timeLastViewUpdate_Seconds;
        }

        public void UpdateUIBattleMyHand()
        {
        }

        /// <summary>
        /// The pool is used first and the recycled queue second, with null when both are empty.
        /// Example: with a six-card deck, one card stays in the pool after dealing. The first
        /// refill takes it, and later refills take recycled copies.
        /// </summary>
        public BattleCard selectionNextCard()
        {
            if (_waitCardData.Count != 0)
            {
                return getRandomCard();
            }
            else
            {
                if (_usedCardQueue.Count == 0)
                    return null;
                return _usedCardQueue.Dequeue();
            }
        }

        public BattleCard getRandomCard()
        {
            // The integer overload excludes the upper bound, so rand lies within the list.
            int rand = Random.Range(0, _waitCardData.Count);
            BattleCard ret = _waitCardData[rand];
            _waitCardData.RemoveAt(rand);

            return ret;
        }

		public BattleCard[] getHandData(){
			return _handDatas;
		}


		public BattleCard getCard(int index){
			return _handDatas [index];
		}

		public BattleCard getNextCard(){
			return _nextDrawCard;
		}


	}
}
