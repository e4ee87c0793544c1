namespace Lambda
{
    /// <summary>
    /// BGM names the code plays by: ids of BGM rows in the sound master (PreloadMaster/m_sound).
    /// </summary>
    public static class BGM
    {
        public const string Title = "BGM_Title";
        public const string MyPage = "BGM_MyPage";
        public const string Map = "BGM_Map";
        public const string Gacha = "BGM_Gacha";
        public const string Story = "BGM_Story";
        public const string Kessen = "BGM_Kessen";
        public const string BATTLE_WIN = "BGM_BATTLE_WIN";
        public const string BATTLE_LOSE = "BGM_BATTLE_LOSE";
    }
}
