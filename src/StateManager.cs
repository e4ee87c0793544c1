namespace Lambda
{
	/// <summary>
	/// Holds the top-level game state and the battle sub-state, plus the flags that block buttons
	/// and forced UI closes; all fields start cleared in the constructor.
	/// </summary>
	public class StateManager
	{
		public enum STATE
		{
			NONE = 0,   //상태없음
			INIT,       //최초 GameManager 초기화
			MYPAGE,     //마이페이지
			MAP,        //전략 맵
			BATTLE,     //전투
			RESULT,     //정산화면
			UI,         //UI 로딩
			ADVENTURE,  //모험맵
			DOWNLOADING,    //에셋번들 다운로드 중
			ERROR,      //로비로 나무위키 보내버림
			EXIT,       // 난입상태황
			STATE_NUM,  //상태 수
		}
		private StateManager.STATE m_state;

		public enum BATTLESTATE
		{
			BEFORE = 0, //전투이전	배치  전투전 시공간왜곡 맵에서 아군 선택하고 출동하기 누른 직후
			NONE,       //상태없음			전투중 메뉴선택중이거나 resume 누른 직후
			UNITSELECT, //유닛선택중		
			ENEMYSPAWN, //몬스터 소환 데이터 적용	게임시작 누른 직후..  
			NOWBATTLE,  //전투중			몬스터가 생성되어있는 일반적인 전투 중
			PAUSE,      //게임정지		메뉴머신 같은거 나왔을떄 등 말 그대로 게임 멈추는 상황에서 이 상태
			ENDBATTLE,  //전투대상제거	
			ACTIVESKILL,//액티브스킬사용중	1.전투전에 맵에서 아군 선택하고 起兵(기병) 누른 직후 2.전투중 액티브스킬 연출 나올떄
		}
		private StateManager.BATTLESTATE m_battleState;

		/// <summary>
		/// Battle state saved by PauseBattle and put back by ReStartBattle; reset to NONE after
		/// each resume.
		/// </summary>
		private StateManager.BATTLESTATE m_battleState_beforePause = StateManager.BATTLESTATE.NONE;



		private bool m_bUI;			// GameResource > UI_Top 이 현재 만들어 진 상태 여부
		private bool m_bDialog;     // 강제적인 화면 열림 상태임요
		private bool m_bDemo;       // 데모 상태 (버튼 비활성)
		private bool m_bConnect;    // 강제적인 화면 열림 상태임요 여러개
		/// <summary>
		/// Set while a UI open is in progress so the context menu cannot open another one at the
		/// same time.
		/// </summary>
		private bool m_UIProcessing;//UI Open Process 중일때 context menu에 있는 오픈 방지

		/// <summary>
		/// 생성자
		/// </summary>
		public StateManager()
		{
			m_state = STATE.NONE;
			m_battleState = BATTLESTATE.NONE;
			m_bUI = false;
			m_bDialog = false;
			m_bConnect = false;
			m_UIProcessing = false;
			m_bDemo = false;
		}

		/// <summary>
		///  UIManager.BackKey 에서 강제로 UI 닫기 막기
		/// </summary>
		/// <returns></returns>
		public bool isForceEvent()
		{
			// Either a dialog or a connect screen being open counts as a forced screen, so the
			// back key must not close it.
			if (m_bDialog || m_bConnect)
				return true;

			return false;
		}

		/// <summary>
		/// UI를 켤수 있는지 상태
		/// </summary>
		/// <returns></returns>
		public bool canOpenUI()
		{
			// Only the UI state blocks opening; every other state, including NONE and ERROR,
			// allows it.
			if (m_state == STATE.UI)
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// 버튼 이벤트에 대한 가능 여부(강제열림을 막음)
		/// 사용하는 곳에서 추가로 체크해줘야함
		/// </summary>
		/// <returns></returns>
		public bool canButtonEvent()
		{
			bool ret = true;

			// Both branches give the same result, so a dialog, connect screen or demo blocks
			// buttons in every state.
			switch( state )
			{
				case STATE.BATTLE:	// 버튼 이벤트는 비활성
					ret = !(isDemo || isDialog || isConnect );
					break;
				default : //강제 열림
					ret = !(isDemo || isDialog || isConnect );
					break; 
			}
			return ret;
		}

		/// <summary>
		/// 전장일시정지
		/// </summary>
		/// <returns></returns>
		public bool isBattlePause()
		{
			// ENDBATTLE counts as paused too, so a battle that has ended can neither be paused
			// again nor have its state overwritten by PauseBattle.
			if( m_battleState == BATTLESTATE.PAUSE || m_battleState == BATTLESTATE.ENDBATTLE )
			{
				if( GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE )
				{
					return true;
				}
				else
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 전장이전인상태
		/// </summary>
		/// <returns></returns>
		public bool isBattleBegan()
		{
			if( m_battleState == BATTLESTATE.BEFORE )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 플레이어가 전장을 肯하다.
		/// </summary>
		/// <returns></returns>
		public bool isBattleEnd()
		{
			if( m_battleState == BATTLESTATE.ENDBATTLE )
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// 전장 일시정지
		/// </summary>
		public void PauseBattle()
		{
			if( isBattlePause() )
			{
				return;
			}

			// The state is saved before it is overwritten so ReStartBattle can restore it; the
			// early return above keeps a second pause from saving PAUSE over it.
			m_battleState_beforePause = m_battleState;

			m_battleState = BATTLESTATE.PAUSE;
		}
		/// <summary>
		/// 전장 다시시작
		/// </summary>
		public void ReStartBattle()
		{
			// Resuming when not paused does nothing. An ended battle stays in ENDBATTLE.
			if( m_battleState == BATTLESTATE.PAUSE )
			{
				m_battleState = m_battleState_beforePause;
				m_battleState_beforePause = StateManager.BATTLESTATE.NONE;
			}
		}

		/// <summary>
		/// 전장 기본상태(컨트롤)
		/// </summary>
		/// <returns></returns>
		public bool isBattleControll()
		{
			// Only NONE counts as player control; UNITSELECT, NOWBATTLE and the others return
			// false.
			if( m_battleState == BATTLESTATE.NONE )
			{
				return true;
			}

			return false;
		}

		public void setState(STATE state)
		{
			m_state = state;
		}

		public void setBattleState(BATTLESTATE state)
		{
			m_battleState = state;
		}

		public STATE state { get{ return m_state; } set{ m_state = value; } }
		public BATTLESTATE battleState { get { return m_battleState; } set { m_battleState = value; } }
		public bool isUI { get{ return m_bUI; } set{ m_bUI = value; } }
		public bool isDialog { get{ return m_bDialog; } set{ m_bDialog = value; } }
		public bool isDemo { get{ return m_bDemo; } set{ m_bDemo = value; } }
		public bool isConnect { get{ return m_bConnect; } set{ m_bConnect = value; } }
		public bool isUIProcessing { get{ return m_UIProcessing; } set{ m_UIProcessing = value; } }

		/// <summary>
		/// The UI processing flag and the battle state are not part of this string.
		/// </summary>
		public string debugInfo()
		{
			string info = "state : " + m_state;
			info += " UI : " + m_bUI;
			info += " Dialog : " + m_bDialog;
			info += " Connect : " + m_bConnect;
			info += " Demo : " + m_bDemo;

			return info;
		}
	}
}
