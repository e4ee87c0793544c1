/*
 * Stores battle area effects. The manager holds a list of AreaEffectData that Init empties. Each
 * AreaEffectData groups AreaEffectContent entries under the PARAM that SkillManager.getKind
 * returns for a skill kind. Each content entry copies its value and calculation type from a skill
 * detail record.
 */
using System.Collections.Generic;
using UnityEngine;
using Lambda;

namespace Lambda
{
	[System.Serializable]
    public class BattleAreaEffectManager
    {
        List<AreaEffectData> _areaEffectData = new List<AreaEffectData>();

        public BattleAreaEffectManager()
        {
            _areaEffectData = new List<AreaEffectData>();
        }

		public void Init(){
			_areaEffectData.Clear();
		}

        public void SetAreaEffectData(AreaEffectData areaData)
        {
        }
        public void Update()
        {
        }

        public void GetValue()
        {

        }
    }

    [System.Serializable]
    public class AreaEffectData
    {
        string _id;

        BattleRangeInfo _range;

        Dictionary<PARAM, List<AreaEffectContent>> _areaContents = new Dictionary<PARAM, List<AreaEffectContent>>();

        string _effectID = string.Empty;

        public AreaEffectData()
        {
            _areaContents = new Dictionary<PARAM, List<AreaEffectContent>>();
        }

        public void SetInit(ARMY army, string skillID)
        {
            // The id joins the skill id and the enum member name; for example, skill "S1" for
            // ARMY.ALLY gives "S1ALLY".
            _id = skillID + army.ToString();
        }

        /// <summary>
        /// The first content for a PARAM creates its list and later ones append, so different kinds
        /// that map to the same PARAM share one list.
        /// </summary>
        public void SetAreaAffectContent(SkillKind kind, AreaEffectContent content)
        {
            PARAM param = SkillManager.getKind(kind);

            if (_areaContents.ContainsKey(param))
            {
                _areaContents[param].Add(content);
            }
            else
            {
                _areaContents.Add(param, new List<AreaEffectContent>());
                _areaContents[param].Add(content);
            }
        }

        public bool CheckRange()
        {
            return false;
        }
    }

    [System.Serializable]
    public class AreaEffectContent
    {
        [SerializeField]
        BattleRangeInfo _Range;
        [SerializeField]
        float _value;
        [SerializeField]
        CalcuType _calcType;
        [SerializeField]
        bool _isActive = true;

        public bool isActive { get { return _isActive; } set { _isActive = value; } }

        public AreaEffectContent()
        {

        }

        /// <summary>
        /// Only the value and the calculation type are copied; _Range and _isActive keep their
        /// current values.
        /// </summary>
        public void SetInit(BattleSkillDetaiInfo detailInfo)
        {
            _value = detailInfo.value1;
            _calcType = detailInfo.calcType;
        }
    }
}
