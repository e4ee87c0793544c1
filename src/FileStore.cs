namespace Lambda
{
    /// <summary>
    /// Sound master ids named after their files, for sounds used by one effect each.
    /// </summary>
    public static class FileStore
    {
        public static class SE
        {
            public const string SE_KEKKA = "SE_KEKKA";
            public const string SE_GACHA_Enshutsu2 = "SE_GACHA_Enshutsu2";
        }
    }
}
