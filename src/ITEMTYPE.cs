namespace Lambda
{
    // 報酬タイプ
    public enum ITEMTYPE
    {
        /// <summary>
        /// Starts at 1, so default(ITEMTYPE) 0 matches no member.
        /// </summary>
        MONEY = 1,      // お金
        DIA = 2,      // ダイヤ
        PLAYER = 3,      // プレイヤー
        ITEM = 4,      // アイテム
    }
}
