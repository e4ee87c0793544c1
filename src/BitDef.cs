/*
 * Bit layouts for one packed integer ID. Each enum owns its own hex digit: player side in bits
 * 24–25, unit kind in 0x00F00000, squad number in 0x000F0000, squad index in 0x0000F000, skill
 * type in 0x00000F00 and skill number in 0x000000F0. Because the fields do not overlap, OR-ing one
 * member from each gives one ID; for example Player | Castle | BitSquadNumber.Castle is 0x01000000
 * | 0x00200000 | 0x00090000 = 0x01290000.
 */
namespace Lambda
{
    // 型毎にIDを振り分けるためのビットフラグ定義
    // プラス値部をプレイヤー
    // マイナス値部を敵として扱う
    public enum BitPlayerType : int
    {
        None   = 0,
        Player = 0x01000000,
        Enemy  = 0x02000000,
        /// <summary>
        /// Neutral is Player | Enemy (0x01 | 0x02 = 0x03), so a test for the Player or Enemy bit
        /// alone also matches a neutral ID.
        /// </summary>
        Neutral = 0x03000000,
    }

    // ユニット部を まるっと格納
    public enum BitUnitType : int
    {
        None   = 0,
        Actor  = 0x00100000,
        Castle = 0x00200000,
        Fort   = 0x00300000,
        Door   = 0x00400000,
    }

    // 部隊ナンバーを格納
    public enum BitSquadNumber : int
    {
        None   = 0,
        First  = 0x00010000,
        Second = 0x00020000,
        Third  = 0x00030000,
        Fourth = 0x00040000,
        Fifth  = 0x00050000,

        /// <summary>
        /// Castle uses squad digit 9, outside the 1–5 range of the numbered squads, so it cannot
        /// clash with them.
        /// </summary>
        Castle = 0x00090000,
    }

    // 部隊のインデックス
    public enum BitSquadIndex : int
    {
        None   = 0,
        First  = 0x00001000,
        Second = 0x00002000,
        Third  = 0x00003000,
        Fourth = 0x00004000,
        Fifth  = 0x00005000,
    }

    // スキル番号
    public enum BitSkillNo : int
    {
        None   = 0x00000000,
        First  = 0x00000010,
        Second = 0x00000020,
        Third  = 0x00000030,
        Fourth = 0x00000040,
        Fifth  = 0x00000050,
    }


    // スキル型
    public enum BitSkillType : int
    {
        None    = 0x00000000,
        Active  = 0x00000100,
        Combat  = 0x00000200,
        Passive = 0x00000300,
    }
 }
