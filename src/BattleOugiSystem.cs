/*
 * Holds one army's special-skill gauge and skill data. SetInit loads the skill through the
 * character master and leaves cooldown mode on if that fails. AddOugiPoint fills the gauge up to
 * OugiGageMax. UseOugi spends the skill cost, fires the OugiPlay mission trigger, starts a timed
 * cooldown and sends a play command to BattleMain. ActivateActiveSkill plays the skill demo and
 * then invokes the skill through the skill manager.
 */
using UnityEngine;

namespace Lambda
{
	public class BattleOugiSystem 
	{
        [SerializeField]
        ARMY _army;

        public ARMY army { get { return _army; } }

        [SerializeField]
        BattleSkillInfo _skillInfo;

        public BattleSkillInfo skillInfo { get { return _skillInfo; } }

		[SerializeField]
		string _id;

		public string skillHeroID {get{ return _id;	}}

		[SerializeField]
		string _resID;

		public string skillHeroResID {get{ return _resID;	}}
		
		[SerializeField]
		bool _awake;

        public const float OugiGageMax = 10;

        [SerializeField]
        float _nowOugiPoint;

        [SerializeField]
        bool _createOugiInfo;
        
        [SerializeField]
        bool _coolTimeMode;

        /// <summary>
        /// The gauge is capped at OugiGageMax (10), so a cost above 10, including this default of
        /// 100, can never be met.
        /// </summary>
        [SerializeField]
        float _useOugiPoint = 100;

        public BattleOugiSystem(ARMY ar)
        {
            _army = ar;
            _coolTimeMode = false;

        }

        /// <summary>
        /// On failure it returns false, turns cooldown mode on and keeps the cost at 100; the id,
        /// resource id and awake flag are not updated. The skill comes from the master record's
        /// skillID.
        /// </summary>
        public bool SetInit(string heroId,bool isAwake,string skillID,string resID)
        {
            _createOugiInfo = false;
            _useOugiPoint = 100;

            MasterCharacterInfo master = GameManager.getInstance.master.getCharacterInfo(heroId);

            if (master == null)
            {
                _coolTimeMode = true;
                return false;
            }

            _skillInfo = BattleSkillInfo.createBattleSkillInfo(master.skillID);

            if (_skillInfo == null)
            {
                _coolTimeMode = true;
                return false;
            }

            _useOugiPoint = _skillInfo.skillCost;

			_id = heroId;
			_resID = resID;
			_awake = isAwake;
			_createOugiInfo = true;
            return true;
		}

        public void UseOugi(Vector3 pos)
        {
            // Only the point total is checked here; isCoolTime is not consulted.
            if (checkUseOugi() == false)
            {
                return;
            }
            // Example: with a full gauge of 10 and a cost of 6, 4 points remain and getOugiRate
            // returns 0.4.
            _nowOugiPoint -= _useOugiPoint;


            GameManager.getInstance.battleManager.missionSystem.OnTrigger(BattleMissionSystem.Trigger.OugiPlay);


            _coolTimeMode = true;
            // BattleTimeManager clears the cooldown after skillInfo.coolTime seconds of battle
            // time.
            TimeAction action = new TimeAction(() =>
            {
            _coolTimeMode = false;
            }, _skillInfo.coolTime);
            GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction(action);
            
            BattleMain battle = GameObject.Find("Base").GetComponent<BattleMain>();
            battle.SendBattleCommand_PlayOugi(pos
                                        ,_skillInfo.activateTime
                                        ,_army == ARMY.ENEMY);
		}

        /// <summary>
        /// Example: 9.5 plus 1 is clamped to 10.
        /// </summary>
        public void AddOugiPoint(float add)
        {
            _nowOugiPoint += add;

            if (_nowOugiPoint >= OugiGageMax)
            {
                _nowOugiPoint = OugiGageMax;
            }
        }
        
        public float getOugiRate(){
            return _nowOugiPoint / OugiGageMax;
        }
        public bool checkUseOugi(){
            return _useOugiPoint <= _nowOugiPoint;
        }

        public bool isCoolTime
        {
            get
            {
                return _coolTimeMode;
            }
        }

        public bool createOugiInfo
        {
            get
            {
                return _createOugiInfo;
            }
        }

        /// <summary>
        /// The first callback runs the skill only when isInvoke is true, so a call with false just
        /// plays the demo. The second callback forwards the end of the animation to
        /// onAnimationFinish if one was given.
        /// </summary>
        public void ActivateActiveSkill(int pPlayerID, Vector3 pos, string skillGuid, int invokeTime,System.Action onAnimationFinish = null, bool isInvoke = true)
        {
			ActiveSkillDemo.create(_resID ,_awake
				, () => {
                    if (isInvoke)
                    {
                        GameManager.getInstance.battleManager.skillManager.Invoke(pPlayerID, _army, pos, _skillInfo, skillGuid, invokeTime);
                    }
                }
                ,()=>{
                    if (onAnimationFinish != null)
                    {
                        onAnimationFinish();
                    }
                }
			);
        }

        /// <summary>
        /// Before a successful SetInit, _skillInfo is null and this throws NullReferenceException.
        /// </summary>
        public BattleRangeInfo GetOugiRange()
        {

            return _skillInfo.rangeInfo;
        }
	}
}
