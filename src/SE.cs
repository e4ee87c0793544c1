namespace Lambda
{
    /// <summary>
    /// SE names of the common UI sounds: ids of SE rows in the sound master
    /// (PreloadMaster/m_sound).
    /// </summary>
    public static class SE
    {
        public const string OK = "SE_OK";
        public const string CANCEL = "SE_CANCEL";
        public const string TAP_TITLE = "SE_TAP_TITLE";
    }
}
