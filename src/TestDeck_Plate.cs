/*
 * A plate in the test deck list. SetData fills its icon and labels from one job's parameters and
 * takes the description text from a fixed table keyed by job type. The deck creator attaches its
 * click handler through the button property.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
    public class TestDeck_Plate : MonoBehaviour
    {
        [SerializeField] private Button _button;
        public Button button { get { return _button; } }
        [SerializeField] private Image _faceIcon;
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private TextMeshProUGUI _costText;
        [SerializeField] private TextMeshProUGUI _descText;
        [SerializeField] private TextMeshProUGUI _hpText;
        [SerializeField] private TextMeshProUGUI _atkText;
        [SerializeField] private TextMeshProUGUI _spdText;
        [SerializeField] private TextMeshProUGUI _rangeText;

        /// <summary>
        /// Japanese descriptions keyed by job type. Only the jobs listed here have an entry.
        /// </summary>
        Dictionary<JOBTYPE, string> descText = new Dictionary<JOBTYPE, string>()
        {
              { JOBTYPE.ASHIGARU      , "ユニットに向かっていく。移動速度が速い。足止め役。コストが安い。" }
            , { JOBTYPE.ASHIGARU_STRONG, "足軽の強化版。強いが全体的に遅くなった。" }
            , { JOBTYPE.ASHIGARU_BREAK, "拠点に向けて直進し、拠点以外に接触しても攻撃しない。" }
            , { JOBTYPE.ARCHER          , "リーチと移動速度で槍兵に勝つ" }
            , { JOBTYPE.ARCHER_STRONG   , "弓隊の強化版。攻撃力と射程が増したが攻撃頻度は下がった。" }
            , { JOBTYPE.SPEAR           , "リーチと攻撃速度で騎馬に勝つ" }
            , { JOBTYPE.SPEAR_LONG      , "拠点を中心に一定範囲に入ったユニットのみ狙う。範囲外からの攻撃に弱い" }
            , { JOBTYPE.GUNNER           , "射程が最も長いが打たれ弱い" }
            , { JOBTYPE.CANNON           , "移動しない(する)、拠点を狙った範囲攻撃。" }
            , { JOBTYPE.RIDER           , "移動速速度と攻撃速度で弓兵に勝つ" }
            , { JOBTYPE.RIDER_STRONG, "拠点に向けてひたすら真っ直ぐに進み、接触したものを攻撃する(したら嬉しい)" }
            , { JOBTYPE.NINJA_BREAK, "地形効果を無視して進める(無視できない)。施設のみ狙う。一撃与えると消滅(消滅しない)。" }
            , { JOBTYPE.NINJA_ASSASSIN, "地形効果を無視して進める(無視できない)。ユニットのみ狙う。一撃与えると消滅(消滅しない)。" }
            , { JOBTYPE.ONMYOU_ATTACK, "魑魅魍魎を召喚する(召喚できない)。自身は動かない(動く)。" }
            , { JOBTYPE.ONMYOU_JAMMER, "周辺ユニットのパラメータを下げる(下げない)。自身は動かない(動く)。死んでも効果は一定時間継続(そんなものない)。" }
        };

        /// <summary>
        /// Every label is overwritten on each call, so one plate can be refilled for another job.
        /// </summary>
        public void SetData(JOBTYPE job, TestBattleParamUpdate.UpdateParam param)
        {
            _faceIcon.sprite = GameManager.getInstance.battleManager.resourceManager.getCharaIconImage(string.Empty, false);
            _nameText.text = param.name;
            _costText.text = "復活コスト : " + param.recoverCost.ToString();
            // The indexer throws KeyNotFoundException for any job not among the keys above, so
            // SetData can only complete for those jobs.
            _descText.text = descText[job];
            _hpText.text = "HP: " + param.hp;
            _atkText.text = "ATK: " + param.atk;
            _spdText.text = "SPD: " + param.spd;
            // The range label is cleared rather than filled from param.
            _rangeText.text = string.Empty;
        }
    }
}
