using UnityEngine;
namespace Lambda
{
    // AI挙動を設定する
    public enum AITYPE
    {
        NONE = 0,       // AI異常
        NORMAL,         // 通常
        ASSAULT,        // 突撃(移動・攻撃速度に補正あり)
        DEFENSE,        // 防衛(移動速度が下がり、防御力が向上し、自身の周囲の敵を威圧する)
        HEAVYASSAULT,   // 重突撃(移動速度が下がりつつ、攻撃力が向上する)
        ENDURANCE,      // 篭城(拠点から動かない。射程が伸びる)
        /// <summary>
        /// MAX is 6, one past the last mode; keep it last.
        /// </summary>
        MAX
    }
}
